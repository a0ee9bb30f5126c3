/*
 * Wraps one entry of the version list from SessionManager for display and actions on the settings
 * page. The constructor converts the raw version string, the release date text and the integer
 * flags into typed, change-notifying properties. It then builds two commands. One asks for
 * confirmation and runs UpdateWindow for the chosen version id; the other shows the version's
 * markdown notes in a popup. Each command gets a second delegate that returns true only when the
 * needed file flag is set, and for download only when this is not the running version.
 */
using System;
using System.Windows;
using System.Windows.Input;
using AnalyseTool.Resources;
using AnalyseToolWpf.CommonPopUps.VersionMdViewPopUp;
using AnalyseToolWpf.Controls;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Services;
using CodingSeb.Localization;
using AnalyseToolWpf.Pages.SettingsPage.PopUp;

namespace AnalyseToolWpf.Pages.SettingsPage
{
    public class VersionPreviewInfoViewModel : ViewModelBase
    {
        #region Properties

        public Version Version
        {
            get => _version;
            set
            {
                _version = value;
                OnPropertyChanged(nameof(Version));
                // VersionString is derived from Version, so its notification must be raised here
                // too, or bound text would go stale.
                OnPropertyChanged(nameof(VersionString));
            }
        }
        public string VersionString => Version.ToString();
        public DateTime? ReleasedDate
        {
            get => _releasedDate;
            set
            {
                _releasedDate = value;
                OnPropertyChanged(nameof(ReleasedDate));
                // ReleasedDateString depends on ReleasedDate and is refreshed along with it.
                OnPropertyChanged(nameof(ReleasedDateString));
            }
        }
        /// <summary>
        /// Null when no date is set; otherwise a dotted year.month.day followed by 24-hour time.
        /// </summary>
        public string ReleasedDateString => ReleasedDate?.ToString("yyyy.MM.dd HH:mm:ss");
        public string VersionName
        {
            get => _versionName;
            set
            {
                _versionName = value;
                OnPropertyChanged(nameof(VersionName));
            }
        }
        public bool IsReleased
        {
            get => _isReleased;
            set
            {
                _isReleased = value;
                OnPropertyChanged(nameof(IsReleased));
            }
        }
        public bool IsSnapshot
        {
            get => _isSnapshot;
            set
            {
                _isSnapshot = value;
                OnPropertyChanged(nameof(IsSnapshot));
            }
        }
        public int VersionId
        {
            get => _versionId;
            set
            {
                _versionId = value;
                OnPropertyChanged(nameof(VersionId));
            }
        }
        public bool HasMdFile
        {
            get => _hasMdFile;
            set
            {
                _hasMdFile = value;
                OnPropertyChanged(nameof(HasMdFile));
            }
        }
        public bool HasDwFile
        {
            get => _hasDwFile;
            set
            {
                _hasDwFile = value;
                OnPropertyChanged(nameof(HasDwFile));
            }
        }

        public string ShortDescription
        {
            get => _shortDescription;
            set
            {
                _shortDescription = value;
                OnPropertyChanged(nameof(ShortDescription));
            }
        }
        #endregion
        #region Fields

        private Version _version;
        private DateTime? _releasedDate;
        private string _versionName;
        private bool _isReleased;
        private bool _isSnapshot;
        private int _versionId;
        private bool _hasMdFile;
        private bool _hasDwFile;
        private string _shortDescription;

        #endregion

        public bool IsCurrentVersion => VersionString == ApplicationHelper.Version;
        public ICommand DownloadCommand { get; }
        public ICommand OpenMdCommand { get; }

        #region Constructor

