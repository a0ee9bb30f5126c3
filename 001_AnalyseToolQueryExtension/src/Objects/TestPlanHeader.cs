/*
 * Holds the descriptive header fields of a test plan as a query result and renders them as one
 * pipe-separated line.
 */
using System;
namespace AnalyseToolQueryExtension.Objects
{
	/// <summary>
	/// Description of TestPlanHeader.
	/// </summary>
	public class TestPlanHeader : QueryResult
	{
		public string Release { get; set; } = string.Empty;
		public string Description { get; set; } = string.Empty;
		public string TestPlan { get; set; } = string.Empty;
		public string Group { get; set; } = string.Empty;
		public string Version { get; set; } = string.Empty;
		public string AccessGroup { get; set; } = string.Empty;

		public TestPlanHeader()
		{
		}
		public override string ToString()
		{
			// Empty fields still keep their separators, so all six slots always appear in
			// declaration order.
			return Release + " | " + Description + " | " + TestPlan + " | " + Group + " | " + Version + " | " + AccessGroup;
		}
	}
}
