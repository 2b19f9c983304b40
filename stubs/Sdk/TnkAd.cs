// Stand-in for the Tnk ad SDK (TnkAd.Plugin and its EventHandler): records calls; an ad is always ready, so a prepared ad loads, a shown video is watched to the end and an interstitial closes, each answered on the next frame as the device would.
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
		const int CLOSE_SIMPLE = 0;

		public static readonly List<string> Calls = new List<string>();
		public static Plugin Instance { get; } = new Plugin();

		// The object named at the last prepare, which gets the shown ad's callbacks too.
		string m_HandlerName;

		public void initInstance() { Calls.Add("initInstance"); }
		public void showVideoCloseButton(bool show) { Calls.Add("showVideoCloseButton " + show); }
		public void applicationStarted() { Calls.Add("applicationStarted"); }
		public void actionCompleted(string actionName) { Calls.Add("actionCompleted " + actionName); }
		public void setUserName(string userName) { Calls.Add("setUserName " + userName); }

		public void prepareInterstitialAd(string logicName, string handlerName)
		{
			Calls.Add("prepareInterstitialAd " + logicName);
			Prepare(handlerName);
		}

		public void prepareVideoAdOnce(string logicName, string handlerName)
		{
			Calls.Add("prepareVideoAdOnce " + logicName);
			Prepare(handlerName);
		}

		public void showInterstitialAd()
		{
			Calls.Add("showInterstitialAd");
			Answer(handler => handler.onClose(CLOSE_SIMPLE));
		}

		public void showVideoAd(string logicName)
		{
			Calls.Add("showVideoAd " + logicName);
			Answer(handler =>
			{
				handler.onVideoCompleted(false);
				handler.onClose(CLOSE_SIMPLE);
			});
		}

		void Prepare(string handlerName)
		{
			m_HandlerName = handlerName;
			Answer(handler => handler.onLoad());
		}

		void Answer(System.Action<EventHandler> callback)
		{
			string handlerName = m_HandlerName;
			Engine.Post(() =>
			{
				GameObject go = GameObject.Find(handlerName);
				EventHandler handler = go != null ? go.GetComponent<EventHandler>() : null;
				if (handler != null) callback(handler);
			});
		}
	}
}
