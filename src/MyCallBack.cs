using System;
using UnityEngine;

/// <summary>
/// Relay put on an object that the player can drag (a stuff, a bowl, a machine's product): the
/// drag code (GameManager) reports what happens to the object as a word, and the maker of the
/// object hears it through the callback it set: "catch" (picked up), "free" (let go and back in
/// place), "success" (used up by a drop) or "fail" (dropped where it is thrown away).
/// </summary>
public class MyCallBack : MonoBehaviour
{
	private Action<string> m_CallBack = null;
	private Action<string, GameObject> m_CallBackWithObj = null;
	private GameObject m_Obj = null;

	public void SetCallBack(Action<string> callback)
	{
		m_CallBack = callback;
	}

	/// <summary>
	/// The callback also gets obj, the object it was set for.
	/// </summary>
	public void SetCallBackWithGameobject(Action<string, GameObject> callback, GameObject obj)
	{
		m_CallBackWithObj = callback;
		m_Obj = obj;
	}

	public void ActionCallBack(string str)
	{
		if (m_CallBack != null)
		{
			m_CallBack(str);
		}

		if (m_CallBackWithObj != null)
		{
			m_CallBackWithObj(str, m_Obj);
		}
	}
}
