/*
 * Runs the debug tool. It applies the startup arguments to DebugOptions and brings up a console,
 * then either starts the UI at once for "-start" or runs a read-and-execute loop over console
 * commands. The loop ends when input runs out or a command returns StartUi or ExitTool.
 */
using System;
using System.Linq;

namespace AnalyseToolWpf.DebugTooling
{
    internal static class DebugToolHost
    {
        /// <summary>
        /// Matches only the whole token "-debugtool", ignoring case; a null array gives false.
        /// </summary>
        public static bool ShouldRun(string[] args)
            => args != null && args.Any(a => a.Equals("-debugtool", StringComparison.OrdinalIgnoreCase));

        public static void Run(string[] args, Action startUi)
        {
            if (args == null) args = Array.Empty<string>();
            DebugOptionsArgs.Apply(args);
            // Arguments are applied first, so PauseOnExit can come from "-set PauseOnExit=true" or
            // from a file loaded with -load.
            ConsoleRuntime.Enable(pauseOnExit: DebugOptions.GetBool("PauseOnExit", false));

            if (args.Any(a => a.Equals("-start", StringComparison.OrdinalIgnoreCase)))
            {
                // On the "-start" path, logging is configured from the options just applied before
                // startUi is called.
                LogBootstrap.Apply();
                startUi?.Invoke();
                return;
            }
            SafeConsole.WriteLine("=== DebugTool ===");
            SafeConsole.WriteLine("help -> commands, start -> start UI, exit -> exit without UI");

            var commands = CommandRegistry.CreateDefault(startUi);

            while (true)
            {
                SafeConsole.Write("debugtool> ");
                var raw = Console.ReadLine();
                // ReadLine returns null once input ends, for example when redirected input is used
                // up, and the loop stops then.
                if (raw == null) break;

                var tokens = CommandLineTokenizer.Split(raw).ToArray();
                if (tokens.Length == 0) continue;

                // Lookup ignores case because the registry dictionary uses OrdinalIgnoreCase; the
                // rest of the tokens become the command's arguments.
                if (!commands.TryGetValue(tokens[0], out var cmd))
                {
                    SafeConsole.WriteLine("Unknown command");
                    continue;
                }

                var result = cmd.Execute(tokens.Skip(1).ToArray());
                if (result == CommandResult.StartUi) return;
                if (result == CommandResult.ExitTool) return;
            }


        }
        /// <summary>
        /// Swallows any exception from console writes, so a missing or broken console does not stop
        /// the tool.
        /// </summary>
        static class SafeConsole
        {
            public static void Write(string text) { try { Console.Write(text); } catch { } }
            public static void WriteLine(string text) { try { Console.WriteLine(text); } catch { } }
        }

    }
}
