// Stand-in for iTween: MoveTo/ScaleBy tweens run by a component on the tweened object, then SendMessage "oncomplete".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeInQuad, easeOutQuad, easeInOutQuad, easeOutExpo }

	// Arguments as pairs: name, value, name, value ...
	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	// Moves to "x"/"y"/"z" (or "position"); world space unless "islocal".
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }

	// Multiplies the local scale by "x"/"y"/"z" (or "amount").
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, "scale", args); }

	// Stops every tween in the scene, without their oncomplete.
	public static void Stop()
	{
		foreach (iTween t in FindObjectsOfType<iTween>()) t.Finish(false);
	}

	static void Launch(GameObject target, string kind, Hashtable args)
	{
		// A new tween replaces the object's running tween of the same kind.
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.m_Kind == kind) old.Finish(false);
		iTween t = target.AddComponent<iTween>();
		t.m_Kind = kind;
		t.m_Args = args;
		t.m_Time = args.ContainsKey("time") ? Number(args["time"]) : 1f;
		t.m_Delay = args.ContainsKey("delay") ? Number(args["delay"]) : 0f;
		t.m_Local = args.ContainsKey("islocal") && (bool)args["islocal"];
		object ease = args["easetype"];
		t.m_Ease = ease is EaseType e ? e : ease is string s ? (EaseType)Enum.Parse(typeof(EaseType), s) : EaseType.easeOutExpo;
	}

	static float Number(object v) { return Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture); }

	string m_Kind;
	Hashtable m_Args;
	float m_Time, m_Delay, m_Elapsed;
	bool m_Local, m_Started, m_Done;
	EaseType m_Ease;
	Vector3 m_From, m_To;

	Vector3 Current
	{
		get { return m_Kind == "scale" ? transform.localScale : m_Local ? transform.localPosition : transform.position; }
		set
		{
			if (m_Kind == "scale") transform.localScale = value;
			else if (m_Local) transform.localPosition = value;
			else transform.position = value;
		}
	}

	// Start and end values are read when the tween starts, after its delay.
	void Begin()
	{
		m_Started = true;
		m_From = Current;
		if (m_Kind == "scale")
		{
			Vector3 by = m_Args.ContainsKey("amount") ? (Vector3)m_Args["amount"] : Vector3.one;
			if (m_Args.ContainsKey("x")) by.x = Number(m_Args["x"]);
			if (m_Args.ContainsKey("y")) by.y = Number(m_Args["y"]);
			if (m_Args.ContainsKey("z")) by.z = Number(m_Args["z"]);
			m_To = new Vector3(m_From.x * by.x, m_From.y * by.y, m_From.z * by.z);
		}
		else
		{
			object p = m_Args["position"];
			m_To = p is Transform pt ? (m_Local ? pt.localPosition : pt.position) : p is Vector3 pv ? pv : m_From;
			if (m_Args.ContainsKey("x")) m_To.x = Number(m_Args["x"]);
			if (m_Args.ContainsKey("y")) m_To.y = Number(m_Args["y"]);
			if (m_Args.ContainsKey("z")) m_To.z = Number(m_Args["z"]);
		}
	}

	void Update()
	{
		if (m_Done) return;
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed < m_Delay) return;
		if (!m_Started) Begin();
		float t = m_Time <= 0f ? 1f : Mathf.Clamp01((m_Elapsed - m_Delay) / m_Time);
		if (t < 1f) { Current = m_From + (m_To - m_From) * Ease(m_Ease, t); return; }
		Current = m_To;
		Finish(true);
	}

	void Finish(bool complete)
	{
		if (m_Done) return;
		m_Done = true;
		Destroy(this);
		if (!complete || !(m_Args["oncomplete"] is string method)) return;
		GameObject to = m_Args["oncompletetarget"] as GameObject ?? gameObject;
		if (m_Args.ContainsKey("oncompleteparams"))
			to.SendMessage(method, m_Args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		else
			to.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType e, float t)
	{
		switch (e)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
			// Overshoots and settles: a cosine wobble damped to rest at t = 1.
			case EaseType.spring: return 1f - (1f - t) * (1f - t) * (1f - t) * (float)Math.Cos(2.5 * Math.PI * t);
			default: return t;
		}
	}
}
