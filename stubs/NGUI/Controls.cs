// Stand-in for NGUI's controls (UIButton, UIProgressBar, UIScrollBar, UIScrollView, UIGrid, UICamera): state, clicks and grid layout.
using System.Collections.Generic;
using UnityEngine;

// A clickable widget: the host "clicks" it with OnClick (directly or by SendMessage), which runs its onClick list.
public class UIButton : MonoBehaviour
{
	// The button whose onClick list is running.
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	// The object whose UISprite shows the button's state (the button's own object when not set).
	public GameObject tweenTarget;
	public string pressedSprite;
	public bool pixelSnap;
	string m_NormalSprite;
	bool m_Pressed;

	UISprite targetSprite
	{
		get { return (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UISprite>(); }
	}

	// The sprite shown when not pressed; setting it shows it at once.
	public string normalSprite
	{
		get
		{
			if (m_NormalSprite == null) { UISprite s = targetSprite; m_NormalSprite = s != null ? s.spriteName : null; }
			return m_NormalSprite;
		}
		set
		{
			m_NormalSprite = value;
			if (!m_Pressed) ShowSprite(value);
		}
	}

	// Enabled when the component is and its collider, if it has one, is.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			if (c != null) return c.enabled;
			Collider2D c2 = GetComponent<Collider2D>();
			return c2 == null || c2.enabled;
		}
		set
		{
			Collider c = GetComponent<Collider>();
			Collider2D c2 = GetComponent<Collider2D>();
			if (c != null) c.enabled = value;
			else if (c2 != null) c2.enabled = value;
			else enabled = value;
		}
	}

	void ShowSprite(string sprite)
	{
		UISprite s = targetSprite;
		if (s != null && sprite != null) s.spriteName = sprite;
	}

	// NGUI's press message: the pressed sprite while held.
	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		string normal = normalSprite;
		m_Pressed = isPressed;
		ShowSprite(isPressed && !string.IsNullOrEmpty(pressedSprite) ? pressedSprite : normal);
	}

	// NGUI's click message: runs the onClick list once, with UIButton.current set.
	public virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

// A bar's fill, 0 to 1.
public class UIProgressBar : MonoBehaviour
{
	float m_Value = 1f;

	public float value
	{
		get { return m_Value; }
		set { m_Value = Mathf.Clamp01(value); }
	}
}

public class UIScrollBar : UIProgressBar { }

// A scrolled area: it moves its content by drags and puts it back on ResetPosition.
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public OnDragNotification onDragFinished;
	Vector3 m_Moved;

	// Puts the content back where it started.
	public void ResetPosition() { MoveRelative(-m_Moved); }

	// Scrolls so that the clip window shows the fraction x (0 left .. 1 right) and y (0 top .. 1 bottom) of the content's range.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = GetComponent<UIPanel>();
		if (p == null || p.clipping == UIPanel.Clipping.None) return;
		Bounds b = bounds;
		Vector4 r = p.baseClipRegion;
		Vector3 move = Vector3.zero;
		float spanX = b.max.x - b.min.x - r.z, spanY = b.max.y - b.min.y - r.w;
		if (movement != Movement.Vertical && spanX > 0f) move.x = r.x + p.clipOffset.x - (b.min.x + r.z / 2f + Mathf.Clamp01(x) * spanX);
		if (movement != Movement.Horizontal && spanY > 0f) move.y = r.y + p.clipOffset.y - (b.max.y - r.w / 2f - Mathf.Clamp01(y) * spanY);
		MoveRelative(move);
	}

	// Moves the content; the panel's clip window moves the other way, so the view stays put.
	public void MoveRelative(Vector3 relative)
	{
		m_Moved += relative;
		transform.localPosition += relative;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.clipOffset = p.clipOffset - (Vector2)relative;
	}

	// The box around the content's widgets, in this scroll view's local space.
	public Bounds bounds
	{
		get
		{
			var b = new Bounds();
			bool any = false;
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
			{
				Vector4 d = w.drawingDimensions;
				foreach (Vector3 corner in new[] { new Vector3(d.x, d.y, 0f), new Vector3(d.z, d.w, 0f) })
				{
					Vector3 p = transform.InverseTransformPoint(w.transform.TransformPoint(corner));
					if (!any) { b.min = b.max = p; any = true; continue; }
					b.min = new Vector3(Mathf.Min(b.min.x, p.x), Mathf.Min(b.min.y, p.y), Mathf.Min(b.min.z, p.z));
					b.max = new Vector3(Mathf.Max(b.max.x, p.x), Mathf.Max(b.max.y, p.y), Mathf.Max(b.max.z, p.z));
				}
			}
			return b;
		}
	}
}

