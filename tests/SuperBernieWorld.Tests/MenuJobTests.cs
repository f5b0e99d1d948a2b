/*
 * Runs the whole game through Play.Run on typed scripts and checks the console text it prints
 * (mode changes, screens, volume, opened links) and the Core state a run leaves. Most scripts
 * begin with ToTitle and then navigate with keys, pad inputs and frame waits. The stored volume
 * lasts from one run to the next in Play's storage folder, so tests that change it clear that
 * storage.
 */
using System.IO;
using Xunit;

namespace SuperBernieWorld.Tests
{
    /// <summary>
    /// The jobs before a level: the title menu, the volume, a cutscene, the pre-level card, the
    /// credits, the gamepad and the start options.
    /// </summary>
    public class MenuJobTests
    {
        /// <summary>From the start to the title menu, past the disclaimer and the fade.</summary>
        public const string ToTitle = "wait 10\nX\nwait 120\n";

        [Fact]
        public void TitleMenuWrapsAndStartPlaysWorldOnesCutscene()
        {
            // Three presses down from Start wrap back to Start.
            string output = Play.Run(ToTitle + "Down\nwait 1\nDown\nwait 1\nDown\nwait 1\nX\nwait 130\nscreen\n");

            // After three Downs the X starts the cutscene rather than the credits. Since the
            // credits test below reaches Credits with two Downs, the third Down wraps from the
            // last entry back to Start.
            Assert.Contains("Creating 'Cutscene' mode", output);
            Assert.Contains("I don't", output);
            Assert.DoesNotContain("Creating 'Credits' mode", output);
        }

        [Fact]
        public void VolumeChangesWithinBoundsAndIsReadBackAtTheNextStart()
        {
            Play.ClearStorage();
            string output = Play.Run(ToTitle + "Down\nRight\nwait 1\nRight\nscreen\n");
            // Two Rights on the volume entry, from cleared storage, show 70%.
            Assert.Contains("Volume 70%", output);

            output = Play.Run(ToTitle + "screen\nDown\nRight\nwait 1\nRight\nwait 1\nRight\nwait 1\nRight\nscreen\n");
            // The next run first shows the stored 70%, and four more Rights stop at 100%.
            Assert.Contains("Volume 70%", output);
            Assert.Contains("Volume 100%", output);
            Assert.DoesNotContain("Volume 110%", output);

            output = Play.Run(ToTitle + "Down\nLeft 1\nwait 1\nscreen\n");
            // The run starts from the stored 100%, and one Left gives 90%.
            Assert.Contains("Volume 90%", output);
            // Cleared again so later runs start from the default volume.
            Play.ClearStorage();
        }

        [Fact]
        public void CutsceneTypesOutCompletesAdvancesAndEscapeLeaves()
        {
            const string start = ToTitle + "X\nwait 110\n";
            string output = Play.Run(start + "wait 10\nscreen\nX\nwait 1\nscreen\nX\nwait 5\nscreen\n");
            // Only screens printed after the cutscene starts are checked, one line at a time.
            string[] screens = output.Split("Starting 'Cutscene' mode")[1].Split('\n');

            const string line = "I don't think it's government's job to find health care for people. I think it's the individual's job to find health care.";
            // The screens must show a short prefix of the first line while it types, then the full
            // line, then the start of the next line.
            Assert.Contains(screens, l => l.Length > 0 && l.Length < 20 && line.StartsWith(l));
            Assert.Contains(screens, l => l == line);
            Assert.Contains(screens, l => l.Length > 0 && "'Medicare for All'".StartsWith(l));

            output = Play.Run(start + "wait 10\nEscape\nwait 40\n");
            Assert.Contains("Starting 'PreLevel' mode", output);
        }

        [Fact]
        public void PreLevelCardShowsWorldAndStateThenTheLevel()
        {
            string output = Play.Run(ToTitle + "X\nwait 110\nEscape\nwait 40\nscreen\nwait 150\n");
            // Carriage returns are removed so the two-line match holds on either line ending. Game
            // mode has not started 190 frames after Escape but has by 320, when the HUD shows the
            // shortened state name.
            Assert.Contains("World 1-1\nNew Mexico", output.Replace("\r", ""));
            Assert.DoesNotContain("Starting 'Game' mode", output);

            output = Play.Run(ToTitle + "X\nwait 110\nEscape\nwait 320\nscreen\n");
            Assert.Contains("Starting 'Game' mode", output);
            Assert.Contains("New Mex.", output);
        }

        [Fact]
        public void CreditsOpenNamesAndContinueOrEscapeGoBackToTheTitle()
        {
            const string credits = ToTitle + "Down\nwait 1\nDown\nwait 1\nX\nwait 120\n";
            string output = Play.Run(credits + "X\nwait 1\nDown\nwait 1\nX\nwait 1\nDown\nwait 1\nDown\nwait 1\nDown\nwait 1\nDown\nwait 1\nX\nwait 120\n");

            Assert.Contains("Starting 'Credits' mode", output);
            Assert.Contains("open url: https://profiles.example/alexporter", output);
            Assert.Contains("open url: https://profiles.example/samrivera", output);
            // One Titlescreen start comes from the game's own start and the other from leaving the
            // credits.
            Assert.Equal(2, Play.Count(output, "Starting 'Titlescreen' mode"));

            output = Play.Run(credits + "Escape\nwait 120\n");
            Assert.Equal(2, Play.Count(output, "Starting 'Titlescreen' mode"));
        }

        [Fact]
        public void GamepadDrivesTheMenusAndItsVendorPicksThePrompts()
        {
            // "pad Sony" sets the pad's vendor. The pad's buttons, stick and d-pad then take the
            // place of the keys: A passes the disclaimer, the stick and d-pad move through the
            // title menu and change the volume, and Start begins the game.
            string output = Play.Run("pad Sony\nwait 10\npad:A\nwait 120\npad:LeftThumbY=0.8 3\nwait 1\npad:DpadRight\nwait 1\nscreen\npad:DpadUp\nwait 1\npad:Start\nwait 120\n");

            Assert.Contains("Starting 'Titlescreen' mode", output);
            Assert.Contains("Volume 60%", output);
            Assert.Contains("Creating 'Cutscene' mode", output);
            Assert.Equal(ControllerType.PlayStationGamepad, Core.ControllerType);
            Play.ClearStorage();

            Play.Run("pad Nintendo\nwait 10\npad:B\nwait 5\n");
            Assert.Equal(ControllerType.NintendoProGamepad, Core.ControllerType);
            Play.Run("wait 10\nX\n");
            // A run typed only on the keyboard leaves the controller type at Keyboard.
            Assert.Equal(ControllerType.Keyboard, Core.ControllerType);
        }

        [Fact]
        public void VSyncOptionsShowInTheWindowLine()
        {
            // An empty script still prints the window line, and each option changes its vsync or
            // style field.
            Assert.Contains("vsync=True style=Normal", Play.Run(""));
            Assert.Contains("vsync=False style=Normal", Play.Run("", "--no-vsync"));
            Assert.Contains("vsync=True style=Adaptive", Play.Run("", "--adaptive-vsync"));
        }

        [Fact]
        public void ConsoleIsMirroredIntoTheLogFile()
        {
            string output = Play.Run("wait 10\n");

            // The log is read from the working directory; finding the window line and Exiting
            // there shows it covers the run up to its exit.
            string log = File.ReadAllText("log.txt");
            Assert.Contains("Starting 'Disclaimer' mode", output);
            Assert.Contains("Starting 'Disclaimer' mode", log);
            Assert.Contains("window: Super Bernie World", log);
            Assert.Contains("Exiting", log);
        }
    }
}
