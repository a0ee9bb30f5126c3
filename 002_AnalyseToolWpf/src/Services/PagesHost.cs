/*
 * Keeps one static registry of page descriptors and a navigation event. AllPage is the shared list
 * that every lookup, selection flag and filter reads. InternalPages and AppPages are filtered
 * views of it, while PluginPages is a separate list. Selection is a flag on each PageData: call
 * ClearSelection and then SetSelected to leave exactly one page selected, which GetSelected reads
 * back. GoToPage only raises GoToPageEvent with a GoToPageEventArgs, and subscribers turn the
 * name, index or type into a page.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Pages.ListSearchPage;
using AnalyseToolWpf.Pages.MainPage;
using AnalyseToolWpf.Pages.OrderSearchPage;
using AnalyseToolWpf.Pages.PluginsPage;
using AnalyseToolWpf.Pages.SettingsPage;
using AnalyseToolWpf.Pages.UnitSearchPage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AnalyseToolWpf.Services
{
    public static class PagesHost
    {
        /// <summary>
        /// Order matters here: GetPage(int) and GetPageIndex use positions in this list, so the
        /// unit search page is index 0 and the settings page is index 4.
        /// </summary>
        public static List<PageData> AllPage { get; internal set; } = new()
        {
            new UnitSearchPageData(){PageSelectorType = PageSelectorType.InternalPages},
            new ListViewPageData(){PageSelectorType = PageSelectorType.InternalPages},
            new OrderPageData(){ContentDataContext = new OrderInfoPageViewModel(),PageSelectorType = PageSelectorType.InternalPages,},
            new PluginsPageData(){ContentOpacity = 0.5,PageSelectorType = PageSelectorType.AppPages},
            new SettingsPageData(){ContentOpacity = 0.5,PageSelectorType = PageSelectorType.AppPages},
        };
        /// <summary>
        /// A new list is built on each access, so adding or removing items in the returned list
        /// does not change AllPage.
        /// </summary>
        public static List<PageData> InternalPages => AllPage.Where(page => page.PageSelectorType == PageSelectorType.InternalPages)
            .ToList();

        public static List<PageData> AppPages=> AllPage.Where(page => page.PageSelectorType == PageSelectorType.AppPages)
            .ToList();

        public static List<PageData> PluginPages { get; internal set; } = new();

        public static void ClearSelection()
        {
            foreach (var data in AllPage)
            {
                data.Selected = false;
            }
        }

        /// <summary>
        /// Returns the first flagged page in list order. SetSelected does not clear the others, so
        /// without ClearSelection first, more than one page can be flagged.
        /// </summary>
        public static PageData? GetSelected()
        {
            return AllPage.FirstOrDefault(page => page.Selected == true);
        }



        /// <summary>
        /// Matches either the descriptor's own type or the type of its PageContent, so a caller can
        /// pass the page view type as well as the PageData subclass.
        /// </summary>
        public static PageData? GetPage(Type type)
        {
            return AllPage.Find(x => x.GetType() == type || x.PageContent.GetType() == type);
        }
        public static PageData? GetPage(string name)
        {
            return AllPage.FirstOrDefault(page => page.Name == name);
        }

        /// <summary>
        /// Out-of-range indexes return null instead of throwing, so the -1 from GetPageIndex gives
        /// null.
        /// </summary>
        public static PageData? GetPage(int index)
        {
            return (index >= 0 && index < AllPage.Count) ? AllPage[index] : null;
        }

        /// <summary>
        /// Returns -1 for a null name or when no page matches.
        /// </summary>
        public static int GetPageIndex(string name)
         => name == null ? -1
                : AllPage.FindIndex(page => page.Name == name);

        public static int GetPageIndex(Type type)
            => type == null ? -1
                : AllPage.FindIndex(page => page.GetType()==type || page.PageContent.GetType() == type);


        public static void SetSelected(string name)
        {
            PageData? page = GetPage(name);
            if (page != null)
                page.Selected = true;
        }




        /// <summary>
        /// Each GoToPage overload raises this synchronously, and with no subscriber the call does
        /// nothing.
        /// </summary>
        public static event EventHandler<GoToPageEventArgs> GoToPageEvent;

        public static void GoToPage(object sender, string pageName,object? argContext=null)
        {
            GoToPageEvent?.Invoke(sender, new GoToPageEventArgs(pageName, argContext));
        }
        public static void GoToPage(object sender,int pageIndex, object? argContext=null)
        {
            GoToPageEvent?.Invoke(sender, new GoToPageEventArgs(pageIndex, argContext));
        }
        public static void GoToPage(object sender,Type pageType, object? argContext=null)
        {
            GoToPageEvent?.Invoke(sender, new GoToPageEventArgs(pageType, argContext));
        }
    }

    /// <summary>
    /// EventType records which of PageName, PageIndex or PageType was supplied. The name
    /// constructor leaves it as SrcName, and the other constructors pass a null name and then
    /// overwrite it.
    /// </summary>
    public class GoToPageEventArgs(string pageName, object? argContext = null) : EventArgs
    {
        public GoToPageEventArgs(int pageIndex, object? argContext = null)
            : this((string)null, argContext)
        {
            PageIndex = pageIndex;
            EventType = PageEventType.SrcIndex;
        }
        public GoToPageEventArgs(Type pageType, object? argContext = null)
            : this((string)null, argContext)
        {
            PageType = pageType;
            EventType = PageEventType.SrcType;
        }

        public string PageName { get; set; } = pageName;
        public int PageIndex { get; set; }
        public Type PageType { get; set; }



        public object? ArgContext{ get; set; } = argContext;
        public PageEventType EventType{ get; set; } = PageEventType.SrcName;
    }

}
