/*
 * Each test plays the game through Player commands such as click, key, tap, wait and network, then
 * checks the text from run.Screen() for object paths, quoted texts and [Button] marks. Some
 * assertions also read game state directly, such as the login flag of the GigyaCommunicator found
 * in the scene and UserDataManager's offline flag. Each "wait N" runs N times 30 frames, which
 * gives the game time for transitions and for web requests that finish on a later frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// Log out, the Android back button, the connection watch and the server's status, played from the game's start.
    /// </summary>
    public class AccountTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test and calls Dispose after it, so
        /// every test gets its own GameRun.
        /// </summary>
        readonly GameRun run = new GameRun();

        public void Dispose()
        {
            run.Dispose();
        }

        // Analytics hears of the sign-in and the log-out.
        [Fact]
        public void LogoutInTheSettingsReturnsToTheLoginScreen()
        {
            // The count is taken before the game starts, so the range read below holds only the
            // events of this test, whatever earlier tests left in the list.
            int sent = GA.Sent.Count;
            run.StartAtMainMenu("alice");
            run.Run("click r_BtnSettings", "wait 2");
            Assert.Contains("r_TxtLoggedSocial \"Facebook\"", run.Screen());
            run.Run("click r_BtnLogout", "wait 3");
            // The screen text shows [Button] only for a usable button that nothing covers, so this
            // check proves that the login button can be tapped, not just that it exists.
            Assert.Contains("r_UIRoot/LoginState/r_ConnectBtns/r_BtnLogin [Button]", run.Screen());
            Assert.False(GameRun.Find<GigyaCommunicator>().IsLoggedIn);
            List<string> events = GA.Sent.GetRange(sent, GA.Sent.Count - sent);
            Assert.Contains("Design Flow:Login Screen:Choose Login 1", events);
            Assert.Contains("Design Flow:Log Out 1", events);
        }

        // Back closes an open panel, steps back in the game set-up, asks before logging out and before quitting.
        [Fact]
        public void AndroidBackButtonStepsBackOneScreenAtATimeAndAsksBeforeLoggingOutOrQuitting()
        {
            // The player is kept so that the test can check at the end that the quit popup really
            // ended the game.
            Player player = run.StartAtMainMenu();
            run.Run("click r_BtnSettings", "wait 2", "key Escape", "wait 2");
            Assert.DoesNotContain("r_BtnLogout", run.Screen());
            // After "ams" is picked, one Escape must undo only that step: the title still names
            // Amsterdam, but the second selection stack element is gone.
            run.Run("click r_BtnCarouselLeft", "wait 3", "click ams", "wait 2", "key Escape", "wait 2");
            string screen = run.Screen();
            Assert.Contains("GameSetupGuiState/r_HideableGroup/r_TxtTitleChoice \"Amsterdam\"", screen);
            Assert.DoesNotContain("r_SelectionStackElement_2", screen);
            run.Run("key Escape", "wait 2");
            Assert.Contains("r_UIRoot/MainMenuState/r_MainTopContainer", run.Screen());

            // On the main menu, Escape asks before logging out instead of stepping back.
            run.Run("key Escape", "wait 1");
            Assert.Contains("ChoicePopup(Clone)/r_Txt_Header \"Log out\"", run.Screen());
            run.Run("click r_Btn_Accept", "wait 3");
            Assert.Contains("r_UIRoot/LoginState/r_ConnectBtns/r_BtnGuest [Button]", run.Screen());

            run.Run("key Escape", "wait 1");
            Assert.Contains("ChoicePopup(Clone)/r_Txt_Header \"Quit\"", run.Screen());
            Assert.False(player.HasQuit);
            // No wait follows, because click calls the button's onClick at once without running a
            // frame, so the quit must happen inside that handler.
            run.Run("click r_Btn_Accept");
            Assert.True(player.HasQuit);
        }

        [Fact]
        public void ConnectionLostLeadsToOfflinePlayAndWhenItIsFoundGoOnlineReturnsToTheLoginScreen()
        {
            run.StartAtMainMenu();
            // With the network off, every request fails; six seconds are 180 frames for the
            // connection watch to notice.
            run.Run("network off", "wait 6");
            Assert.Contains("ChoicePopup(Clone)/r_Txt_Header \"Connection lost\"", run.Screen());
            // The sub-action of each popup leads on toward offline play; the guest sign-in in
            // between must fail while the network is still off.
            run.Run("click r_Btn_SubAction", "wait 3", "click r_BtnGuest", "wait 1");
            Assert.Contains("ChoicePopup(Clone)/r_Txt_Header \"No connection\"", run.Screen());
            run.Run("click r_Btn_SubAction", "wait 3");
            Assert.True(UserDataManager.OfflineModusEnabled);
            Assert.Contains("OfflineWarningGuiState/r_OfflineIndication [Button]", run.Screen());

            run.Run("network on", "wait 6");
            Assert.Contains("ChoicePopup(Clone)/r_Txt_Header \"Connection found\"", run.Screen());
            run.Run("click r_Btn_Action", "wait 3");
            Assert.False(UserDataManager.OfflineModusEnabled);
            string screen = run.Screen();
            Assert.Contains("r_UIRoot/LoginState/r_ConnectBtns/r_BtnGuest [Button]", screen);
            Assert.DoesNotContain("r_OfflineIndication", screen);
        }

        // Start-up's own calls answer while no screen is up; the guest's sign-in is answered on the login screen.
        [Fact]
        public void ServerDownForMaintenanceSaysSoAndOffersOfflinePlay()
        {
            // The running server is stopped, its backend.json is replaced so that it asks for
            // maintenance, and a new server is started before the game itself, so the game's first
            // calls already get that answer.
            run.Server.Dispose();
            File.WriteAllText(Path.Combine(run.Dir, "backend", "backend.json"), "{\"Maintenance\": true}");
            run.StartServer();
            run.Start();
            run.Run("wait 6", "click r_BtnGuest", "wait 1");
            string screen = run.Screen();
            Assert.Contains("ServerStatusPopup(Clone)/r_Txt_Header \"Maintenance\"", screen);
            // A maintenance answer offers no update button, only offline play.
            Assert.DoesNotContain("r_Btn_Update", screen);
            run.Run("click r_Btn_Offline", "wait 3");
            Assert.True(UserDataManager.OfflineModusEnabled);
            screen = run.Screen();
            Assert.Contains("r_UIRoot/MainMenuState/r_MainTopContainer", screen);
            Assert.DoesNotContain("ServerStatusPopup", screen);
        }
    }
}
