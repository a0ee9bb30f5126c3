using System;
using System.Diagnostics;

namespace AnalyseToolQueryExtension
{
    // Forwards log calls to a host-bound Action.
    // When no forwarder is bound, or the forwarder fails, the message is written
    // to Debug or the Console instead.
    //
    // IsEnabled defaults to false; only errors are logged while it is off.
    public static class DebugTerminal
    {
        // Action set by the host. Holds (TerminalLevel, category, message, exception).
        private static volatile Action<TerminalLevel, string, string, Exception> _forward;

        /// <summary>
        /// Binds an Action that will receive every forwarded log call from this extension.
        /// </summary>
        public static void Bind(Action<TerminalLevel, string, string, Exception> forward)
        {
            _forward = forward;
        }

        /// <summary>Disconnects the forwarder.</summary>
        public static void Unbind() => _forward = null;

        public static void Send(string message) => Log(TerminalLevel.Info, "General", message, null);
        public static void Send(string sender, string message) => Log(TerminalLevel.Info, sender ?? "General", message, null);
        public static void Sql(string message) => Log(TerminalLevel.Debug, "SQL", message, null);
        public static void Error(string message, Exception ex = null) => Log(TerminalLevel.Error, "General", message, ex);

        public static void Log(TerminalLevel level, string category, string message, Exception ex = null)
        {
            // The level check runs before any formatting or forwarding, so disabled non-error
            // calls cost nothing. This relies on Error sorting above Debug and Info in
            // TerminalLevel.
            if (!IsEnabled && level < TerminalLevel.Error) return;

            string text = message ?? "";
            if (TimeVisible) text = $"[{DateTime.Now:HH:mm:ss.fff}] - {text}";

            // Read the volatile field once so an Unbind on another thread between the null check
            // and the call cannot cause a null invocation.
            var forward = _forward;
            if (forward != null)
            {
                try
                {
                    // A blank or null category becomes "General". The fallback path never writes
                    // the category.
                    forward(level, string.IsNullOrWhiteSpace(category) ? "General" : category, text, ex);
                    // Once forwarding succeeds, nothing is written to Debug or the Console.
                    return;
                }
                catch (Exception e) { Debug.WriteLine("DebugTerminal forwarder error: " + e.Message); }
            }

            // Fallback: emit via Debug/Console directly when no host is bound or forwarding failed.
            try
            {
                if (ConsoleWrite) Console.WriteLine(text);
                else Debug.WriteLine(text);
                // The exception detail always goes to Debug, even when ConsoleWrite sends the
                // message to the Console.
                if (ex != null) Debug.WriteLine(ex.ToString());
            }
            catch
            {
                // A failing fallback write is swallowed unless IgnoreThrow is false. With the
                // default of true, logging never throws to the caller.
                if (!IgnoreThrow) throw;
            }
        }

        public static bool IsEnabled { get; set; } = false;
        public static bool ConsoleWrite { get; set; } = false;
        public static bool TimeVisible { get; set; } = false;
        public static bool IgnoreThrow { get; set; } = true;
        public static bool ThrowInfo { get; set; } = false;
    }
}
