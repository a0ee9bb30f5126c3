namespace AnalyseToolWpf.DataObjects
{
    /// <summary>
    /// How the main page lays out a page: beside the side menu, across it, or with the menu hidden.
    /// </summary>
    public enum PageViewType
    {
        Default,
        Extended,
        FullWindow,
    }

    /// <summary>
    /// What a GoToPage request names the page by.
    /// </summary>
    public enum PageEventType
    {
        SrcName,
        SrcIndex,
        SrcType,
    }
}
