/*
 * Turns an OrderInfo query record into display-ready values: quantities with null counts mostly
 * treated as zero, an Fpy percentage, formatted timestamps, and a location and status category.
 * The constructor computes the stored fields once. The string properties are recomputed from those
 * fields on every read, so changing a field later also changes its derived string. The source
 * record stays reachable through OrderInfo.
 */
using AnalyseToolQueryExtension.Objects;
using System;

namespace AnalyseToolWpf.Pages.OrderInfoPageSubPages;

public class OrderInfoViewModel
{
    public string Order { get; set; }
    public string OrderType { get; set; }
    public string OrderNumber { get; set; }
    public string Material { get; set; }
    public string MaterialType { get; set; }
    public string MaterialGroup { get; set; }
    public string MaterialVersion { get; set; }
    public int CurrentQty { get; set; }
    public int InitialQty { get; set; }
    public int InitialTotalQty { get; set; }
    /// <summary>
    /// The total appears in parentheses only when it differs from the initial count. For example,
    /// 100 and 102 give "100 (102)", while 100 and 100 give "100".
    /// </summary>
    public string InitialQtyString => InitialQty != InitialTotalQty ? $"{InitialQty} ({InitialTotalQty})" : $"{InitialQty}";
    public int StartedQty { get; set; }
    public int StartedTotalQty { get; set; }
    public int InProcessQty { get; set; }
    public string QtyMix => $"{StartedQty} / {InitialQtyString}";
    public double Fpy { get; set; }
    public string FpyString => $"{Fpy:F2}%";
    public string Created { get; set; }
    /// <summary>
    /// Splitting at each space puts the date and the time on separate lines. A null Created gives
    /// an empty string.
    /// </summary>
    public string CreatedSplit => string.Join(Environment.NewLine, Created?.Split(' ') ?? Array.Empty<string>());
    public string Updated { get; set; }
    public string UpdatedSplit => string.Join(Environment.NewLine, Updated?.Split(' ') ?? Array.Empty<string>());
    public string Terminated { get; set; }
    public string TerminatedSplit => string.Join(Environment.NewLine, Terminated?.Split(' ') ?? Array.Empty<string>());
    public string ProcessStart { get; set; }
    public string ProcessStartSplit => string.Join(Environment.NewLine, ProcessStart?.Split(' ') ?? Array.Empty<string>());
    public string ProcessEnd { get; set; }
    public string ProcessEndSplit => string.Join(Environment.NewLine, ProcessEnd?.Split(' ') ?? Array.Empty<string>());
    public OrderInfoLocationType LocationType { get; set; }
    public OrderInfoStatusType StatusType { get; set; }
    public OrderInfo OrderInfo { get; set; }
    
    public OrderInfoViewModel(OrderInfo orderInfo)
    {
        Order = orderInfo.Job;
        OrderType = orderInfo.JobType;
        OrderNumber = orderInfo.OrderNumber;
        Material = orderInfo.Material;
        MaterialType = orderInfo.MaterialType;
        MaterialGroup = orderInfo.MaterialGroup;
        MaterialVersion = orderInfo.MaterialVersion;
        InitialQty = orderInfo.QtyTotal ?? 0;
        InitialTotalQty = (orderInfo.QtyTotal ?? 0) + (orderInfo.QtyReceived ?? 0) - (orderInfo.QtyRemoved ?? 0);
        // Lifted nullable arithmetic makes the whole sum null, and so 0, if any one of the five
        // counts is null. The neighbouring lines instead zero each term separately. Example:
        // started 50, received 5, removed 3, yield 40, loss 2 gives 10.
        InProcessQty = (((orderInfo.QtyStarted + orderInfo.QtyReceived) - orderInfo.QtyRemoved) - orderInfo.QtyYieldTotal - orderInfo.QtyLoss) ?? 0;
        StartedTotalQty = (orderInfo.QtyStarted ?? 0) + (orderInfo.QtyReceived ?? 0) - (orderInfo.QtyRemoved ?? 0);
        StartedQty = orderInfo.QtyStarted ?? 0;
        // Later checks override earlier ones, so IsHistory wins over Terminated, which wins over
        // Online.
        LocationType = OrderInfoLocationType.Online;
        if (orderInfo.Terminated != null)
            LocationType = OrderInfoLocationType.Terminated;
        if (orderInfo.IsHistory)
            LocationType = OrderInfoLocationType.History;
        // A null total, received or removed count counts as 0. Example: total 100, received 5,
        // removed 3 gives 102.
        CurrentQty = (orderInfo.QtyTotal ?? 0) + (orderInfo.QtyReceived ?? 0) - (orderInfo.QtyRemoved ?? 0);
        // Gives the share of CurrentQty not lost. A CurrentQty of zero or below yields 0 and
        // avoids division by zero. Example: 102 current with loss 2 gives about 98.04, which
        // FpyString shows as "98.04%".
        Fpy = CurrentQty > 0 ? ((double)(CurrentQty - (orderInfo.QtyLoss ?? 0)) / CurrentQty) * 100 : 0;
        // The space in this format is what the Split properties break on.
        Created = orderInfo.Created?.ToString("yyyy.MM.dd HH:mm:ss");
        Updated = orderInfo.Updated?.ToString("yyyy.MM.dd HH:mm:ss");
        Terminated = orderInfo.Terminated?.ToString("yyyy.MM.dd HH:mm:ss");
        ProcessStart = orderInfo.ProcessStart?.ToString("yyyy.MM.dd HH:mm:ss");
        ProcessEnd = orderInfo.ProcessEnd?.ToString("yyyy.MM.dd HH:mm:ss");
        // Each later check overrides the earlier ones, so Locked beats Finished, Finished beats
        // Started, and Started beats None. Finished does not need ProcessStart, so 0 started
        // against 0 initial counts as Finished. A LockId of "0" counts as unlocked.
        StatusType = OrderInfoStatusType.None;
        if (ProcessStart != null)
            StatusType = OrderInfoStatusType.Started;
        if (StartedQty >= InitialQty)
            StatusType = OrderInfoStatusType.Finished;
        if (!string.IsNullOrEmpty(orderInfo.LockId) && orderInfo.LockId != "0")
            StatusType = OrderInfoStatusType.Locked;
        OrderInfo = orderInfo;
    }
    
    /// <summary>
    /// Leaves every property at its default and computes nothing.
    /// </summary>
    public OrderInfoViewModel() {}
}
