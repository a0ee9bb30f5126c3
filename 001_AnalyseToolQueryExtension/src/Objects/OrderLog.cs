/*
 * Carries one logged transaction for a job as a query result; strings default to empty, so only
 * Created can be null when unset.
 */
using System;

namespace AnalyseToolQueryExtension.Objects
{
	/// <summary>
	/// Description of OrderLog.
	/// </summary>
	public class OrderLog : QueryResult
	{
		public OrderLog()
		{
		}
		public string Job { get; set; } = string.Empty;
		public string Transaction { get; set; } = string.Empty;
		public string Comment { get; set; } = string.Empty;
		public string Log { get; set; } = string.Empty;
		public DateTime? Created { get; set; } = null;
		public string Operator { get; set; } = string.Empty;
	}

}
