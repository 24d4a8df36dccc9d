using System;
using System.Collections.Generic;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// The travel feature, played from the game's start: a flight booked through the server, its booking reward, the
    /// check-in reward at the airport and the flight's local notifications.
    /// </summary>
    public class FlightTests : IDisposable
    {
        readonly GameRun run = new GameRun();

        public void Dispose()
        {
            run.Dispose();
        }

        // Alice books a flight through the server; the game's next launch signs her in again on its own and finds it.
        void BookFlightAndRelaunch(int hoursFromNow, string zone = null)
        {
            run.StartAtMainMenu("alice");
            GameRun.Find<BackendManager>().AddFlightToBackend(GameRun.Find<UserDataManager>().currentUser.localUserId, "London", hoursFromNow, null, false);
            run.Run("wait 1");
            run.Player.Dispose();
            run.Start("alice", zone);
            run.Run("wait 8");
        }

        static List<LocalNotificationTemplate> Pending()
        {
            return SA_Singleton<AndroidNotificationManager>.instance.LoadPendingNotifications(true);
        }

        [Fact]
        public void NewFlightShowsItsBookingRewardOnceAndSchedulesItsTwoNotifications()
        {
            BookFlightAndRelaunch(30);
            string screen = run.Screen();
            Assert.Contains("FlightInfoGuiState/r_TxtInformation \"Have a good flight to London!", screen);
            Assert.Contains("FlightInfoGuiState/r_TxtInitialReward \"10 wings\"", screen);
            Assert.Equal(new[] { "initial", "reminder" }, Pending().ConvertAll(item => item.extraData.TrimEnd("0123456789".ToCharArray())));

            run.Run("click r_BtnRemind", "wait 1");
            screen = run.Screen();
            Assert.Contains("UnlockOverlayGuiState/r_TxtSubtitle \"Rewarded!\"", screen);
            Assert.Contains("UnlockOverlayGuiState/r_TxtAmount \"+10\"", screen);
            Assert.Contains("r_MainTopContainer/r_TxtDiamonds \"10\"", screen);

            run.Player.Dispose();
            run.Start("alice");
            run.Run("wait 8");
            Assert.DoesNotContain("FlightInfoGuiState", run.Screen());
        }

        [Fact]
        public void CheckInRewardInsideTheFlightsZoneIsCreditedAndClaimingItCancelsTheFlightsNotification()
        {
            BookFlightAndRelaunch(2, "Tuinkant");
            Assert.Single(Pending());
            run.Run("click r_BtnRemind", "wait 1", "tap 640 360", "wait 8");
            string screen = run.Screen();
            Assert.Contains("FlightRewardGuiState/r_TxtReward \"20 wings\"", screen);
            Assert.Contains("r_MainTopContainer/r_TxtDiamonds \"30\"", screen);

            run.Run("click r_BtnClaim", "wait 1");
            Assert.Contains("UnlockOverlayGuiState/r_TxtAmount \"+20\"", run.Screen());
            Assert.Empty(Pending());
        }

        [Fact]
        public void CheckInRewardWaitsWhileTheDeviceIsOutsideTheFlightsZone()
        {
            BookFlightAndRelaunch(2);
            run.Run("click r_BtnRemind", "wait 1", "tap 640 360", "wait 8");
            string screen = run.Screen();
            Assert.DoesNotContain("FlightRewardGuiState", screen);
            Assert.Contains("r_MainTopContainer/r_TxtDiamonds \"10\"", screen);
        }
    }
}
