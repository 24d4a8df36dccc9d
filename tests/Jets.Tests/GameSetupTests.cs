/*
 * Plays purchases in the game set-up from a guest start. A mission unlock or a power-up that costs
 * more wings than the player holds leads to the shop. There BuyWingsInTheShopAndCloseIt approves a
 * wings purchase through Unibiller before clicking buy. The tests then check the balance, the
 * unlock and the stock shown.
 */
using System;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// The game set-up's purchases and the Android back button, played from the game's start.
    /// </summary>
    public class GameSetupTests : IDisposable
    {
        readonly GameRun run = new GameRun();

        public void Dispose()
        {
            run.Dispose();
        }

        // The shop the game set-up opened sells 100 wings (a purchase the billing stand-in lets through for this test).
        void BuyWingsInTheShopAndCloseIt()
        {
            // The receipt's productId matches the product of the button clicked next.
            Unibiller.TestOnlyApproveNextPurchase("{\"orderId\": \"order-1\", \"productId\": \"wings_package_small\"}");
            run.Run("click r_BtnBuy_wings_package_small", "wait 1", "click r_BtnClose", "wait 2");
        }

        [Fact]
        public void MissionUnlockWithTooFewWingsOpensTheShopAndWithTheWingsBoughtThereIsPaidAndPlayable()
        {
            run.StartAtMainMenu();
            run.Run("click r_BtnCarouselLeft", "wait 3", "click ams", "wait 2", "click r_BtnNext", "wait 2");
            Assert.Contains("r_TxtDescription \"Unlock this mission for 30 wings", run.Screen());
            run.Run("click r_BtnBuyPinsSingle", "wait 2");
            ExperienceController experience = GameRun.Find<UserDataManager>().xpController;
            // Opening the shop did not unlock the mission, because the wings were too few.
            Assert.True(experience.IsLocked(MissionType.hitAndRun_Pigeon));

            BuyWingsInTheShopAndCloseIt();

            // After the purchase the pending unlock went through without another click. The 70
            // shown next is the balance left after paying the 30-wing unlock from the 100 bought.
            Assert.False(experience.IsLocked(MissionType.hitAndRun_Pigeon));
            string screen = run.Screen();
            Assert.Contains("GameSetupGuiState/r_TxtDiamonds \"70\"", screen);
            Assert.DoesNotContain("IapShopPopup", screen);
            Assert.DoesNotContain("Unlock this mission", screen);
            run.Run("click hitAndRun_Pigeon", "wait 2");
            Assert.Contains("r_SelectionStackElement_3/r_TxtChoice \"Pigeon chase\"", run.Screen());
        }

        [Fact]
        public void PowerUpIsRefusedWithTooFewStampsAndBoughtWithTheWingsBoughtInTheShopItOpens()
        {
            run.StartAtMainMenu();
            run.Run("click r_BtnCarouselLeft", "wait 3", "click ams", "wait 2", "click collectStamps", "wait 2", "click r_BtnNext", "wait 2");
            Assert.Contains("r_TxtTitleChoice \"Bubble\"", run.Screen());
            run.Run("click r_BtnBuyStamps", "wait 1");
            Assert.Contains("ChoicePopup(Clone)/r_Txt_Message \"You do not have enough to buy this.\"", run.Screen());
            run.Run("click r_Btn_Ok", "wait 1", "click r_BtnBuyPins", "wait 2");

            BuyWingsInTheShopAndCloseIt();

            string screen = run.Screen();
            // The power-up was paid for in wings from the purchase, and one is now in stock.
            Assert.Contains("GameSetupGuiState/r_TxtDiamonds \"92\"", screen);
            Assert.Contains("r_StockHolder/r_TxtAmount \"1\"", screen);
        }
    }
}
