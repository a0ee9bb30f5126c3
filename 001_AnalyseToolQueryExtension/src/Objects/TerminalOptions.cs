namespace AnalyseToolQueryExtension.Objects
{
	/// <summary>
	/// Description of TerminalOptions.
	/// </summary>
	public class TerminalOptions
	{
		public TerminalOptions()
		{
		}

		/// <summary>
		/// All options have defaults, so a fresh instance is usable without configuration.
		/// </summary>
		public bool DebugEnabled { get; set; } = false;

		/// <summary>
		/// Empty by default; a query against a connection type whose string is unset has nothing to
		/// connect with.
		/// </summary>
		public string MesConnectionString { get; set; } = string.Empty;
		public string ProductAnalyseConnectionString { get; set; } = string.Empty;

		/// <summary>
		/// https://www.codeproject.com/Articles/22677/Best-Practices-for-Using-NET-Framework-Exceptions
		/// By default Oracle.ManagedDataaccess allow to lost connection state (timeouts)
		/// </summary>
		/// <returns>True - default</returns>
		public bool AsyncMode { get; set; } = true;

		/// <summary>
		/// By default it is true; Oracle.ManagedDataaccess cannot set
		/// custom timeout.
		/// </summary>
		/// <returns>True - default</returns>
		public bool AutoReconnect { get; set; } = true;

		/// <summary>
		/// If CustomTimeout is directly set, if will override IgnoreTimeout  value as it is used by
		/// this.da.CommandTimeout.
		/// </summary>
		/// <returns>True - default</returns>
		public bool IgnoreTimeout { get; set; } = true;

		/// <summary>
		/// In case of IgnoreTimeout used Timeout will be set and will override IgnoreTimeout flag 
		/// but value wil be ignored by Oracle.DataaccessClient.
		/// </summary>
		/// <returns>-1</returns>
		public int CustomTimeout { get; set; } = -1;
	}
}
