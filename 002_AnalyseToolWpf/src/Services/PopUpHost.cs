namespace AnalyseToolWpf.Services;

using AnalyseToolWpf.Models;
using AnalyseToolWpf.PopUps;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

/// <summary>
/// Hosts a per-page popup window overlay that tracks its owner Window bounds.
/// It is a non modal popup window, multiple instances can exist at a given time
/// Each page using it should have its own instance
/// </summary>
public sealed class PopUpHost : IDisposable
{
    private readonly Window _owner;
    private readonly PopUpWindow _popUpWindow;
    private readonly InternalPopUp _cfg;
    /// <summary>
    /// The timer runs at most one bounds update per 33 ms tick, about 30 per second, however fast
    /// owner events arrive.
    /// </summary>
    private readonly DispatcherTimer _resizeTimer;
    private bool _updateQueued;

    /// <summary>
    /// NaN and -1 mark the popup as never placed, so the first UpdateBounds always applies.
    /// </summary>
    private double _lastX = double.NaN;
    private double _lastY = double.NaN;

    private double _lastW = -1;
    private double _lastH = -1;

    /// <summary>
    /// Creates a new PopUpHost bound to the specified owner window and popup configuration.
    /// </summary>
    /// <param name="owner">Owner window that hosts the popup.</param>
    /// <param name="config">Popup configuration.</param>
    public PopUpHost(Window owner, InternalPopUp config)
    {
        _owner = owner ?? throw new ArgumentNullException(nameof(owner));
        _cfg = config ?? throw new ArgumentNullException(nameof(config));

        _popUpWindow = new PopUpWindow
        {
            Owner = _owner,
            DataContext = _cfg
        };

        _popUpWindow.SetContent(_cfg.Content);

        _resizeTimer = new DispatcherTimer(DispatcherPriority.Background)
        {
            Interval = TimeSpan.FromMilliseconds(33)
        };
        
        // Each tick applies one queued update. A tick with nothing queued stops the timer, so it
        // only runs while the owner keeps changing.
        _resizeTimer.Tick += (_, __) =>
        {
            if (_updateQueued)
            {
                _updateQueued = false;
                UpdateBounds();
            }
            else
            {
                _resizeTimer.Stop();
            }
        };

        // The owner holds these handlers, and so this host, until Dispose.
        HookOwner();
    }

    /// <summary>
    /// Gets the current popup configuration.
    /// </summary>
    public InternalPopUp Config => _cfg;

    /// <summary>
    /// Shows the popup and aligns it to the owner window.
    /// </summary>
    public void Show()
    {
        // IsOpen is set before any deferred show, so a repeated Show while one is pending queues
        // nothing more.
        if (_cfg.IsOpen) return;
        _cfg.IsOpen = true;

        if (!IsOwnerReady())
        {
            // When the owner is not ready, placement waits for the dispatcher so the content can
            // get a size first.
            _owner.Dispatcher.BeginInvoke(() =>
            {
                // A Hide that came before the dispatcher ran cancels the deferred show.
                if (!_cfg.IsOpen) return;
                UpdateBounds();
                _popUpWindow.Show();
            });
            return;
        }

        UpdateBounds();
        _popUpWindow.Show();
    }

    /// <summary>
    /// Determines whether the owner window and its content are in a usable state for layout calculations.
    /// </summary>
    /// <returns><c>true</c> if the owner window is ready for positioning and sizing; otherwise, <c>false</c>.</returns>
    private bool IsOwnerReady()
    {
        // Each check matches a case where UpdateBounds would return early or place the popup
        // wrongly.
        if (_owner.Content is not FrameworkElement content)
            return false;

        if (!_owner.IsLoaded)
            return false;

        if (content.ActualWidth <= 0 || content.ActualHeight <= 0)
            return false;

        if (_owner.WindowState == WindowState.Minimized)
            return false;

        return true;
    }

    /// <summary>
    /// Closes the popup.
    /// </summary>
    public void Hide()
    {
        if (!_cfg.IsOpen) return;
        _cfg.IsOpen = false;
        // The window is hidden rather than closed so Show can reuse it. After Dispose closes it,
        // WPF refuses to show it again.
        _popUpWindow.Hide();
    }

    /// <summary>
    /// Hides and releases the popup and detaches owner window event handlers.
    /// </summary>
    public void Dispose()
    {
        // Handlers are detached first so owner events no longer queue updates for a closed window.
        UnhookOwner();
        _popUpWindow.Close();
    }

    /// <summary>
    /// Hooks window events that can affect popup alignment.
    /// </summary>
    private void HookOwner()
    {
        _owner.LocationChanged += Owner_Changed;
        _owner.SizeChanged += Owner_Changed;
        _owner.StateChanged += Owner_StateChanged;

        // The first render is when the content first has a size.
        _owner.ContentRendered += Owner_Changed;
    }

    /// <summary>
    /// Unhooks window event handlers previously attached in HookOwner()
    /// </summary>
    private void UnhookOwner()
    {
        _owner.LocationChanged -= Owner_Changed;
        _owner.SizeChanged -= Owner_Changed;
        _owner.StateChanged -= Owner_StateChanged;

        _owner.ContentRendered -= Owner_Changed;
    }

    /// <summary>
    /// Handles owner window state transitions to ensure popup visibility matches window state.
    /// </summary>
    private void Owner_StateChanged(object sender, EventArgs e)
    {
        if (_owner.WindowState == WindowState.Minimized)
        {
            // IsOpen stays true here, so restoring the owner shows the popup again.
            _popUpWindow.Hide();
        }
        else
        {
            if (_cfg.IsOpen)
            {
                UpdateBounds();
                _popUpWindow.Show();
            }
        }
    }

