using System;
using System.Collections.Generic;
using System.Linq;

namespace AgentHost
{
    /// <summary>
    /// Does the native agent's part and no more: each subcommand creates the classes the agent would
    /// create, calls them with the command line's input and prints what comes back.
    /// </summary>
    public static class Program
    {
        private static readonly Dictionary<string, Func<string[], int>> Commands =
            new Dictionary<string, Func<string[], int>>(StringComparer.OrdinalIgnoreCase)
            {
                ["docfactory"] = DocFactoryCommands.Load,
                // subcommands: one line each, added with the part that brings the job
            };

        public static int Main(string[] args)
        {
            if (args.Length == 0 || !Commands.TryGetValue(args[0], out var command))
            {
                Console.Error.WriteLine("usage: AgentHost <subcommand> [args]; subcommands: " + string.Join(", ", Commands.Keys));
                return 2;
            }
            return command(args.Skip(1).ToArray());
        }
    }
}