        public VersionPreviewInfoViewModel(SessionManager.VersionInfo versionInfo)
        {
            // Version.Parse throws on a string that is not a valid version, so a bad entry stops
            // construction. An unreadable release date becomes null instead.
            Version = Version.Parse(versionInfo.Version);
            ReleasedDate = DateTime.TryParse(versionInfo.ReleasedDate, out DateTime releasedDate)
                ? releasedDate
                : null;
            VersionName = versionInfo.Name;
            // Flags arrive as integers: only 1 counts as true, and any other value counts as
            // false.
            IsReleased = versionInfo.Released == 1;
            IsSnapshot = versionInfo.Snapshot == 1;
            VersionId = versionInfo.Id;
            HasMdFile = versionInfo.HasMd == 1;
            HasDwFile = versionInfo.HasDw == 1;
            ShortDescription = versionInfo.ShortDesc;
            // The second delegate passed to RelayCommand returns true only when this is not the
            // running version and a download file exists.
            DownloadCommand = new RelayCommand(delegate
            {
                // Stays false unless the user answers Yes in whichever dialog is shown.
                var getConfirm = false;
                
                // The running version is parsed again on each click. Only a strictly lower target
                // takes this branch; an equal or newer one falls through to the plain
                // confirmation.
                if (this.Version < Version.Parse(ApplicationHelper.Version))//Régebbi a verzió
                {
                    if (this.Version < new Version(2,26,0,0))//Nem verzió választó!
                    {
                        var msg = new MsgBox(new MsgBoxArgs()
                        {
                            Caption = Loc.Tr("Pages.Settings.Development.VersionDwMsg.Caption00", "Régi verzió"),
                            Message = Loc.Tr("Pages.Settings.Development.VersionDwMsg.Msg00", "Ez a verzió nem tartalmaz verzió választót!") +
                                      Environment.NewLine +
                                      Loc.Tr("Pages.Settings.Development.VersionDwMsg.Msg01", "A program visszaállítása körülményes lehet.") +
                                      Environment.NewLine +
                                      Loc.Tr("Pages.Settings.Development.VersionDwMsg.Msg02", "Biztos szeretnél erre a verzióra váltani?"),
                            Buttons = MsgBoxButtons.YesNo,
                            Type = MsgBoxType.Warning
                        }, Application.Current.MainWindow);
                        msg.ShowDialog();
                        // DialogResult is nullable; closing the box without choosing leaves it not
                        // true, which counts as No.
                        getConfirm = msg.DialogResult == true;
                    }
                    else
                    {
                        // Unlike the message above, this one appends the target version string so
                        // the user sees which version they are picking.
                        var msg = new MsgBox(new MsgBoxArgs()
                        {
                            Caption = Loc.Tr("Pages.Settings.Development.VersionDwMsg.Caption00","Régi verzió"),
                            Message = Loc.Tr("Pages.Settings.Development.VersionDwMsg.Msg03","A letölteni kívánt verzió régi!") +
                                      Environment.NewLine +
                                      Loc.Tr("Pages.Settings.Development.VersionDwMsg.Msg01", "A program visszaállítása körülményes lehet.") +
                                      Environment.NewLine +
                                      Loc.Tr("Pages.Settings.Development.VersionDwMsg.Msg02", "Biztos szeretnél erre a verzióra váltani?") +
                                      Environment.NewLine + VersionString,
                            Buttons = MsgBoxButtons.YesNo,
                            Type = MsgBoxType.Warning
                        }, Application.Current.MainWindow);
                        msg.ShowDialog();
                        getConfirm = msg.DialogResult == true;
                    }
                }
                else//Újabb a verzió, mint amin most vagyunk. Nincs miért aggódni
                {
                    // Newer versions get an information box rather than a warning.
                    var msg = new MsgBox(new MsgBoxArgs()
                    {
                        Caption = Loc.Tr("Pages.Settings.Development.VersionDwMsg.Caption01","Verzió váltás"),
                        Message = Loc.Tr("Pages.Settings.Development.VersionDwMsg.Msg02","Biztos szeretnél erre a verzióra váltani?") + Environment.NewLine + VersionString,
                        Buttons = MsgBoxButtons.YesNo,
                        Type = MsgBoxType.Info
                    }, Application.Current.MainWindow);
                    msg.ShowDialog();
                    getConfirm = msg.DialogResult == true;
                }
                
                if (!getConfirm) return;
                // The main window is hidden before the modal update window opens. It is shown
                // again only after ShowDialog returns, when that window closes.
                var window = new UpdateWindow(VersionId);
                ApplicationHelper.HideMainWindow();
                window.ShowDialog();
                ApplicationHelper.ShowMainWindow();
            }, delegate { return IsCurrentVersion == false && HasDwFile; });
            // Shows the markdown notes for VersionId in an internal popup with a backdrop,
            // stretched to the host. The second delegate returns HasMdFile.
            OpenMdCommand = new RelayCommand(async delegate
            {
                VersionMdViewPopUp mdv = new VersionMdViewPopUp(VersionId);
                PopUpHelper.ShowPopUp(new InternalPopUpArgs()
                {
                    ExternalModeEnabled = false,
                    BackDropEnabled = true,
                    VerticalContentAlignment = VerticalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    CustomContent = mdv
                });
            },a=>HasMdFile);
        }
        #endregion
    }
}
