/*
 * WPF code-behind for a user control that loads its XAML-defined content and exposes its data
 * context typed as the page view model.
 */
using System.Windows;
using System.Windows.Controls;
using MdXaml;
using Microsoft.Web.WebView2.Core;
using System.Windows.Threading;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Pages.UnitSearchPage
{
    public partial class UnitSearchPage : UserControl
    {
        /// <summary>
        /// Null when DataContext is unset or holds another type, because the as cast yields null
        /// instead of throwing.
        /// </summary>
        private UnitSearchPageViewModel CurrentModel => DataContext as UnitSearchPageViewModel;
        public UnitSearchPage()
        {
            InitializeComponent();
        }
    }
}
