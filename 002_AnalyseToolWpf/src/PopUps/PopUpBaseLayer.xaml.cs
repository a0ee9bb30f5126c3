using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AnalyseToolWpf.PopUps;

/// <summary>
/// The in-window popup: a backdrop over the page and the popup's content, framed with its title,
/// close and "open in own window" buttons unless the content is custom (CustomContent brings its
/// own frame).
/// </summary>
public partial class PopUpBaseLayer : UserControl
{
    private readonly InternalPopUpArgs _args;

    public event EventHandler? PopUpCloseInvoke;
    public event EventHandler? PopUpOpenExternalInvoke;

    public PopUpBaseLayer(InternalPopUpArgs args)
    {
        InitializeComponent();
        _args = args;
        DataContext = args;
        ContentHost.Content = args.CustomContentSet ? args.CustomContent : args.Content;
        HeaderPanel.Visibility = args.CustomContentSet ? Visibility.Collapsed : Visibility.Visible;
        CloseButton.Visibility = args.IsClosable ? Visibility.Visible : Visibility.Collapsed;
        ExternalButton.Visibility = args.ExternalModeEnabled ? Visibility.Visible : Visibility.Collapsed;
        if (args.BackDropEnabled) BackDrop.Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
    }

    private void BackDrop_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (_args.CloseOnBackDropClick && _args.IsClosable) PopUpCloseInvoke?.Invoke(this, EventArgs.Empty);
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e) => PopUpCloseInvoke?.Invoke(this, EventArgs.Empty);

    /// <summary>The content leaves this layer first, so the external window can take it.</summary>
    private void ExternalButton_OnClick(object sender, RoutedEventArgs e)
    {
        ContentHost.Content = null;
        PopUpOpenExternalInvoke?.Invoke(this, EventArgs.Empty);
    }
}
