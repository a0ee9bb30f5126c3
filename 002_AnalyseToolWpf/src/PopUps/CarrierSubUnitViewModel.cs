/*
 * Turns one sub-unit record into a grid row: both timestamps become "yyyy.MM.dd HH:mm:ss" text,
 * and a deleted row gets a red row header.
 */
using System.Windows.Media;

namespace AnalyseToolWpf.PopUps;

public class CarrierSubUnitViewModel
{
    public CarrierSubUnitViewModel(){}
    public CarrierSubUnitViewModel(AnalyseToolQueryExtension.Objects.CarrierSubUnitInfo subUnitInfo)
    {
        Position = subUnitInfo.Position;
        UnitId = subUnitInfo.UnitId;
        UnitIdType = subUnitInfo.UnitIdType;
        // Deleted is true exactly when a deletion time exists; otherwise DeletedOn stays null.
        Deleted = subUnitInfo.Deleted.HasValue;
        DeletedOn = subUnitInfo.Deleted?.ToString("yyyy.MM.dd HH:mm:ss");
        Created = subUnitInfo.Created?.ToString("yyyy.MM.dd HH:mm:ss");

    }
    public string Position { get; set; }
    public string UnitId { get; set; }
    public string UnitIdType { get; set; }
    public string Created { get; set; }
    public bool Deleted { get; set; }
    public string DeletedOn { get; set; }
    /// <summary>
    /// Each read builds a new brush.
    /// </summary>
    public Brush RowHeaderBrush => Deleted ? new SolidColorBrush(Colors.Red) : new SolidColorBrush(Colors.Transparent);
}
