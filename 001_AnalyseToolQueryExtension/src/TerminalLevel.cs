namespace AnalyseToolQueryExtension
{
	/// <summary>
	/// Description of TerminalLevel.
	/// </summary>
	public enum TerminalLevel
	{
		/// <summary>
		/// Ordered from most to least verbose, so comparing values filters by severity.
		/// </summary>
		Trace,
		Debug,
		Info,
		Warn,
		Error,
		Critical
	}
	
}
