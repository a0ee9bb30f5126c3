/*
 * Copies the fields of one OrderIntegration record into display properties, with the quantity
 * preformatted as text.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.ViewModels;
using System.Windows.Controls;
using System.Windows;
using AnalyseToolWpf.Services;

namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages;

public class OrderIntegrationViewModel
{
	public OrderIntegrationViewModel(OrderIntegration integration)
	{
		this.Order = integration.Job;
		this.Material = integration.Material;
		this.MaterialGroup = integration.MaterialGroup;
		this.MaterialType = integration.MaterialType;
		this.MaterialName = integration.MaterialName;
		this.Step = integration.ProcessStep;
		this.StepId = integration.ProcessStepId;
		// "N0" groups thousands and drops decimals under the current culture, for example 12345
		// becomes "12,345" in en-US.
		this.Qty = integration.Qty.ToString("N0");
	}

	public string Order { get; set; }
	public string Material { get; set; }
	public string MaterialGroup { get; set; }
	public string MaterialType { get; set; }
	public string MaterialName { get; set; }
	public string Step { get; set; }
	public string StepId { get; set; }

	public string Qty { get; set; }
}
