/*
 * Flips a boolean DebugOptions key and prints its new stored text.
 */
using System;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class ToggleCommand : IDebugCommand
    {
        public string Name { get { return "toggle"; } }
        public string Help { get { return "toggle Key -> bool switch change"; } }

        public CommandResult Execute(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Use: toggle Key");
                return CommandResult.Continue;
            }

            // False is passed as the value assumed for a missing key.
            DebugOptions.Toggle(args[0], defaultIfMissing: false);
            // Reads the value back as a string, printing an empty value if the key is still
            // absent.
            Console.WriteLine(args[0] + " = " + DebugOptions.GetString(args[0], ""));
            return CommandResult.Continue;
        }
    }
}
