/*
 * Main routes console output through a ConsoleWriter built over a new log.txt and the previous
 * Console.Out. It then sets static switches from exact flag strings in the arguments and runs a
 * 768x720 Container, which also receives the full argument list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SuperBernieWorld
{
    /// <summary>
    /// The start: mirrors the console into log.txt, reads the start options and runs the container.
    /// </summary>
    public static class Program
    {
        public static bool NoVSync;
        public static bool AdaptiveVSync;

        public static void Main(string[] args)
        {
            var arguments = new List<string>(args);
            var log = new ConsoleWriter(File.Create("log.txt"), Console.Out);
            Console.SetOut(log);
            try
            {
                // A flag counts only when an argument matches it exactly; order and repeats make
                // no difference.
                NoVSync = arguments.Contains("--no-vsync");
                AdaptiveVSync = arguments.Contains("--adaptive-vsync");
                Core.GodMode = arguments.Contains("--godmode");
                Core.AntiGrav = arguments.Contains("--antigrav");
                new Container("SuperBernieWorld", 768, 720, arguments).Run();
            }
            finally
            {
                // Runs even when Run throws, so the log file is closed in either case.
                log.Close();
            }
        }
    }
}
