namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Core.Enums
{
    /// <summary>
    /// Always is member zero, so an unset field defaults to Always.
    /// </summary>
    public enum HeaderButtonsVisibility
    {
        /// <summary>Always show the header buttons.</summary>
        Always,

        /// <summary>Show only while the mouse is over the header.</summary>
        OnHover
    }
}
