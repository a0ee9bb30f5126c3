using System;
using System.Collections.Generic;

namespace AnalyseToolWpf.Logging
{
    // Nincs JSON mező, simán code-ban konfigolunk.
    public sealed class LogConfig
    {
        /// <summary>
        /// When false, Emit drops everything, including the lines kept for crash reports.
        /// </summary>
        public bool Enabled { get; set; } = true;

        // globális szint szűrő
        public LogLevel MinLevel { get; set; } = LogLevel.Info;

        // ide jönnek a sinkek
        public List<ILogSink> Sinks { get; } = new();

        // kategória-alapú kapcsolók (pl "Database" => false)
        public Dictionary<string, bool> CategoryEnabled { get; } =
            new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        // crash-reporterhez utolsó sorok memóriában
        public int KeepLastEvents { get; set; } = 300;

        // kategória flag set, csak hogy kényelmesebb legyen beállítani
        public void SetCategory(string category, bool enabled)
        {
            // Blank names are ignored. Keys are stored trimmed and compared case-insensitively.
            if (string.IsNullOrWhiteSpace(category)) return;
            CategoryEnabled[category.Trim()] = enabled;
        }
    }
}
