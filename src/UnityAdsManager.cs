using UnityEngine;
using System;
using SimpleJSON;

/// <summary>
/// Rewarded video ads for the compensation offers. No ads service answers here: an ad is never
/// available, so a request ends at once through the end callback, without a reward.
/// </summary>
public class UnityAdsManager : MonoBehaviour
{
	private static UnityAdsManager _instance = null;
	public static UnityAdsManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(UnityAdsManager)) as UnityAdsManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("UnityAdsManager");
					_instance = obj.AddComponent(typeof(UnityAdsManager)) as UnityAdsManager;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	public static void CreateClass()
	{
		UnityAdsManager manager = Instance;
	}

	public static bool IsCreatedInstance()
	{
		return _instance != null;
	}

	private bool m_bPlaying = false;

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	// An ad is on screen.
	public bool IsPlay()
	{
		return m_bPlaying;
	}

	public void ShowRewardedAdForCompensation(CompensationAdsType type, Action<JSONNode> onReward, Action onEnd)
	{
		Debug.Log("UnityAds: no rewarded ad available (" + type + ")");

		m_bPlaying = false;
		if (onEnd != null)
			onEnd();
	}
}
