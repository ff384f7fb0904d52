using GoogleMobileAds.Api;
using UnityEngine;

public class AdMob : MonoBehaviour
{
	static System.Action <bool> rewardedHandler;
	static System.Boolean rewardBasedEventHandlersSet = false;
	static AdRequest request;
	bool reward_get;

#if UNITY_ANDROID
	static private BannerView bannerView;
	void Start()
	{
		var appId = "YOUR_ADMOB_APP_ID";
		MobileAds.Initialize( appId );

		Debug.Log( "AdMob:Start:" + SaveData.savedata_gdpr_consent );
		if( SaveData.savedata_gdpr_consent == 0 ){
			Debug.Log("Plugin call");
			AndroidJavaClass jc = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>( "currentActivity" );

			AndroidJavaClass ac = new AndroidJavaClass( "jp.gr.java_conf.altador.mor_android_plugin.Consent" );
			ac.CallStatic( "consent_exec", currentActivity, "Script", "ConsentResult" );
		}
		else{
			RequestBuild();
			PutBanner();
		}
	}

	void ConsentResult( string message )
	{
		Debug.Log( "ConsentResult:" + message );

		int consentData = int.Parse( message );
		SaveData.savedata_gdpr_consent = consentData;

		RequestBuild();

		PutBanner();
	}

	void RequestBuild()
	{
		AdRequest.Builder builder = new AdRequest.Builder();
		builder.AddTestDevice( "YOUR_TEST_DEVICE_ID_1" )
		.AddTestDevice( "YOUR_TEST_DEVICE_ID_2" )
		.AddTestDevice( "YOUR_TEST_DEVICE_ID_3" )
		.AddTestDevice("YOUR_TEST_DEVICE_ID_4")
		.AddTestDevice("YOUR_TEST_DEVICE_ID_5")
		.AddTestDevice("YOUR_TEST_DEVICE_ID_6")
		.AddTestDevice("YOUR_TEST_DEVICE_ID_7");

		if( SaveData.savedata_gdpr_consent == 1 ){
			builder.AddExtra("npa","1");
		}

		request = builder.Build();
	}

	void PutBanner()
	{
		if( !SaveData.savedata_is_premium() ){
			RequestBanner();
		}
		RequestReward();
	}

	static public void ConsentReset()
	{
		SaveData.savedata_gdpr_consent = 0;

		AndroidJavaClass jc = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>( "currentActivity" );

		AndroidJavaClass ac = new AndroidJavaClass( "jp.gr.java_conf.altador.mor_android_plugin.Consent" );
		ac.CallStatic( "consent_reset", currentActivity );

		GameObject gm = GameObject.Find( "Script" );
		AdMob admob = gm.GetComponent<AdMob>();
		Destroy( admob );
		gm.AddComponent<AdMob>();
	}

	void RequestBanner()
	{
		string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

		// Create a 320x50 banner at the top of the screen.
		if( bannerView != null ){
			return;
		}
		bannerView = new BannerView( adUnitId, AdSize.Banner, AdPosition.TopRight);
		  // Load a banner ad.
		bannerView.LoadAd(request);
		Debug.Log( "RequestBanner" );
	}

	static public void DeleteBanner()
	{
		if( bannerView == null ) return;
		bannerView.Destroy();
		bannerView = null;
	}

	void RequestReward()
	{
		RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;

		if (!rewardBasedEventHandlersSet)
		{
			rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
			rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
			rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
			rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
			rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
			rewardBasedEventHandlersSet = true;
		}
		reward_get = false;

		RewardRequest();
	}

	static public void RewardRequest()
	{
		if( request == null ){
			return;
		}
		string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";

		if( !RewardBasedVideoAd.Instance.IsLoaded() ){
			RewardBasedVideoAd.Instance.LoadAd(request, adUnitId);			// Load AD
		}
	}

	static public bool RewardIsReady()
	{
		return( RewardBasedVideoAd.Instance.IsLoaded() );
	}

    static public void RewardShow(System.Action<bool> handler)
    {
        if( RewardBasedVideoAd.Instance.IsLoaded() ){
            rewardedHandler = handler;
	        RewardBasedVideoAd.Instance.Show();
        }
    }

#region Reward callback handlers

	public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
	{
		// on Load (after Request Result)
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, System.EventArgs args)
	{
	}
	
	public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
	{
	}
	
	public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
	{
	}
	
	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		reward_get = true;
		DeleteBanner();
	}

	
	
	public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
	{
		rewardedHandler( reward_get );
		reward_get = false;
		RewardRequest();
	}
	
	public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
	{
	}
#endregion
#endif
}
