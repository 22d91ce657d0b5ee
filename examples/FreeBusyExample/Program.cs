/*
 * Command-line driver that asks a FreeBusyAdapter for the free/busy data of each address after the
 * first argument, printing one line per address and returning 0, or 2 on bad usage and 1 when Init
 * fails.
 */
using System;
using System.Diagnostics;
using FreeBusyProvider;
using QuantumSystem.Insight.FreeBusyCore.Interfaces;

namespace FreeBusyExample
{
    /// <summary>
    /// Does Outlook's part: FreeBusyExample ADDRESSTYPE ADDRESS... asks the provider for each
    /// address's free/busy data. What the provider reports goes to standard error.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The true argument sends trace output to standard error, keeping the provider's
            // reports apart from the results on standard output.
            Trace.Listeners.Add(new ConsoleTraceListener(true));
            if (args.Length < 2)
            {
                Console.WriteLine("usage: FreeBusyExample ADDRESSTYPE ADDRESS...");
                return 2;
            }

            using (FreeBusyAdapter adapter = new FreeBusyAdapter())
            {
                if (!adapter.Init())
                {
                    Console.WriteLine("Init failed: no install folder in HKLM SOFTWARE\\Brarorio\\Insight");
                    return 1;
                }
                // Starts at 1 because args[0] is the address type shared by every lookup.
                for (int i = 1; i < args.Length; i++)
                {
                    IFreeBusyBlocks blocks = adapter.GetFreeBusyByName(args[0], args[i]);
                    Console.WriteLine(blocks == null
                        ? String.Format("{0}: no free/busy data came back", args[i])
                        : String.Format("{0}: {1}", args[i], blocks));
                }
            }
            return 0;
        }
    }
}
