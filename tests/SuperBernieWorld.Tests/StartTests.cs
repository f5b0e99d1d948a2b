/*
 * Runs the game on a scripted input and checks its text output for the window title, the
 * disclaimer, the switch to the title mode and the volume line.
 */
using Xunit;

namespace SuperBernieWorld.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsDisclaimerThenAnyInputLeadsToTitle()
        {
            string output = Play.Run("wait 10\nscreen\nX\nwait 120\nscreen\n");
            Assert.Contains("window: Super Bernie World", output);
            Assert.Contains("This game is designed", output);
            Assert.Contains("Starting 'Titlescreen' mode", output);
            Assert.Contains("Volume 50%", output);
        }
    }
}
