/*
 * Plain data for one carrier row: its id, position and deletion flags.
 */
namespace AnalyseToolWpf.Pages.UnitSearchPage;

public class UnitSearchCarrierModel
{
    public string Id { get; set; }
    public string Position { get; set; }
    public bool IsDeleted { get; set; }
    public bool ContainDeletedUnit { get; set; }
}
