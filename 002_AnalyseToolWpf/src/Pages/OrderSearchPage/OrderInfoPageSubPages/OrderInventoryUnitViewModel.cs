/*
 * Turns one inventory unit record into display values for a grid row. All values are copied once
 * in the constructor, and later edits to these properties do not reach the source record.
 */
namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages;

using AnalyseToolQueryExtension.Objects;

public class OrderInventoryUnitViewModel
{
    public string? UnitId { get; set; }
    public string? UnitIdType { get; set; }
    public string? StepNum { get; set; }
    public string? Description { get; set; }
    public string? Equipment { get; set; }
    public string? InternalId { get; set; }
    public string? UserMessage { get; set; }
    public string? Lock { get; set; }
    public string? Created { get; set; }
    public string? Updated { get; set; }
    public bool IsActive { get; set; }
    public UnitResult? Result { get; set; }

    public OrderInventoryUnitViewModel(OrderInventoryUnit data)
    {
        UnitId = data.UnitId;
        UnitIdType = data.UnitIdType;
        StepNum = data.ProcessStepId;
        Description = data.ProcessStep;
        Equipment = data.Equipment;
        InternalId = data.SubsetId;
        UserMessage = data.UserStringId;
        // Null when the unit has no lock info, so the lock column stays empty.
        Lock = data.LockInfo?.Comment;
        // Dates are formatted once as text, like 2024.03.05 14:07:09, and a missing date stays
        // null.
        Created = data.Created?.ToString("yyyy.MM.dd HH:mm:ss");
        Updated = data.Updated?.ToString("yyyy.MM.dd HH:mm:ss");
        // True when any of the four quantities is above zero. It is false when all are zero, or
        // when none of them is positive.
        IsActive = data.QtyFail > 0 || data.QtyYield > 0 || data.QtyLoss > 0 || data.QtyCheckIn > 0;
        Result = data.Result;
    }
}
