// Prefabs, built in code: blocks, puzzles, backgrounds, map dialogue characters and the smaller windows.
using System.Linq;
using UnityEngine;

namespace GameStart
{
	public static partial class Prefabs
	{
		/// <summary>
		/// There are sixteen puzzle names, and each becomes a "Puzzles/&lt;name&gt;" entry in
		/// RegisterBlocks. The words "Small", "Mystery" and "Switch" in a name change how that
		/// entry is built.
		/// </summary>
		static readonly string[] Puzzles = { "Ship", "Skull", "Chest", "Dagger", "Sword", "Crate", "Fire", "Inferno", "Switch", "GemPuzzle",
			"MysteryPuzzle", "SwitchSmall", "SkullReplace", "Ghost", "Bat", "MysteryPuzzle2" };
		/// <summary>
		/// Every entry must start with the ten characters "Chapter 1/" or "Chapter 2/", because
		/// RegisterBlocks cuts them off with Substring(10). A string shorter than ten characters
		/// would throw ArgumentOutOfRangeException there.
		/// </summary>
		static readonly string[] Backgrounds = { "Chapter 1/Skull", "Chapter 1/Bridge", "Chapter 1/Chest", "Chapter 1/Gate", "Chapter 1/Key",
			"Chapter 1/Mountains", "Chapter 1/SkullCave", "Chapter 2/GemGate", "Chapter 2/Ghost", "Chapter 2/Spider", "Chapter 2/Bat", "Chapter 2/Graveyard" };

		/// <summary>
		/// Builds a block of any Crate subclass. lives sets HitLives and defaults to 1, chains
		/// decides neighbor hits and the chain prefabs, and three break bits are added in every
		/// case.
		/// </summary>
		static T Crate<T>(string name, int lives = 1, bool chains = true) where T : Crate
		{
			GameObject g = B.Spr(name);
			T c = g.AddComponent<T>();
			c.spriteRenderer = g.GetComponent<SpriteRenderer>();
			c.HitLives = lives;
			// Board blocks break from matches beside them; chains and webs only from their own jewel.
			c.AllowNeighborHit = chains;
			// The chain, chain-lock and web blocks pass false for chains. Building them therefore
			// never calls Get("@Chain") or Get("@ChainLock"), and the chain prefabs never ask for
			// themselves.
			if (chains) { c.ChainPrefab = Get("@Chain"); c.ChainLockPrefab = Get("@ChainLock"); }
			c.BreakEffect = B.Go(name + "Bits", g, 0, 0, false);
			// The three bits sit at x = i * 0.3 - 0.3, which is -0.3, 0 and 0.3.
			c.ExplosionBits = Enumerable.Range(0, 3).Select(i => B.Spr("Bit" + i, c.BreakEffect, i * 0.3f - 0.3f, 0)).ToArray();
			// These bits get a PolygonCollider2D as well as a Rigidbody2D, unlike the pieces made
			// by Bits.
			foreach (GameObject bit in c.ExplosionBits) { bit.AddComponent<Rigidbody2D>(); bit.AddComponent<PolygonCollider2D>(); }
			c.BreakEffect.AddComponent<CareDestroyBits>();
			return c;
		}

		// Pieces that fly apart: an inactive holder of sprites with Rigidbody2D.
		static GameObject Bits(string name, GameObject parent)
		{
			GameObject g = B.Go(name, parent, 0, 0, false);
			// The pieces use the same spacing as the crate bits (-0.3, 0, 0.3) but get only a
			// Rigidbody2D. The holder gets CFX_AutodestructWhenNoChildren rather than
			// CareDestroyBits.
			for (int i = 0; i < 3; i++) B.Spr(name + i, g, i * 0.3f - 0.3f, 0).AddComponent<Rigidbody2D>();
			g.AddComponent<CFX_AutodestructWhenNoChildren>();
			return g;
		}

