/*
 * Maps one sub-unit record to grid row values. Dates become yyyy.MM.dd HH:mm:ss text for display,
 * or null when missing, and the raw dates are kept for date filtering.
 */
using System;
using System.Windows.Media;
using AnalyseToolQueryExtension.Objects;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp;

public class CarrierSubUnitViewModel
{
    public CarrierSubUnitViewModel()
    {
    }

    public CarrierSubUnitViewModel(CarrierSubUnitInfo subUnitInfo)
    {
        Position = subUnitInfo.Position;
        UnitId = subUnitInfo.UnitId;
        UnitIdType = subUnitInfo.UnitIdType;
        // Deleted is true exactly when a deletion date is present.
        Deleted = subUnitInfo.Deleted.HasValue;
        DeletedOn = subUnitInfo.Deleted?.ToString("yyyy.MM.dd HH:mm:ss");
        Created = subUnitInfo.Created?.ToString("yyyy.MM.dd HH:mm:ss");
        CreatedDate = subUnitInfo.Created;
        DeletedOnDate = subUnitInfo.Deleted;
    }

    public string Position { get; set; }
    public string UnitId { get; set; }
    public string UnitIdType { get; set; }
    public string Created { get; set; }
    public DateTime? CreatedDate { get; set; }
    public bool Deleted { get; set; }
    public string DeletedOn { get; set; }
    public DateTime? DeletedOnDate { get; set; }

    public bool IsTemporary { get; set; }

    /// <summary>
    /// Deleted rows get a red header and all others a transparent one. The mapping constructor
    /// leaves IsTemporary false.
    /// </summary>
    public Brush RowHeaderBrush => Deleted
        ? new SolidColorBrush(Colors.Red)
        : new SolidColorBrush(Colors.Transparent);
}
