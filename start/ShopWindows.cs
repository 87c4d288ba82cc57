// Prefabs of the shop and prompt windows: Resources "Shop", "RateUs" and "FacebookReward".
using UnityEngine;

namespace GameStart
{
	public static class ShopWindows
	{
		public static void Register()
		{
			B.Res("Shop", () =>
			{
				GameObject g = Window("Shop", out GameObject board);
				Shop s = g.AddComponent<Shop>();
				g.AddComponent<DroppingWindow>().Board = board;
				B.Text("Title", board, 0, 3.3f, "Shop");
				s.CoinsText = B.Text("Coins", board, 0, 2.6f).GetComponent<TextMesh>();
				B.Tap("CloseShop", board, 2.6f, 3.3f, 0.8f, 0.8f);
				int n = ShopManager.PackCoins.Length;
				s.PackCoinTexts = new TextMesh[n];
				s.PackPriceTexts = new TextMesh[n];
				for (int i = 0; i < n; i++)
				{
					GameObject pack = B.Tap("BuyPack" + (i + 1), board, i % 2 == 0 ? -1.4f : 1.4f, 1.4f - (i / 2) * 1.6f, 2.4f, 1.4f);
					s.PackCoinTexts[i] = B.Text("PackCoins", pack, 0, 0.3f).GetComponent<TextMesh>();
					s.PackPriceTexts[i] = B.Text("PackPrice", pack, 0, -0.3f).GetComponent<TextMesh>();
				}
				Finish(g);
				return g;
			});
			B.Res("RateUs", () => Prompt("RateUs", "Enjoying the game? Rate it!", "Rate"));
			B.Res("FacebookReward", () => Prompt("FacebookReward", "Connect to Facebook for a reward!", "Connect"));
		}

		// A prompt (RateUs component) with a message, an action button and "Later".
		static GameObject Prompt(string name, string message, string action)
		{
			GameObject g = Window(name, out GameObject board);
			g.AddComponent<RateUs>();
			g.AddComponent<DroppingWindow>().Board = board;
			B.Text("Message", board, 0, 1, message);
			B.Tap(action, board, -1.3f, -1, 2, 1);
			B.Tap("Later", board, 1.3f, -1, 2, 1);
			Finish(g);
			return g;
		}

		// Root (window class and DroppingWindow are added by the caller, in that order) and the board
		// child with a kinematic Rigidbody2D for the landing swing.
		static GameObject Window(string name, out GameObject board)
		{
			GameObject g = B.Go(name);
			board = B.Spr(name + "Board", g);
			board.AddComponent<Rigidbody2D>().isKinematic = true;
			return g;
		}

		// Falls like the other windows; z 10 puts it in front of the camera it is parented to.
		static void Finish(GameObject g)
		{
			g.GetComponent<DroppingWindow>().gravity = new Vector3(0, -20, 0);
			g.transform.localPosition = new Vector3(0, 0, 10);
			foreach (TextMesh t in g.GetComponentsInChildren<TextMesh>()) t.anchor = TextAnchor.MiddleCenter;
		}
	}
}
