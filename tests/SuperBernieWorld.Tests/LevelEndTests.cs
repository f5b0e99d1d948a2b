using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace SuperBernieWorld.Tests
{
    /// <summary>
    /// The ends of levels, played with the typed input in Scripts/: one file a level, each
    /// starting where the last one stops (1-1 from the start of the game). Each script ends its
    /// level with one long wait, through the end scene and the next level's card.
    /// </summary>
    public class LevelEndTests
    {
        static string Level(string name)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Scripts", name + ".txt"));
        }

        /// <summary>
        /// The levels' scripts in order, with each long wait split into the same number of frames
        /// in steps that print the screen.
        /// </summary>
        static string Levels(params string[] names)
        {
            return Regex.Replace(string.Concat(names.Select(Level)), @"^wait (\d{4,})$", m =>
            {
                int frames = int.Parse(m.Groups[1].Value);
                var steps = new StringBuilder();
                for (; frames > 30; frames -= 30)
                {
                    steps.Append("wait 30\nscreen\n");
                }
                return steps.Append("wait " + frames).ToString();
            }, RegexOptions.Multiline);
        }

        [Fact]
        public void FlagEndTalliesThenShowsTheNextLevelsCard()
        {
            string output = Play.Run(Levels("1-1") + "wait 60\n");
            string end = output.Substring(output.IndexOf("New Mexico complete!"));

            Assert.Contains("\nVotes\n", end);
            Assert.Contains("\nScore\n", end);
            Assert.Contains("World 1-2\nLouisiana", end);
            Assert.Contains("World 1, level 2", end);
        }

        [Fact]
        public void CastleEndDefeatsTheBossAndPlaysTheNextWorldsCutscene()
        {
            // The script's last lines skip world 2's cutscene; here it types for a while instead.
            string script = Levels("1-1", "1-2", "1-3");
            string output = Play.Run(script.Substring(0, script.LastIndexOf("Escape")) + "wait 40\nscreen\nEscape\nwait 341\n");
            string end = output.Substring(output.IndexOf("You have defeated Ted Cruz!"));

            Assert.Contains("\nScore\n", end);
            Assert.Contains("\nThe American", end);
            Assert.Contains("World 2, level 1", end);
        }

        [Fact]
        public void EveryLevelEndsAndTheLastBossSpeechLeadsToTheEndScreenAndTheCredits()
        {
            string output = Play.Run(Levels("1-1", "1-2", "1-3", "2-1", "2-2", "2-3", "3-1", "3-2", "3-3", "4-1", "4-2", "4-3") + "X\nwait 130\nscreen\n");

            foreach (string state in new[] { "New Mexico", "Louisiana", "Pennsylvania", "Michigan", "Illinois", "Missouri", "Florida", "New York" })
            {
                Assert.Contains(state + " complete!", output);
            }
            foreach (string boss in new[] { "Ted Cruz", "Jim Jordan", "Mitch McConnell", "Donald Trump" })
            {
                Assert.Contains("You have defeated " + boss + "!", output);
            }
            Assert.Equal(4, Play.Count(output, "Starting 'Cutscene' mode"));
            Assert.Contains("Please don't kick me out of the White House!", output);
            string end = output.Substring(output.IndexOf("Starting 'EndScreen' mode"));
            Assert.Contains("Congratulations!", end);
            Assert.Contains("Starting 'Credits' mode", end);
            Assert.Contains("Trashman", end);
        }
    }
}
