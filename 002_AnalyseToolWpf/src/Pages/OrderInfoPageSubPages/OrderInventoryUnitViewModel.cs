/*
 * Copies an OrderInventoryUnit record into display properties. Several source fields are stored
 * under different names, the lock comment is flattened, and timestamps become formatted strings.
 * IsActive is computed once in the constructor, so later changes to the source record do not
 * update it.
 */
using AnalyseToolQueryExtension.Objects;

namespace AnalyseToolWpf.Pages.OrderInfoPageSubPages;

public class OrderInventoryUnitViewModel
{
    public string UnitId { get; set; }
    public string UnitIdType { get; set; }
    public string StepNum { get; set; }
    public string Description { get; set; }
    public string Equipment { get; set; }
    public string InternalId { get; set; }
    public string UserMessage { get; set; }
    public string Lock { get; set; }

    public string Created { get; set; }
    public string Updated { get; set; }

    public bool IsActive { get; set; }

    public UnitResult Result { get; set; }
    
    public OrderInventoryUnitViewModel(OrderInventoryUnit data)
    {
        UnitId = data.UnitId;
        UnitIdType = data.UnitIdType;
        StepNum = data.ProcessStepId;
        Description = data.ProcessStep;
        Equipment = data.Equipment;
        InternalId = data.SubsetId;
        UserMessage = data.UserStringId;
        // A null LockInfo leaves Lock null.
        Lock = data.LockInfo?.Comment;
        Created = data.Created?.ToString("yyyy.MM.dd HH:mm:ss");
        Updated = data.Updated?.ToString("yyyy.MM.dd HH:mm:ss");
        
        // True as soon as any of the four counts is above zero. It is false only when all four are
        // zero or below.
        IsActive = 
            data.QtyFail > 0 ||
            data.QtyYield > 0 ||
            data.QtyLoss > 0 ||
            data.QtyCheckIn > 0;

        Result = data.Result;
    }
}
