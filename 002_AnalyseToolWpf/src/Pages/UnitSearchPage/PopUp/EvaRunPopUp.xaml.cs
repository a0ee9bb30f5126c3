using System.Windows.Controls;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    /// <summary>
    /// Interaction logic for EvaRunPopUp.xaml
    /// </summary>
    public partial class EvaRunPopUp : UserControl
    {
        public EvaRunPopUp()
        {
            // Only loads the XAML layout; no data is set here.
            InitializeComponent();
        }
    }
}
