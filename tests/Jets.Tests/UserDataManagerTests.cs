/*
 * Signs in the device's guest in a running game and drives UserDataManager and its
 * InventoryController. The tests save a session to earn stamps, buy and use a powerup, and switch
 * offline mode. Purchases and online saves answer through callbacks after frames are run, so the
 * helpers run two frames before results are read. A second StartAsGuest after quit checks what
 * outlived the first run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// UserDataManager and its inventory in the player, against the server stand-in.
    /// </summary>
    public class UserDataManagerTests : IDisposable
    {
        readonly GameRun run = new GameRun();

        public void Dispose()
        {
            run.Dispose();
        }

        /// <summary>
        /// A run of the game signed in as this device's guest, through the managers the start made.
        /// </summary>
        UserDataManager StartAsGuest()
        {
            run.Start();
            run.Run("wait 2");
            UserDataManager userManager = GameRun.Find<UserDataManager>();
            // Asks for the guest login again and waits two frames for the user data to arrive. The
            // assertion fails the test if the data did not arrive.
            userManager.RetryUserLogin();
            run.Player.RunFrames(2);
            Assert.True(userManager.receivedUserData);
            return userManager;
        }

        List<string> Purchase(InventoryController inventory, int offerId)
        {
            List<string> results = new List<string>();
            // Each answer becomes "flag message", so a success with an empty message reads "True
            // ".
            inventory.PurchasePowerup(offerId, false, (succesfull, message) => results.Add(succesfull + " " + message));
            run.Player.RunFrames(2);
            return results;
        }

        [Fact]
        public void PowerupBoughtWithEnoughStampsIsPaidOwnedUsedAndKeptForTheNextRun()
        {
            UserDataManager userManager = StartAsGuest();
            InventoryController inventory = userManager.inventoryController;
            userManager.menuChoices = new UserMenuChoices { cityType = CityType.ams };
            // The save takes the player's session from GameplayAccesPoint, so a controller and a
            // collectStamps session worth 200 stamps are set up first.
            GameplayAccesPoint.Instance.gameSessionDataController = new GameObject("Session").AddComponent<GameSessionDataController>();
            GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession = new GameSessionData { missionType = MissionType.collectStamps, stampsCollected = 200 };
            bool saved = false;
            userManager.SaveSessionDataToDatabase((succesfull, challengeId, wings, message) => saved = succesfull);
            run.Player.RunFrames(2);
            Assert.True(saved);
            Assert.Equal(200, inventory.stamps);

            List<string> currency = new List<string>();
            inventory.OnCurrencyUpdate += (diamonds, stamps) => currency.Add(diamonds + "/" + stamps);
            // Offer 3 is paid in stamps: there are 200 before and 20 after, so it costs 180. The
            // new totals are reported once, as 0/20.
            Assert.Equal(new[] { "True " }, Purchase(inventory, 3));

            Assert.Equal(new[] { "0/20" }, currency);
            Assert.Equal(20, inventory.stamps);
            Assert.Equal(1, inventory.ownedInventoryItems.Find(item => item.id == (int)PowerUpTypes.CoinMagnet).amount);
            List<bool> used = new List<bool>();
            inventory.UsePowerup((int)PowerUpTypes.CoinMagnet, (succesfull, message) => used.Add(succesfull));
            // Only one CoinMagnet was bought, so the second use fails.
            inventory.UsePowerup((int)PowerUpTypes.CoinMagnet, (succesfull, message) => used.Add(succesfull));
            Assert.Equal(new[] { true, false }, used);

            run.Run("quit");
            // The 20 stamps left over come back after a restart, so the purchase was kept beyond
            // this run.
            Assert.Equal(20, StartAsGuest().inventoryController.stamps);
        }

        [Fact]
        public void PowerupWithTooFewStampsIsRefusedByTheServerAndNothingChanges()
        {
            InventoryController inventory = StartAsGuest().inventoryController;
            Assert.NotEmpty(inventory.buyablePowerups);
            List<string> currency = new List<string>();
            inventory.OnCurrencyUpdate += (diamonds, stamps) => currency.Add(diamonds + "/" + stamps);

            // A new guest has 0 stamps, fewer than offer 3 costs, so the refusal fires no currency
            // event.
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
            // Offline mode is already on, so a second switch returns false and does not notify the
            // listener again.
            Assert.False(userManager.GoToOfflineMode());
            bool saved = false;
            // While offline, the save answers during the call itself, with challengeId -1.
            userManager.SaveSessionDataToDatabase((succesfull, challengeId, wings, message) => saved = succesfull && challengeId == -1);
            Assert.True(saved);
            userManager.DisableOfflineMode();

            Assert.False(UserDataManager.OfflineModusEnabled);
            Assert.Equal(new[] { true, false }, heard);
        }
    }
}
