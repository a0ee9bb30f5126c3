namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums
{
    /// <summary>
    /// Controls how the header name + controls row is rendered inside a FilteringDataGrid.
    /// </summary>
    public enum HeaderLayoutMode
    {
        /// <summary>
        /// Docked is member zero, so an unset field defaults to Docked.
        /// </summary>
        Docked,

        Overlay
    }
}
