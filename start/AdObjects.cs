// The ad rotator objects of the first scene: MyAdRotator with its config and the network adapters on one object
// (MyAdRotator's DontDestroyOnLoad keeps it and its children), Chartboost on a child the config activates.
using UnityEngine;
using Elreno.Adrotator;

namespace GameStart
{
	public static class AdObjects
	{
		public static void Build()
		{
			if (MyAdRotator.current != null) return;
			GameObject g = new GameObject("ElrenoAdRotator");
			g.AddComponent<MyAdRotator>();
			AdRotatorConfig config = g.AddComponent<AdRotatorConfig>();
			config.ConfigURL = StartSettings.ConfigUrl;
			g.AddComponent<Admob>();
			g.AddComponent<AmazonAds>();
			g.AddComponent<FacebookAds>();
			g.AddComponent<UnityAds>();

			GameObject chartboost = new GameObject("Chartboost");
			chartboost.transform.SetParent(g.transform, false);
			chartboost.SetActive(false);
			chartboost.AddComponent<ChartboostAds>();
			config.ChartboostObj = chartboost;
		}
	}
}
