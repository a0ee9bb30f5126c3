using System.Windows;
using System.Windows.Controls;

namespace AnalyseToolWpf.Pages;

/// <summary>
/// Logica di interazione per CarrierInfoPage.xaml
/// </summary>
public partial class CarrierInfoPage : UserControl {
    /// <summary>
    /// Has no logic of its own, and its XAML holds only an empty Grid.
    /// </summary>
    public CarrierInfoPage() {
        InitializeComponent();
    }
}
