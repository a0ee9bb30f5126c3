/*
 * Code-behind for the order history view; it only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace AnalyseToolWpf.Pages.OrderInfoPageSubPages;

public partial class OrderHistoryPage : UserControl
{
    public OrderHistoryPage()
    {
        InitializeComponent();
    }
}
