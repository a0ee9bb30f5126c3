/*
 * Copies an EvaTestInfoText's Id, Description and TextInfo into settable string properties once,
 * in the constructor, so the view binds to this copy and not to the source object.
 */
using AnalyseToolQueryExtension.Objects;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    public class EvaTestInfoTextViewModel
    {
        public string TestId { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }

        public EvaTestInfoTextViewModel (EvaTestInfoText testInfoText)
        {
            TestId = testInfoText.Id;
            Description = testInfoText.Description;
            Comment = testInfoText.TextInfo;
        }
    }
}
