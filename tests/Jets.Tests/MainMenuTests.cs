/*
 * Plays the main menu from a fresh start. A message is sent to the server and then counted, listed
 * and deleted. The messages are opened with the server down and then retried. The scores show a
 * not-available panel. The rate prompt opens on the third launch. PlayerPrefs keys are checked to
 * show what each rate button stores.
 */
using System;
using UnityEngine;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// The main menu's messages, scores and rate-this-app prompt, played from the game's start.
    /// </summary>
    public class MainMenuTests : IDisposable
    {
        readonly GameRun run = new GameRun();

        public void Dispose()
        {
            run.Dispose();
        }

        [Fact]
        public void MessageSentThroughTheServerIsCountedListedAndDeleted()
        {
            run.Start();
            run.Run("wait 5");
            // The guest this start signed in is the server's first user.
            GameRun.Find<BackendManager>().SendMessages("Wing won", "You won a wing.", "1", "reward_wing", "", null, false);
            // This frame lets the message reach the server before the menu loads its count.
            run.Run("wait 1");
            run.EnterMainMenu();
            Assert.Contains("r_BtnMail/r_RectMessagesCount/r_TxtMessagesCount \"1\"", run.Screen());

            run.Run("click r_BtnMail", "wait 2");
            Assert.Contains("r_ContentHolder/MessageElement(Clone)/r_TxtTitle \"Wing won\"", run.Screen());
            run.Run("click r_BtnDelete", "wait 1");
            string screen = run.Screen();
            Assert.DoesNotContain("MessageElement", screen);
            Assert.Contains("r_NoMessages/r_TxtNoMessages \"You have no messages.\"", screen);
            run.Run("click r_BtnBack", "wait 2");
            // With no messages left, the count badge is gone, not showing zero.
            Assert.DoesNotContain("r_TxtMessagesCount", run.Screen());
        }

        [Fact]
        public void LeavingTheMainMenuRemovesItsChildScreens()
        {
            run.StartAtMainMenu();
            run.Run("click r_BtnMail", "wait 2", "click r_BtnBack", "wait 2", "click r_BtnCarouselLeft", "wait 3");
            // GameObject.Find returns null once the messages child screen has been destroyed.
            Assert.Null(GameObject.Find("MainMenuMessagesChildState"));
        }

        [Fact]
        public void ServerUnreachableWhenTheMessagesOpenOffersARetryThatLoadsThem()
        {
            run.StartAtMainMenu();
            GameRun.Find<BackendManager>().SendMessages("Wing won", "You won a wing.", "1", "reward_wing", "", null, false);
            run.Run("wait 1");
            run.Server.Dispose();
            run.Run("click r_BtnMail", "wait 2");
            Assert.Contains("ChoicePopup(Clone)/r_Txt_Header \"Server unreachable\"", run.Screen());
            run.StartServer();
            // The popup's action button retries the load against the restarted server.
            run.Run("click r_Btn_Action", "wait 2");
            string screen = run.Screen();
            Assert.DoesNotContain("ChoicePopup", screen);
            Assert.Contains("MessageElement(Clone)/r_TxtTitle \"Wing won\"", screen);
        }

        [Fact]
        public void ScoresShowTheNotAvailablePanelUntilATap()
        {
            run.StartAtMainMenu();
            run.Run("click r_BtnScores", "wait 1");
            Assert.Contains("BetaNotAvailableGuiState/r_TxtMessage \"Not available\"", run.Screen());
            run.Run("tap 640 360", "wait 1");
            Assert.DoesNotContain("BetaNotAvailableGuiState", run.Screen());
        }

        [Fact]
        public void RateThisAppOpensOnTheThirdLaunchAndRateOpensTheStore()
        {
            // Launches one and two show no prompt; each StartAtMainMenu sets sessionLocked back,
            // so every launch is counted.
            for (int launch = 1; launch < 3; launch++)
            {
                run.StartAtMainMenu();
                Assert.DoesNotContain("r_BtnRateApp", run.Screen());
                run.Player.Dispose();
            }
            run.StartAtMainMenu();
            Assert.Contains("RateThisAppGuiState/r_BtnRateApp [Button]", run.Screen());
            run.Run("click r_BtnRateApp", "wait 1");
            Assert.DoesNotContain("r_BtnRateApp", run.Screen());
            // Rating stores "true" and prints the store URL that the player opened.
            Assert.Equal("true", PlayerPrefs.GetString("RateApp_UserHasRated"));
            Assert.Contains("OpenURL market://details?id=", run.Output.ToString());
        }

        // Remind later counts the launches anew; don't bother ends them. Neither opens the store.
        [Theory]
        [InlineData("r_BtnRemindLater", false)]
        [InlineData("r_BtnDontBother", true)]
        public void RateThisAppsOtherButtonsCloseItWithoutRating(string button, bool dontBother)
        {
            run.Start();
            // The open count is set to 2, so the next launch is the third and the prompt opens.
            PlayerPrefs.SetInt("RateApp_OpenAppCount", 2);
            run.Player.Dispose();
            run.StartAtMainMenu();
            run.Run("click " + button, "wait 1");
            Assert.DoesNotContain("r_BtnRateApp", run.Screen());
            // Both buttons remove the launch count, and neither stores a rating.
            Assert.False(PlayerPrefs.HasKey("RateApp_OpenAppCount"));
            Assert.False(PlayerPrefs.HasKey("RateApp_UserHasRated"));
            Assert.Equal(dontBother, PlayerPrefs.HasKey("RateApp_UserDontBother"));
            Assert.DoesNotContain("OpenURL", run.Output.ToString());
        }
    }
}
