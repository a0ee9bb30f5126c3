namespace AnalyseToolWpf.CustomControls.GridFilter.Filtering
{
    /// <summary>Rendezési irány.</summary>
    public enum SortMode { None, Asc, Desc }
}
