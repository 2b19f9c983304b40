// Stand-in for NGUI's tweens (UITweener, TweenAlpha/Scale/Position/Rotation/Color, UIButtonScale): they run over frames, then raise their finish events.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	// The tween whose finish events are being raised.
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	// The older way to hear the end: SendMessage(callWhenFinished) to eventReceiver.
	public GameObject eventReceiver;
	public string callWhenFinished;

	float m_Factor;
	float m_Sign = 1f;
	float m_Wait = -1f;

	float amountPerDelta { get { return duration > 0f ? 1f / duration : 1000f; } }

	protected virtual void Update()
	{
		float delta = Time.deltaTime;
		if (m_Wait < 0f) m_Wait = delay;
		if (m_Wait > 0f)
		{
			m_Wait -= delta;
			if (m_Wait > 0f) return;
			delta = -m_Wait;
			m_Wait = 0f;
		}
		m_Factor += m_Sign * amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (m_Factor > 1f) m_Factor -= Mathf.Floor(m_Factor);
			else if (m_Factor < 0f) m_Factor += Mathf.Ceil(-m_Factor);
		}
		else if (style == Style.PingPong)
		{
			if (m_Factor > 1f) { m_Factor = 2f - m_Factor; m_Sign = -m_Sign; }
			else if (m_Factor < 0f) { m_Factor = -m_Factor; m_Sign = -m_Sign; }
		}
		bool done = style == Style.Once && (m_Factor >= 1f || m_Factor <= 0f || duration <= 0f);
		if (done) m_Factor = Mathf.Clamp01(m_Factor);
		Sample(m_Factor);
		if (done) Finish();
	}

	void Finish()
	{
		enabled = false;
		UITweener before = current;
		current = this;
		EventDelegate.Execute(onFinished);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		current = before;
	}

	// Applies the eased value for factor f (0 = from, 1 = to).
	void Sample(float f) { OnUpdate(Ease(Mathf.Clamp01(f))); }

	float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn: return 1f - Mathf.Cos(f * Mathf.PI / 2f);
			case Method.EaseOut: return Mathf.Sin(f * Mathf.PI / 2f);
			case Method.EaseInOut: return f - Mathf.Sin(f * 2f * Mathf.PI) / (2f * Mathf.PI);
			case Method.BounceIn: return 1f - Bounce(1f - f);
			case Method.BounceOut: return Bounce(f);
			default: return f;
		}
	}

	// A ball dropped at 0 that lands at 1 with three smaller hops.
	static float Bounce(float f)
	{
		const float k = 7.5625f;
		if (f < 1f / 2.75f) return k * f * f;
		if (f < 2f / 2.75f) { f -= 1.5f / 2.75f; return k * f * f + 0.75f; }
		if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return k * f * f + 0.9375f; }
		f -= 2.625f / 2.75f;
		return k * f * f + 0.984375f;
	}

	protected abstract void OnUpdate(float factor);

	public void Play(bool forward)
	{
		m_Sign = forward ? 1f : -1f;
		m_Wait = -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	// Back to the start of the current direction, with the start value applied.
	public void ResetToBeginning()
	{
		m_Wait = -1f;
		m_Factor = m_Sign > 0f ? 0f : 1f;
		Sample(m_Factor);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
	public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }

	// Adds (or reuses) the tween on go and starts it anew: forward from the beginning, without earlier finish listeners.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.style = Style.Once;
		tween.delay = 0f;
		tween.duration = duration;
		tween.m_Sign = 1f;
		tween.m_Factor = 0f;
		tween.m_Wait = -1f;
		tween.eventReceiver = null;
		tween.callWhenFinished = null;
		tween.onFinished.Clear();
		tween.enabled = true;
		return tween;
	}

	// A zero-length Begin lands at once.
	protected static void EndNowIfInstant(UITweener tween)
	{
		if (tween.duration > 0f) return;
		tween.m_Factor = 1f;
		tween.Sample(1f);
		tween.Finish();
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	// The alpha of the widget or panel on this object, else of its sprite renderer.
	public float value
	{
		get
		{
			UIRect r = GetComponent<UIRect>();
			if (r != null) return r.alpha;
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			return sr != null ? sr.color.a : 1f;
		}
		set
		{
			UIRect r = GetComponent<UIRect>();
			if (r != null) { r.alpha = value; return; }
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr != null) { Color c = sr.color; c.a = value; sr.color = c; }
		}
	}

	protected override void OnUpdate(float factor) { value = from + (to - from) * factor; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor) { value = from + (to - from) * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tw = Begin<TweenScale>(go, duration);
		tw.from = tw.value;
		tw.to = scale;
		EndNowIfInstant(tw);
		return tw;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor) { value = from + (to - from) * factor; }
}

public class TweenRotation : UITweener
{
	// Euler angles, turned through every degree between them (so 0 to -360 is a full turn).
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor) { value = Quaternion.Euler(from + (to - from) * factor); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	// The widget's color, else a sprite renderer's.
	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.color;
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			return sr != null ? sr.color : Color.white;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.color = value; return; }
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr != null) sr.color = value;
		}
	}

	protected override void OnUpdate(float factor)
	{
		value = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor, from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
	}
}

// Scales a button's target while it is pressed, as a short tween.
public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;

	Vector3 m_Scale;
	bool m_Started;

	void Start()
	{
		if (m_Started) return;
		m_Started = true;
		if (tweenTarget == null) tweenTarget = transform;
		m_Scale = tweenTarget.localScale;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Start();
		TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(m_Scale, pressed) : m_Scale).method = UITweener.Method.EaseInOut;
	}
}
