// Stand-in for the Tnk ad SDK (TnkAd.Plugin and its EventHandler): records calls; no ad is available, so a prepared ad answers onFailure.
using System.Collections.Generic;
using UnityEngine;

namespace TnkAd
{
	// Receives the plugin's callbacks on the GameObject whose name was given to the plugin.
	public class EventHandler : MonoBehaviour
	{
		public void SetObjectName(string objectName) { gameObject.name = objectName; }

		public virtual void onLoad() { }
		public virtual void onClose(int type) { }
		public virtual void onFailure(int errCode) { }
		public virtual void onVideoCompleted(bool skipped) { }
	}

	public class Plugin
	{
		const int FAIL_NO_AD = -1;

		public static readonly List<string> Calls = new List<string>();
		public static Plugin Instance { get; } = new Plugin();

		public void initInstance() { Calls.Add("initInstance"); }
		public void showVideoCloseButton(bool show) { Calls.Add("showVideoCloseButton " + show); }
		public void applicationStarted() { Calls.Add("applicationStarted"); }
		public void actionCompleted(string actionName) { Calls.Add("actionCompleted " + actionName); }
		public void setUserName(string userName) { Calls.Add("setUserName " + userName); }

		public void prepareInterstitialAd(string logicName, string handlerName)
		{
			Calls.Add("prepareInterstitialAd " + logicName);
			NoAd(handlerName);
		}

		public void prepareVideoAdOnce(string logicName, string handlerName)
		{
			Calls.Add("prepareVideoAdOnce " + logicName);
			NoAd(handlerName);
		}

		public void showInterstitialAd() { Calls.Add("showInterstitialAd"); }
		public void showVideoAd(string logicName) { Calls.Add("showVideoAd " + logicName); }

		static void NoAd(string handlerName)
		{
			GameObject go = GameObject.Find(handlerName);
			EventHandler handler = go != null ? go.GetComponent<EventHandler>() : null;
			if (handler != null) handler.onFailure(FAIL_NO_AD);
		}
	}
}
