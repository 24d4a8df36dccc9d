using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using JetsBackend;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// The shop and an open popup over the main menu, played through the game from its start, with the server stand-in in this process on a free port that the
    /// game's backend host points at. (The revive popup and the single-player game over are played in GameSceneTests.)
    /// </summary>
    public class ScreenTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "jets-screens-" + Guid.NewGuid().ToString("N"));
        readonly BackendServer server;
        readonly Player player;

        public ScreenTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new BackendServer(port, Path.Combine(dir, "backend"), GlobalGameplaySettings.GetXML);
            server.Start();
            var options = new PlayerOptions { DataPath = Path.Combine(dir, "data"), Output = TextWriter.Null };
            options.Hosts["jetsbe.example"] = "http://127.0.0.1:" + port;
            player = new Player(options);
            player.Start();
        }

        public void Dispose()
        {
            player.Dispose();
            server.Dispose();
            Directory.Delete(dir, true);
        }

        // Runs frames until the condition holds, for at most the seconds given.
        void WaitFor(Func<bool> condition, float seconds)
        {
            for (int frame = 0; frame < seconds * 30 && !condition(); frame++)
                player.RunFrames(1);
            Assert.True(condition());
        }

        static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        void ToMainMenu()
        {
            WaitFor(() => Find<LoginState>() != null && Find<LoginState>().IsVisible, 20);
            player.Execute("wait 5");
            player.Execute("click r_BtnGuest");
            WaitFor(() => Find<MainMenuState>() != null && Find<MainMenuState>().IsVisible, 20);
            player.Execute("wait 1");
        }

        [Fact]
        public void ShopPurchaseAnsweredUnpaidLeavesTheWingsUnchanged()
        {
            ToMainMenu();
            player.Execute("click MainMenuState/r_MainTopContainer/r_BtnShop");
            player.Execute("wait 1");
            InventoryController inventory = Find<UserDataManager>().inventoryController;
            int wings = inventory.diamonds;
            LockInputGuiState inputLock = Find<LockInputGuiState>();

            Assert.Equal("", player.Execute("click r_BtnBuy_wings_package_small"));
            Assert.True(inputLock.IsVisible);
            player.Execute("wait 1");

            Assert.False(inputLock.IsVisible);
            Assert.Equal(wings, inventory.diamonds);
            Assert.False(Find<IapManager>().purchaseInProgress);
        }

        [Fact]
        public void OpenPopupsBackgroundTakesTheClickMeantForTheMenuBelow()
        {
            ToMainMenu();
            MainMenuSettingsChildState settings = Find<MainMenuSettingsChildState>();
            player.Execute("key Escape");
            player.Execute("wait 1");

            Assert.DoesNotContain("r_BtnSettings [Button]", player.Execute("screen"));
            Assert.StartsWith("r_BtnSettings is under r_UIRoot/ChoicePopup(Clone)/r_Background", player.Execute("click r_BtnSettings"));
            player.Execute("wait 2");
            Assert.False(settings.IsVisible);

            player.Execute("click r_Btn_Decline");
            player.Execute("wait 1");
            Assert.Equal("", player.Execute("click r_BtnSettings"));
            player.Execute("wait 2");
            Assert.True(settings.IsVisible);
        }
    }
}
