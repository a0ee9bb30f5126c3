using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using AnalyseToolWpf.Workers;
namespace AnalyseToolWpf.Pages
{
    public class AssemblyInfoViewModelItem
    {
        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the company
        /// </summary>
        public string Company { get; set; }

        public string ToolTipText { get; set; }
    }

    public class LanguageViewModelItem
    {
        /// <summary>
        /// Gets or sets the country id
        /// </summary>
        public string CountryId { get; set; }

        /// <summary>
        /// Gets the display name
        /// </summary>
        public string DisplayName => new System.Globalization.CultureInfo(CountryId).NativeName.First().ToString().ToUpper() + new System.Globalization.CultureInfo(CountryId).NativeName.Substring(1);

        /// <summary>
        /// Gets the system name
        /// </summary>
        public string SystemName => "( " + new System.Globalization.CultureInfo(CountryId).DisplayName.First().ToString().ToUpper() + new System.Globalization.CultureInfo(CountryId).DisplayName.Substring(1) + " )";
    }

    public class ThemeViewModelItem
    {

        public ThemeViewModelItem()
        {

        }

        /// <summary>
        /// Copies the theme's colours into frozen preview brushes once, so later changes to the
        /// settings don't show here.
        /// </summary>
        public ThemeViewModelItem(AppThemeSettings themeSettings)
        {
            BaseThemeSettings = themeSettings;
            var theme = themeSettings.GetTheme();

            // Missing toolbar, foreground or card colours fall back to Transparent; PrimaryMid and
            // SecondaryMid are used as they come.
            Background = new SolidColorBrush(theme.ToolBars.Background.Color ?? Colors.Transparent);
            Foreground = new SolidColorBrush(theme.Foreground.Color ?? Colors.Transparent);
            Primary = new SolidColorBrush(theme.PrimaryMid.Color);
            Secondary = new SolidColorBrush(theme.SecondaryMid.Color);
            CardBackground = new SolidColorBrush(theme.Cards.Background.Color ?? Colors.Transparent);
            Name = themeSettings.ThemeName;
            ThemeSource = themeSettings.Source;
        }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the theme source
        /// </summary>
        public string ThemeSource { get; set; }
        /// <summary>
        /// Hides the source label when the theme has no source.
        /// </summary>
        public Visibility ThemeSourceVisibility => string.IsNullOrEmpty(ThemeSource) ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Gets or sets the background
        /// </summary>
        public Brush Background { get; set; }

        /// <summary>
        /// Gets or sets the foreground
        /// </summary>
        public Brush Foreground { get; set; }

        /// <summary>
        /// Gets or sets the primary
        /// </summary>
        public Brush Primary { get; set; }

        /// <summary>
        /// Gets or sets the secondary
        /// </summary>
        public Brush Secondary { get; set; }

        /// <summary>
        /// Gets or sets the cardbackground
        /// </summary>
        public Brush CardBackground { get; set; }

        /// <summary>
        /// Gets or sets the basethemesettings
        /// </summary>
        public AppThemeSettings BaseThemeSettings { get; }
    }

    /// <summary>
    /// Row item for one code schema; the page reacts to its commands through the three events.
    /// </summary>
    public class CodeShemaViewModelItem
    {
        private System.Windows.Input.ICommand _deleteCommand;
        private System.Windows.Input.ICommand _editCommand;
        private System.Windows.Input.ICommand _toggleActiveCommand;

        public event EventHandler DeleteCommand;
        public event EventHandler EditCommand;
        public event EventHandler ToggleCommand;

        public string Name { get; set; }
        public string Shema { get; set; }
        public bool IsActive { get; set; }


        public System.Windows.Input.ICommand DeleteShemaCommand
        {
            get
            {
                // The command is created on first read and the same instance is returned
                // afterwards.
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(param =>
                {
                    DeleteCommand?.Invoke(this, null);
                }, null));
            }
        }

        public System.Windows.Input.ICommand EditShemaCommand
        {
            get
            {
                return _editCommand ?? (_editCommand = new RelayCommand(param =>
                {
                    EditCommand?.Invoke(this, null);
                }, null));
            }
        }

        public System.Windows.Input.ICommand ToggleActiveCommand
        {
            get
            {
                // IsActive flips before ToggleCommand is raised, so handlers see the new state; it
                // has no change notification, so bindings don't refresh on their own.
                return _toggleActiveCommand ?? (_toggleActiveCommand = new RelayCommand(param =>
                {
                    IsActive = !IsActive;
                    ToggleCommand?.Invoke(this, null);
                }, null));
            }
        }
    }
}
