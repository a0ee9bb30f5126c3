/*
 * Hosts one product-analysis entry of a unit. The popup creates its own view model and, once
 * loaded, starts Init with the unit id and entry index without awaiting it.
 */
using System.Windows;
using System.Windows.Controls;
using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using CodingSeb.Localization;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp;

/// <summary>
/// Interaction logic for ProdAnaPopUp.xaml
/// </summary>
public partial class ProdAnaPopUp
{
    public ProdAnaPopUp(string unitId, int index)
    {
        InitializeComponent();
        
        DataContext = new ProdAnaPopUpViewModel();
        Loaded += (_, _) =>
        {
            if (DataContext is not ProdAnaPopUpViewModel vm)
                return;
            _ = vm.Init(unitId, index);
        };
    }
}
