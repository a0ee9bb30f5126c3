/*
 * Change-notifying filter with an untyped editor, apply and clear actions, and a per-item IsMatch
 * test.
 */
using System.ComponentModel;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core
{
    public interface IGridFilter : INotifyPropertyChanged
    {
        bool IsActive { get; }
        object Editor { get; }
        void Apply();
        void Clear();
        bool IsMatch(object item);
    }
}
