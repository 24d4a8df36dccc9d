using System;
using System.Collections.Generic;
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
    /// UserDataManager and its inventory in the player, against the server stand-in started in this process on a free port.
    /// </summary>
    public class UserDataManagerTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "jets-user-" + Guid.NewGuid().ToString("N"));
        readonly BackendServer server;
        readonly string url;
        Player player;

        public UserDataManagerTests()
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
            player.Dispose();
            server.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A run of the game signed in as this device's guest: the managers the start made, or else made here.
        /// </summary>
        UserDataManager StartAsGuest()
        {
            player = new Player(new PlayerOptions { DataPath = Path.Combine(dir, "data"), Hosts = { ["jetsbe.example"] = url }, Output = new StringWriter() });
            player.Start();
            if (UnityEngine.Object.FindObjectOfType<UserDataManager>() == null)
            {
                GameObject managers = new GameObject("ManagersSystem");
                managers.AddComponent<BackendManager>();
                managers.AddComponent<UserDataManager>();
                managers.AddComponent<ManagersSystem>();
                player.RunFrames(1);
            }
            UserDataManager userManager = UnityEngine.Object.FindObjectOfType<UserDataManager>();
            userManager.RetryUserLogin();
            player.RunFrames(2);
            Assert.True(userManager.receivedUserData);
            return userManager;
        }

        List<string> Purchase(InventoryController inventory, int offerId)
        {
            List<string> results = new List<string>();
            inventory.PurchasePowerup(offerId, false, (succesfull, message) => results.Add(succesfull + " " + message));
            player.RunFrames(2);
            return results;
        }

        [Fact]
        public void PowerupBoughtWithEnoughStampsIsPaidOwnedUsedAndKeptForTheNextRun()
        {
            UserDataManager userManager = StartAsGuest();
            InventoryController inventory = userManager.inventoryController;
            userManager.menuChoices = new UserMenuChoices { cityType = CityType.ams };
            GameplayAccesPoint.Instance.gameSessionDataController = new GameObject("Session").AddComponent<GameSessionDataController>();
            GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession = new GameSessionData { missionType = MissionType.collectStamps, stampsCollected = 200 };
            bool saved = false;
            userManager.SaveSessionDataToDatabase((succesfull, challengeId, wings, message) => saved = succesfull);
            player.RunFrames(2);
            Assert.True(saved);
            Assert.Equal(200, inventory.stamps);

            List<string> currency = new List<string>();
            inventory.OnCurrencyUpdate += (diamonds, stamps) => currency.Add(diamonds + "/" + stamps);
            Assert.Equal(new[] { "True " }, Purchase(inventory, 3));

            Assert.Equal(new[] { "0/20" }, currency);
            Assert.Equal(20, inventory.stamps);
            Assert.Equal(1, inventory.ownedInventoryItems.Find(item => item.id == (int)PowerUpTypes.CoinMagnet).amount);
            List<bool> used = new List<bool>();
            inventory.UsePowerup((int)PowerUpTypes.CoinMagnet, (succesfull, message) => used.Add(succesfull));
            inventory.UsePowerup((int)PowerUpTypes.CoinMagnet, (succesfull, message) => used.Add(succesfull));
            Assert.Equal(new[] { true, false }, used);

            player.Execute("quit");
            Assert.Equal(20, StartAsGuest().inventoryController.stamps);
        }

        [Fact]
        public void PowerupWithTooFewStampsIsRefusedByTheServerAndNothingChanges()
        {
            InventoryController inventory = StartAsGuest().inventoryController;
            Assert.NotEmpty(inventory.buyablePowerups);
            List<string> currency = new List<string>();
            inventory.OnCurrencyUpdate += (diamonds, stamps) => currency.Add(diamonds + "/" + stamps);

            Assert.Equal(new[] { "False not enough stamps" }, Purchase(inventory, 3));

            Assert.Empty(currency);
            Assert.Equal(0, inventory.stamps);
            Assert.Empty(inventory.ownedInventoryItems);
        }

        [Fact]
        public void OfflineModeSwitchesOnOnceThenOffAndTellsItsListenerEachTime()
        {
            UserDataManager userManager = StartAsGuest();
            List<bool> heard = new List<bool>();
            userManager.OfflineModeListener += heard.Add;

            Assert.True(userManager.GoToOfflineMode());
            Assert.True(UserDataManager.OfflineModusEnabled);
            Assert.False(userManager.GoToOfflineMode());
            bool saved = false;
            userManager.SaveSessionDataToDatabase((succesfull, challengeId, wings, message) => saved = succesfull && challengeId == -1);
            Assert.True(saved);
            userManager.DisableOfflineMode();

            Assert.False(UserDataManager.OfflineModusEnabled);
            Assert.Equal(new[] { true, false }, heard);
        }
    }
}
