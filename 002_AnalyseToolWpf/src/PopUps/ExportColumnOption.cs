/*
 * Describes one column of an export and notifies bound views through PropertyChanged whenever a
 * settable property changes. A column is identified by a source name or index, can carry a rename,
 * a value type, and flags for whether it is exported, changeable and viewable. GetName, also
 * returned by ToString, yields the output header from the rename if one is set, otherwise from the
 * source name, after sanitizing it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace AnalyseToolWpf.PopUps
{
    public class ExportColumnOption : INotifyPropertyChanged
    {
        private string _targetName = string.Empty;
        public string TargetName { get => _targetName; set { _targetName = value; OnPropertyChanged(nameof(TargetName)); } }

        private int _targetIndex = 0;
        public int TargetIndex { get => _targetIndex; set { _targetIndex = value; OnPropertyChanged(nameof(TargetIndex)); } }

        private string _renameTo = string.Empty;
        public string RenameTo { get => _renameTo; set { _renameTo = value; OnPropertyChanged(nameof(RenameTo)); } }

        /// <summary>
        /// RenameTo wins unless it is null or empty, so the null a constructor may store falls back
        /// to TargetName.
        /// </summary>
        public string GetName { get { return string.IsNullOrEmpty(RenameTo) ? StringValidation(TargetName) : StringValidation(RenameTo); } }

        private Type _type = typeof(string);
        public Type Type { get => _type; set { _type = value; OnPropertyChanged(nameof(Type)); } }

        private bool _exportEnabled = true;
        public bool ExportEnabled { get => _exportEnabled; set { _exportEnabled = value; OnPropertyChanged(nameof(ExportEnabled)); } }

        private bool _changeable = true;
        public bool Changeable { get => _changeable; set { _changeable = value; OnPropertyChanged(nameof(Changeable)); } }

        private bool _viewable = true;
        public bool Viewable { get => _viewable; set { _viewable = value; OnPropertyChanged(nameof(Viewable)); } }

        public ExportColumnOption()
        { }
        /// <summary>
        /// Each non-default constructor assigns its Type argument directly, so omitting it leaves
        /// Type null instead of the typeof(string) default.
        /// </summary>
        public ExportColumnOption(string targetName, string renameTo = null, Type type = null, bool changeable = true)
        {
            TargetName = targetName;
            RenameTo = renameTo;
            Type = type;
            Changeable = changeable;
        }
        /// <summary>
        /// A column of the export itself, shown or not.
        /// </summary>
        public ExportColumnOption(string targetName, int? targetIndex = null, Type targetType = null, bool viewable = true)
        {
            TargetName = targetName;
            // A missing index keeps the current value, which is 0 on construction.
            TargetIndex = targetIndex ?? TargetIndex;
            Type = targetType;
            Viewable = viewable;
        }
        public ExportColumnOption(int targetIndex, string renameTo = null, Type type = null, bool changeable = true)
        {
            TargetIndex = targetIndex;
            RenameTo = renameTo;
            Type = type;
            Changeable = changeable;
        }
        /// <summary>
        /// The literal "#" becomes the fixed name "Sorrend" before any character replacement.
        /// </summary>
        private string StringValidation(string value)
        {
            if (value == null) return string.Empty;
            else if (value == "#") return "Sorrend";
            else
            {
                // Every character other than a word character, hyphen or dot becomes an
                // underscore, so "1st col" becomes "1st_col".
                value = Regex.Replace(value, @"[^\w\-\.]", "_");
                // A leading digit gets an underscore prefix, turning "1st_col" into "_1st_col"; an
                // empty result is returned unchanged.
                if (value.Length > 0 && char.IsDigit(value[0])) value = "_" + value;

                return value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string n = null) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(n)); }

        /// <summary>
        /// Displays that fall back to ToString show the sanitized output name.
        /// </summary>
        public override string ToString() { return GetName; }
    }
}
