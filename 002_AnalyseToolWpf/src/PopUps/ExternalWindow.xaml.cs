using System;
using System.Windows;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.PopUps;

/// <summary>
/// A popup opened in its own window; it closes when its content calls PopUpHelper.ClosePopUp and
/// gives the content back when it closes.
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
        // Listens from the next dispatcher turn on, so the ClosePopUp that ShowPopUp calls right
        // after Show() does not close the window it has just opened.
        Dispatcher.InvokeAsync(() => PopUpHelper.ClosePopUpEvent += OnClosePopUp);
        Closed += (_, _) =>
        {
            PopUpHelper.ClosePopUpEvent -= OnClosePopUp;
            ContentHost.Content = null;
        };
    }

    private void OnClosePopUp(object? sender, EventArgs e) => Close();
}
