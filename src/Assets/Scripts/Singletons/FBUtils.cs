/*
 * Wraps the Facebook SDK for the game. Initialize starts the SDK, or activates the app directly if
 * it is already running, and in both cases requests deep links, which are then turned into game
 * events and discount flags. Sharing needs a logged-in user: if there is none, the picture index
 * is parked in mSharePendingPicIndex, a login starts, and FacebookLoginCallback retries the share
 * once login succeeds. Share and login outcomes go to AnalyticsUtils, and share results are also
 * broadcast through EventManagerScript. The share, invite and app-event methods do nothing until
 * the SDK reports it is initialized.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FBUtils : Singleton<FBUtils>
{
	/// <summary>
	/// Names of the custom app events logged below; the ad-count events carry no parameters.
	/// </summary>
	private const string UserPlayedMinTime = "fb_user_played_min_time";
	private const string UserFinishedGameSegment = "fb_user_finished_game_segment";
	private const string UserWatched3Ads = "fb_user_watched_3_ads";
	private const string UserWatched6Ads = "fb_user_watched_6_ads";
	private const string UserWatched10Ads = "fb_user_watched_10_ads";
	private const string UserWatched15Ads = "fb_user_watched_15_ads";

	/// <summary>
	/// Parameter keys attached to the play-time, segment and purchase events.
	/// </summary>
	private const string Param_GameTime = "fb_param__game_time";
	private const string Param_SegmentId = "fb_param__segment_id";
	private const string Param_IPID = "fb_param__ip_id";

	/// <summary>
	/// Picture index of the share in progress, read by ShareCallback for analytics.
	/// </summary>
	private int mShareCurrentIndex;
	/// <summary>
	/// -1 means no share is waiting for login; any other value is a picture index to share after a
	/// successful login.
	/// </summary>
	private int mSharePendingPicIndex = -1;

	/// <summary>
	/// Set only by the plain part-two deep link and never reset in this class.
	/// </summary>
	public bool deepLinkActivated;

	// Start Singleton stuff
	protected FBUtils () {
	}

	// Ends Singleton stuff

	public void Initialize() {
		// Both branches end by activating the app and requesting deferred and direct app links;
		// when init is needed, that work waits for InitCallback.
		if (!FB.IsInitialized) {
			FB.Init (InitCallback, OnHideUnity);
		} else {
			Debug.Log ("FB already initialized");
			FB.ActivateApp ();
			FB.Mobile.FetchDeferredAppLinkData (DeepLinkCallback);
			FB.GetAppLink (DeepLinkCallback);
		}
	
	}

	/// <summary>
	/// Can run twice per start, once for the deferred link and once for the direct link. The target
	/// URL must match one of three known links exactly. The plain part-two link sets
	/// deepLinkActivated and fires EVENT__DEEP_LINK_ACTIVATED, while each discount link sets that
	/// chapter's discount flag in player data and fires its discount event. Any other URL is
	/// ignored.
	/// </summary>
	void DeepLinkCallback (IAppLinkResult result) {
		Debug.Log ("Deep link active");
		if (result != null && !string.IsNullOrEmpty (result.TargetUrl)) {
			if (result.TargetUrl.Equals (Constants.DEEP_LINK_PART2)) {
				Debug.Log ("Deep link active: " + result.TargetUrl);
				deepLinkActivated = true;
				Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__DEEP_LINK_ACTIVATED, null);
			} else if (result.TargetUrl.Equals (Constants.DEEP_LINK_PART2_DISCOUNT)) {
				Debug.Log ("Deep link active (discount): " + result.TargetUrl);
				// mark there was chapter 2 discount
				Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter2 = true;
				Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__CHAPTER2_DISCOUNT, null);
			} else if (result.TargetUrl.Equals (Constants.DEEP_LINK_PART3_DISCOUNT)) {
				Debug.Log ("Deep link active (discount): " + result.TargetUrl);
				// mark there was chapter 3 discount
				Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter3 = true;
				Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__CHAPTER3_DISCOUNT, null);
			}
		}
	}

	void InitCallback () {
		if (FB.IsInitialized) {
			Debug.Log ("FB is initialized");
			FB.ActivateApp ();
			FB.Mobile.FetchDeferredAppLinkData (DeepLinkCallback);
			FB.GetAppLink (DeepLinkCallback);
		} else {
			Debug.Log ("Failed to Initialize the Facebook SDK");
		}
	}

	/// <summary>
	/// Freezes game time with timeScale 0 while the SDK hides the game, and restores normal speed 1
	/// when it is shown again.
	/// </summary>
	void OnHideUnity (bool isGameShown) {
		Debug.Log ("OnHideUnity, isGameShown: " + isGameShown);
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public bool IsInitialized () {
		return FB.IsInitialized;
	}

	/// <summary>
	/// If the SDK is not initialized the request is dropped; if no user is logged in, the index is
	/// stored and a login is started instead.
	/// </summary>
	public void MakeShare (int sharePicIndex) {
		if (FB.IsInitialized) {
			if (FB.IsLoggedIn) {
				mShareCurrentIndex = sharePicIndex;
				Debug.Log ("Sharing picture index: " + sharePicIndex);
				// The picture index becomes part of the page name; for example, index 3 gives a
				// page named t3.html.
				string url = "http://share-pics.example/TheOfficeQuest/Pics/t" + sharePicIndex + ".html";
				var uri = new System.Uri (url);

				FB.FeedShare (
				string.Empty,
				uri,
				string.Empty,
				string.Empty,
				string.Empty,
				null,
				string.Empty,
				ShareCallback);
			} else {
				mSharePendingPicIndex = sharePicIndex;
				FB.LogInWithReadPermissions (null, FacebookLoginCallback);
			}

		}
	}

	/// <summary>
	/// Cancel and error both count as failure and only a result with neither counts as success; the
	/// bool sent with EVENT__SHARE_COMPLETED always matches what analytics receives.
	/// </summary>
	private void ShareCallback (IShareResult result) {
		if (result.Cancelled) {
			Singleton<AnalyticsUtils>.Instance.SendFBShareResult (mShareCurrentIndex, false);
			Debug.Log ("FB share canceled");
			Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__SHARE_COMPLETED, false);
		} else if (!string.IsNullOrEmpty (result.Error)) {
			Singleton<AnalyticsUtils>.Instance.SendFBShareResult (mShareCurrentIndex, false);
			Debug.Log ("FB share error: " + result.Error);
			Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__SHARE_COMPLETED, false);
		} else {
			Singleton<AnalyticsUtils>.Instance.SendFBShareResult (mShareCurrentIndex, true);
			Debug.Log ("FB share success!");
			Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__SHARE_COMPLETED, true);
		}
	}

	private void FacebookLoginCallback (ILoginResult result) {
		if (result.Cancelled) {
			Debug.Log ("FB connect canceled");
			Singleton<AnalyticsUtils>.Instance.SendFBConnectResult (false);
		} else if (!string.IsNullOrEmpty (result.Error)) {
			Debug.Log ("FB connect error: " + result.Error);
			Singleton<AnalyticsUtils>.Instance.SendFBConnectResult (false);
		} else {
			Debug.Log ("FB connect success!");
			Singleton<AnalyticsUtils>.Instance.SendFBConnectResult (true);
			// The user is now logged in, so MakeShare shares directly and does not start another
			// login.
			if (mSharePendingPicIndex != -1) {
				// share pending, lets do it
				MakeShare (mSharePendingPicIndex);
			}
		}
		// Cleared on every outcome, after any retry, so a cancelled or failed login leaves no
		// share pending.
		mSharePendingPicIndex = -1;
	}


	public void InviteFriends () {
		if (FB.IsInitialized) {
			FB.Mobile.AppInvite (
				new System.Uri (AppConfigurationScript.FB_APP_LINK_URL),
				new System.Uri (AppConfigurationScript.FB_APP_INVITE_PIC_URL),
				FBAppInviteCallback);
		}
	}

	private void FBAppInviteCallback (IAppInviteResult result) {
		if (result.Cancelled) {
			Debug.Log ("FB Invite canceled");
		} else if (!string.IsNullOrEmpty (result.Error)) {
			Debug.Log ("Error: " + result.Error);
		} else {
			Debug.Log ("FB invite success!");
		}
	}

	/// <summary>
	/// Logs the play time under Param_GameTime; nothing is sent before the SDK is initialized.
	/// </summary>
	public void SendUserPlayedMinTimeEvent (int gameTime) {
		if (FB.IsInitialized) {
			var param = new Dictionary <string, object> ();
			param [Param_GameTime] = gameTime;
			FB.LogAppEvent (UserPlayedMinTime, null, param);
		}
	}

	public void SendUserFinishedGameSegmentEvent (int segmentId) {
		if (FB.IsInitialized) {
			var param = new Dictionary <string, object> ();
			param [Param_SegmentId] = segmentId;
			FB.LogAppEvent (UserFinishedGameSegment, null, param);
		}
	}

	/// <summary>
	/// Logs a purchase with its price and currency, adding the product id under Param_IPID.
	/// </summary>
	public void SendUserMadeIAPEvent (float price, string currencyCode, string IPID) {
		if (FB.IsInitialized) {
			var param = new Dictionary <string, object> ();
			param [Param_IPID] = IPID; 
			FB.LogPurchase (price, currencyCode, param);
		}
	}

	/// <summary>
	/// The four ad-count methods log fixed events without parameters; when to call each one is
	/// decided by callers.
	/// </summary>
	public void SendUserWatch3AdsEvent () {
		if (FB.IsInitialized) {
			FB.LogAppEvent (UserWatched3Ads);
		}
	}

	public void SendUserWatch6AdsEvent () {
		if (FB.IsInitialized) {
			FB.LogAppEvent (UserWatched6Ads);
		}
	}

	public void SendUserWatch10AdsEvent () {
		if (FB.IsInitialized) {
			FB.LogAppEvent (UserWatched10Ads);
		}
	}

	public void SendUserWatch15AdsEvent () {
		if (FB.IsInitialized) {
			FB.LogAppEvent (UserWatched15Ads);
		}
	}



}
