namespace AnalyseToolWpf.Services;

using AnalyseToolWpf.PopUps;
using System;

/// <summary>
/// Global helper for displaying and closing internal popups.
/// </summary>
public static class InternalPopUpHelper
{
    /// <summary>
    /// Occurs when a popup should be displayed.
    /// </summary>
    public static event EventHandler<InternalPopUpArgs> OnShowPopUpInvoke;

    /// <summary>
    /// Shows a popup with the specified arguments.
    /// </summary>
    public static void ShowPopUp(InternalPopUpArgs args, object sender = null)
    {
        // With no subscriber nothing happens. Handlers run synchronously on the caller's thread,
        // and these events are separate from PopUpHostHelper's.
        OnShowPopUpInvoke?.Invoke(sender, args);
    }

    /// <summary>
    /// Occurs when the current popup should be closed.
    /// </summary>
    public static event EventHandler OnClosePopUpInvoke;

    /// <summary>
    /// Closes the currently displayed popup.
    /// </summary>
    public static void ClosePopUp(object sender = null)
    {
        // Subscribers decide which popup closes, since no popup is passed.
        OnClosePopUpInvoke?.Invoke(sender, EventArgs.Empty);
    }
}
