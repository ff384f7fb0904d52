// Stand-in for the Google Mobile Ads SDK: requests are kept and logged, no ad is ever loaded by
// itself; only a test's own call (LoadForTest) makes the rewarded ad loaded, and rewarding or not.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId) { Debug.Log("MobileAds.Initialize " + appId); }
	}

	public class AdRequest
	{
		public Dictionary<string, string> Extras = new Dictionary<string, string>();

		public class Builder
		{
			AdRequest request = new AdRequest();
			public Builder AddTestDevice(string deviceId) { return this; }
			public Builder AddExtra(string key, string value) { request.Extras[key] = value; return this; }
			public AdRequest Build() { return request; }
		}

		public override string ToString() { return string.Join(" ", Extras.Select(e => e.Key + "=" + e.Value)); }
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public enum AdPosition { TopRight }

	public class BannerView
	{
		/// <summary>The banner on screen (requested and not destroyed), or null.</summary>
		public static BannerView Shown;
		public AdRequest Request;

		public BannerView(string adUnitId, AdSize size, AdPosition position) { }
		public void LoadAd(AdRequest request) { Debug.Log("BannerView.LoadAd " + request); Request = request; Shown = this; }
		public void Destroy() { if (Shown == this) Shown = null; }
	}

	public class Reward : EventArgs
	{
		public string Type = "";
		public double Amount;
	}

	public class RewardBasedVideoAd
	{
		public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
		bool loaded, rewarding;
		public AdRequest Request;

		public event EventHandler<EventArgs> OnAdLoaded, OnAdFailedToLoad, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<Reward> OnAdRewarded;

		public bool IsLoaded() { return loaded; }
		public void LoadAd(AdRequest request, string adUnitId) { Debug.Log("RewardBasedVideoAd.LoadAd " + request); Request = request; }

		/// <summary>A test's own call: the requested ad has loaded; showing it rewards or not.</summary>
		public void LoadForTest(bool rewards) {
			loaded = true;
			rewarding = rewards;
			if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
		}

		public void Show() {
			if (!loaded) return;
			loaded = false;
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
			if (rewarding && OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "premium", Amount = 1 });
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
	}
}
