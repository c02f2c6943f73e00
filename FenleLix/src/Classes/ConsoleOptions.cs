/*
 * Declares the command-line flags; the -t switch sets IsStestUpdate.
 */
using CommandLine;

namespace FenleLix.Classes
{
    public class ConsoleOptions
    {
        [Option('t')]
        public bool IsStestUpdate { get; set; }
    }
}
