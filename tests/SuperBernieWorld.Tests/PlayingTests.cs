using System.Linq;
using Xunit;

namespace SuperBernieWorld.Tests
{
    /// <summary>
    /// Playing level 1-1 (New Mexico: coins at 10-14, a star block with cheese at 20, a magamba
    /// walking left from 28, a gap at 34-35) and the start options that change play.
    /// </summary>
    public class PlayingTests
    {
        /// <summary>From the start to the first frame of play in 1-1: the title's Start, world
        /// 1's cutscene skipped and the card.</summary>
        const string ToLevel = "wait 10\nEnter\nwait 111\nX\nwait 111\nEscape\nwait 341\n";

        /// <summary>Walks into the magamba without jumping, then waits long enough for a death to
        /// restart the level.</summary>
        const string IntoTheMagamba = "wait 60\nRight 240\nwait 400\nscreen\n";

        /// <summary>The HUD's votes, score and level, as the screen prints them.</summary>
        static string Hud(string votes, string score)
        {
            return "\n" + votes + "\n" + score + "\n1-1\n";
        }

        static int LevelStarts(string output)
        {
            return Play.Count(output, "Starting 'Game' mode");
        }

        [Fact]
        public void RunningGoesFurtherThanWalkingAndCoinsAddVotesAndScore()
        {
            Assert.Contains(Hud("01", "0000003"), Play.Run(ToLevel + "Right 100\nscreen\n"));
            Assert.Contains(Hud("04", "0000012"), Play.Run(ToLevel + "Right+Z 100\nscreen\n"));
        }

        [Fact]
        public void JumpingUnderTheStarBlockGivesCheeseThatGrowsBernieAndAStompScores()
        {
            string output = Play.Run(ToLevel + "Right 189\nRight+X 20\nRight 14\nRight+X 2\nRight 28\nLeft 45\nwait 30\nscreen\n");

            Assert.Contains(Hud("04", "0000087"), output);
            Assert.Equal(BernieState.Large, Core.BernieState);
        }

        [Fact]
        public void AGamepadsStickWalksAndItsDpadWithBRuns()
        {
            Assert.Contains(Hud("01", "0000003"), Play.Run(ToLevel + "pad:LeftThumbX=0.8 100\nscreen\n"));
            // A trigger held beside the stick is no stick axis and changes nothing.
            Assert.Contains(Hud("01", "0000003"), Play.Run(ToLevel + "pad:LeftThumbX=0.8+pad:LeftTrigger=1 100\nscreen\n"));
            Assert.Contains(Hud("04", "0000012"), Play.Run(ToLevel + "pad:DpadRight+pad:B 100\nscreen\n"));
        }

        [Fact]
        public void CrouchingKeepsALargeBernieFromWalking()
        {
            Assert.Contains(Hud("00", "0000000"), Play.Run(ToLevel + "F1\nwait 60\nDown+Right 100\nscreen\n", "--debug"));
            Assert.Contains(Hud("01", "0000003"), Play.Run(ToLevel + "F1\nwait 60\nRight 100\nscreen\n", "--debug"));
        }

        [Fact]
        public void RosesFireAndKillTheMagamba()
        {
            string fire = string.Concat(Enumerable.Repeat("Z\nwait 9\n", 12));
            string output = Play.Run(ToLevel + "F1\nwait 60\nF1\nwait 60\nRight 170\n" + fire + "screen\n", "--debug");

            Assert.Equal(BernieState.Rose, Core.BernieState);
            Assert.Contains(Hud("04", "0000087"), output);
            Assert.Equal(1, LevelStarts(output));
        }

        [Fact]
        public void TheFistKillsTheMagambaOnContact()
        {
            string output = Play.Run(ToLevel + "F3\n" + IntoTheMagamba, "--debug");

            Assert.Contains(Hud("04", "0000087"), output);
            Assert.Equal(1, LevelStarts(output));
        }

        [Fact]
        public void AHitShrinksALargeBernieAndKillsASmallOneWhichRestartsTheLevel()
        {
            string output = Play.Run(ToLevel + "F1\n" + IntoTheMagamba, "--debug");
            Assert.Equal(BernieState.Small, Core.BernieState);
            Assert.Equal(1, LevelStarts(output));

            output = Play.Run(ToLevel + IntoTheMagamba);
            Assert.Equal(2, LevelStarts(output));
            // The restart resets the votes and score the coins gave.
            Assert.EndsWith(Hud("00", "0000000") + "New Mex.", output.Split("Starting 'Game' mode").Last().Split("\nMove")[0]);
        }

        [Fact]
        public void TheTimerRunsOutIntoADeath()
        {
            string output = Play.Run(ToLevel + "wait 4300\nscreen\nwait 1200\n");

            Assert.Contains("\n003\n", output);
            Assert.Contains("Playing music True", output);
            Assert.Equal(2, LevelStarts(output));
        }

        [Fact]
        public void GodModeKeepsTheMagambaFromHurting()
        {
            Assert.Equal(1, LevelStarts(Play.Run(ToLevel + IntoTheMagamba, "--godmode")));
        }

        [Fact]
        public void AntiGravLetsBernieJumpOutOfTheGapInMidAir()
        {
            // Past the magamba and the cheese, then into the gap at 34-35 with jumps while falling.
            string intoTheGap = ToLevel + "Right 189\nRight+X 20\nRight 14\nRight+X 2\nRight 28\nLeft 45\nwait 30\nRight 140\nRight+X 20\nRight 10\nRight+X 20\nRight 80\nwait 300\n";

            Assert.Equal(2, LevelStarts(Play.Run(intoTheGap)));
            Assert.Equal(1, LevelStarts(Play.Run(intoTheGap, "--antigrav")));
        }

        [Fact]
        public void DebugKeysGrowAndShrinkBernieOnlyWithTheDebugOption()
        {
            Play.Run(ToLevel + "F1\nwait 60\n", "--debug");
            Assert.Equal(BernieState.Large, Core.BernieState);
            Play.Run(ToLevel + "F1\nwait 60\nF1\nwait 60\n", "--debug");
            Assert.Equal(BernieState.Rose, Core.BernieState);
            Play.Run(ToLevel + "F1\nwait 60\nF2\nwait 60\n", "--debug");
            Assert.Equal(BernieState.Small, Core.BernieState);
            Play.Run(ToLevel + "F1\nwait 60\n");
            Assert.Equal(BernieState.Small, Core.BernieState);
        }
    

        [Fact]
        public void EnterPausesAndResumesAndEscapeAsksToExitToTheTitle()
        {
            string output = Play.Run(ToLevel + "wait 60\nscreen\nEnter\nwait 120\nscreen\nEnter\nwait 120\nscreen\n"
                + "Escape\nwait 5\nscreen\nX\nwait 5\nscreen\nEscape\nwait 1\nLeft\nwait 1\nX\nwait 120\n");
            string[] timers = output.Split('\n').Where(l => l.Length == 3 && l.All(char.IsDigit)).ToArray();

            Assert.Equal(new[] { "074", "074", "072", "072", "072" }, timers);
            Assert.Contains("Exit to title?\nYes\nNo\n", output);
            // No, the selected option, closes the menu, so the next screen has none; Yes goes to
            // the title.
            Assert.Equal(2, output.Split("Exit to title?").Length);
            Assert.Contains("Starting 'Titlescreen' mode", output.Split("Exit to title?")[1]);
        }
    }
}
