namespace AnalyseToolWpf.Services;

using AnalyseToolWpf.Models;
using System;

/// <summary>
/// Centralized helper class for managing internal popups across the application.
/// Provides static events and methods to show, close, and extend popups in a global view.
/// </summary>
public static class PopUpHostHelper
{
    /// <summary>
    /// Event raised when a popup should be displayed.
    /// Subscribers can handle this event to show a popup with the provided configuration.
    /// </summary>
    public static event EventHandler<InternalPopUp> ShowPopUpEvent;

    /// <summary>
    /// Event raised when a popup should be closed.
    /// Subscribers can handle this event to close any currently open popups.
    /// </summary>
    public static event EventHandler ClosePopUpEvent;

    /// <summary>
    /// Event raised when a popup should extend its "view" (i.e., full screen covering everything).
    /// Subscribers can handle this event to expand the popup appropriately.
    /// </summary>
    public static event EventHandler ExtendPopUpViewEvent;

    /// <summary>
    /// Raises the <see cref="ShowPopUpEvent"/> with the specified popup configuration.
    /// </summary>
    /// <param name="popUp">The <see cref="InternalPopUp"/> instance containing the popup configuration and content.</param>
    /// <param name="sender">Optional sender object; defaults to null.</param>
    public static void ShowPopUp(InternalPopUp popUp, object sender = null)
    {
        // With no subscriber nothing happens. Handlers run synchronously in subscription order,
        // and an exception stops later handlers and reaches the caller. Static events keep their
        // subscribers referenced until they unsubscribe.
        ShowPopUpEvent?.Invoke(sender, popUp);
    }

    /// <summary>
    /// Raises the <see cref="ClosePopUpEvent"/> to close any currently open popups.
    /// </summary>
    /// <param name="sender">Optional sender object; defaults to null.</param>
    public static void ClosePopUp(object sender = null)
    {
        // No popup is passed, so every subscriber receives the close request.
        ClosePopUpEvent?.Invoke(sender, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the <see cref="ExtendPopUpViewEvent"/> to make the popup expand its "view" (full screen coverage).
    /// </summary>
    /// <param name="sender">Optional sender object; defaults to null.</param>
    public static void ExtendPopUpView(object sender = null)
    {
        // No popup is passed either. Each subscriber decides what to expand.
        ExtendPopUpViewEvent?.Invoke(sender, EventArgs.Empty);
    }
}
