/*
 * Applies the preset named by the first argument through DebugProfiles; unlike "profiles apply",
 * it prints no result and ignores any extra arguments.
 */
using System;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class ProfileCommand : IDebugCommand
    {
        public string Name { get { return "profile"; } }
        public string Help { get { return "profile Name -> Apply preset"; } }

        public CommandResult Execute(string[] args)
        {
            if (args.Length < 1) { Console.WriteLine("Use: profile {key}"); return CommandResult.Continue; }
            DebugProfiles.Apply(args[0]);
            return CommandResult.Continue;
        }
    }
}