		/// <summary>
		/// An array argument binds as the params array itself, so passing FirstHits or SecondHits
		/// makes every element kinematic.
		/// </summary>
		static void Kinematic(params GameObject[] gs) { foreach (GameObject g in gs) g.AddComponent<Rigidbody2D>().isKinematic = true; }

		static T Ghost<T>(string name, int secondHits = 2) where T : BlackGhost
		{
			GameObject g = B.Spr(name);
			g.AddComponent<Animator>();
			T gh = g.AddComponent<T>();
			// The SecondHits count comes from the parameter: 2 by default for BlackGhost, giving
			// "SecondHits:6" for PurpleGhost.
			B.Kids(gh, "*SytheEffects:2", "*SytheFires:3", "RightHand", "SytheHand", "Sythe", "FirstHits:2", "SecondHits:" + secondHits, "*-GhostHitEffect");
			Kinematic(gh.Sythe);
			Kinematic(gh.FirstHits);
			Kinematic(gh.SecondHits);
			gh.ExplosionEffectPrefab = Effect(name + "Explosion", null, false, true);
			gh.Explosion = Bits("Explosion", g);
			return gh;
		}

		static void RegisterBlocks()
		{
			B.Res("@TeleporterIn", () => Teleporter("TeleporterIn", true));
			B.Res("@TeleporterOut", () => Teleporter("TeleporterOut", false));
			B.Res("@Crate", () => Crate<Crate>("Crate").gameObject);
			B.Res("@ColorCrate", () =>
			{
				Crate c = Crate<Crate>("ColorCrate");
				c.ColorSensitive = true;
				c.gameObject.AddComponent<ColorCrate>();
				return c.gameObject;
			});
			B.Res("@Chain", () => Crate<Crate>("Chain", 1, false).gameObject);
			B.Res("@ChainLock", () =>
			{
				Crate c = Crate<Crate>("ChainLock", 1, false);
				c.Child = Crate<Crate>("Chain", 1, false).gameObject;
				// worldPositionStays is false, so the chain keeps its own local position, rotation
				// and scale, now measured from the lock.
				c.Child.transform.SetParent(c.transform, false);
				// The chain points back at its lock, so each side holds a reference to the other.
				c.Child.GetComponent<Crate>().Parent = c.gameObject;
				return c.gameObject;
			});
			foreach (string f in new[] { "Fire", "Inferno", "Blaze" })
			{
				string name = f;
				B.Res("@" + f, () =>
				{
					Crate c = Crate<Crate>(name);
					Fire fire = c.gameObject.AddComponent<Fire>();
					// Only "Blaze" sets IsBlaze. Fire and Inferno differ from each other only by
					// name.
					fire.IsBlaze = name == "Blaze";
					B.Kids(fire, "*Particles:2");
					return c.gameObject;
				});
			}
			B.Res("@Web", () => Crate<Crate>("Web", 1, false).gameObject);

			foreach (string b in new[] { "SoftBoulder", "HardBoulder" })
			{
				string name = b;
				// HardBoulder gets 2 lives and SoftBoulder 1. The Boulder component is added next
				// to the Crate one.
				B.Res("Blocks/" + b, () => Crate<Crate>(name, name == "HardBoulder" ? 2 : 1).gameObject.AddComponent<Boulder>().gameObject);
			}
			foreach (string s in new[] { "Skull", "FireSkull", "InfernoSkull", "BlazeSkull" })
			{
				string name = s;
				B.Res("Blocks/" + s, () =>
				{
					Skull sk = Crate<Skull>(name);
					// Every name except "Skull" is a fire skull, which makes three of the four.
					sk.IsFireSkull = name != "Skull";
					B.Kids(sk, "*FireBits:2");
					return sk.gameObject;
				});
			}
			foreach (string t in new[] { "Torch", "InfernoTorch" })
			{
				string name = t;
				B.Res("Blocks/" + t, () =>
				{
					Torch torch = Crate<Torch>(name);
					B.Kids(torch, "-TorchOverlay", "*FireEffect", "*FireParticles", "*Smoke");
					return torch.gameObject;
				});
			}
			B.Res("Blocks/Switch", () => Crate<TorchSwitch>("Switch").gameObject);
			// Soft rock takes 2 hits and hard rock 3, matching the angry wall at 2 and the angry
			// rock at 3 below.
			B.Res("Blocks/SoftRock", () => Crate<Crate>("SoftRock", 2).gameObject);
			B.Res("Blocks/HardRock", () => Crate<Crate>("HardRock", 3).gameObject);
			foreach (string w in new[] { "AngryWall", "AngryRock" })
			{
				string name = w;
				B.Res("Blocks/" + w, () =>
				{
					AngryWall wall = Crate<AngryWall>(name, w == "AngryWall" ? 2 : 3);
					B.Kids(wall, "*HealEffect:1");
					return wall.gameObject;
				});
			}
			B.Res("Blocks/BlackGhost", () => Ghost<BlackGhost>("BlackGhost").gameObject);
			B.Res("Blocks/PurpleGhost", () =>
			{
				// The purple ghost takes six second hits, and only its second-hit pieces get a
				// PolygonCollider2D, added below.
				PurpleGhost p = Ghost<PurpleGhost>("PurpleGhost", 6);
				B.Kids(p, "-Fireballs:4", "*SmokeEffect");
				foreach (GameObject s in p.SecondHits) s.AddComponent<PolygonCollider2D>();
				return p.gameObject;
			});
			B.Res("Blocks/WanderingSpider", () =>
			{
				GameObject g = B.Go("WanderingSpider");
				g.AddComponent<Animator>();
				Spider s = g.AddComponent<Spider>();
				B.Kids(s, "bodySpriteRenderer", "-Damages:2");
				s.Explosion = Bits("Explosion", g);
				// Passing true makes GetComponentsInChildren include inactive objects and the
				// holder's own transform. The Where drops the holder, leaving its descendants as
				// ExplosionBits.
				s.ExplosionBits = s.Explosion.GetComponentsInChildren<Transform>(true).Where(t => t != s.Explosion.transform).Select(t => t.gameObject).ToArray();
				s.FirstHitEffectPrefab = Effect("SpiderHit", null, false, true);
				s.ExplosionEffectPrefab = Effect("SpiderExplosion", null, false, true);
				return g;
			});
			B.Res("Blocks/Bat", () =>
			{
				GameObject g = B.Go("Bat");
				g.AddComponent<Animator>();
				Bat bat = g.AddComponent<Bat>();
				B.Kids(bat, "HeadSpriteRenderer", "LeftWingSpriteRenderers:2", "RightWingSpriteRenderers:2", "*-HitEffect", "*-DestroyEffect",
					"*-DestroyEffect2", "-BatBomb");
				bat.BatBombSpriteRenderer = bat.BatBomb.GetComponent<SpriteRenderer>();
				bat.Explosion = Bits("Explosion", g);
				return g;
			});

			for (int i = 0; i < Puzzles.Length; i++)
			{
				// This copy matters because for-loop counters are shared. A lambda that captured i
				// and ran after the loop would read Puzzles[Puzzles.Length] and throw.
				string name = Puzzles[i];
				B.Res("Puzzles/" + name, () =>
				{
					GameObject g = B.Spr(name + "Puzzle");
					Puzzle p = g.AddComponent<Puzzle>();
					p.ChainPrefab = Get("@Chain");
					p.ChainLockPrefab = Get("@ChainLock");
					p.SwitchPrefab = Get("Blocks/Switch");
					// Names containing "Small" or "Mystery" get one scrambled sprite, and all the
					// others get nine: "SwitchSmall" and "MysteryPuzzle2" get 1, while "Ship" gets
					// 9.
					p.Scrambled = Enumerable.Range(0, name.Contains("Small") || name.Contains("Mystery") ? 1 : 9).Select(k => B.Sprite(name + "Scrambled" + k)).ToArray();
					// Solved is a projection of Scrambled, so it always has the same count, and
					// solved sprite k pairs with scrambled sprite k.
					p.Solved = p.Scrambled.Select((s, k) => B.Sprite(name + "Solved" + k)).ToArray();
					// "Switch" and "SwitchSmall" map to "Switch", "MysteryPuzzle" maps to
					// "Mystery", "MysteryPuzzle2" maps to "Mystery2", and every other puzzle maps
					// to the empty string.
					p.Replacement = name.StartsWith("Switch") ? "Switch" : name == "MysteryPuzzle" ? "Mystery" : name == "MysteryPuzzle2" ? "Mystery2" : "";
					B.Kids(p, "*-RevealEffect", "*Particles:2");
					return g;
				});
			}
			foreach (string bg in Backgrounds)
			{
				string name = bg;
				B.Res("Background/" + bg, () =>
				{
					// "Chapter 1/Skull" becomes "Skull", so the sprite is "SkullBackground", and
					// the same trimmed name is stored in BackgroundName.
					GameObject g = B.Spr(name.Substring(10) + "Background");
					g.transform.localScale = new Vector3(12, 20, 1);
					GameBackground back = g.AddComponent<GameBackground>();
					back.BackgroundName = name.Substring(10);
					B.Kids(back, "BackgroundItems:2", "*Effects:1");
					return g;
				});
			}
		}

