/*
 * Hosts the navigation sidebar and the content area for every page registered in PagesHost. The
 * constructor builds a clickable list item for each internal page and each app page, then shows
 * page 0. It also subscribes to PagesHost.GoToPageEvent, so other code can ask for a page by name,
 * type or index. Clicks, events and the typed and named overloads all resolve to an index and go
 * through PageShift(int). That overload switches the content, selection and column layout, and
 * records the previous page in _lastPage and _lastPageType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages.MainPage
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Remembers the kind of the page shown before the current one.
        /// </summary>
        private PageSelectorType _lastPageType = PageSelectorType.InternalPages;
        /// <summary>
        /// The page shown before the current one, which an index of -1 falls back to. -1 means no
        /// page has been shown yet; PageShift returns without changing anything while this is still
        /// -1.
        /// </summary>
        private int _lastPage = -1;

        public MainPage()
        {
            InitializeComponent();

            Dispatcher.Invoke(() =>
            {
                // Each handler captures the page of its own iteration. It navigates by that page's
                // type first, then calls PageOnClicked once the content has switched.
                foreach (var page in PagesHost.InternalPages)
                {
                    ListBoxItem pageLi = new ListBoxItem();

                    pageLi.MouseLeftButtonUp += (sender, e) =>
                    {
                        PageShift(page.GetType());
                        page.PageOnClicked();
                    };

                    // The page object becomes the source for bindings on the list item.
                    pageLi.DataContext = page;

                    InternalPagesPanel.Children.Add(pageLi);
                }

                foreach (var page in PagesHost.AppPages)
                {
                    ListBoxItem pageLi = new ListBoxItem();

                    pageLi.MouseLeftButtonUp += (sender, e) =>
                    {
                        PageShift(page.GetType());
                        page.PageOnClicked();
                    };

                    pageLi.DataContext = page;

                    AppPagesPanel.Children.Add(pageLi);
                }

                PageShift(0);
            });

            // Any EventType other than the three handled here throws ArgumentOutOfRangeException.
            PagesHost.GoToPageEvent += (sender, s) =>
            {
                switch (s.EventType)
                {
                    case PageEventType.SrcName:
                        PageShift(s.PageName, s.ArgContext);
                        break;
                    case PageEventType.SrcType:
                        PageShift(s.PageType, s.ArgContext);
                        break;

                    case PageEventType.SrcIndex:
                        PageShift(s.PageIndex, s.ArgContext);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }


        /// <summary>
        /// A type PagesHost cannot find gives -1, which the int overload replaces with the last
        /// shown page.
        /// </summary>
        private void PageShift(Type pageType, object? args = null)
        {
            PageShift(PagesHost.GetPageIndex(pageType), args);
        }
        private void PageShift(string pageItemName, object? args = null)
        {
            PageShift(PagesHost.GetPageIndex(pageItemName), args);
        }

        private void PageShift(int index, object? args = null)
        {
            // For example, if a name lookup returns -1 and _lastPage is 2, page 2 is shown again.
            // If _lastPage is still -1, nothing changes.
            if (index == -1)
            {
                index = _lastPage;
            }

            if (index == -1) return;

            // The previous selection has to be read before ClearSelection below runs. With no
            // selection, the type falls back to None.
            _lastPageType = PagesHost.GetSelected()?.PageSelectorType ?? PageSelectorType.None;
            _lastPage = PagesHost.GetPageIndex(PagesHost.GetSelected()?.Name);

            // Resets the layout to the default: content in column 1 beside a visible sidebar. The
            // switch below widens it only for Extended and FullWindow, so a narrow page never
            // inherits a wide layout from the page before it.
            Grid.SetColumnSpan(PageContent, 1);
            Grid.SetColumn(PageContent, 1);
            SideBorder.Visibility = Visibility.Visible;

            PagesHost.ClearSelection();

            PageViewType viewType = PageViewType.Default;
            PageContent.Content = PagesHost.GetPage(index).PageContent;

            viewType = PagesHost.GetPage(index).PageView; 

            PagesHost.GetPage(index).Selected = true;
            PagesHost.GetPage(index).SelectedInvoke();

            // A null argument leaves any PageTag set on an earlier visit in place.
            if (args != null)
            {
                PagesHost.GetPage(index).PageTag = args;
            }

            // Extended spans both columns starting at column 0 and keeps the sidebar visible.
            // FullWindow does the same and also collapses SideBorder.
            switch (viewType)
            {
                case PageViewType.Default:
                    break;
                case PageViewType.Extended:
                    Grid.SetColumnSpan(PageContent, 2);
                    Grid.SetColumn(PageContent, 0);

                    break;
                case PageViewType.FullWindow:
                    Grid.SetColumnSpan(PageContent, 2);
                    Grid.SetColumn(PageContent, 0);
                    SideBorder.Visibility = Visibility.Collapsed;

                    break;
            }

            // CompactOnce applies to the next blocking full collection and then resets itself. The
            // second GC.Collect is therefore the one that compacts the large object heap.
            GC.Collect();
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode =
                System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
        }
    }

    public enum PageSelectorType
    {
        InternalPages = 0,
        AppPages = 1,
        PluginPages = 2,
        None = 3,
    }
}
