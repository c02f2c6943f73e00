/*
 * Holds parsed command-line options; the -t switch sets IsTestUpdate.
 */
using CommandLine;

namespace OPCNet.ViewModel.Updater
{
    public class ConsoleOptions
    {
        [Option('t')]
        public bool IsTestUpdate { get; set; }
    }
}
