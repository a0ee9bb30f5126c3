/*
 * A WPF pop-up that shows one test run. The constructor starts an async load that runs three
 * queries keyed by unit id, run key and run sequence, and logs each query's name and time to the
 * debug terminal. While it loads, a loading overlay is shown; once all results are in, a view
 * model built from them becomes the data context. The other handlers copy a text box's or grid
 * cell's text to the clipboard with a snackbar notice, or open an order pop-up for the order box's
 * text.
 */
namespace AnalyseToolWpf.PopUps;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using Services;
using ViewModels;

public partial class EvaRunPopUp
{
    public EvaRunPopUp(EvaInfo evaInfo)
    {
        InitializeComponent();
        // InitContent is async void, so the constructor returns before any data arrives, and the
        // loading overlay covers the wait.
        InitContent(evaInfo);
    }

    public async void InitContent(EvaInfo evaInfo)
    {
        this.Dispatcher.Invoke(() =>
        {
            LoadingScreen.Visibility = Visibility.Visible;
        });

        // Each query is awaited before the next one starts, so the three run one after another.
        var etr = await new Query().GetEvaTestRunInfo(evaInfo.UnitId, evaInfo.RunKey, evaInfo.RunSeq);
        DebugTerminal.Send($"Query : {etr.Name} | Time : {etr.GetMs}ms");
        
        var gti = await new Query().GetEvaGlobalTextInfo(evaInfo.UnitId, evaInfo.RunKey, evaInfo.RunSeq);
        DebugTerminal.Send($"Query : {gti.Name} | Time : {gti.GetMs}ms");
        
        var tit = await new Query().GetEvaTestInfoText(evaInfo.UnitId, evaInfo.RunKey, evaInfo.RunSeq);
        DebugTerminal.Send("Query", $"{tit.Name} | Time : {tit.GetMs}ms");
        
        // Each test info text row gets its own view model, and the data context is set only after
        // all three queries finish.
        this.DataContext = new EvaRunPopUpViewModel(evaInfo, etr.Values, gti.Value, tit.Values.Select(x => new EvaTestInfoTextViewModel(x)).ToList());
        this.Dispatcher.Invoke(() =>
        {
            LoadingScreen.Visibility = Visibility.Collapsed;
        });
    }
    private void CopyBox(object sender, MouseButtonEventArgs e)
    {
        var tb = sender as System.Windows.Controls.TextBox;
        if (tb != null)
        {
            this.Dispatcher.Invoke(() =>
            {
                Clipboard.SetText(tb.Text);
                Console.WriteLine($@"Copied: {tb.Text}");
                if(!String.IsNullOrEmpty(tb.Text))
                    StaticSettings.InvokeSnackBar($"Vágólapra másolva : {tb.Text}");
            });
        }
        
    }

    private void OrderInfoButton_OnClick(object sender, RoutedEventArgs e)
    {
        string ord = String.Empty;
        this.Dispatcher.Invoke(() =>
        {
            ord = OrderBox.Text;
        });
        // An empty order box opens nothing.
        if (!String.IsNullOrEmpty(ord))
             InternalPopUpHelper.ShowPopUp(new InternalPopUpArgs()
             {
                 Content = new OrderPopUp(ord),
                 VerticalContentAlignment = VerticalAlignment.Stretch,
                 HorizontalContentAlignment = HorizontalAlignment.Stretch,
             }, null);
    }

    private void EvaRunDataGrid_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        DependencyObject dep = (DependencyObject)e.OriginalSource;

        // This walks up from the clicked element to its cell. A Run inside a TextBlock is not a
        // Visual, so its logical parent is used, and visual parents are used from then on.
        while (dep != null && !(dep is System.Windows.Controls.DataGridCell))
            dep = dep is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(dep) : System.Windows.LogicalTreeHelper.GetParent(dep);
        
        if (dep is not System.Windows.Controls.DataGridCell cell) return;
        // Only cells whose content is a TextBlock are copied. Any other cell content returns
        // without touching the clipboard.
        if(cell.Content is not System.Windows.Controls.TextBlock tb) return;
        var cellText = tb.Text;
                        
        Clipboard.SetText(cellText);
        Console.WriteLine($@"Copied: {cellText}");        
        if(!String.IsNullOrEmpty(cellText))
            StaticSettings.InvokeSnackBar($"Vágólapra másolva : {cellText}");
    }
}
