/*
 * Lists the known preset names, or applies one with "profiles apply <name>" and reports whether
 * that name was known.
 */
using System;
using System.Linq;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class ProfilesCommand : IDebugCommand
    {
        public string Name { get { return "profiles"; } }
        public string Help { get { return "profiles | profiles apply <name>"; } }

        public CommandResult Execute(string[] args)
        {
            if (args.Length == 0)
            {
                List();
                return CommandResult.Continue;
            }

            // This branch needs both words. "profiles apply" alone, or any other first word, falls
            // through to the usage line, and arguments after the name are ignored.
            if (args.Length >= 2 && args[0].Equals("apply", StringComparison.OrdinalIgnoreCase))
            {
                var name = args[1];
                // A false result means the name is unknown, so the available names are printed
                // after the error.
                if (!DebugProfiles.Apply(name))
                {
                    SafeConsole.WriteLine("Unknown profile: " + name);
                    List();
                }
                else
                {
                    SafeConsole.WriteLine("Applied profile: " + name);
                }
                return CommandResult.Continue;
            }

            SafeConsole.WriteLine("Usage: " + Help);
            return CommandResult.Continue;
        }

        private static void List()
        {
            SafeConsole.WriteLine("Available profiles:");
            // Sorted with the default string comparer, so the listing order does not depend on the
            // order of DebugProfiles.Names.
            foreach (var name in DebugProfiles.Names.OrderBy(x => x))
                SafeConsole.WriteLine(" - " + name);
        }
    }
}
