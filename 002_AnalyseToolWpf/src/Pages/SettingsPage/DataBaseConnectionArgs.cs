/*
 * Bindable holder for the details of a database connection shown on the settings page, together
 * with a status icon, its brush and a busy flag. Every property raises PropertyChanged on
 * assignment. Clear returns the connection fields and the status look to their starting state.
 */
using System.Windows;
using System.Windows.Media;
using AnalyseToolWpf.DataObjects;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Pages.SettingsPage
{
    public sealed class DataBaseConnectionArgs : ViewModelBase
    {
        public string DataBase
        {
            get => _dataBase;
            set
            {
                _dataBase = value;
                OnPropertyChanged(nameof(DataBase));
            }
        }

        public string ServerVersion
        {
            get => _serverVersion;
            set
            {
                _serverVersion = value;
                OnPropertyChanged(nameof(ServerVersion));
            }
        }

        public string DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                OnPropertyChanged(nameof(DataSource));
            }
        }

        public string WorkStation
        {
            get => _workStation;
            set
            {
                _workStation = value;
                OnPropertyChanged(nameof(WorkStation));
            }
        }

        public string ConnectionId
        {
            get => _connectionId;
            set
            {
                _connectionId = value;
                OnPropertyChanged(nameof(ConnectionId));
            }
        }

        public PackIconKind Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public Brush Foreground
        {
            get => _foreground;
            set
            {
                _foreground = value;
                OnPropertyChanged(nameof(Foreground));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        #region Fields

        private string _dataBase;
        private string _serverVersion;
        private string _dataSource;
        private string _workStation;
        private string _connectionId;
        /// <summary>
        /// HelpCircle in DeepSkyBlue is the neutral status look, and Clear restores it.
        /// </summary>
        private PackIconKind _icon = PackIconKind.HelpCircle;
        private Brush _foreground = new SolidColorBrush(Colors.DeepSkyBlue);
        private bool _isBusy = false;

        #endregion

        #region Methods

        /// <summary>
        /// Strings are reset to empty, not null, so bindings show blank text, and IsBusy is left as
        /// it is. A new brush is created rather than reusing the field's initial one. Each
        /// assignment raises its own notification, seven in all.
        /// </summary>
        public void Clear()
        {
            DataBase = "";
            ServerVersion = "";
            DataSource = "";
            WorkStation = "";
            ConnectionId = "";
            Icon = PackIconKind.HelpCircle;
            Foreground = new SolidColorBrush(Colors.DeepSkyBlue);
        }
        #endregion
    }

}
