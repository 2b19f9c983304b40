using UnityEngine;
using System.Collections;

/// <summary>
/// Covers the screen with a plain colour that fades: fade_in false goes from clear to the colour
/// (before a scene change; the cover stays until the scene goes), true from the colour to clear
/// (the cover is removed at the end). The fade starts after delay seconds and lasts time seconds,
/// then the callback runs. It belongs to the scene.
/// </summary>
public class FadeInOut : MonoBehaviour
{
	private static FadeInOut _instance = null;
	public static FadeInOut Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(FadeInOut)) as FadeInOut;
				if (!_instance)
				{
					GameObject obj = new GameObject("FadeInOut");
					_instance = obj.AddComponent(typeof(FadeInOut)) as FadeInOut;
				}
			}
			return _instance;
		}
	}

	// Above every popup, and larger than any screen.
	private const int COVER_DEPTH = 10000;
	private const int COVER_SIZE = 4096;

	private UITexture m_Cover = null;

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
		if (m_Cover != null)
			Destroy(m_Cover.gameObject);
	}

	public void StartAlphaFade(Color color, bool fade_in, float time, float delay, PopupCallBackFunc callback = null)
	{
		StopAllCoroutines();
		StartCoroutine(Fade(color, fade_in, time, delay, callback));
	}

	private IEnumerator Fade(Color color, bool fade_in, float time, float delay, PopupCallBackFunc callback)
	{
		UITexture cover = GetCover();
		float from = fade_in ? 1f : 0f;
		float to = fade_in ? 0f : 1f;

		cover.color = new Color(color.r, color.g, color.b, from);

		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		float elapsed = 0f;
		while (elapsed < time)
		{
			yield return null;
			elapsed += Time.deltaTime;
			cover.alpha = Mathf.Lerp(from, to, time > 0f ? elapsed / time : 1f);
		}
		cover.alpha = to;

		if (fade_in)
		{
			Destroy(cover.gameObject);
			m_Cover = null;
		}

		if (callback != null)
			callback();
	}

	private UITexture GetCover()
	{
		if (m_Cover != null)
			return m_Cover;

		GameObject obj = new GameObject("FadeInOutCover");
		GameObject uiRoot = GameObject.Find("UI Root");
		obj.transform.parent = uiRoot != null ? uiRoot.transform : transform;
		obj.transform.localScale = new Vector3(1f, 1f, 1f);
		obj.transform.localPosition = Vector3.zero;

		m_Cover = obj.AddComponent<UITexture>();
		m_Cover.depth = COVER_DEPTH;
		m_Cover.width = COVER_SIZE;
		m_Cover.height = COVER_SIZE;
		return m_Cover;
	}
}
