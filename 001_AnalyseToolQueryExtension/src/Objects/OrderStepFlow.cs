/*
 * Holds one transition from a current step index to a next step index, labelled by flow kind and
 * optional-step flag.
 */
namespace AnalyseToolQueryExtension.Objects
{
	/// <summary>
	/// Description of OrderStepFlow.
	/// </summary>
	public class OrderStepFlow : QueryResult
	{
		public OrderStepFlow()
		{
		}

		public int CurrentStep { get; set; }
		public int NextStep { get; set; }
		public OrderStepFlowType FlowType { get; set; } = OrderStepFlowType.None;
		public bool IsOptionalStep { get; set; } = false; // Show is step optional
		
		public override string ToString()
		{
			// Example: steps 3 and 5 with Yield and false give "3 >[Yield]> 5 | Virtual:False".
			return $"{CurrentStep} >[{FlowType:G}]> {NextStep} | Virtual:{IsOptionalStep}";
		}

	}
}
