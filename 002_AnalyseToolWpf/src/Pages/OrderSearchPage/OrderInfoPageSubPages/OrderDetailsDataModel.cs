/*
 * Builds a display model for one order from an OrderInfo header and its list of OrderStep records.
 * The constructor copies identity fields, formats each nullable timestamp as "yyyy.MM.dd
 * HH:mm:ss", and derives the quantity figures from the header counters with nullable arithmetic.
 * FailQty is the only figure summed from the steps. The steps also become one
 * OrderStationViewModel row each, in list order. The computed properties IsLocked, IsTerminated
 * and AddedQtyText read values the constructor has already set.
 */
using System.Linq;
using AnalyseToolQueryExtension.Objects;
using System.Collections.Generic;

namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages;

public class OrderDetailsDataModel
{
	public string Order { get; set; }
	public string OrderId { get; set; }
	public string OrderType { get; set; }
	public string Material { get; set; }
	public string MaterialVersion { get; set; }
	public string MaterialType { get; set; }
	public string MaterialGroup { get; set; }

	public string Created { get; set; }
	public string Updated { get; set; }
	public string Terminated { get; set; }
	public string TargetStart { get; set; }
	public string TargetEnd { get; set; }
	public string ActualStart { get; set; }
	public string ActualEnd { get; set; }
	public string HistoryUpdated { get; set; }

	public int InitialQty { get; set; }
	public int CurrentQty { get; set; }
	public int LeftQty { get; set; }
	public int InProcessQty { get; set; }
	public int PassQty { get; set; }
	public int FailQty { get; set; }
	public int ScrapQty { get; set; }

	public int AddedQty { get; set; }

	/// <summary>
	/// AddedQty 3 gives "+ 3"; zero or a negative value gives an empty string, so no sign is shown.
	/// </summary>
	public string AddedQtyText
	{
		get => this.AddedQty > 0 ? $"+ {this.AddedQty}" : string.Empty;
	}

	public int DeletedCount { get; set; }

	public int TotalQty { get; set; }
	public int InventoryQty { get; set; }

	public string LockComment { get; set; }
	public bool IsLocked => !string.IsNullOrEmpty(this.LockComment);
	public bool IsTerminated => !string.IsNullOrEmpty(this.Terminated);

	public List<OrderStationViewModel> Stations { get; set; }

	public OrderDetailsDataModel(OrderInfo orderInfo, List<OrderStep> steps)
	{
		// A null header leaves every string and the Stations list null and every count at 0.
		if (orderInfo == null) return;

		Order = orderInfo.Job;
		OrderType = orderInfo.JobType;
		OrderId = orderInfo.OrderNumber;
		Material = orderInfo.Material;
		MaterialGroup = orderInfo.MaterialGroup;
		MaterialType = orderInfo.MaterialType;
		MaterialVersion = orderInfo.MaterialVersion;

		// A null timestamp stays null through ?. instead of being formatted, so IsTerminated is
		// false when Terminated has no value.
		TargetStart = orderInfo.TargetStart?.ToString("yyyy.MM.dd HH:mm:ss");
		TargetEnd = orderInfo.TargetEnd?.ToString("yyyy.MM.dd HH:mm:ss");
		ActualStart = orderInfo.ProcessStart?.ToString("yyyy.MM.dd HH:mm:ss");
		ActualEnd = orderInfo.ProcessEnd?.ToString("yyyy.MM.dd HH:mm:ss");
		Created = orderInfo.Created?.ToString("yyyy.MM.dd HH:mm:ss");
		Updated = orderInfo.Updated?.ToString("yyyy.MM.dd HH:mm:ss");
		HistoryUpdated = orderInfo.HistoryUpdated?.ToString("yyyy.MM.dd HH:mm:ss");
		Terminated = orderInfo.Terminated?.ToString("yyyy.MM.dd HH:mm:ss");

		// A nullable operand that is null makes the whole expression null, and ?? then yields 0.
		// With total 100 and started null, LeftQty is 0, not 100.
		InitialQty = orderInfo.QtyTotal ?? 0;
		CurrentQty = orderInfo.QtyStarted ?? 0;
		LeftQty = (orderInfo.QtyTotal - orderInfo.QtyStarted) ?? 0;
		// Started 60 + received 5 - removed 2 - yield total 50 - loss 3 gives 10 units in process.
		InProcessQty = (orderInfo.QtyStarted + orderInfo.QtyReceived - orderInfo.QtyRemoved - orderInfo.QtyYieldTotal - orderInfo.QtyLoss) ?? 0;
		PassQty = orderInfo.QtyYieldTotal ?? 0;
		// The fail figure is summed over the steps, with each null QtyFail counted as 0, rather
		// than read from the header.
		FailQty = steps.Sum(step => step.QtyFail ?? 0);
		ScrapQty = orderInfo.QtyLoss ?? 0;
		AddedQty = (orderInfo.QtyReceived - orderInfo.QtyRemoved) ?? 0;
		InventoryQty = (orderInfo.QtyStarted + orderInfo.QtyReceived - orderInfo.QtyRemoved + orderInfo.QtyYield - orderInfo.QtyYieldTotal) ?? 0;
		DeletedCount = (orderInfo.QtyRemoved ?? 0);
		TotalQty = (orderInfo.QtyTotal + orderInfo.QtyReceived - orderInfo.QtyRemoved) ?? 0;

		LockComment = orderInfo.LockInfo?.Comment;

		this.Stations = steps.Select(step => new OrderStationViewModel(step)).ToList();
	}
}
