/*
 * Builds the debug console's command table from one fixed array of command objects, and only the
 * start command receives the UI start callback. The help command gets a name-to-help-text map
 * built from the same array, so every registered command shows up in help. Lookups in the returned
 * dictionary ignore case, so "HELP" and "help" reach the same command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AnalyseToolWpf.DebugTooling.Commands;

namespace AnalyseToolWpf.DebugTooling
{
    internal static class CommandRegistry
    {
        public static Dictionary<string, IDebugCommand> CreateDefault(Action startUi)
        {
            var cmds = new IDebugCommand[]
            {
                new HelpCommand(),
                new ShowCommand(),
                new SetCommand(),
                new ToggleCommand(),
                new RemoveCommand(),
                new ProfileCommand(),
                new ProfilesCommand(),
                new LogCommand(),
                new OptsCommand(),
                new SavesCommand(),
                new DeleteSaveCommand(),
                new LocalizationCommand(),
                new QCommand(),
                new SaveCommand(),
                new LoadCommand(),
                new StartCommand(startUi),
                new ExitCommand()
            };

            // help-ben dictionary beállítása
            if (cmds.First(x => x is HelpCommand) is HelpCommand h)
                h.Commands = cmds.ToDictionary(x => x.Name, x => x.Help);

            // Indexer assignment lets a later command whose name matches ignoring case replace an
            // earlier one, while ToDictionary above throws on an exact duplicate name.
            var dict = new Dictionary<string, IDebugCommand>(StringComparer.OrdinalIgnoreCase);
            foreach (var c in cmds) dict[c.Name] = c;
            return dict;
        }
    }
}