		static GameObject Teleporter(string name, bool down)
		{
			GameObject g = B.Spr(name);
			Teleporter t = g.AddComponent<Teleporter>();
			t.IsDown = down;
			B.Kids(t, "*particles:1");
			return g;
		}

		// A talking map character under the Dialogue object.
		static void Character<T>(string name) where T : MonoBehaviour
		{
			B.Res("LevelMap/" + name, () =>
			{
				GameObject g = B.Spr(name);
				g.AddComponent<AudioSource>();
				T c = g.AddComponent<T>();
				// Only a Crusty gets its mouth, bubble and eyebrows wired. The other characters
				// get just their component and an AudioSource.
				if (c is Crusty crusty) B.Kids(crusty, "Mouth", "-Bubble", "Eyebrows:2");
				return g;
			});
		}

		static void RegisterWindows()
		{
			B.Res("LevelMap/Dialogue", () =>
			{
				GameObject g = B.Spr("Dialogue");
				Dialogue d = g.AddComponent<Dialogue>();
				d.CaptainPrefab = Get("@Captain");
				B.Kids(d, "Text", "Shadow");
				return g;
			});
			Character<Crusty>("Crusty");
			Character<RogerHead>("Roger");
			Character<LittlePete>("LittlePete");
			Character<MrWeb>("MrWeb");
			// Explorer, Skeleton and Simon share the ExplorerHead component under different sprite
			// names.
			Character<ExplorerHead>("Explorer");
			Character<ExplorerHead>("Skeleton");
			Character<ExplorerHead>("Simon");

			B.Res("PauseMenu", () =>
			{
				GameObject g = B.Spr("PauseMenu");
				g.AddComponent<PauseMenu>();
				string[] names = { "ClosePause", "Resume", "Retry", "Back", "Shop" };
				// The five buttons form a column at y = 2 - i * 1.2, which gives 2, 0.8, -0.4,
				// -1.6 and -2.8.
				for (int i = 0; i < names.Length; i++) B.Tap(names[i], g, 0, 2 - i * 1.2f, 2, 1);
				return g;
			});
			B.Res("Inventory", () =>
			{
				GameObject g = B.Spr("Inventory");
				Inventory inv = g.AddComponent<Inventory>();
				B.Kids(inv, "InventoryIconSprites:5", "Digits1:3", "Digits2:3", "Digits3:3");
				inv.ShopCoinsObject = B.Go("ShopCoins", g, 0, 3);
				B.Kids(inv.ShopCoinsObject.AddComponent<ShopCoins>(), "digits:6");
				B.Tap("CloseInventory", g, 3, 4, 1, 1);
				B.Tap("OpenShop", g, 0, -3);
				inv.ViewAdButtons = new[] { B.Tap("ViewAd", g, -2, -3) };
				// BuyPlan1 to BuyPlan3 sit at x = -3 + i * 1.5, which gives -1.5, 0 and 1.5.
				for (int i = 1; i <= 3; i++) B.Tap("BuyPlan" + i, g, -3 + i * 1.5f, 0);
				return g;
			});
			B.Res("Offers", () =>
			{
				GameObject g = B.Spr("Offers");
				Offers o = g.AddComponent<Offers>();
				o.CaptainPrefab = Get("@Captain");
				B.Kids(o, "-OfferObjects:10", "CoinNumbers:3", "-RemoveAdTexts:2");
				string[] names = { "CloseOffer", "OfferFacebook", "OfferTwitter", "OfferGPlus", "OfferYouTube", "OpenShopPage" };
				// The six buttons run down at y = 3 - i * 1.2, from 3 to -3.
				for (int i = 0; i < names.Length; i++) B.Tap(names[i], g, 0, 3 - i * 1.2f, 2, 1);
				return g;
			});
			B.Res("HintManager", () =>
			{
				GameObject g = B.Go("HintManager");
				HintManager h = g.AddComponent<HintManager>();
				h.PiratePrefab = Get("@Captain");
				h.CellOverGround = B.Spr("CellOverGround", g, 0, 0, false);
				h.HintMessagesObj = B.Go("HintMessages", g);
				B.KidsIn(h.HintMessagesObj, h, "-HintMessages:25");
				return g;
			});
			B.Res("DailySpin", () =>
			{
				GameObject g = Window("DailySpin", out GameObject board);
				// Unlike the Objectives and LevelEndWindow roots, this window's root is switched
				// active right after Window builds it.
				g.SetActive(true);
				g.AddComponent<AudioSource>();
				DailySpin s = g.AddComponent<DailySpin>();
				s.SpinBoardPivot = B.Go("SpinBoardPivot", board, 0, -12); // the spin buttons' board: rises to y -8 in a spin, rests at -12
				s.Wheel = B.Spr("Wheel", board);
				// Ten prizes of 36 degrees each cover the full 360 degrees of the wheel.
				s.Prizes = Enumerable.Range(0, 10).Select(i => B.Spr("Prize" + i, s.Wheel)).ToArray();
				for (int i = 0; i < 10; i++) s.Prizes[i].transform.localRotation = Quaternion.Euler(0, 0, -26 - i * 36); // prize i upright when the wheel stops at 36 i + 26
				CFX_Demo_RotateCamera shine = B.Spr("WheelShine", s.Wheel).AddComponent<CFX_Demo_RotateCamera>();
				shine.rotationCenter = s.Wheel.transform;
				// With its speed at zero, the shine is set to circle the wheel's transform but
				// does not turn on its own.
				shine.speed = 0;
				s.Flipper = B.Spr("Flipper", board, 0, 2.5f);
				s.Flipper.AddComponent<BoxCollider2D>();
				// The flipper has a BoxCollider2D and a kinematic Rigidbody2D before SpinFlippter
				// is added.
				Kinematic(s.Flipper);
				s.Flipper.AddComponent<SpinFlippter>();
				B.KidsIn(board, s, "-PrizeBoard", "PrizeDigits:6", "-PrizeIcons:6", "*WinEffect:1");
				// These are three spin buttons with the same name and position on the pivot, kept
				// in SpinButtons in this order.
				s.SpinButtons = new[] { B.Tap("SpinButton", s.SpinBoardPivot, 0, 9, 2, 1, false), B.Tap("SpinButton", s.SpinBoardPivot, 0, 9, 2, 1, false),
					B.Tap("SpinButton", s.SpinBoardPivot, 0, 9, 2, 1, false) };
				s.CloseButton = B.Tap("CloseSpin", board, 3, 3.5f, 1, 1);
				return g;
			});
		}
	}
}
