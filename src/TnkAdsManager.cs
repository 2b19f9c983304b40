/*
 * Wraps the TnkAd plugin and receives its callbacks as one persistent object. Instance names that
 * object so the plugin's callbacks can reach it. Load records the ad kind, then asks the plugin to
 * prepare either an interstitial or a video with a computed ID. The plugin's onLoad then shows the
 * ad that matches the stored kind and ID. A second Load before onLoad overwrites them. Video
 * completion and failure for TV ads go to DailyAdsPopup only when it exists. SendADSPacket reports
 * a watched ad to the server; RecvADSPacket applies the rewards and destroys the manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class TnkAdsManager : TnkAd.EventHandler {
	private static TnkAdsManager _instance = null;

	
	public static TnkAdsManager Instance
	{
		get
		{
			if( !_instance )
			{
				_instance = FindObjectOfType(typeof(TnkAdsManager)) as TnkAdsManager;
				if( !_instance )
				{
					var obj = new GameObject("TnkAdsManager");
					_instance = obj.AddComponent(typeof(TnkAdsManager)) as TnkAdsManager;

					_instance.SetObjectName("TnkAdsManager");

					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	public void Init() {
		TnkAd.Plugin.Instance.initInstance();
		TnkAd.Plugin.Instance.showVideoCloseButton (false);
		TnkAd.Plugin.Instance.applicationStarted ();
	}

	public void ActionCompleted(string str) {
		TnkAd.Plugin.Instance.actionCompleted (str);
	}

	public void SetUserName(string event_name, string user_id, string obnenix_id) {
		// Joins the test-server setting, the event name and both IDs with colons, for example
		// "{TestServer}:evt:42:abc".
		string szUserName = string.Format("{0}:{1}:{2}:{3}", GameSetting.Instance.TestServer, event_name, user_id, obnenix_id);
		TnkAd.Plugin.Instance.setUserName (szUserName);
	}

	private ADS_KIND adsKind;
	private Dictionary<string, object> logParams = new Dictionary<string, object>();
	string szAdsID = string.Empty;

	public void Load(ADS_KIND kind) {
		adsKind = kind;

		if( adsKind == ADS_KIND.PROMOTION ) {
			TnkAd.Plugin.Instance.prepareInterstitialAd ("cross_promotion", "TnkAdsManager");
		}
		else {
			if(adsKind == ADS_KIND.TV) {
				// The ID is one past the TV count, so a count of 3 prepares "TodayVideo4".
				szAdsID = string.Format ("TodayVideo{0}", ModelManager.Instance.GetUserData().GetTvCount + 1);
			}
			else {
				// The neon IDs cycle from 1 to 5: a count of 7 gives 7 % 5 + 1 = 3, so the ID is
				// "NeonVideo3".
				int nAdsID = (ModelManager.Instance.GetUserData().GetNeonCount % 5) + 1;
				szAdsID = string.Format ("NeonVideo{0}", nAdsID);
			}
			TnkAd.Plugin.Instance.prepareVideoAdOnce (szAdsID, "TnkAdsManager");
		}
	}

	public override void onVideoCompleted (bool skipped)
	{
		// Only an unskipped TV video counts as completed; the other ad kinds are ignored.
		if (adsKind == ADS_KIND.TV && !skipped && DailyAdsPopup.IsCreatedInstance())
			DailyAdsPopup.Instance.VideoShowComleted();
	}

	public override void onClose (int type)
	{
	}

	public override void onLoad ()
	{
		if(adsKind == ADS_KIND.PROMOTION)
			TnkAd.Plugin.Instance.showInterstitialAd ();
		else
			TnkAd.Plugin.Instance.showVideoAd (szAdsID);
	}

	public override void onFailure (int errCode)
	{
		if (adsKind == ADS_KIND.TV && DailyAdsPopup.IsCreatedInstance())
			DailyAdsPopup.Instance.VideoLoadFail();
	}

	void Release()
	{
		Destroy (this.gameObject);
	}

	void SendADSPacket()
	{
		
		// The request is its own GameObject; the server call is asynchronous and returns through
		// DoneFun.
		Request Packet = new GameObject("Request").AddComponent<Request>();
		Packet.JsonInsertString( ModelManager.Instance.GetSessionKey(), "session_key");
		Packet.JsonInsertInt(2, "kind");
		Packet.DoneFun = RecvADSPacket;
		Packet.m_nCmd = Cmds.WATCH_ADS;
		VirtualServer.Instance.PushPacket(Packet);
	}
	void RecvADSPacket(SimpleJSON.JSONNode response, Errors error)
	{
		if(error != Errors.NONE)
		{
			// On any error the manager is destroyed without rewards, and the next Instance access
			// builds a new one.
			Release();
			return;
		}
		
		SimpleJSON.JSONNode ResData = response["user"];
		int add_coin = ResData["add_coin"].AsInt;
		int add_gem = ResData["add_gem"].AsInt;
		int add_ticket = ResData["add_ticket"].AsInt;
		AdsEffectManager.Instance.Init(add_gem, add_coin, add_ticket);

		ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_1005, 1);

		// The achievement is only triggered when at least one gem is granted.
		if(add_gem >= 1)
		{
			GooglePlayManager.Instance.Achievements("ACHIEVEMENT_ID_PLACEHOLDER");
		}
		Release();
	}
}
