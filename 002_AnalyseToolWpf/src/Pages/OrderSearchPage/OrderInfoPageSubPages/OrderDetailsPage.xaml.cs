/*
 * Code-behind for the order details sub-page, which only loads its XAML-defined layout.
 */
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Pages.OrderSearchPage.PopUp;
using AnalyseToolWpf.Services;
using MdXaml;
using System.Windows;
using System.Windows.Controls;

namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages
{
    /// <summary>
    /// OrderDetailsPage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderDetailsPage : UserControl
    {
        public OrderDetailsPage()
        {
            // Builds the controls declared in the XAML, so named elements are only usable after
            // this call.
            InitializeComponent();
        }
    }
}
