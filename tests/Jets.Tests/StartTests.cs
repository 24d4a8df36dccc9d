using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using JetsBackend;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// The game from its start (the managers' prefab) against the server stand-in, started in this process on a free port
    /// that the game's backend host is mapped to.
    /// </summary>
    public class StartTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "jets-start-" + Guid.NewGuid().ToString("N"));
        readonly StringWriter output = new StringWriter();
        readonly BackendServer server;
        readonly string url;

        public StartTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port;
            server = new BackendServer(port, Path.Combine(dir, "backend"), GlobalGameplaySettings.GetXML);
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(dir, true);
        }

        // Started, then in as a guest once the login screen shows.
        Player StartAsGuest()
        {
            var player = new Player(new PlayerOptions { DataPath = Path.Combine(dir, "data"), Hosts = { ["jetsbe.example"] = url }, Output = output });
            player.Start();
            player.Execute("wait 5");
            Assert.Contains("r_UIRoot/LoginState/r_ConnectBtns/r_BtnGuest [Button]", player.Execute("screen"));
            player.Execute("click r_BtnGuest");
            player.Execute("wait 3");
            return player;
        }

        [Fact]
        public void GuestFromTheStartReachesTheMainMenuWithItsCarouselAndCurrencyBar()
        {
            using (Player player = StartAsGuest())
            {
                string screen = player.Execute("screen");
                Assert.Contains("r_CarouselContainer/r_BtnCarouselLeft/r_TxtTitle \"Practice\"", screen);
                Assert.Contains("r_CarouselContainer/r_BtnCarouselCenter/r_TxtTitle \"Versus\"", screen);
                Assert.Contains("r_TxtModeDescription \"Practice\"", screen);
                Assert.Contains("r_MainTopContainer/r_TxtDiamonds \"0\"", screen);
                Assert.Contains("r_MainTopContainer/r_TxtStamps \"0\"", screen);
            }
            Assert.DoesNotContain("[Exception]", output.ToString());
        }

        // With the server down, start-up waits out its 5 s for the settings before the login screen offers offline play.
        [Fact]
        public void WithTheServerDownPlayOfflineAfterStartUpsTimeoutStaysInTheMainMenu()
        {
            server.Dispose();
            using (var player = new Player(new PlayerOptions { DataPath = Path.Combine(dir, "data"), Hosts = { ["jetsbe.example"] = url }, Output = output }))
            {
                player.Start();
                player.Execute("wait 4");
                Assert.DoesNotContain("LoginState", player.Execute("screen"));
                player.Execute("wait 3");
                player.Execute("click r_Btn_SubAction");
                player.Execute("wait 6");
                Assert.True(UserDataManager.OfflineModusEnabled);
                Assert.Contains("r_UIRoot/MainMenuState/r_MainTopContainer", player.Execute("screen"));
            }
        }

        [Fact]
        public void CarouselItemClickedOnTheRightComesIntoFocusAndOpensItsMode()
        {
            using (Player player = StartAsGuest())
            {
                // Practice is in focus and Versus stands on its right.
                player.Execute("click r_BtnCarouselCenter");
                player.Execute("wait 1");
                Assert.Contains("r_TxtModeDescription \"Versus\"", player.Execute("screen"));
                // In focus, Versus signs the guest in, then opens the friends to challenge.
                player.Execute("click r_BtnCarouselCenter");
                player.Execute("wait 3");
                player.Execute("click r_BtnCarouselCenter");
                player.Execute("wait 3");
                Assert.Contains("r_UIRoot/FriendSelectGuiState/r_Select a friend \"Select a friend\"", player.Execute("screen"));
            }
        }

        [Fact]
        public void MusicSwitchedOffInTheSettingsStaysOffAfterARestart()
        {
            using (Player player = StartAsGuest())
            {
                player.Execute("click r_BtnSettings");
                player.Execute("wait 2");
                player.Execute("toggle r_ToggleMusic");
                Assert.Contains("r_ToggleMusic [Toggle off]", player.Execute("screen"));
                player.Execute("quit");
            }
            using (Player player = StartAsGuest())
            {
                Assert.Equal(0f, AudioManager.Instance.channelMaxVolumeOverride[AudioChannelIDX.MainMenu]);
                player.Execute("click r_BtnSettings");
                player.Execute("wait 2");
                string screen = player.Execute("screen");
                Assert.Contains("r_ToggleMusic [Toggle off]", screen);
                Assert.Contains("r_ToggleSFX [Toggle on]", screen);
            }
            Assert.DoesNotContain("[Exception]", output.ToString());
        }
    }
}
