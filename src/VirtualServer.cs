using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The door to the game server. A packet pushed while not connected waits until the login
/// (POST "login" with the user and platform id) has given the session key and the Rijndael key;
/// then every waiting packet gets the session key and is sent through Network. A failed login
/// shows the unstable-network box and goes back to the title. Persistent until GoTitleScene.
/// </summary>
public class VirtualServer : MonoBehaviour
{
	private static VirtualServer _instance = null;
	public static VirtualServer Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(VirtualServer)) as VirtualServer;
				if (!_instance)
				{
					GameObject obj = new GameObject("VirtualServer");
					_instance = obj.AddComponent(typeof(VirtualServer)) as VirtualServer;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	private const string LOGIN_PATH = "login";

	private bool m_bConnect = false;
	private bool m_bLogin = false;
	private List<Request> m_WaitList = new List<Request>();

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public bool GetConnectStatus()
	{
		return m_bConnect;
	}

	public void SetConnectStatus(bool connect)
	{
		m_bConnect = connect;
	}

	//-----------------------------------------------
	// 패킷 전송
	//-----------------------------------------------
	public void PushPacket(Request request)
	{
		if (request == null)
			return;

		// A request pushed again after it was sent (a lost session) is about to be removed by
		// Network, so a copy of it is sent instead.
		if (request.GetState() != (int)Network.NETWORK_STATE.WAIT)
		{
			request = (Request)request.Clone();
			request.SetState((int)Network.NETWORK_STATE.WAIT);
		}

		if (m_bConnect)
		{
			Send(request);
			return;
		}

		if (!m_WaitList.Contains(request))
			m_WaitList.Add(request);

		if (!m_bLogin)
		{
			m_bLogin = true;
			StartCoroutine(Login());
		}
	}

	private void Send(Request request)
	{
		request.ChangeKey(ModelManager.Instance.GetSessionKey());
		request.JsonAsk();
	}

	//-----------------------------------------------
	// 로그인
	//-----------------------------------------------
	private IEnumerator Login()
	{
		JSONClass json = new JSONClass();
		json["user_id"] = GameSetting.Instance.UserID;
		json["platform_id"] = Config.Instance.PLATFORM_ID;

		// Same headers as Network.WWWSend.
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Server-Level", "" + GameSetting.Instance.TestServer);
		headers.Add("Content-type", "application/x-www-form-urlencoded;charset=utf-8");

		WWWForm form = new WWWForm();
		form.AddField("szData", Crypt.EncodeTo64(json.ToString()));

		WWW www = new WWW(Network.Instance.GetHttp() + LOGIN_PATH, form.data, headers);

		do
		{
			yield return null;
		} while (!www.isDone);

		JSONNode response = null;
		if (string.IsNullOrEmpty(www.error) && www.text.Length > 0)
		{
			try
			{
				response = JSONNode.Parse(Crypt.DecodeFrom64(www.text));
			}
			catch (System.Exception)
			{
				response = null;
			}
		}
		www.Dispose();

		m_bLogin = false;

		if (response == null || response["result"].AsInt != (int)Errors.OK)
		{
			m_WaitList.Clear();
			GameExtern.OkBox(Extern.GetMsg("UNSTABLE_NETWORK"), GoTitle);
			yield break;
		}

		ModelManager.Instance.SetSessionKey(response);
		m_bConnect = true;

		List<Request> waiting = new List<Request>(m_WaitList);
		m_WaitList.Clear();
		foreach (Request request in waiting)
		{
			// A request destroyed while waiting (its scene closed) is dropped.
			if (request != null)
				Send(request);
		}
	}

	private void GoTitle()
	{
		Extern.GoTitleScene();
	}

	//-----------------------------------------------
	// 푸시 설정
	//-----------------------------------------------
	public void ChangePushInfo(bool push, bool night_push, string user_id)
	{
		GameSetting.Instance.Push = push;
		GameSetting.Instance.NightPush = night_push;
		GameSetting.Instance.SaveSetting();
	}
}
