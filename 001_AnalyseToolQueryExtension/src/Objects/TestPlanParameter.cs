/*
 * Holds one test plan parameter with its value, number and format as a query result.
 */
namespace AnalyseToolQueryExtension.Objects
{
	/// <summary>
	/// Description of TestPlanParameter.
	/// </summary>
	public class TestPlanParameter : QueryResult
	{
		public string Parameter { get; set; } = string.Empty;
		public string Value { get; set; } = string.Empty;
		public string Nr { get; set; } = string.Empty;
		public string Format { get; set; } = string.Empty;

		public TestPlanParameter()
		{
		}

		public override string ToString()
		{
			// Format is not included, so two parameters that differ only in format print alike.
			return Nr + " | " + Parameter + " | " + Value;
		}

	}
}