// Lays its children out in rows (or columns) of cellWidth x cellHeight, maxPerLine to a line (0: one line).
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive;
	bool m_Reposition;

	// Lays out at the next Update.
	public bool repositionNow
	{
		get { return m_Reposition; }
		set
		{
			if (!value) return;
			m_Reposition = true;
			enabled = true;
		}
	}

	void Start()
	{
		Reposition();
		enabled = false;
	}

	void Update()
	{
		if (m_Reposition) Reposition();
		enabled = false;
	}

	// The children that take part in the layout, in order.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
		return list;
	}

	// Takes t out of the layout (it stays a child) and lays the rest out again.
	public bool RemoveChild(Transform t)
	{
		List<Transform> list = GetChildList();
		if (!list.Remove(t)) return false;
		Layout(list);
		return true;
	}

	public void Reposition()
	{
		m_Reposition = false;
		Layout(GetChildList());
	}

	// TopLeft puts the first cell at the grid's origin; other pivots shift the block (Center centres it).
	void Layout(List<Transform> list)
	{
		int perLine = maxPerLine > 0 ? maxPerLine : int.MaxValue;
		int lines = list.Count == 0 ? 0 : (list.Count + perLine - 1) / perLine;
		int along = System.Math.Min(list.Count, perLine);
		bool horizontal = arrangement == Arrangement.Horizontal;
		int cols = horizontal ? along : lines, rows = horizontal ? lines : along;
		string p = pivot.ToString();
		float fx = p.EndsWith("Left") ? 0f : p.EndsWith("Right") ? 1f : 0.5f;
		float fy = p.StartsWith("Top") ? 0f : p.StartsWith("Bottom") ? 1f : 0.5f;
		float ox = -fx * (cols - 1) * cellWidth, oy = fy * (rows - 1) * cellHeight;
		for (int i = 0; i < list.Count; i++)
		{
			int a = i % perLine, b = i / perLine;
			int col = horizontal ? a : b, row = horizontal ? b : a;
			list[i].localPosition = new Vector3(ox + col * cellWidth, oy - row * cellHeight, list[i].localPosition.z);
		}
	}
}

// NGUI's event camera: here only the test whether a screen point is over the UI.
public class UICamera : MonoBehaviour
{
	// The UI object under the last Raycast point.
	public static GameObject hoveredObject;

	// True when an active, enabled BoxCollider under a UI panel or widget holds the point
	// (the camera maps screen to world one to one); the topmost by panel, then widget depth.
	public static bool Raycast(Vector3 inPos)
	{
		GameObject best = null;
		float bestDepth = float.MinValue;
		foreach (GameObject go in Engine.ActiveObjects())
		{
			BoxCollider box = go.GetComponent<BoxCollider>();
			if (box == null || !box.enabled || !Holds(box, inPos) || go.transform.GetComponentInParent<UIRect>() == null) continue;
			UIWidget w = go.GetComponent<UIWidget>();
			UIPanel p = go.transform.GetComponentInParent<UIPanel>();
			float depth = (p != null ? p.depth * 10000f : 0f) + (w != null ? w.depth : 0f);
			if (best == null || depth >= bestDepth) { best = go; bestDepth = depth; }
		}
		hoveredObject = best;
		return best != null;
	}

	static bool Holds(BoxCollider box, Vector3 p)
	{
		Transform t = box.transform;
		Vector3 c = t.TransformPoint(box.center);
		Vector3 s = Vector3.Scale(t.lossyScale, box.size);
		return Mathf.Abs(p.x - c.x) <= Mathf.Abs(s.x) / 2f && Mathf.Abs(p.y - c.y) <= Mathf.Abs(s.y) / 2f;
	}
}

// A text input field: holds the typed value.
public class UIInput : MonoBehaviour
{
	public string value = "";
}
