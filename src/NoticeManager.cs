using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Asks the notice server (Network.GetNoticeUrl) for the game's configuration: the server and
/// CDN addresses (handed to Network.SetIP), the server's time (handed to Extern.SetServerTime), the
/// event shop, the ranking event, and the notices to show. Init shows each notice not closed for good through GameNoticePopup, one after another,
/// then calls back; InitForOnlyRankingEvent only refreshes the data. The reply is plain JSON:
/// {"Http","Https","AssetURL","CdnURL","AssetVersion":{...},
///  "notice":[{"id","view_type","today","title","message","link","image"}],
///  "EventShop":{"start","end","items":{...}}, "RankingEvent":{...}, "ServerTime":"yyyy-MM-dd HH:mm:ss"}.
/// </summary>
public class NoticeManager : MonoBehaviour
{
	private static NoticeManager _instance = null;
	public static NoticeManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(NoticeManager)) as NoticeManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("NoticeManager");
					_instance = obj.AddComponent(typeof(NoticeManager)) as NoticeManager;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	// Static data (and with it Extern.GetMsg) is not loaded yet when the title asks for the notice.
	private const string CONNECT_FAIL_MSG = "서버에 연결할 수 없습니다.\n네트워크 상태를 확인 후 다시 시도해 주세요.";

	private PopupCallBackFunc m_CallBack = null;
	private JSONNode m_Notice = null;
	private List<JSONNode> m_ShowList = new List<JSONNode>();

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	// The ranking event part of the last reply (null when there was none).
	public JSONNode RankingEventData
	{
		get
		{
			if (m_Notice != null && m_Notice["RankingEvent"] is JSONClass)
				return m_Notice["RankingEvent"];
			return null;
		}
	}

	//-----------------------------------------------
	// 초기화
	//-----------------------------------------------
	public void Init(PopupCallBackFunc callback)
	{
		m_CallBack = callback;
		StartCoroutine(RequestNotice(true));
	}

	public void InitForOnlyRankingEvent(PopupCallBackFunc callback)
	{
		m_CallBack = callback;
		StartCoroutine(RequestNotice(false));
	}

	private IEnumerator RequestNotice(bool full)
	{
		WWW www = new WWW(Network.Instance.GetNoticeUrl());

		do
		{
			yield return null;
		} while (!www.isDone);

		JSONNode json = null;
		if (string.IsNullOrEmpty(www.error) && www.text.Length > 0)
		{
			try
			{
				json = JSONNode.Parse(www.text);
			}
			catch (Exception)
			{
				json = null;
			}
		}
		www.Dispose();

		if (json == null || !(json is JSONClass))
		{
			if (full)
			{
				// Without the addresses nothing can load: ask again after the box.
				GameExtern.OkBox(CONNECT_FAIL_MSG, Retry);
			}
			else
			{
				Done();
			}
			yield break;
		}

		m_Notice = json;
		if (json["ServerTime"] != null)
			Extern.SetServerTime(json["ServerTime"].Value);
		GameSetting.Instance.SetEventShop(json["EventShop"]);

		if (full)
		{
			Network.Instance.SetIP(json);

			m_ShowList.Clear();
			foreach (JSONNode notice in json["notice"].Children)
			{
				bool once = GetViewType(notice) == NOTICE_VIEW_TYPE.ONCE;
				if (!GameSetting.Instance.IsSavedGameNotice(notice["id"].Value, once))
					m_ShowList.Add(notice);
			}

			ShowNextNotice();
		}
		else
		{
			Done();
		}
	}

	private void Retry()
	{
		StartCoroutine(RequestNotice(true));
	}

	//-----------------------------------------------
	// 공지 팝업
	//-----------------------------------------------
	private void ShowNextNotice()
	{
		if (m_ShowList.Count <= 0)
		{
			Done();
			return;
		}

		JSONNode notice = m_ShowList[0];
		m_ShowList.RemoveAt(0);

		if (notice["image"].Value.Length > 0)
			StartCoroutine(ShowImageNotice(notice));
		else
			GameNoticePopup.Instance.InitText(notice["id"].Value, GetViewType(notice), notice["today"].AsBool, notice["title"].Value, notice["message"].Value, notice["link"].Value, NoticeClosed);
	}

	// The closing popup calls back before it releases itself: the next notice shows once it is gone, so that it
	// does not reuse that popup, whose release would take the new notice's view with it.
	private void NoticeClosed()
	{
		StartCoroutine(ShowNextNoticeWhenGone(GameNoticePopup.Instance.gameObject));
	}

	private IEnumerator ShowNextNoticeWhenGone(GameObject closing)
	{
		while (closing != null)
			yield return null;
		ShowNextNotice();
	}

	private IEnumerator ShowImageNotice(JSONNode notice)
	{
		WWW www = new WWW(notice["image"].Value);

		do
		{
			yield return null;
		} while (!www.isDone);

		Texture texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
		www.Dispose();

		if (texture == null)
		{
			// An image that cannot be fetched is skipped.
			ShowNextNotice();
			yield break;
		}

		GameNoticePopup.Instance.InitImage(notice["id"].Value, GetViewType(notice), notice["today"].AsBool, texture, notice["link"].Value, NoticeClosed);
	}

	// view_type is the NOTICE_VIEW_TYPE name, or its number.
	private NOTICE_VIEW_TYPE GetViewType(JSONNode notice)
	{
		string name = notice["view_type"].Value;
		if (name.Length > 0 && Enum.IsDefined(typeof(NOTICE_VIEW_TYPE), name))
			return (NOTICE_VIEW_TYPE)Enum.Parse(typeof(NOTICE_VIEW_TYPE), name);
		return (NOTICE_VIEW_TYPE)notice["view_type"].AsInt;
	}

	private void Done()
	{
		PopupCallBackFunc callback = m_CallBack;
		m_CallBack = null;
		if (callback != null)
			callback();
	}
}
