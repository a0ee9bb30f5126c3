/*
 * Describes one navigable page for the WPF shell: how it appears in the menu (icon, text or custom
 * content), the page content itself, and state flags that views bind to. Most setters raise
 * PropertyChanged so bound views refresh. The computed Visibility properties raise no notification
 * of their own, so a view sees a new value only when it reads them again. SelectedEvent and
 * ThemeChanged are raised from outside through SelectedInvoke and ThemeChangedInvoke.
 */
using AnalyseToolWpf.Pages.MainPage;

using MaterialDesignThemes.Wpf;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace AnalyseToolWpf.DataObjects;

public class  PageData:INotifyPropertyChanged
{
    public event EventHandler? SelectedEvent;
    public event EventHandler<BaseTheme>? ThemeChanged;

    /// <summary>
    /// The null-conditional call makes this a no-op when nothing has subscribed, and it always
    /// passes EventArgs.Empty as the event data.
    /// </summary>
    public void SelectedInvoke() =>this.SelectedEvent?.Invoke(this, EventArgs.Empty);
    public void ThemeChangedInvoke(BaseTheme theme) => this.ThemeChanged?.Invoke(this, theme);
    public string Name { get; set; }
    private  string? _displayName;
    public string? DisplayName
    {
        get =>  _displayName;
        // Raises PropertyChanged directly instead of going through OnPropertyChanged, but a bound
        // view is notified the same way.
        set{ _displayName = value;

            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
        }
    }

    public string? DisplayNameLocalizedPath { get; set; }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private  Nullable<PackIconKind> _menuItemIcon;

    public  Nullable<PackIconKind> MenuItemIcon
    {
        get { return _menuItemIcon; }
        set { _menuItemIcon = value; }
    }

    

    public string? MenuItemText { get; set; }= null;

    private object?  _pageTag;
    public object PageTag
    {
        get
        {
            return _pageTag;
        }
        set
        {
            _pageTag = value;
            OnPropertyChanged(nameof(PageTag));
        }

    }

    /// <summary>
    /// Derived from MenuItemIcon: a null icon gives Collapsed, and any PackIconKind value gives
    /// Visible.
    /// </summary>
    public Visibility IsMenuIconShow => MenuItemIcon.HasValue ? Visibility.Visible : Visibility.Collapsed;
    /// <summary>
    /// Only null collapses the text, so any non-null string, including an empty one, keeps it
    /// Visible.
    /// </summary>
    public Visibility IsMenuTextShow => MenuItemText == null ? Visibility.Collapsed : Visibility.Visible;
    public Visibility IsMenuContentShow => MenuItemContent == null ? Visibility.Collapsed : Visibility.Visible;
    public DependencyObject? MenuItemContent { get; set; }= null;
    public DependencyObject? PageContent { get; set; }= null;

    private Visibility _chipVisibility = Visibility.Collapsed;

    public Visibility ChipVisibility
    {
        get => _chipVisibility;
        set
        {
            _chipVisibility = value;
            this.OnPropertyChanged(nameof(ChipVisibility));
        }
    }

    private double _contentOpacity = 1;

    public double ContentOpacity
    {
        get => _contentOpacity;
        set
        {
            _contentOpacity = value;
            OnPropertyChanged(nameof(ContentOpacity));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        // Copies the delegate into a local first, so a handler removed between the null check and
        // the call cannot cause a null dereference.
        PropertyChangedEventHandler? handler = this.PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    private bool _isWorkingOn = false;
    public bool IsWorkingOn
    {
        get => _isWorkingOn; 
        set { _isWorkingOn = value; OnPropertyChanged(nameof(IsWorkingOn));}
    }

    private PageViewType  _pageView = PageViewType.Default;
    public PageViewType PageView
    {
        get => _pageView;
        set
        {
            _pageView = value;
            OnPropertyChanged(nameof(PageView));
        }
    }

    /// <summary>
    /// Starts disabled, while EnabledExternalMultiView below starts enabled.
    /// </summary>
    private bool _enabledExternalPage = false;

    public bool EnabledExternalPage
    {
        get => _enabledExternalPage;
        set {
            _enabledExternalPage = value;
            OnPropertyChanged(nameof(this.EnabledExternalPage));
        }
    }

    private bool _enabledExternalMultiView = true;

    public bool EnabledExternalMultiView
    {
        get => _enabledExternalMultiView;
        set
        {
            _enabledExternalMultiView = value;
            OnPropertyChanged(nameof(this.EnabledExternalMultiView));
        }
    }

    /// <summary>
    /// Nullable, so a bound control can hold a third, indeterminate state besides true and false.
    /// It starts as false.
    /// </summary>
    private bool? _selected = false;

    public bool? Selected
    {
        get => _selected;
        set { _selected = value; OnPropertyChanged(nameof(Selected));}
    }


    public void PageOnClicked()
    {
    }


    /// <summary>
    /// Stays -1 until code in this assembly assigns a position.
    /// </summary>
    private int _pageIndex = -1;
    public int PageIndex
    {
        get => _pageIndex;
        internal set { _pageIndex = value; OnPropertyChanged(nameof(PageIndex)); }
    }
    private PageSelectorType _pageSelectorType;


    
    public PageSelectorType PageSelectorType
    {
        get => _pageSelectorType;
        internal set { _pageSelectorType = value; OnPropertyChanged(nameof(PageSelectorType)); }
    }

    public void SetContentDataContext(object dataContext)
    {
        // When PageContent is null or is not a FrameworkElement, the call silently does nothing.
        if (this.PageContent is FrameworkElement f)
            f.DataContext = dataContext;
    }
    public object ContentDataContext
    {
        get
        {
            // Returns null when PageContent is null or is not a FrameworkElement, and a set in
            // that case is dropped.
            if (this.PageContent is FrameworkElement f)
                return f.DataContext;
            else
                return null;
        }
        set
        {
            if (this.PageContent is FrameworkElement f)
                f.DataContext = value; 
        }
    }
}
