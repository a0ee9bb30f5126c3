/*
 * Copies a TestPlanAttribute into string properties for the popup, renaming Sequence to Order,
 * Result to FlowResult and GroupName to Name, while Description and GroupDescription keep their
 * names.
 */
using AnalyseToolQueryExtension.Objects;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    public class EvaTestPlanAttributeViewModel
    {
        public EvaTestPlanAttributeViewModel(TestPlanAttribute testAttribute) 
        {
            Order = testAttribute.Sequence;
            Description = testAttribute.Description;
            FlowResult = testAttribute.Result;
            Name = testAttribute.GroupName;
            GroupDescription = testAttribute.GroupDescription;
        }

        public string Order { get; set; }
        public string Description { get; set; }
        public string FlowResult { get; set; }
        public string Name { get; set; }
        public string GroupDescription { get; set; }
    }
}
