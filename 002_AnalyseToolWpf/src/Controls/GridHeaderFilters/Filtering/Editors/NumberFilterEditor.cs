/*
 * Holds a numeric filter in two stages: Value and Mode are the user's staged input, and Apply
 * copies them into the Applied properties that filters read, so edits do not change matching until
 * Apply runs. IsActive depends only on AppliedValue, so a mode with no number leaves the filter
 * inactive.
 */
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core;
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums;
using AnalyseToolWpf.DataObjects;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Editors
{
    public sealed class NumberFilterEditor : ViewModelBase, IFilterEditor
    {
        public int? Value
        {
            get;
            set { field = value; OnPropertyChanged(nameof(Value)); }
        }

        public NumberMatchMode Mode
        {
            get;
            set { field = value; OnPropertyChanged(nameof(Mode)); }
        } = NumberMatchMode.Equals;

        /// <summary>
        /// Also raises IsActive, because IsActive is derived from this value and bindings would
        /// otherwise not refresh.
        /// </summary>
        public int? AppliedValue
        {
            get;
            private set { field = value; OnPropertyChanged(nameof(AppliedValue)); OnPropertyChanged(nameof(IsActive)); }
        }

        public NumberMatchMode AppliedMode
        {
            get;
            private set { field = value; OnPropertyChanged(nameof(AppliedMode)); }
        } = NumberMatchMode.Equals;

        /// <summary>
        /// Text form of AppliedValue for the prefix, suffix and substring modes; int.ToString()
        /// uses the current culture here, as NumberFilter does when it formats row values.
        /// </summary>
        public string AppliedText
        {
            get;
            private set { field = value; OnPropertyChanged(nameof(AppliedText)); }
        } = "";

        public bool IsActive => AppliedValue.HasValue;

        private static bool IsNumericCompare(NumberMatchMode m) => m is NumberMatchMode.Equals or NumberMatchMode.NotEquals
                                                                     or NumberMatchMode.Less or NumberMatchMode.LessOrEqual
                                                                     or NumberMatchMode.Greater or NumberMatchMode.GreaterOrEqual;

        public void Apply()
        {
            // The mode is copied even when Value is empty, but it has no effect because IsActive
            // is then false.
            AppliedMode = Mode;

            if (!Value.HasValue)
            {
                AppliedValue = null;
                AppliedText = "";
            }
            else
            {
                AppliedValue = Value.Value;
                AppliedText = Value.Value.ToString();
            }
        }

        public void Clear()
        {
            Value = null;
            Mode = NumberMatchMode.Equals;
            AppliedValue = null;
            AppliedMode = NumberMatchMode.Equals;
            AppliedText = "";
        }
    }
}
