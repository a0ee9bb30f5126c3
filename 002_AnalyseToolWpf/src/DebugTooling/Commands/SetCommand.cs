/*
 * Writes one DebugOptions value in either the "set Key Value" form or the "set Key=Value" form;
 * neither form echoes the result.
 */
using System;

namespace AnalyseToolWpf.DebugTooling.Commands
{
    internal sealed class SetCommand : IDebugCommand
    {
        public string Name { get { return "set"; } }
        public string Help { get { return "set Key Value | set Key=Value"; } }

        public CommandResult Execute(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Use: set Key Value   or: set Key=Value");
                return CommandResult.Continue;
            }

            // Splits at the first '=', so "set a=b=c" stores b=c under the key a, and "set =x"
            // uses an empty key.
            if (args.Length == 1 && args[0].Contains("="))
            {
                var pair = args[0];
                var idx = pair.IndexOf('=');
                DebugOptions.Set(pair.Substring(0, idx), pair.Substring(idx + 1));
                return CommandResult.Continue;
            }

            // Any '=' is kept in this branch, so "set a=b c" stores c under the key a=b; the later
            // words are joined with single spaces.
            if (args.Length >= 2)
            {
                var key = args[0];
                var value = string.Join(" ", args, 1, args.Length - 1);
                DebugOptions.Set(key, value);
                return CommandResult.Continue;
            }

            // Reached only by a single argument that has no '='.
            Console.WriteLine("Invalid set command.");
            return CommandResult.Continue;
        }
    }
}
