/*
 * Holds the settings a popup is shown with: backdrop behaviour, content alignment and padding,
 * size limits, title, content, and the options for a detached external window. Every writable
 * property stores its value in a backing field and then raises a change notification through the
 * base view model, so bound views refresh. No setter validates, clamps or compares values; each is
 * stored exactly as given. CustomContentSet is the one computed property and has no field of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace AnalyseToolWpf.PopUps;

/// <summary>
/// DataContext of PopUpBaseLayer and ExternalWindow
/// </summary>
public sealed class InternalPopUpArgs : DataObjects.ViewModelBase
{
    #region     Fields

    /// <summary>
    /// Defaults: a backdrop is shown and clicking it closes the popup; the content can be closed on
    /// its own.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private bool _backDropEnabled                                         = true;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private bool _closeOnBackDropClick                                      = true;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private bool _isClosable                                                 = true;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private VerticalAlignment   _verticalContentAlignment                      = VerticalAlignment.Center;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private HorizontalAlignment _horizontalContentAlignment                    = HorizontalAlignment.Center;
    /// <summary>
    /// A uniform padding of 1 on every side of the content border.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private Thickness            _popUpContentPadding                               = new (1);
    /// <summary>
    /// Padding for the detached window is uneven: left 3, top 35, right 3, bottom 5.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private Thickness            _externalWindowPadding                             = new (3, 35, 3, 5);
    /// <summary>
    /// Unlike the other fields, this one has no DebuggerBrowsable attribute, so the debugger still
    /// lists it.
    /// </summary>
    private object?               _customContent                                     = null;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private object?               _content                                           = null;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private object?               _contentTag                           = null;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private string                 _title                                = string.Empty;
    /// <summary>
    /// A minimum of 0 and a maximum of positive infinity match the WPF defaults for MinWidth and
    /// MaxWidth on a FrameworkElement, which means no size limit.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private double                 _minWidth     = 0;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private double                 _minHeight    = 0;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private double                 _maxWidth     = double.PositiveInfinity;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private double                 _maxHeight    = double.PositiveInfinity;
    /// <summary>
    /// Detaching is allowed by default, but the popup starts attached, with every external window
    /// button enabled.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private bool                   _externalModeEnabled             = true;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private bool                   _isExternal               = false;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private PopUpExternalWindowButtons _externalWindowButtons            = PopUpExternalWindowButtons.All;
    /// <summary>
    /// Starting size of the detached window, 600 wide by 400 high. It is kept separately from the
    /// Min and Max limits.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private double                 _externalWindowWidth      = 600;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private double                 _externalWindowHeight     = 400;
    #endregion

    #region     Properties

    public bool BackDropEnabled                             { get => _backDropEnabled; set    { _backDropEnabled                  = value; OnPropertyChanged(nameof(BackDropEnabled)); } }

    /// <summary>
    /// Stored independently of BackDropEnabled; this class does not switch it off when the backdrop
    /// is disabled.
    /// </summary>
    public bool CloseOnBackDropClick                        { get => _closeOnBackDropClick; set    { _closeOnBackDropClick                  = value; OnPropertyChanged(nameof(CloseOnBackDropClick)); } }

    /// <summary>
    /// Whether content is independently closable or not.
    /// </summary>
    public bool IsClosable                                  { get => _isClosable; set    { _isClosable                  = value; OnPropertyChanged(nameof(IsClosable)); } }

    /// <summary>
    /// Vertical alignment of the content in the content layer.
    /// </summary>
    public VerticalAlignment VerticalContentAlignment         { get => _verticalContentAlignment; set    { _verticalContentAlignment                  = value; OnPropertyChanged(nameof(VerticalContentAlignment)); } }

    /// <summary>
    /// Horizontal alignment of the content in the content layer.
    /// </summary>
    public HorizontalAlignment HorizontalContentAlignment       { get => _horizontalContentAlignment; set    { _horizontalContentAlignment                  = value; OnPropertyChanged(nameof(HorizontalContentAlignment)); } }

    /// <summary>
    /// Content (border) padding to encapsulate the content.
    /// </summary>
    public Thickness PopUpContentPadding                     { get => _popUpContentPadding; set    { _popUpContentPadding                  = value; OnPropertyChanged(nameof(PopUpContentPadding)); } }

    public Thickness ExternalWindowPadding                     { get => _externalWindowPadding; set    { _externalWindowPadding                  = value; OnPropertyChanged(nameof(ExternalWindowPadding)); } }

    /// <summary>
    /// Setting this raises a notification under the name CustomContent only.
    /// </summary>
    public object? CustomContent                           
    { 
        get => _customContent; 
        set 
        {
            _customContent                  = value; 
            OnPropertyChanged(nameof(CustomContent)); 
        } 
    } 

    /// <summary>
    /// Recomputed on every read: true exactly when CustomContent is non-null, e.g. false right
    /// after CustomContent is set to null.
    /// </summary>
    public bool CustomContentSet 
    {
        get => _customContent != null;
    }

    public object? Content                                     { get => _content; set    { _content                  = value; OnPropertyChanged(nameof(Content)); } }

    /// <summary>
    /// A second object slot stored alongside Content and notified the same way. Nothing in this
    /// class reads it.
    /// </summary>
    public object? ContentTag                                     { get => _contentTag; set    { _contentTag                  = value; OnPropertyChanged(nameof(ContentTag)); } }

    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    public string Title                                     { get => _title; set    { _title                  = value; OnPropertyChanged(nameof(Title)); } }

    /// <summary>
    /// The size setters do not check MinWidth against MaxWidth or MinHeight against MaxHeight, so
    /// inconsistent pairs are stored as given.
    /// </summary>
    public double MinWidth     { get => _minWidth; set    { _minWidth                  = value; OnPropertyChanged(nameof(MinWidth)); } }

    public double MinHeight    { get => _minHeight; set    { _minHeight                  = value; OnPropertyChanged(nameof(MinHeight)); } }

    public double MaxWidth     { get => _maxWidth; set    { _maxWidth                  = value; OnPropertyChanged(nameof(MaxWidth)); } }

    public double MaxHeight    { get => _maxHeight; set    { _maxHeight                  = value; OnPropertyChanged(nameof(MaxHeight)); } }

    /// <summary>
    /// Whether popup can be open in external window ("detached" window).
    /// </summary>
    public bool ExternalModeEnabled                          { get => _externalModeEnabled; set    { _externalModeEnabled                  = value; OnPropertyChanged(nameof(ExternalModeEnabled)); } }
    /// <summary>
    /// Tracks whether the popup is currently detached. It is kept apart from ExternalModeEnabled,
    /// and this class does not stop it being set true when that flag is false.
    /// </summary>
    public bool IsExternal                          { get => _isExternal; set    { _isExternal                  = value; OnPropertyChanged(nameof(IsExternal)); } }
    public PopUpExternalWindowButtons ExternalWindowButtons                      { get => _externalWindowButtons; set    { _externalWindowButtons                  = value; OnPropertyChanged(nameof(ExternalWindowButtons)); } }
    /// <summary>
    /// Stored without checks against MinWidth, MaxWidth, MinHeight or MaxHeight.
    /// </summary>
    public double ExternalWindowWidth         { get => _externalWindowWidth; set    { _externalWindowWidth                     = value; OnPropertyChanged(nameof(ExternalWindowWidth)); } }
    public double ExternalWindowHeight        { get => _externalWindowHeight; set    { _externalWindowHeight                    = value; OnPropertyChanged(nameof(ExternalWindowHeight)); } }

    #endregion
}
