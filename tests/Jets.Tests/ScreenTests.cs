/*
 * Drives the built game through the player by clicking UI objects by name. It then checks the
 * currency, the input lock and the popup state that the clicks leave behind.
 */
using System;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// The shop and an open popup over the main menu, played through the game from its start against the server stand-in. (The revive popup and the
    /// single-player game over are played in GameSceneTests.)
    /// </summary>
    public class ScreenTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own GameRun, which is
        /// disposed afterwards.
        /// </summary>
        readonly GameRun run = new GameRun();

        public void Dispose()
        {
            run.Dispose();
        }

        [Fact]
        public void ShopPurchaseAnsweredUnpaidLeavesTheWingsUnchanged()
        {
            run.StartAtMainMenu();
            run.Run("click MainMenuState/r_MainTopContainer/r_BtnShop", "wait 1");
            InventoryController inventory = GameRun.Find<UserDataManager>().inventoryController;
            int wings = inventory.diamonds;
            LockInputGuiState inputLock = GameRun.Find<LockInputGuiState>();

            // An empty reply means the click reached the button. While the purchase is pending,
            // the input lock is shown.
            Assert.Equal("", run.Run("click r_BtnBuy_wings_package_small"));
            Assert.True(inputLock.IsVisible);
            run.Run("wait 1");

            // After a second the unpaid answer has come back, and the diamonds count, which holds
            // the wings, is as it was before the click.
            Assert.False(inputLock.IsVisible);
            Assert.Equal(wings, inventory.diamonds);
            Assert.False(GameRun.Find<IapManager>().purchaseInProgress);
        }

        [Fact]
        public void OpenPopupsBackgroundTakesTheClickMeantForTheMenuBelow()
        {
            run.StartAtMainMenu();
            MainMenuSettingsChildState settings = GameRun.Find<MainMenuSettingsChildState>();
            // Escape on the main menu opens a ChoicePopup whose background covers the settings
            // button.
            run.Run("key Escape", "wait 1");

            Assert.DoesNotContain("r_BtnSettings [Button]", run.Screen());
            Assert.StartsWith("r_BtnSettings is under r_UIRoot/ChoicePopup(Clone)/r_Background", run.Run("click r_BtnSettings", "wait 2"));
            Assert.False(settings.IsVisible);

            // Declining closes the popup, so the same click now reaches the button and opens the
            // settings.
            run.Run("click r_Btn_Decline", "wait 1");
            Assert.Equal("", run.Run("click r_BtnSettings", "wait 2"));
            Assert.True(settings.IsVisible);
        }
    }
}
