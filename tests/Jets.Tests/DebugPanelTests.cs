/*
 * Checks that the debug panel opens only after six taps in a row at (1200, 700). A tap elsewhere
 * starts the count again, so five taps plus five more do not open it. The panel's Create flight
 * button stores a flight that the next launch shows.
 */
using System;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// The hidden debug panel, from the game's start: six taps in a row in the top-right corner open it.
    /// </summary>
    public class DebugPanelTests : IDisposable
    {
        readonly GameRun run = new GameRun();

        public void Dispose()
        {
            run.Dispose();
        }

        [Fact]
        public void SixTapsInTheCornerOpenThePanelAndItsCreateFlightBooksAFlightTheNextLaunchShows()
        {
            run.StartAtMainMenu("alice");
            string[] fiveTaps = { "tap 1200 700", "tap 1200 700", "tap 1200 700", "tap 1200 700", "tap 1200 700" };
            run.Run(fiveTaps);
            // This tap breaks the run, so the following five taps start a new count.
            run.Run("tap 600 300");
            run.Run(fiveTaps);
            Assert.DoesNotContain("\"Create flight in db\" [Button]", run.Screen());

            run.Run("tap 1200 700");
            Assert.Contains("\"Create flight in db\" [Button]", run.Screen());
            run.Run("click Create flight in db", "wait 1");

            run.Player.Dispose();
            run.Start("alice");
            run.Run("wait 8");
            Assert.Contains("FlightInfoGuiState/r_TxtInformation \"Have a good flight to London!", run.Screen());
        }
    }
}
