/*
 * Builds the view from a prefab placed under "UI Root", fills its grid with one cell per language
 * that JsonParse returns, and binds every cell's button to ClickLanguage with the cell itself as
 * the argument. Init must run first: it registers the object with PopupUIManager, builds the view
 * and the cells, then plays the open animation on the "Back" widget. m_bClose is set once by
 * ClickClose, and from then on every later click does nothing. Release destroys the prefab
 * instance and this object together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Language choice, opened from the option popup. It lists the languages the server supports;
/// choosing another one asks for confirmation, saves it and restarts from the title, which loads
/// the texts of the new language.
/// </summary>
public class LanguagePopup : MonoBehaviour
{
	#region Singleton
	/// <summary>
	/// Found in the scene or made on a new object; without DontDestroyOnLoad it goes away with the
	/// scene.
	/// </summary>
	static LanguagePopup _instance = null;
	public static LanguagePopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(LanguagePopup)) as LanguagePopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("LanguagePopup");
					_instance = obj.AddComponent(typeof(LanguagePopup)) as LanguagePopup;
				}
			}
			return _instance;
		}
	}
	void OnDestroy()
	{
		// Clearing the reference lets the next Instance call make a fresh popup.
		_instance = null;
		m_objPopup = null;
	}
	#endregion

	GameObject m_objPopup;
	UIWidget m_widgetBg;
	UIGrid m_Grid;
	bool m_bClose = false;
	/// <summary>
	/// Kept from ClickLanguage until the confirm box calls ChangeLanguage.
	/// </summary>
	SystemLanguageEx m_SelectLanguage;

	public void Init()
	{
		// Reset so a reused instance accepts clicks again.
		m_bClose = false;

		PopupUIManager.Instance.AddPopup(gameObject);
		CreatePopup();
		CreateLanguageCells();

		if (m_widgetBg != null)
		{
			PopupUIManager.Instance.StartOpenShow_GrowEdge(m_widgetBg.gameObject, gameObject, "EndOpen");
		}
	}

	void EndOpen() { }

	void CreatePopup()
	{
		m_objPopup = Instantiate(Resources.Load("Over100/OptionUI/LanguagePopup")) as GameObject;
		GameObject objParent = GameObject.Find("UI Root");
		// Reparenting keeps the world scale, so the local scale is set back to one.
		m_objPopup.transform.parent = objParent.transform;
		m_objPopup.transform.localScale = new Vector3(1f, 1f, 1f);

		UIWidget[] widgets = m_objPopup.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			if (widget.name.Equals("Back"))
			{
				// Only the first widget named "Back" is taken; without one the open animation is
				// skipped and closing releases at once.
				m_widgetBg = widget;
				break;
			}
		}

		m_Grid = m_objPopup.GetComponentInChildren<UIGrid>();

		UILabel[] labels = m_objPopup.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.name.Equals("TitleLabel"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("LANGUAGE");
			}
		}

		UIButton[] buttons = m_objPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			if (button.name.Equals("CloseBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickClose));
			}
		}
	}

	/// <summary>
	/// One cell per supported language, named "Lang_" plus the language, e.g. "Lang_English". The
	/// current language's cell shows its "Check" mark.
	/// </summary>
	void CreateLanguageCells()
	{
		GameObject cellPrefab = Resources.Load("Over100/OptionUI/LanguageCell") as GameObject;
		List<SystemLanguageEx> languages = JsonParse.Instance.GetSupportLanguages();

		for (int i = 0; i < languages.Count; ++i)
		{
			SystemLanguageEx language = languages[i];

			GameObject cell = Instantiate(cellPrefab) as GameObject;
			// ClickLanguage parses the language back from this name, e.g. "Lang_Korean" gives
			// Korean.
			cell.name = "Lang_" + language.ToString();
			cell.transform.parent = m_Grid.transform;
			cell.transform.localScale = new Vector3(1f, 1f, 1f);

			UILabel[] labels = cell.GetComponentsInChildren<UILabel>();
			foreach (UILabel label in labels)
			{
				if (label.name.Equals("Name"))
				{
					label.trueTypeFont = Config.Instance.FONT;
					label.text = language.ToString();
				}
			}

			UISprite[] sprites = cell.GetComponentsInChildren<UISprite>();
			foreach (UISprite sprite in sprites)
			{
				if (sprite.name.Equals("Flag"))
				{
					// E.g. Japanese gives "bigcountry_2".
					sprite.spriteName = "bigcountry_" + GetFlagIndex(language);
				}
				else if (sprite.name.Equals("Check"))
				{
					sprite.gameObject.SetActive(language == Config.Instance.LANGUAGE);
				}
			}

			UIButton button = cell.GetComponent<UIButton>();
			if (button != null)
			{
				// Bound by method name with the cell as its one argument, so every cell calls the
				// same handler.
				EventDelegate del = new EventDelegate(this, "ClickLanguage");
				del.parameters[0] = new EventDelegate.Parameter();
				del.parameters[0].obj = cell;
				del.parameters[0].expectedType = typeof(GameObject);
				EventDelegate.Add(button.onClick, del);
			}
		}

		// Lays out the cells once all of them are added.
		m_Grid.Reposition();
	}

	/// <summary>
	/// The flag numbers of the option popup's language button.
	/// </summary>
	static int GetFlagIndex(SystemLanguageEx language)
	{
		// ChineseTraditional and Chinese share flag 4; any unlisted language gets 1, English's
		// flag.
		switch (language)
		{
			case SystemLanguageEx.Korean:				return 0;
			case SystemLanguageEx.English:				return 1;
			case SystemLanguageEx.Japanese:				return 2;
			case SystemLanguageEx.ChineseSimplified:	return 3;
			case SystemLanguageEx.ChineseTraditional:
			case SystemLanguageEx.Chinese:				return 4;
			case SystemLanguageEx.Spanish:				return 5;
			case SystemLanguageEx.French:				return 6;
			case SystemLanguageEx.German:				return 7;
			case SystemLanguageEx.Thai:					return 8;
			case SystemLanguageEx.Russian:				return 9;
			case SystemLanguageEx.Portuguese:			return 10;
			case SystemLanguageEx.Italian:				return 11;
			case SystemLanguageEx.Swedish:				return 12;
			case SystemLanguageEx.Turkish:				return 13;
			case SystemLanguageEx.Vietnamese:			return 14;
			case SystemLanguageEx.Indonesian:			return 15;
			case SystemLanguageEx.Arabic:				return 16;
			case SystemLanguageEx.Hindi:				return 17;
		}
		return 1;
	}

	void ClickLanguage(GameObject cell)
	{
		if (m_bClose)
			return;

		Sound.Play(SND.SELECT_BT_SND);

		SystemLanguageEx language = (SystemLanguageEx)Enum.Parse(typeof(SystemLanguageEx), cell.name.Replace("Lang_", string.Empty));
		if (language == Config.Instance.LANGUAGE)
		{
			// Picking the current language just closes, without a confirm or a restart.
			ClickClose();
			return;
		}

		m_SelectLanguage = language;
		// No cancel callback is given, so cancelling leaves this popup as it is for another
		// choice.
		GameExtern.ConfirmBox(Extern.GetMsg("CHANGE_LANGUAGE"), new PopupCallBackFunc(ChangeLanguage), null);
	}

	/// <summary>
	/// The texts of every table are loaded at the title, so the game restarts there.
	/// </summary>
	void ChangeLanguage()
	{
		Config.Instance.LANGUAGE = m_SelectLanguage;
		// Saved before leaving so the title scene reads the new language.
		Config.Instance.SaveConfig();

		Extern.GoTitleScene();
	}

	void ClickClose()
	{
		if (m_bClose)
			return;
		// Set before the close animation so clicks during it are ignored.
		m_bClose = true;

		Sound.Play(SND.SELECT_BT_SND);

		PopupUIManager.Instance.RemoveObject(gameObject);

		if (m_widgetBg != null)
		{
			// Release runs when the close animation ends.
			PopupUIManager.Instance.StartCloseShow_GrowEdge(m_widgetBg.gameObject, gameObject, "Release");
		}
		else
		{
			Release();
		}
	}

	void Release()
	{
		// Destroying this object runs OnDestroy, which clears the singleton.
		Destroy(m_objPopup);
		Destroy(gameObject);
	}
}
