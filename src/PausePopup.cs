/*
 * Shows the in-game pause popup with resume, exit, music and sound-effect buttons. Init hides the
 * customers' order balloon, registers the host with PopupUIManager, builds the prefab under the UI
 * Root and starts the grow animation on its Bg widget, passing the name EndOpen. The music and
 * effect buttons flip the saved GameSetting flags and pause or resume audio on the shop object and
 * the customers. Exit returns to the ranking lobby or to the stage scene, while resume restores
 * the order balloon and resumes the game.
 */
using UnityEngine;

public class PausePopup : MonoBehaviour
{
	#region Singleton
	static PausePopup _instance = null;
	public static PausePopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(PausePopup)) as PausePopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("PausePopup");
					_instance = obj.AddComponent(typeof(PausePopup)) as PausePopup;
				}
			}
			return _instance;
		}
	}
	void OnDestroy()
	{
		_instance = null;
		m_objPopup = null;
	}
	#endregion

	GameObject m_objPopup;

	UILabel m_BSLabelStageNumber;
	UIWidget m_BSWidgetBg;
	UIButton m_BSBtnBGM;
	UIButton m_BSBtnSoundEffect;

	bool _isOpenCompleted;		// 열고있는와중에 버튼누르면 스테이지 두번 넘어가는 버그 방지

	public void Init()
	{
		// Every click handler returns early until EndOpen sets this flag, so taps made while the
		// popup is opening are ignored.
		_isOpenCompleted = false;
		CustomerManager.Instance.HideOrderBalloon();

		PopupUIManager.Instance.AddPopup(this.gameObject);
		CreatePopup();

		UIWidget[] lstWidgets = m_objPopup.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget BSSprTarget in lstWidgets)
		{
			if (BSSprTarget.name.Equals("Bg"))
			{
				m_BSWidgetBg = BSSprTarget;

				PopupUIManager.Instance.StartOpenShow_GrowEdge(m_BSWidgetBg.gameObject, this.gameObject, "EndOpen");
				break;
			}
		}
	}

	void EndOpen()
	{
		_isOpenCompleted = true;
	}

	// 팝업생성
	void CreatePopup()
	{
		m_objPopup = Instantiate(Resources.Load("Over100/GameUI/PausePopup")) as GameObject;
		GameObject objParent = GameObject.Find("UI Root");
		m_objPopup.transform.parent = objParent.transform;
		m_objPopup.transform.localScale = new Vector3(1f, 1f, 1f);

		UITexture BSTexture = m_objPopup.GetComponentInChildren<UITexture>();
		if (GameExtern.Instance.IsMasterMode)
		{
			// In master mode, the first texture found gets its own pause image. Otherwise the
			// prefab's texture stays.
			BSTexture.mainTexture = (Texture)Resources.Load("Over100/Texture/master_pause");
		}

		UILabel[] lstLabels = m_objPopup.GetComponentsInChildren<UILabel>();
		foreach (UILabel subLabel in lstLabels)
		{
			if (subLabel.name.Equals("StageNumber"))
			{
				m_BSLabelStageNumber = subLabel;
			}
		}
		m_BSLabelStageNumber.text = GameExtern.Instance.GetStage().ToString();

		UIButton[] lstButtons = m_objPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton subButton in lstButtons)
		{
			if (subButton.name.Equals("CloseBtn"))
			{
				subButton.onClick.Add(new EventDelegate(ClickClose));

				UILabel[] lstBtnLabels = subButton.gameObject.GetComponentsInChildren<UILabel>();
				foreach (UILabel BtnLabel in lstBtnLabels)
				{
					if (BtnLabel.name.Equals("Label"))
					{
						BtnLabel.trueTypeFont = Config.Instance.FONT;
						BtnLabel.text = Extern.GetMsg("PAUSE_RESUME");
					}
				}
			}
			else if (subButton.name.Equals("ExitBtn"))
			{
				subButton.onClick.Add(new EventDelegate(ClickExit));

				UILabel[] lstBtnLabels = subButton.gameObject.GetComponentsInChildren<UILabel>();
				foreach (UILabel BtnLabel in lstBtnLabels)
				{
					if (BtnLabel.name.Equals("Label"))
					{
						BtnLabel.trueTypeFont = Config.Instance.FONT;
						BtnLabel.text = Extern.GetMsg("PAUSE_EXIT");
					}
				}
			}
			else if (subButton.name.Equals("iOSBtn"))
			{
				// The iOSBtn is always hidden in this popup.
				subButton.gameObject.SetActive(false);
			}
			else if (subButton.name.Equals("BgmBtn"))
			{
				m_BSBtnBGM = subButton;
				m_BSBtnBGM.onClick.Add(new EventDelegate(ClickBGM));
			}
			else if (subButton.name.Equals("SoundEffectBtn"))
			{
				m_BSBtnSoundEffect = subButton;
				m_BSBtnSoundEffect.onClick.Add(new EventDelegate(ClickSoundEffect));
			}
		}

		// Applying the saved values right away makes the button sprites and the audio state match
		// the settings when the popup opens.
		ChangeBGM(GameSetting.Instance.Music);
		ChangeSoundEffect(GameSetting.Instance.Sound);
	}

	//BGM 체인지
	void ChangeBGM(int BGM)
	{
		// Any nonzero value counts as on, and only 0 turns the music off.
		if(BGM == 0)
		{
			m_BSBtnBGM.normalSprite = "music_off";
            ThemeManager.Instance.m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.BGM);
        }
		else
		{
			m_BSBtnBGM.normalSprite = "music_on";
            ThemeManager.Instance.m_ObjShop.SendMessage("ResumeSound", SOUND_TYPE.BGM);
        }
	}

	//SoundEffect 체인지
	void ChangeSoundEffect(int SoundEffect)
	{
		if (SoundEffect == 0)
		{
			m_BSBtnSoundEffect.normalSprite = "sound_off";
            ThemeManager.Instance.m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.EFFECT);
            // Effect sounds are paused on the customers as well as on the shop object.
            CustomerManager.Instance.PauseSound(SOUND_TYPE.EFFECT);
        }
        else
		{
			m_BSBtnSoundEffect.normalSprite = "sound_on";
            ThemeManager.Instance.m_ObjShop.SendMessage("ResumeSound", SOUND_TYPE.EFFECT);
            CustomerManager.Instance.ResumeSound(SOUND_TYPE.EFFECT);
        }
	}

	void ClickBGM()
	{
		if (!_isOpenCompleted)
			return;

		// XOR with 1 toggles between 0 and 1. For example, Music 1 becomes 0, is saved, and
		// ChangeBGM then shows music_off and pauses the BGM.
		GameSetting.Instance.Music ^= 1;
		GameSetting.Instance.SaveSetting();
		ChangeBGM(GameSetting.Instance.Music);

		//효과음
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}

	void ClickSoundEffect()
	{
		if (!_isOpenCompleted)
			return;

		GameSetting.Instance.Sound ^= 1;
		GameSetting.Instance.SaveSetting();
		ChangeSoundEffect(GameSetting.Instance.Sound);

		//효과음
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}

	void ClickExit()
	{
		if (!_isOpenCompleted)
			return;

		// Unity's Destroy takes effect at the end of the frame, so the code after Release still
		// runs on this object.
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		GameExtern.Instance.m_Norma.HideNorma();
		Release();

		//효과음
		Sound.Play(SND.SELECT_BT_SND, false, false);

		// Ranking games go back to the ranking lobby, and every other mode returns to the stage
		// scene.
		if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
		{
			Extern.GoScene(SCENE.RANKING_LOBBY, SCENE.GAME);
		}
		else
		{
			Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
		}
	}

	void ClickClose()
	{
		if (!_isOpenCompleted)
			return;

		// Restores the order balloon that Init hid, before the game is resumed.
		CustomerManager.Instance.ShowOrderBalloon();
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		Release();
		GameManager.Instance.m_GameUI.ResumeGame();

		//효과음
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}

	//팝업 종료시에 실행
	void Release()
	{
		Destroy(m_objPopup);
		Destroy(this.gameObject);
	}
}
