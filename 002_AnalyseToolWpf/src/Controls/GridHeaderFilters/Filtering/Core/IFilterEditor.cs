/*
 * Change-notifying filter editor that can apply, clear, and report whether it is active.
 */
using System.ComponentModel;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core
{
    public interface IFilterEditor : INotifyPropertyChanged
    {
        bool IsActive { get; }
        void Apply();
        void Clear();
    }
}
