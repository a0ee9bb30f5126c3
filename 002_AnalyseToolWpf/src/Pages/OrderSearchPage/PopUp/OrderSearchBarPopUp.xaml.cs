/*
 * A WPF popup control that passes its search box text to the view model: pressing Return runs a
 * search, every text edit triggers a refresh, and the box takes keyboard focus once loaded.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace AnalyseToolWpf.Pages.OrderSearchPage.PopUp;

/// <summary>
///     Interaktionslogik für OrderSearchBarPopUp.xaml
/// </summary>
public partial class OrderSearchBarPopUp : UserControl
{
    public OrderSearchBarPopUp(OrderSearchBarViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;

        // Focus is set on Loaded, once the control is shown, so typing goes straight into the box.
        Loaded += (_, _) => { SearchTextBox.Focus(); };
    }

    private OrderSearchBarViewModel CurrentContext => DataContext as OrderSearchBarViewModel;

    private void SearchTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Other keys are left unhandled and reach the box as usual.
        if (e.Key != Key.Return) return;

        var filterString = string.Empty;
        // Dispatcher.Invoke runs synchronously, so filterString holds the text before the call
        // below.
        Dispatcher.Invoke(() => { filterString = SearchTextBox.Text; });
        CurrentContext.InvokeSearch(filterString);
    }

    private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        var filterString = string.Empty;
        Dispatcher.Invoke(() => { filterString = SearchTextBox.Text; });
        CurrentContext.SrcRefresh(filterString);
    }
}
