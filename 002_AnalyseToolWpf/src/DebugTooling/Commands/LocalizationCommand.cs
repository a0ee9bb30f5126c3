/*
 * Switches the "MisLoc" debug option with "on" or "off", matched ignoring case, and stores it as
 * the string "true" or "false" in DebugOptions.
 */
using System;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    public class LocalizationCommand : IDebugCommand
    {
        public string Name => "MisLoc";
        public string Help => "MisLoc -> Show missing localization strings";

        public CommandResult Execute(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Use: MisLoc on|off");
                return CommandResult.Continue;
            }
            // Exactly one argument is accepted. "on off" or an unknown word falls through to the
            // invalid message, and a successful switch prints nothing.
            if (args.Length == 1)
            {
                switch (args[0].ToLowerInvariant())
                {
                    case "on":
                        DebugOptions.Set("MisLoc", "true");
                        return CommandResult.Continue;
                    case "off":
                        DebugOptions.Set("MisLoc", "false");
                        return CommandResult.Continue;
                }
            }
            Console.WriteLine("Invalid Localization command.");
            return CommandResult.Continue;

        }
    }
}
