/*
 * Finds every type in this assembly whose name ends in Example and runs the one whose name matches
 * the first argument, ignoring case, passing it the remaining arguments. With no argument or no
 * match, it prints the sorted short names and returns 1.
 */
using System;
using System.Linq;

namespace Examples
{
    /// <summary>
    /// Runs the example named on the command line: `dotnet run --project examples -- NAME [args]`
    /// calls NAMEExample.Run(args).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Type[] examples = typeof(Program).Assembly.GetTypes().Where(t => t.Name.EndsWith("Example", StringComparison.Ordinal)).ToArray();
            Type example = args.Length == 0 ? null : examples.FirstOrDefault(t => string.Equals(t.Name, args[0] + "Example", StringComparison.OrdinalIgnoreCase));
            if (example == null)
            {
                Console.WriteLine("usage: dotnet run --project examples -- NAME [args]; NAME is one of: "
                    + string.Join(", ", examples.Select(t => t.Name.Substring(0, t.Name.Length - "Example".Length)).OrderBy(n => n)));
                return 1;
            }
            // Run is looked up by name and invoked as a static method, so "MainScene 300" passes
            // the array {"300"}.
            example.GetMethod("Run").Invoke(null, new object[] { args.Skip(1).ToArray() });
            return 0;
        }
    }
}
