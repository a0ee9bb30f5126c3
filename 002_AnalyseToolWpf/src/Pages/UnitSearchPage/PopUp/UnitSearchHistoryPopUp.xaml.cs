/*
 * Code-behind for the history pop-up; it only loads its XAML.
 */
using System.Windows.Controls;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    public partial class UnitSearchHistoryPopUp : UserControl
    {
        public UnitSearchHistoryPopUp()
        {
            InitializeComponent();
        }

        
    }
}
