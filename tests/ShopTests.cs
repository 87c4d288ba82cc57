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
