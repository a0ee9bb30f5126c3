// Stand-in for MdXaml.MarkdownScrollViewer: a scrolling viewer of its Markdown text, rendered by
// the served Markdig.Wpf package's MarkdownViewer.
namespace MdXaml
{
    public class MarkdownScrollViewer : Markdig.Wpf.MarkdownViewer
    {
    }
}
