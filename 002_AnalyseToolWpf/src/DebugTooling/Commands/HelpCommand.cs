/*
 * Prints every registered command name with its help text and ignores any arguments.
 */
using System;
using System.Collections.Generic;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class HelpCommand : IDebugCommand
    {
        public string Name => "help";
        public string Help => "help  -> Commands list";

        /// <summary>
        /// CommandRegistry.CreateDefault fills this map before the table is handed out, and it must
        /// be set before Execute runs.
        /// </summary>
        public Dictionary<string, string> Commands { get; set; }
        public CommandResult Execute(string[] args)
        {
            foreach (var cmd in Commands)
            {
                Console.WriteLine($" [{cmd.Key}]> {cmd.Value}");
            }

            return CommandResult.Continue;

        }
    }
}
