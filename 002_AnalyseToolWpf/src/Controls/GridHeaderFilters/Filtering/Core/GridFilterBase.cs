/*
 * Abstract filter that keeps its state in an editor view model and republishes it. Any property
 * change on the editor raises IsActive on the filter, so bindings to the filter see activation
 * changes made through the editor. Apply and Clear delegate to the editor and raise IsActive once
 * more; subclasses supply only IsMatch. A null editor throws.
 */
using System;

using AnalyseToolWpf.DataObjects;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core {
    /// <summary>
    /// Base class for a filter; the filter state is kept in its editor view model.
    /// </summary>
    public abstract class GridFilterBase<TEditor> : ViewModelBase, IGridFilter where TEditor : class, IFilterEditor {
        protected GridFilterBase(TEditor editor) {
            EditorVm = editor ?? throw new ArgumentNullException(nameof(editor));
            EditorVm.PropertyChanged += (_, __) => OnPropertyChanged(nameof(IsActive));
        }

        public TEditor EditorVm { get; }

        public bool IsActive => EditorVm.IsActive;

        public object Editor => EditorVm;

        public abstract bool IsMatch(object item);
        public virtual void Apply() {
            EditorVm.Apply();
            OnPropertyChanged(nameof(IsActive));
        }

        public virtual void Clear() {
            EditorVm.Clear();
            OnPropertyChanged(nameof(IsActive));
        }
    }
}
