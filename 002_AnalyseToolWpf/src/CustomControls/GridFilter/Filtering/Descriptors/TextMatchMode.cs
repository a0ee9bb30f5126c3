/*
 * Five text-comparison choices for grid filtering; members have implicit values, so Equals is 0
 * and NotEquals is 4.
 */
using System.Windows;

namespace AnalyseToolWpf.CustomControls.GridFilter.Filtering.Descriptors
{
    /// <summary>Szöveges egyezési mód: egyenlő/nem egyenlő/kezdőség/vége/tartalmaz.</summary>
    public enum TextMatchMode
    {
        Equals,
        Contains,
        StartsWith,
        EndsWith,
        NotEquals
    }
}
