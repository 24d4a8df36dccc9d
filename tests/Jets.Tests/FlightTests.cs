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

        // Alice books a flight through the server.
        void BookFlight(int hoursFromNow)
        {
            run.StartAtMainMenu("alice");
            GameRun.Find<BackendManager>().AddFlightToBackend(GameRun.Find<UserDataManager>().currentUser.localUserId, "London", hoursFromNow, null, false);
            run.Run("wait 1");
        }

        // The game's next launch signs Alice in again on its own and finds her flights.
        void Relaunch(string zone = null)
        {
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
            BookFlight(30);
            Relaunch();
            string screen = run.Screen();
            Assert.Contains("FlightInfoGuiState/r_TxtInformation \"Have a good flight to London!", screen);
            Assert.Contains("FlightInfoGuiState/r_TxtInitialReward \"10 wings\"", screen);
            Assert.Equal(new[] { "initial", "reminder" }, Pending().ConvertAll(item => item.extraData.TrimEnd("0123456789".ToCharArray())));

            run.Run("click r_BtnRemind", "wait 1");
            screen = run.Screen();
            Assert.Contains("UnlockOverlayGuiState/r_TxtTitle \"Rewarded!\"", screen);
            Assert.Contains("UnlockOverlayGuiState/r_TxtAmount \"+10\"", screen);
            Assert.Contains("r_MainTopContainer/r_TxtDiamonds \"10\"", screen);

            Relaunch();
            Assert.DoesNotContain("FlightInfoGuiState", run.Screen());
        }

        [Fact]
        public void NewFlightMarkedReadHandsItsClaimedBookingRewardToTheCallback()
        {
            BookFlight(30);
            FlightDataController flights = GameRun.Find<UserDataManager>().flightController;
            FlightRewardData claimed = null;
            flights.LoadAndParseTravels(list => flights.SetFlightStatus(list[0].hash, "read", reward => claimed = reward));
            run.Run("wait 1");
            Assert.Equal(10, claimed.diamonds);
        }

        [Fact]
        public void NotificationsSwitchedOffInTheSettingsAreNotScheduled()
        {
            BookFlight(30);
            run.Run("click r_BtnSettings", "wait 2", "toggle r_ToggleNotifications");
            Relaunch();
            Assert.Contains("FlightInfoGuiState/r_BtnRemind [Button]", run.Screen());
            Assert.Empty(Pending());
        }

        [Fact]
        public void CheckInRewardInsideTheFlightsZoneIsCreditedAndClaimingItCancelsTheFlightsNotification()
        {
            BookFlight(2);
            Relaunch();
            int scheduled = Assert.Single(Pending()).id;
            run.Run("click r_BtnRemind", "wait 1");
            Relaunch("Tuinkant");
            Assert.Equal(scheduled, Assert.Single(Pending()).id);
            // The third launch opens the rate prompt over the menu.
            run.Run("click r_BtnRemindLater", "wait 8");
            string screen = run.Screen();
            Assert.Contains("FlightRewardGuiState/r_TxtReward \"20 wings\"", screen);
            Assert.Contains("r_MainTopContainer/r_TxtDiamonds \"30\"", screen);

            run.Run("click r_BtnClaim", "wait 1");
            Assert.Contains("UnlockOverlayGuiState/r_TxtAmount \"+20\"", run.Screen());
            Assert.Empty(Pending());

            // A later launch in the zone, given the time the third one took, offers the claimed reward no more.
            Relaunch("Tuinkant");
            run.Run("wait 12");
            screen = run.Screen();
            Assert.DoesNotContain("FlightRewardGuiState", screen);
            Assert.Contains("r_MainTopContainer/r_TxtDiamonds \"30\"", screen);
        }

        [Fact]
        public void CheckInRewardWaitsWhileTheDeviceIsOutsideTheFlightsZone()
        {
            BookFlight(2);
            Relaunch();
            run.Run("click r_BtnRemind", "wait 1", "tap 640 360", "wait 8");
            string screen = run.Screen();
            Assert.DoesNotContain("FlightRewardGuiState", screen);
            Assert.Contains("r_MainTopContainer/r_TxtDiamonds \"10\"", screen);
        }
    }
}
