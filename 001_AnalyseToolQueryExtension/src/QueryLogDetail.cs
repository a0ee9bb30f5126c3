namespace AnalyseToolQueryExtension
{
	/// <summary>
	/// Description of QueryLogDetail.
	/// </summary>
	public enum QueryLogDetail
	{
		/// <summary>
		/// Off is 0, so unset detail disables query logging.
		/// </summary>
		Off,
		Basic,
		Timing,
		Sql,
		None = Off,
		Normal = Basic,
		Detailed = Timing,
		Verbose = Sql
	}
}
