using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SuperBernieWorld.Tests
{
    /// <summary>
    /// Runs the game through Program.Main on typed input, as a user would, and returns what it
    /// printed. Local storage goes to a folder of the test run's own.
    /// </summary>
    public static class Play
    {
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "sbw-tests-" + Environment.ProcessId);

        static bool loaded;

        /// <summary>Forgets what the game stored, such as the volume.</summary>
        public static void ClearStorage()
        {
            if (Directory.Exists(DataHome))
            {
                Directory.Delete(DataHome, true);
            }
        }

        /// <summary>
        /// Runs the game for one frame once, so that its content, fonts, sounds and storage are
        /// loaded for tests that call the game's parts directly.
        /// </summary>
        public static void Loaded()
        {
            if (!loaded)
            {
                Run("wait 1\n");
                loaded = true;
            }
        }

        /// <summary>How many times the text occurs in the output.</summary>
        public static int Count(string output, string text)
        {
            return output.Split(text).Length - 1;
        }

        public static string Run(string input, params string[] args)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            var output = new StringWriter();
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            Console.SetOut(output);
            Console.SetIn(new StringReader(input));
            try
            {
                Program.Main(args);
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            return output.ToString();
        }
    }
}
