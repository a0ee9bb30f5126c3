using System.Windows;

namespace AnalyseToolWpf.PopUps;

/// <summary>
/// A popup opened in its own window; the window gives the content back when it closes.
/// </summary>
public partial class ExternalWindow : Window
{
    public ExternalWindow(InternalPopUpArgs args)
    {
        InitializeComponent();
        args.IsExternal = true;
        DataContext = args;
        ContentHost.Content = args.Content ?? args.CustomContent;
        if (Application.Current?.MainWindow is { IsVisible: true } main && !ReferenceEquals(main, this)) Owner = main;
        Closed += (_, _) => ContentHost.Content = null;
    }
}
