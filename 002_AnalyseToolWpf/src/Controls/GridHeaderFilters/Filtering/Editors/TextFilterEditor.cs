/*
 * Editor state for a text filter, kept as two sets. Text, MatchMode and CaseSensitive are what the
 * user is editing; the Applied copies are what the filter works from. Apply copies the edited
 * values over, Clear resets both sets, and IsActive depends only on the applied text, so editing
 * alone never activates the filter.
 */
using System.Diagnostics;

using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.DataObjects;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors {
    public class TextFilterEditor : ViewModelBase, IFilterEditor {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mAppliedText;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextMatchMode _mMode = TextMatchMode.Equals;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _mCaseSensitive = false;
        /// <summary>
        /// Holds the enum's default value until the first Apply or Clear.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextMatchMode _mAppliedMatchMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _mAppliedCaseSensitive;

        public string Text {
            get => _mText;
            set {
                _mText = value;
                OnPropertyChanged();
            }
        }
        
        public TextMatchMode MatchMode {
            get => _mMode;
            set {
                _mMode = value;
                OnPropertyChanged();
            }
        }

        public bool CaseSensitive {
            get => _mCaseSensitive;
            set {
                _mCaseSensitive = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Also raises IsActive, because IsActive is computed from this value.
        /// </summary>
        public string AppliedText {
            get => _mAppliedText;
            private set {
                _mAppliedText = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsActive));
            }
        }
        public TextMatchMode AppliedMatchMode {
            get => _mAppliedMatchMode;
            private set {
                _mAppliedMatchMode = value;
                OnPropertyChanged();
            }
        }

        public bool AppliedCaseSensitive {
            get => _mAppliedCaseSensitive;
            private set {
                _mAppliedCaseSensitive = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null or whitespace-only applied text counts as inactive, whatever the applied mode or
        /// case setting.
        /// </summary>
        public bool IsActive => !string.IsNullOrWhiteSpace(AppliedText);

        public void Apply() {
            // Trims before storing: "  abc " becomes "abc", while "   " becomes empty and leaves
            // the filter inactive. A null Text stays null.
            AppliedText = Text?.Trim();
            AppliedMatchMode = MatchMode;
            AppliedCaseSensitive = CaseSensitive;
        }

        /// <summary>
        /// Resets both edited and applied values to empty text, Equals and case-insensitive, so the
        /// filter becomes inactive.
        /// </summary>
        public void Clear() {
            Text = "";
            AppliedText = "";
            MatchMode = TextMatchMode.Equals;
            AppliedMatchMode = TextMatchMode.Equals;
            CaseSensitive = false;
            AppliedCaseSensitive = false;
        }
    }
}
