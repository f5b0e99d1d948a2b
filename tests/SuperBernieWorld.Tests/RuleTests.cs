/*
 * Drives coroutines, menu navigation and volume storage through their public calls and checks what
 * each call leaves behind. The counting and failing generators add to the shared steps counter
 * each time their body runs, so a test can tell whether a coroutine body was resumed at all. xUnit
 * builds a fresh instance of the class for each test, so the counter starts at zero every time.
 * The console test swaps Console.Out and restores it in a finally block so later output is not
 * captured.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Coroutines;
using HAlign = Franca.HAlign;
using Xunit;

namespace SuperBernieWorld.Tests
{
    /// <summary>
    /// The coroutine rules, menu selection and the stored volume.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Counts body runs across all generators made by this instance; the coroutine tests read
        /// it to see which coroutines actually ran.
        /// </summary>
        int steps;

        IEnumerable<int> Counting(int count)
        {
            for (int i = 1; i <= count; i++)
            {
                steps++;
                // Yields 10, 20 and so on, so each resumed value shows which step produced it.
                yield return i * 10;
            }
        }

        IEnumerable<int> Failing()
        {
            steps++;
            yield return 1;
            // Reached only on the second resume, after the first has yielded 1.
            throw new InvalidOperationException("body failed");
        }

        [Fact]
        public void CoroutineStepsOneYieldPerResumeAndEndsOnce()
        {
            var co = Coroutine.Create(Counting(2));
            // Creating a coroutine must not start its body.
            Assert.Equal(0, steps);

            Assert.Equal(10, co.Resume().ReturnValue);
            Assert.Equal(CoStatus.Suspended, co.Status);
            Assert.Equal(20, co.Resume(null).ReturnValue);
            Assert.Equal(CoStatus.Suspended, co.Status);

            // The resume that finds the end ends it, and keeps the last value yielded.
            Assert.Equal(CoStatus.Ended, co.Resume().Status);
            Assert.Equal(20, co.ReturnValue);
            // Resuming an ended coroutine runs nothing more, so steps stays at 2.
            co.Resume();
            Assert.Equal(2, steps);
        }

        [Fact]
        public void CoroutineThatThrowsEndsAndIsReported()
        {
            var output = new StringWriter();
            TextWriter old = Console.Out;
            // The failure is reported on Console.Out, so capture it here.
            Console.SetOut(output);
            try
            {
                var co = Coroutine.Create(Failing());
                co.Resume();
                co.Resume();
                Assert.Equal(CoStatus.Ended, co.Status);
            }
            finally
            {
                Console.SetOut(old);
            }
            Assert.Contains("body failed", output.ToString());
        }

        [Fact]
        public void PooledCoroutinesAreResumedByThePoolUntilTheyEnd()
        {
            var mine = Coroutine.Create(Counting(1), false);
            var pooled = Coroutine.Create(Counting(1), true);

            // Only the pooled coroutine is resumed: steps becomes 1, not 2, and mine stays
            // suspended.
            Core.Coroutines.ResumeAll();
            Assert.Equal(1, steps);
            Assert.Equal(10, pooled.ReturnValue);
            Assert.Equal(CoStatus.Suspended, mine.Status);
            Core.Coroutines.ResumeAll();
            Assert.Equal(CoStatus.Ended, pooled.Status);
        }

        [Fact]
        public void MenuMovesOverSelectableOptionsWrapsAndAccepts()
        {
            Play.Loaded();
            string accepted = null;
            int value = 0;
            var menu = new Menu(
                new MenuOption("Label", 0, 0),
                new MenuOption("First", 0, 0, HAlign.Center, () => accepted = "First"),
                new MenuOption("Value", 0, 0, HAlign.Center, () => accepted = "Value", () => value++, () => value--),
                new MenuOption("Last", 0, 0, HAlign.Center, () => accepted = "Last"));
            Assert.Equal(3, menu.SelectableCount);

            // Selected counts only the three selectable options and starts at 0 (First), so Up
            // wraps to 2 (Last).
            menu.Move(InputDirection.Up);
            Assert.Equal(2, menu.Selected);
            menu.Accept();
            Assert.Equal("Last", accepted);

            // Down twice goes from 2 to 0 to 1, landing on Value.
            menu.Move(InputDirection.Down);
            menu.Move(InputDirection.Down);
            Assert.Equal(1, menu.Selected);
            // Left and right change the value of an option that has handlers for them.
            menu.Move(InputDirection.Right);
            menu.Move(InputDirection.Right);
            menu.Move(InputDirection.Left);
            Assert.Equal(1, value);
            Assert.Equal(1, menu.Selected);
            // Down moves to Last, which has no right handler, so Right moves the selection forward
            // and wraps from 2 to 0.
            menu.Move(InputDirection.Down);
            menu.Move(InputDirection.Right);
            Assert.Equal(0, menu.Selected);
            menu.Accept();
            Assert.Equal("First", accepted);
        }

        [Fact]
        public void VolumeIsStoredAsWholePercentAndBadValuesAreIgnored()
        {
            Play.Loaded();
            string file = Path.Combine(Play.DataHome, "SuperBernieWorld", "volume");

            // 0.756 rounds to the whole percent 76, which reads back as 0.76.
            Audio.MasterVolume = 0.756;
            Core.SaveVolume();
            Assert.Equal("76", File.ReadAllText(file));
            Audio.MasterVolume = 0.2;
            Core.LoadStoredVolume();
            Assert.Equal(0.76, Audio.MasterVolume, 6);

            // An unparsable stored value leaves the current volume at 0.76.
            File.WriteAllText(file, "loud");
            Core.LoadStoredVolume();
            Assert.Equal(0.76, Audio.MasterVolume, 6);
            File.Delete(file);
        }
    }
}
