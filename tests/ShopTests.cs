using Billing;
using Elreno.Adrotator;
using Xunit;

namespace GameTests
{
	public class ShopTests : GameTest
	{
		public override void Dispose()
		{
			Store.SetTestPayments(false);
			base.Dispose();
		}

		// Coins: boosters bought in the Inventory are paid from the saved balance; a bundle the coins can't pay opens the shop.
		[Fact]
		public void InventorySpendsCoinsAndTheBalanceSurvivesARestart()
		{
			ReachLevel(5);
			ShopManager.current.AddCoins(30); // the player's savings, as spins, videos or purchases give them
			PlayLevel(5);
			Do("tap Lightening", "wait 2", "tap BuyPlan3", "wait 2");
			Assert.True(Shop.IsShopActive);
			Assert.Equal(30, ShopManager.current.GetCoins());
			Do("tap CloseShop", "wait 3", "tap BuyPlan1", "wait 2");
			Assert.False(Inventory.IsActive);
			Assert.Equal(20, ShopManager.current.GetCoins());
			Assert.Equal(1, ScoreManager.instance().GetBoosterCount(0));
			Boot();
			Assert.Equal(20, ShopManager.current.GetCoins());
		}

		// Shop: the map's shop icon opens the shop; a purchase the store leaves unpaid adds nothing, a paid one adds the pack.
		[Fact]
		public void OnlyAPaidPurchaseAddsItsCoins()
		{
			Boot();
			Do("tap Play", "wait 2", "tap SkipButton", "wait 3", "click Shop", "wait 3");
			Assert.True(Shop.IsShopActive);
			Do("tap BuyPack2", "wait 1");
			Assert.Equal(0, ShopManager.current.GetCoins());
			Store.SetTestPayments(true);
			Do("tap BuyPack2", "wait 1");
			Assert.Equal(250, ShopManager.current.GetCoins());
			Assert.True(MyAdRotator.current.adsRemoved);
			Do("tap CloseShop", "wait 4");
			Assert.False(Shop.IsShopActive);
			Assert.Contains("ui-text CoinsText \"250\"", Do("show"));
		}
	}
}
