/*
 * Shows Chartboost interstitials and rewarded videos once the game server's bind table is loaded
 * and the SDK has reported initialization, and pre-caches ads chosen by that table. Start keeps
 * one surviving instance, sets SDK options and, if the SDK is already initialized, runs Init to
 * cache ads. The Show coroutines first poll the server flag, check a bind switch, then wait for
 * isInited, which only the didInitialize callback sets. A loading indicator is shown before each
 * request and hidden by the failure, close and other callbacks. Completed rewarded videos report
 * their reward to ServerManager.ChipAPI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelriNex;
using ChartboostSDK;

public class AD_Chartboost : MonoBehaviour 
{	
	public static AD_Chartboost instance;
	private string objectName = "AD_ChartBoost";
	private CBInPlay inPlayAd;
	/// <summary>
	/// Passed to Chartboost.setAutoCacheAds in Start.
	/// </summary>
	private bool autocache = true;
	/// <summary>
	/// Returned from shouldDisplayInterstitial; the shown code assigns it only here, so the SDK is
	/// always told to show.
	/// </summary>
	private bool showInterstitial = true;
	private bool showMoreApps = true;
	private bool showRewardedVideo  = true;
	
	/// <summary>
	/// Handed to setShouldPauseClickForConfirmation in Start; activeAgeGate is set separately when
	/// the SDK reports a paused click.
	/// </summary>
	private bool ageGate = false;
	private bool activeAgeGate = false;
	/// <summary>
	/// Set only by the didInitialize callback; both Show coroutines wait on it.
	/// </summary>
	private bool isInited = false;
	
	
	public IEnumerator ShowInterstitial()
	{
		// Polls once per frame until the server bind table is ready.
		while (!ServerManager.instance.isServerInited)
		{
			yield return null;
		}//...Waiting Binded Json..//
		
		// Any bind value other than "0" enables interstitials, so a missing key does not disable
		// them unless GetBind returns "0".
		bool admode_inter = (VelriNex.Server.GetBind("admode_inter") == "0") ? false : true;
		if (!admode_inter) yield break;
		
		// If the SDK never reports initialization, this coroutine keeps waiting and nothing is
		// shown.
		while (!isInited)
		{
			yield return null;
		}
		
		// The indicator is hidden again by the interstitial fail, dismiss, close and click
		// callbacks.
		IndicatorManager.instance.Show(this.gameObject);
		// The location name comes from AdManager at the time of the call.
		Chartboost.showInterstitial(CBLocation.locationFromName(AdManager.ins.interstitial_type));
	}

	public IEnumerator ShowRewardVideo()
	{
		while (!ServerManager.instance.isServerInited)
		{
			yield return null;
		}//...Waiting Binded Json..//
		
		// Same switch rule as interstitials: only "0" turns rewarded videos off.
		bool admode_wall = (VelriNex.Server.GetBind("admode_wall") == "0") ? false : true;
		if (!admode_wall) yield break;
		
		while (!isInited)
		{
			yield return null;
		}
		
		// Only the rewarded video fail and close callbacks hide this indicator.
		IndicatorManager.instance.Show(this.gameObject);
		Chartboost.showRewardedVideo(CBLocation.locationFromName("reward"));
	}

	/// <summary>
	/// Runs before Start, so a duplicate instance subscribes here and unsubscribes in OnDisable
	/// when Start destroys it.
	/// </summary>
	void OnEnable()
	{
		SetupDelegates();
	}

	// Use this for initialization
	void Start () 
	{	
		// First instance wins; later copies are destroyed before any SDK setup.
		if ( instance == null ) instance = this;
		else
		{
			GameObject.Destroy( gameObject );
			return;
		}

		GameObject.DontDestroyOnLoad( gameObject ); 
		gameObject.name = objectName;
		
		Chartboost.setShouldPauseClickForConfirmation( ageGate );
		Chartboost.setAutoCacheAds( autocache );

		UnityEngine.Debug.Log("Is Initialized: " + Chartboost.isInitialized());
		
		// If the SDK is not yet initialized, Init never runs, so no rewarded video or interstitial
		// is pre-cached from this path.
		if (!Chartboost.isInitialized()) 
		{
			return;
		}
		
		StartCoroutine(Init());
	}
	
	IEnumerator Init()
	{
		// ServerManager may be created after this object, so its instance is awaited before its
		// flag is read.
		while (ServerManager.instance == null)
		{
			yield return null;
		}
		
		while (!ServerManager.instance.isServerInited)
		{
			yield return null;
		}//...Waiting Binded Json..//

		Chartboost.cacheRewardedVideo(CBLocation.locationFromName("reward"));
		
		// Scans every bind key for the pattern chartboost_<name>inter_rate_<language>.
		foreach (KeyValuePair<string, string> e in VelriNex.Server.bind)
		{
			if (e.Key.IndexOf("chartboost_") >= 0 && e.Key.IndexOf("inter_rate_" + VelriNex.User.languageFile) >= 0)
			{
				// Example with languageFile "en": key "chartboost_lobbyinter_rate_en" gives
				// ad_name "lobby", interstitial_type "lobby_inter", and the checked key
				// "inter_rate_en_lobby_chartboost".
				string ad_name = e.Key.Replace("chartboost_", string.Empty).Replace("inter_rate_" + VelriNex.User.languageFile, string.Empty);
				string interstitial_type = ad_name + "_inter";
				
				// Only a value of exactly "0" under that derived key causes caching; other values
				// skip it.
				bool byError = (VelriNex.Server.GetBind("inter_rate_" + VelriNex.User.languageFile + "_" + ad_name + "_chartboost") == "0") ? true : false;
				if (byError)
				{
					Chartboost.cacheInterstitial(CBLocation.locationFromName(interstitial_type));
				}
			}
		}
	}
	
	/// <summary>
	/// Every handler added here has a matching removal in OnDisable; adding one without the other
	/// leaves the static SDK event holding this object after it is destroyed.
	/// </summary>
	void SetupDelegates() 
	{
		// Attached to the didInitialize event
		Chartboost.didInitialize += didInitialize;
		
		// Listen to all impression-related events
		Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
		Chartboost.didDismissInterstitial += didDismissInterstitial;
		Chartboost.didCloseInterstitial += didCloseInterstitial;
		Chartboost.didClickInterstitial += didClickInterstitial;
		Chartboost.didCacheInterstitial += didCacheInterstitial;
		Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
		Chartboost.didDisplayInterstitial += didDisplayInterstitial;
		
		// Listen to all impression-related events
		Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
		Chartboost.didDismissMoreApps += didDismissMoreApps;
		Chartboost.didCloseMoreApps += didCloseMoreApps;
		Chartboost.didClickMoreApps += didClickMoreApps;
		Chartboost.didCacheMoreApps += didCacheMoreApps;
		Chartboost.shouldDisplayMoreApps += shouldDisplayMoreApps;
		Chartboost.didDisplayMoreApps += didDisplayMoreApps;
		
		// Listen to click-related events
		Chartboost.didFailToRecordClick += didFailToRecordClick;
		
		// Listen to video-related events
		Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
		Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
		Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
		Chartboost.didClickRewardedVideo += didClickRewardedVideo;
		Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
		
		Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
		Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
		
		// Listen to InPlay (banner) events
		Chartboost.didCacheInPlay += didCacheInPlay;
		Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;
		
		// Listen to initialization callbacks
		Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
		
		// Listen to video callbacks
		Chartboost.willDisplayVideo += willDisplayVideo;
	}
	
	/// <summary>
	/// Mirrors SetupDelegates one for one and also runs when a duplicate is destroyed in Start.
	/// </summary>
	void OnDisable() 
	{
		
		// Remove event handlers
		Chartboost.didInitialize -= didInitialize;
		
		Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
		Chartboost.didDismissInterstitial -= didDismissInterstitial;
		Chartboost.didCloseInterstitial -= didCloseInterstitial;
		Chartboost.didClickInterstitial -= didClickInterstitial;
		Chartboost.didCacheInterstitial -= didCacheInterstitial;
		Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
		Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
		
		Chartboost.didFailToLoadMoreApps -= didFailToLoadMoreApps;
		Chartboost.didDismissMoreApps -= didDismissMoreApps;
		Chartboost.didCloseMoreApps -= didCloseMoreApps;
		Chartboost.didClickMoreApps -= didClickMoreApps;
		Chartboost.didCacheMoreApps -= didCacheMoreApps;
		Chartboost.shouldDisplayMoreApps -= shouldDisplayMoreApps;
		Chartboost.didDisplayMoreApps -= didDisplayMoreApps;
		
		Chartboost.didFailToRecordClick -= didFailToRecordClick;
		
		Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
		Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
		Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
		Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
		Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
		
		Chartboost.shouldDisplayRewardedVideo -= shouldDisplayRewardedVideo;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
		Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
		
		Chartboost.didCacheInPlay -= didCacheInPlay;
		Chartboost.didFailToLoadInPlay -= didFailToLoadInPlay;
		
		Chartboost.didPauseClickForConfirmation -= didPauseClickForConfirmation;
		
		Chartboost.willDisplayVideo -= willDisplayVideo;
	}
	
	void didInitialize(bool status) 
	{
		UnityEngine.Debug.Log(string.Format("didInitialize: {0}", status));
		isInited = true;
	}
	
	void didFailToLoadInterstitial(CBLocation location, CBImpressionError error) 
	{ 
		IndicatorManager.instance.Hide(this.gameObject);
		UnityEngine.Debug.Log(string.Format("didFailToLoadInterstitial: {0} at location {1}", error, location));
	}
	
	void didDismissInterstitial(CBLocation location) 
	{ 
		IndicatorManager.instance.Hide(this.gameObject);
		UnityEngine.Debug.Log("didDismissInterstitial: " + location);
	}
	
	void didCloseInterstitial(CBLocation location) 
	{ 
		IndicatorManager.instance.Hide(this.gameObject);
		UnityEngine.Debug.Log("didCloseInterstitial: " + location);
	}
	
	void didClickInterstitial(CBLocation location) 
	{ 
		IndicatorManager.instance.Hide(this.gameObject);
		UnityEngine.Debug.Log("didClickInterstitial: " + location);
	}
	
	void didCacheInterstitial(CBLocation location) 
	{ 
		UnityEngine.Debug.Log("didCacheInterstitial: " + location);
	}
	
	/// <summary>
	/// The SDK asks before showing; returning false would block the impression.
	/// </summary>
	bool shouldDisplayInterstitial(CBLocation location) 
	{ 
		UnityEngine.Debug.Log("shouldDisplayInterstitial @" + location + " : " + showInterstitial);
		return showInterstitial;
	}
	
	void didDisplayInterstitial(CBLocation location) 
	{ 
		UnityEngine.Debug.Log("didDisplayInterstitial: " + location);
	}
	
	void didFailToLoadMoreApps(CBLocation location, CBImpressionError error) 
	{ 
		IndicatorManager.instance.Hide(this.gameObject);
		UnityEngine.Debug.Log(string.Format("didFailToLoadMoreApps: {0} at location: {1}", error, location));
	}
	
	void didDismissMoreApps(CBLocation location) 
	{ 
		UnityEngine.Debug.Log(string.Format("didDismissMoreApps at location: {0}", location));
	}
	
	void didCloseMoreApps(CBLocation location) 
	{ 
		UnityEngine.Debug.Log(string.Format("didCloseMoreApps at location: {0}", location));
	}
	
	void didClickMoreApps(CBLocation location) 
	{ 
		UnityEngine.Debug.Log(string.Format("didClickMoreApps at location: {0}", location));
	}
	
	void didCacheMoreApps(CBLocation location) 
	{ 
		UnityEngine.Debug.Log(string.Format("didCacheMoreApps at location: {0}", location));
	}
	
	bool shouldDisplayMoreApps(CBLocation location) 
	{ 
		UnityEngine.Debug.Log(string.Format("shouldDisplayMoreApps at location: {0}: {1}", location, this.showMoreApps));
		return showMoreApps;
	}
	
	void didDisplayMoreApps(CBLocation location) 
	{ 
		UnityEngine.Debug.Log("didDisplayMoreApps: " + location);
	}
	
	void didFailToRecordClick(CBLocation location, CBClickError error) 
	{ 
		IndicatorManager.instance.Hide(this.gameObject);
		UnityEngine.Debug.Log(string.Format("didFailToRecordClick: {0} at location: {1}", error, location));
	}
	
	
	void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error) 
	{ 
		IndicatorManager.instance.Hide(this.gameObject);
		UnityEngine.Debug.Log(string.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
	}
	
	void didDismissRewardedVideo(CBLocation location) 
	{ 
		UnityEngine.Debug.Log("didDismissRewardedVideo: " + location);
	}
	
	void didCloseRewardedVideo(CBLocation location) 
	{ 
		IndicatorManager.instance.Hide(this.gameObject);
		UnityEngine.Debug.Log("didCloseRewardedVideo: " + location);
	}
	
	void didClickRewardedVideo(CBLocation location) 
	{ 
		UnityEngine.Debug.Log("didClickRewardedVideo: " + location);
	}
	
	void didCacheRewardedVideo(CBLocation location)
	{ 
		UnityEngine.Debug.Log("didCacheRewardedVideo: " + location);
	}
	
	bool shouldDisplayRewardedVideo(CBLocation location) 
	{ 
		UnityEngine.Debug.Log("shouldDisplayRewardedVideo @" + location + " : " + showRewardedVideo);
		return showRewardedVideo;
	}
	
	void didCompleteRewardedVideo(CBLocation location, int reward) 
	{
		// Rewards that arrive before the server is ready are dropped, not queued.
		if (ServerManager.instance == null || !ServerManager.instance.isServerInited) return;
		
		UnityEngine.Debug.Log(string.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
			
		// The callback ignores the result, so a failed ChipAPI call is not retried here.
		ServerManager.instance.ChipAPI("chartboost", reward, (bool res) => {});
	}
	
	void didDisplayRewardedVideo(CBLocation location) 
	{ 
		UnityEngine.Debug.Log("didDisplayRewardedVideo: " + location);
	}
	
	void didCacheInPlay(CBLocation location) 
	{
		UnityEngine.Debug.Log("didCacheInPlay called: " + location);
	}
	
	void didFailToLoadInPlay(CBLocation location, CBImpressionError error) 
	{ 
		IndicatorManager.instance.Hide(this.gameObject);
		UnityEngine.Debug.Log(string.Format("didFailToLoadInPlay: {0} at location: {1}", error, location));
	}
	
	/// <summary>
	/// Sets activeAgeGate only; nothing shown here reads it or resumes the paused click.
	/// </summary>
	void didPauseClickForConfirmation() 
	{
		UnityEngine.Debug.Log("didPauseClickForConfirmation called");
		activeAgeGate = true;
	}
	
	void willDisplayVideo(CBLocation location) 
	{ 
		UnityEngine.Debug.Log("willDisplayVideo: " + location);
	}
	
	void TrackIAP()
	{
		UnityEngine.Debug.Log("TrackIAP");
		// Sends the literal arguments shown as a Google Play purchase event.
		Chartboost.trackInAppGooglePlayPurchaseEvent("SampleItem", "TestPurchase", "0.99", "USD", "ProductID", "PurchaseData","PurchaseSignature");
	}
}
