using System;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// The game from its start (the managers' prefab) against the server stand-in.
    /// </summary>
    public class StartTests : IDisposable
    {
        readonly GameRun run = new GameRun();

        public void Dispose()
        {
            run.Dispose();
        }

        [Fact]
        public void GuestFromTheStartReachesTheMainMenuWithItsCarouselAndCurrencyBar()
        {
            run.StartAtMainMenu();
            string screen = run.Screen();
            Assert.Contains("r_CarouselContainer/r_BtnCarouselLeft/r_TxtTitle \"Practice\"", screen);
            Assert.Contains("r_CarouselContainer/r_BtnCarouselCenter/r_TxtTitle \"Versus\"", screen);
            Assert.Contains("r_TxtModeDescription \"Practice\"", screen);
            Assert.Contains("r_MainTopContainer/r_TxtDiamonds \"0\"", screen);
            Assert.Contains("r_MainTopContainer/r_TxtStamps \"0\"", screen);
            Assert.DoesNotContain("[Exception]", run.Output.ToString());
        }

        // The player's clock runs 30 frames a second: below the 40 fps minimum but not the 30, so effects are stripped.
        [Fact]
        public void FrameRateMeasuredOnTheLoginScreenStripsEffectsFromTheMainMenu()
        {
            run.StartAtMainMenu();
            Assert.Equal(PerformanceManager.PerformanceState.stripFX, PerformanceManager.currentState);
            Assert.False(PerformanceManager.CheckLowDetailRequired());
        }

        // With the server down, start-up waits out its 5 s for the settings before the login screen offers offline play.
        [Fact]
        public void WithTheServerDownPlayOfflineAfterStartUpsTimeoutStaysInTheMainMenu()
        {
            run.Server.Dispose();
            run.Start();
            run.Run("wait 4");
            Assert.DoesNotContain("LoginState", run.Screen());
            run.Run("wait 3", "click r_Btn_SubAction", "wait 6");
            Assert.True(UserDataManager.OfflineModusEnabled);
            Assert.Contains("r_UIRoot/MainMenuState/r_MainTopContainer", run.Screen());
        }

        [Fact]
        public void CarouselItemClickedOnTheRightComesIntoFocusAndOpensItsMode()
        {
            run.StartAtMainMenu();
            // Practice is in focus and Versus stands on its right.
            run.Run("click r_BtnCarouselCenter", "wait 1");
            Assert.Contains("r_TxtModeDescription \"Versus\"", run.Screen());
            // In focus, Versus signs the guest in, then opens the friends to challenge.
            run.Run("click r_BtnCarouselCenter", "wait 3", "click r_BtnCarouselCenter", "wait 3");
            Assert.Contains("r_UIRoot/FriendSelectGuiState/r_Select a friend \"Select a friend\"", run.Screen());
        }

        [Fact]
        public void MusicSwitchedOffInTheSettingsStaysOffAfterARestart()
        {
            run.StartAtMainMenu();
            run.Run("click r_BtnSettings", "wait 2", "toggle r_ToggleMusic");
            Assert.Contains("r_ToggleMusic [Toggle off]", run.Screen());
            run.Run("quit");

            run.StartAtMainMenu();
            Assert.Equal(0f, AudioManager.Instance.channelMaxVolumeOverride[AudioChannelIDX.MainMenu]);
            run.Run("click r_BtnSettings", "wait 2");
            string screen = run.Screen();
            Assert.Contains("r_ToggleMusic [Toggle off]", screen);
            Assert.Contains("r_ToggleSFX [Toggle on]", screen);
            Assert.DoesNotContain("[Exception]", run.Output.ToString());
        }

        [Fact]
        public void LowPassPutOnTheWholeMixComesOffTheMusicAgain()
        {
            run.StartAtMainMenu();
            AudioGlobalChannel mix = AudioManager.Instance.globalChannel;
            mix.ApplyLowPassFilter(500f);
            run.Run("wait 1");
            Assert.NotNull(GameRun.Find<UnityEngine.AudioLowPassFilter>());
            Assert.True(mix.RemoveFilter<UnityEngine.AudioLowPassFilter>());
            run.Run("wait 1");
            Assert.Null(GameRun.Find<UnityEngine.AudioLowPassFilter>());
        }
    }
}