    /// <summary>
    /// Queues a reposition when the owner window changes.
    /// </summary>
    private void Owner_Changed(object sender, EventArgs e)
    {
        // A closed popup ignores owner changes, and Show recomputes the bounds itself.
        if (!_cfg.IsOpen) return;
        _updateQueued = true;
        if (!_resizeTimer.IsEnabled) _resizeTimer.Start();
    }

    /// <summary>
    /// Recalculates popup bounds to match the owner window and configuration.
    /// </summary>
    private void UpdateBounds()
    {
        // Without sized content the popup keeps its previous bounds.
        if (_owner.Content is not FrameworkElement content) return;
        if (content.ActualWidth <= 0 || content.ActualHeight <= 0) return;

        // Compute owner position in device independent coordinates
        var dpi = VisualTreeHelper.GetDpi(_owner);
        var screenPos = content.PointToScreen(new Point(0, 0));
        // PointToScreen returns physical pixels, while Left and Top take device-independent units.
        // At 150% scaling, pixel 300 becomes 200.
        var ownerpPos = new Point(screenPos.X / dpi.DpiScaleX, screenPos.Y / dpi.DpiScaleY);

        // The visible rectangle where popup is allowed to exist
        var availW = Math.Max(0, content.ActualWidth - _cfg.Margin.Left - _cfg.Margin.Right);
        // Example: content 1000 x 600 with margins of 20 on every side gives 960 x 560. Max keeps
        // both values at zero or above.
        var availH = Math.Max(0, content.ActualHeight - _cfg.Margin.Top - _cfg.Margin.Bottom);

        // Track if width/height were explicitly user-specified
        var hasDesiredW = _cfg.DesiredWidth;
        var hasDesiredH = _cfg.DesiredHeight;

        // Measure actual content if no width/height was explicitly set
        var measuredContent = _popUpWindow.MeasureContent(new Size(availW, availH));

        // Stretch fills the available area. Otherwise DesiredWidth wins over the window's current
        // size, which wins over the measured content. After the first placement the window size is
        // set, so content is not measured again.
        var hStretch = _cfg.HorizontalAlignment == HorizontalAlignment.Stretch;
        var vStretch = _cfg.VerticalAlignment == VerticalAlignment.Stretch;

        // Determine width size
        var width = !hStretch
            ? (hasDesiredW ?? (!double.IsNaN(_popUpWindow.Width) && _popUpWindow.Width > 0
                ? _popUpWindow.Width
                : measuredContent.Width))
            : availW;

        // Determine height size
        var height = !vStretch
            ? (hasDesiredH ?? (!double.IsNaN(_popUpWindow.Height) && _popUpWindow.Height > 0
                ? _popUpWindow.Height
                : measuredContent.Height))
            : availH;

        // Clamp to legal/defined min and available sizes
        if (double.IsNaN(width) || width <= 0) width = Math.Max(_cfg.MinWidth, Math.Min(availW, 320));
        // When no usable size is found, height falls back to 180 and width to 320. Both are capped
        // by the available area but not taken below MinHeight or MinWidth.
        if (double.IsNaN(height) || height <= 0) height = Math.Max(_cfg.MinHeight, Math.Min(availH, 180));

        // The value is capped at the smaller of MaxWidth and availW, then raised to MinWidth, so
        // MinWidth wins. Example: width 1200, MaxWidth 800, availW 960 gives 800.
        width = Math.Max(_cfg.MinWidth, Math.Min(width, Math.Min(_cfg.MaxWidth, availW)));
        height = Math.Max(_cfg.MinHeight, Math.Min(height, Math.Min(_cfg.MaxHeight, availH)));

        // Left and Top alignment, and Stretch, keep just the margin offset.
        var popLeft = ownerpPos.X + _cfg.Margin.Left;
        var popTop = ownerpPos.Y + _cfg.Margin.Top;

        // Example: availW 960, width 400 and Margin.Left 20 with Center give X + 20 + 280.
        if (_cfg.HorizontalAlignment == HorizontalAlignment.Center)
            popLeft = ownerpPos.X + _cfg.Margin.Left + (availW - width) / 2.0;
        else if (_cfg.HorizontalAlignment == HorizontalAlignment.Right)
            popLeft = ownerpPos.X + _cfg.Margin.Left + (availW - width);

        if (_cfg.VerticalAlignment == VerticalAlignment.Center)
            popTop = ownerpPos.Y + _cfg.Margin.Top + (availH - height) / 2.0;
        else if (_cfg.VerticalAlignment == VerticalAlignment.Bottom)
            popTop = ownerpPos.Y + _cfg.Margin.Top + (availH - height);

        // Changes of half a unit or less are skipped, so rounding noise does not reset the window
        // bounds.
        bool moved = double.IsNaN(_lastX) || Math.Abs(popLeft - _lastX) > 0.5 || Math.Abs(popTop - _lastY) > 0.5;
        bool resized = _lastW < 0 || Math.Abs(width - _lastW) > 0.5 || Math.Abs(height - _lastH) > 0.5;
        if (!moved && !resized) return;

        _popUpWindow.Left = popLeft;
        _popUpWindow.Top = popTop;
        _popUpWindow.Width = width;
        _popUpWindow.Height = height;

        // These are recorded only after the bounds are applied.
        _lastX = popLeft; _lastY = popTop;
        _lastW = width; _lastH = height;
    }
}
