/*
 * Code-behind that passes its work to the view model held in DataContext: it initialises the view
 * model's context on load and forwards order page arguments that arrive as tab tags.
 */
using System.Windows;
using System.Windows.Controls;
using AnalyseToolWpf.ViewModels.Pages;
using AnalyseToolPluginContracts;

namespace AnalyseToolWpf.Pages
{
    public partial class OrderInfoPage : UserControl
    {
        public OrderInfoPage()
        {
            InitializeComponent();
            // Loaded can fire again whenever the control re-enters the visual tree, so InitContext
            // may run more than once.
            Loaded += (s, a) =>
            {
                CurrentViewModel.InitContext();
            };
        }

        /// <summary>
        /// アイテムページから受け取った時に色々する必要があるとき
        /// </summary>
        /// <param name="tag">タブヘッダ識別用の引数</param>
        public void SetPageTab(object tag)
        {
            // Tags of any other type are ignored without error.
            if (tag is OrderPageArgContext pageArg)
            {
                CurrentViewModel.TagSet(pageArg);
            }
        }

        /// <summary>
        /// Re-read on each access, so it follows DataContext changes; the as cast yields null when
        /// DataContext holds another type.
        /// </summary>
        private OrderInfoPageViewModel CurrentViewModel => DataContext as OrderInfoPageViewModel;

    }

}
