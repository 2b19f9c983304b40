// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UI2DSprite, UITexture, UIPanel, UIAtlas, NGUIText): they hold their state.
using System.Collections.Generic;
using UnityEngine;

// The base of widgets and panels: an alpha, and the rect above in the hierarchy.
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	// The nearest widget or panel above this one.
	public UIRect parent
	{
		get
		{
			Transform t = transform != null ? transform.parent : null;
			return t != null ? t.GetComponentInParent<UIRect>() : null;
		}
	}
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// The drawn rectangle's edges in local space: left (x), bottom (y), right (z), top (w).
	public Vector4 drawingDimensions
	{
		get
		{
			float px = pivot == Pivot.TopLeft || pivot == Pivot.Left || pivot == Pivot.BottomLeft ? 0f : pivot == Pivot.TopRight || pivot == Pivot.Right || pivot == Pivot.BottomRight ? 1f : 0.5f;
			float py = pivot == Pivot.BottomLeft || pivot == Pivot.Bottom || pivot == Pivot.BottomRight ? 0f : pivot == Pivot.TopLeft || pivot == Pivot.Top || pivot == Pivot.TopRight ? 1f : 0.5f;
			float x0 = -px * width, y0 = -py * height;
			return new Vector4(x0, y0, x0 + width, y0 + height);
		}
	}

	// The art's own size is not known here, so the widget keeps its size.
	public virtual void MakePixelPerfect() { }

	// Nothing is drawn here, so there is nothing to rebuild.
	public void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
	string m_Text = "";
	public int fontSize = 16;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Font trueTypeFont;

	public string text
	{
		get { return m_Text; }
		set { m_Text = value ?? ""; }
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
	public UIAtlas atlas;

	// The sprite's entry in its atlas; with no atlas entry (missing art) one of the widget's own size.
	public UISpriteData GetAtlasSprite()
	{
		UISpriteData d = atlas != null ? atlas.GetSprite(spriteName) : null;
		return d ?? new UISpriteData { name = spriteName, width = width, height = height };
	}
}

public class UI2DSprite : UIWidget { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Shader shader;
}

public class UIPanel : UIRect
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

	float m_Alpha = 1f;
	public int depth;
	public int sortingOrder;
	public Clipping clipping = Clipping.None;
	// The clip window: centre (x, y) and size (z, w), moved by clipOffset.
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	public override float alpha
	{
		get { return m_Alpha; }
		set { m_Alpha = Mathf.Clamp01(value); }
	}

	public void Refresh() { }

	// How far content spanning min..max must move to sit inside the clip window (zero when it does, or nothing clips).
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		if (clipping == Clipping.None || baseClipRegion.z <= 0f || baseClipRegion.w <= 0f) return Vector3.zero;
		float cx = baseClipRegion.x + clipOffset.x, cy = baseClipRegion.y + clipOffset.y;
		float hx = baseClipRegion.z / 2f, hy = baseClipRegion.w / 2f;
		return new Vector3(Constrain(min.x, max.x, cx - hx, cx + hx), Constrain(min.y, max.y, cy - hy, cy + hy), 0f);
	}

	// Content wider than the window must cover it; narrower content must stay inside it.
	static float Constrain(float min, float max, float viewMin, float viewMax)
	{
		bool wider = max - min >= viewMax - viewMin;
		if (wider ? min > viewMin : min < viewMin) return viewMin - min;
		if (wider ? max < viewMax : max > viewMax) return viewMax - max;
		return 0f;
	}
}

// An atlas: named sprites with their sizes.
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		return string.IsNullOrEmpty(name) ? null : spriteList.Find(d => d.name == name);
	}
}

public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}
