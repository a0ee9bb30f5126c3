/*
 * Turns one OrderStep into a grid row of step identity, work center and counts. Null counts become
 * 0, and optional steps get a yellow row header.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Services;
using AnalyseToolWpf.ViewModels;
using System.Windows.Media;

namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages;

public class OrderStationViewModel
{
	public int StepIndex { get; set; }
	public string StepName { get; set; }
	public string StepId { get; set; }
	public string WorkCenter { get; set; }
	public int StartedCount { get; set; }
	public int FinishedCount { get; set; }

	public int PassTotal { get; set; }
	public int FailTotal { get; set; }
	public int ScrapTotal { get; set; }

	public bool IsFirst { get; set; }
	public bool IsLast { get; set; }
	public bool IsVirtual { get; set; }

	/// <summary>
	/// Rows for steps that are not optional keep a transparent header, so only optional steps are
	/// highlighted.
	/// </summary>
	public Brush RowHeaderBrush => this.IsVirtual ? StatusColorHelper.YellowStatus : Brushes.Transparent;

	public OrderStationViewModel(OrderStep step)
	{
		this.StepIndex = step.StepIndex ?? 0;
		this.StepId = step.StepId;
		this.StepName = step.StepName;
		this.WorkCenter = step.Equipment;

		// FinishedCount comes from QtyYieldTotal and PassTotal from QtyYield, so the two can
		// differ for the same step.
		this.FinishedCount = step.QtyYieldTotal ?? 0;
		this.StartedCount = step.QtyStartTotal ?? 0;
		this.IsVirtual = step.IsOptionalStep;

		this.PassTotal = step.QtyYield ?? 0;
		this.FailTotal = step.QtyFail ?? 0;
		this.ScrapTotal = step.QtyLoss ?? 0;
	}
}
