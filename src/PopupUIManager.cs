using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the stack of open popups and runs their open/close animations. The animations are run
/// here rather than on the popup, so they end (and the click lock lifts) even when the popup is
/// destroyed midway.
/// </summary>
public class PopupUIManager : MonoBehaviour
{
	private static PopupUIManager _instance = null;
	public static PopupUIManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(PopupUIManager)) as PopupUIManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("PopupUIManager");
					_instance = obj.AddComponent(typeof(PopupUIManager)) as PopupUIManager;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	private const float OPEN_TIME = 0.2f;
	private const float CLOSE_TIME = 0.15f;
	// The open animation starts at this fraction of the widget's scale; the close one ends there.
	private const float GROW_START_SCALE = 0.5f;
	private const float CLOSE_END_SCALE = 0.01f;

	private List<GameObject> m_PopupList = new List<GameObject>();
	private int m_nAnimationCount = 0;
	// Clear starts a new generation; animations of an older one no longer count for the click lock.
	private int m_nGeneration = 0;

	void OnDestroy()
	{
		_instance = null;
	}

	//-----------------------------------------------
	// 팝업 스택
	//-----------------------------------------------
	public void AddPopup(GameObject popup)
	{
		RemoveDestroyed();
		if (popup == null || m_PopupList.Contains(popup))
			return;

		m_PopupList.Add(popup);
	}

	public void RemoveObject(GameObject popup)
	{
		m_PopupList.Remove(popup);
		RemoveDestroyed();
	}

	public bool IsShowPopup()
	{
		RemoveDestroyed();
		return m_PopupList.Count > 0;
	}

	/// <summary>
	/// Forgets every popup and lifts the click lock (a scene change destroys the popups). Running
	/// animations still finish and send their message if their receiver is alive.
	/// </summary>
	public void Clear()
	{
		m_PopupList.Clear();
		m_nAnimationCount = 0;
		m_nGeneration++;
	}

	/// <summary>
	/// Buttons are locked while an open, close or helper move animation runs.
	/// </summary>
	public bool CanNotClickButton()
	{
		return m_nAnimationCount > 0;
	}

	// A destroyed popup compares equal to null, so it leaves the stack.
	private void RemoveDestroyed()
	{
		m_PopupList.RemoveAll(popup => popup == null);
	}

	//-----------------------------------------------
	// 열기/닫기 연출
	//-----------------------------------------------
	/// <summary>
	/// Grows the widget from half its scale to its scale, then sends method to receiver (e.g.
	/// "EndOpen"); with no receiver or an empty method nothing is sent.
	/// </summary>
	public void StartOpenShow_GrowEdge(GameObject widget, GameObject receiver = null, string method = null)
	{
		if (widget == null)
			return;

		Vector3 scale = widget.transform.localScale;
		StartCoroutine(Animate(widget, true, scale * GROW_START_SCALE, scale, UITweener.Method.EaseOut, OPEN_TIME, receiver, method));
	}

	/// <summary>
	/// Shrinks the widget, then sends method to receiver (e.g. "Release").
	/// </summary>
	public void StartCloseShow_GrowEdge(GameObject widget, GameObject receiver, string method)
	{
		if (widget == null)
		{
			SendEnd(receiver, method);
			return;
		}

		Vector3 scale = widget.transform.localScale;
		StartCoroutine(Animate(widget, true, scale, scale * CLOSE_END_SCALE, UITweener.Method.EaseIn, CLOSE_TIME, receiver, method));
	}

	/// <summary>
	/// Moves obj (local position) from start to end over time with the given easing, then sends
	/// method to receiver.
	/// </summary>
	public void HelperOpen_Move(GameObject obj, Vector3 start, Vector3 end, GameObject receiver, string method, UITweener.Method ease, float time)
	{
		if (obj == null)
		{
			SendEnd(receiver, method);
			return;
		}

		StartCoroutine(Animate(obj, false, start, end, ease, time, receiver, method));
	}

	private IEnumerator Animate(GameObject target, bool scale, Vector3 from, Vector3 to, UITweener.Method ease, float time, GameObject receiver, string method)
	{
		int generation = m_nGeneration;
		m_nAnimationCount++;

		float elapsed = 0f;
		Apply(target, scale, from);

		while (elapsed < time && target != null)
		{
			yield return null;
			elapsed += Time.deltaTime;
			if (target != null)
				Apply(target, scale, Vector3.Lerp(from, to, Ease(ease, time > 0f ? elapsed / time : 1f)));
		}

		if (target != null)
			Apply(target, scale, to);

		if (generation == m_nGeneration && m_nAnimationCount > 0)
			m_nAnimationCount--;

		SendEnd(receiver, method);
	}

	private void Apply(GameObject target, bool scale, Vector3 value)
	{
		if (scale)
			target.transform.localScale = value;
		else
			target.transform.localPosition = value;
	}

	private void SendEnd(GameObject receiver, string method)
	{
		if (receiver == null || string.IsNullOrEmpty(method))
			return;

		receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	private static float Ease(UITweener.Method ease, float f)
	{
		f = Mathf.Clamp01(f);
		switch (ease)
		{
			case UITweener.Method.EaseIn:		return 1f - Mathf.Cos(f * Mathf.PI / 2f);
			case UITweener.Method.EaseOut:		return Mathf.Sin(f * Mathf.PI / 2f);
			case UITweener.Method.EaseInOut:	return f - Mathf.Sin(f * 2f * Mathf.PI) / (2f * Mathf.PI);
			default:							return f;
		}
	}
}
