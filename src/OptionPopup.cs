/*
 * Builds and runs the in-game options popup, a singleton component that loads a UI prefab under
 * the "UI Root", binds its child labels and buttons by GameObject name, and lets the player toggle
 * music, sound and push settings. Init must run first: it reads the push flags and winner code,
 * registers with PopupUIManager, calls CreatePopup, then starts the open animation whose EndOpen
 * callback sets isOpenCompleted, which several handlers check before acting. Account actions
 * (Facebook join and logout, Obnenix logout and leave, Google Play) and support requests go
 * through confirm boxes, server packets or coroutines that post forms. isWaitServerResponse blocks
 * repeat requests and the close button while one is pending. Closing plays the reverse animation
 * and ends in Release, which destroys both the prefab and this object.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Component that owns the popup's state; the visible UI lives in the separate objPrefab hierarchy,
/// while this GameObject is what PopupUIManager tracks.
/// </summary>
public class OptionPopup : MonoBehaviour
{
	/// <summary>
	/// Instantiated popup hierarchy, parented to the UI Root rather than to this object, so Release
	/// has to destroy it on its own.
	/// </summary>
	GameObject objPrefab = null;
	/// <summary>
	/// The child widget named "Back", set only when Init finds it. ClickClose reads
	/// widgetBg.gameObject, so the prefab needs that widget for closing to work.
	/// </summary>
	UIWidget widgetBg = null;

    /// <summary>
    /// The button and label fields are filled in CreatePopup by matching child names, and a field
    /// stays null if the prefab has no child of that name.
    /// </summary>
    private UIButton btnBGM = null;
    private UIButton btnSoundEffect = null;
    private UIButton btnFacebook = null;
    private UIButton btnGoogle = null;
    private UIButton btnGamePush = null;
    private UIButton btnNightPush = null;
    private UIButton btnObnenixLogout = null;
    private UIButton btnObnenixLeave = null;
    private UIButton btnWinnerCheck = null;
    private UIButton btnCopy = null;
	private UIButton btnInquiry = null;
    private UIButton btnCopyForUserID = null;
    private UIButton btnCopyForEmail = null;
    private UILabel labelUserID = null;
    private UILabel labelPlatformID = null;

    /// <summary>
    /// Cached singleton, cleared in OnDestroy so the next Instance access searches or creates
    /// again.
    /// </summary>
    private static OptionPopup _instance = null;
	
	//페이스북 ID가 신규 아이디인가 등록되어 있는 아이디 인가 비교용
	private string platformID = null;
	/// <summary>
	/// Set in FacebookLoginCallback by comparing the platformID snapshot with the current Config
	/// value, and read in RecvFacebookPacket to pick the follow-up.
	/// </summary>
	private FACEBOOK_ID_STATE idState;
    /// <summary>
    /// Read once in Init. When it is null, ClickWinnerCheck shows a message and sends no request.
    /// </summary>
    private string strWinnerCode = null;

    /// <summary>
    /// False from Init until the open animation calls EndOpen. Until then the guarded toggles
    /// ignore clicks.
    /// </summary>
    private bool isOpenCompleted = false;
    /// <summary>
    /// Set before a server request and cleared in that request's callback or at the end of its
    /// coroutine.
    /// </summary>
    private bool isWaitServerResponse = false;

    bool isFacebookLogin = false;
    /// <summary>
    /// Local copies of GameSetting.Push and NightPush taken in Init. The toggles flip these copies
    /// and send both to the server; nothing here writes them back to GameSetting.
    /// </summary>
    bool isGamePush = false;
    bool isNightPush = false;

    /// <summary>
    /// "__Internal" binds to native code statically linked into the iOS player, so this resolves
    /// only in an iOS build.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void SetClipBoard_iOS(string userid);

    public static OptionPopup Instance
    {
        // A destroyed Unity object compares as false, so a stale reference also triggers the
        // lookup. The getter first searches the scene and, only if nothing is found, creates a new
        // GameObject named OptionPopup with this component.
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(OptionPopup)) as OptionPopup;
                if (!_instance)
                {
                    GameObject dataManager = new GameObject("OptionPopup");
                    _instance = dataManager.AddComponent(typeof(OptionPopup)) as OptionPopup;
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Unlike Instance, this never finds or creates anything. Unity's overloaded null check also
    /// reports a destroyed instance as not created.
    /// </summary>
    public static bool IsCreatedInstance()
    {
        if (_instance == null)
            return false;

        return true;
    }

    void OnDestroy()
    {
        _instance = null;
        objPrefab = null;
    }

    /// <summary>
    /// Reads settings, registers the popup, builds the UI, then starts the open animation. The push
    /// flags must be read before CreatePopup because it calls ChangeGamePush and ChangeNightPush
    /// with them.
    /// </summary>
    public void Init()
	{
        strWinnerCode = WinnerCode.Instance.GetWinnerCode();

        // Resets the gate so the guarded handlers stay locked until the open animation finishes.
        isOpenCompleted = false;
        isGamePush = GameSetting.Instance.Push;
        isNightPush = GameSetting.Instance.NightPush;

        // Snapshot of the platform ID before any Facebook join, compared later in
        // FacebookLoginCallback to tell a matching account from a new one.
        platformID = Config.Instance.PLATFORM_ID;
		
		// Registration that ClickClose undoes with RemoveObject.
		PopupUIManager.Instance.AddPopup( this.gameObject );

		CreatePopup();

		// Array.Find returns null if no widget is named "Back". In that case no open animation
		// runs, EndOpen is never reached, and the guarded handlers keep ignoring clicks.
		UIWidget[] widgetAll = objPrefab.GetComponentsInChildren<UIWidget>();
		UIWidget back = Array.Find( widgetAll, (UIWidget a ) => 
		{
			return a.name.Equals("Back");
		});
		if ( back != null)
		{
			widgetBg = back;
			// Names EndOpen as the completion target; that method is what sets isOpenCompleted.
			PopupUIManager.Instance.StartOpenShow_GrowEdge( back.gameObject, this.gameObject,"EndOpen" );
		}

		Sound.Play (SND.SELECT_BT_SND, false, false );
	}

	/// <summary>
	/// Private and referenced only by the string "EndOpen" in Init, so renaming it silently breaks
	/// the unlock.
	/// </summary>
	private void EndOpen()
	{
        isOpenCompleted = true;
	}

	private UILabel[] labelLanguageName = new UILabel[2];

	/// <summary>
	/// Loads the popup prefab from Resources and attaches it to the UI Root. It then makes two
	/// passes over the children: labels first, then buttons, each matched by GameObject name.
	/// </summary>
	private void CreatePopup()
	{
        objPrefab = Instantiate(Resources.Load("Over100/OptionUI/OptionPopup_Obnenix")) as GameObject;

		// The scene must contain an object named "UI Root"; if it does not, Find returns null and
		// the next line throws.
		GameObject UIRoot = GameObject.Find ("UI Root");
		objPrefab.transform.parent = UIRoot.transform;
		// Setting transform.parent keeps the world scale by default, which can leave an odd local
		// scale under the UI Root, so local scale is reset to 1.
		objPrefab.transform.localScale = new Vector3(1f,1f,1f);
		
		UILabel[] labelAll = objPrefab.GetComponentsInChildren<UILabel>();
		
		foreach ( UILabel label in labelAll )
		{
			// Every label gets the configured font, including labels whose names match no case
			// below.
			label.trueTypeFont = Config.Instance.FONT;

            if (label.name.Equals("UserID"))
            {
                labelUserID = label;
                labelUserID.text = "USER ID  " + ModelManager.Instance.GetUserData().UserID;

                // The user ID line is hidden whenever a platform display ID exists. For example,
                // with an empty display ID it stays visible and reads "USER ID " followed by the
                // ID.
                if (Config.Instance.GetPlatformDisplayID().Equals(string.Empty) == false)
                    labelUserID.gameObject.SetActive(false);
            }
            else if (label.name.Equals("PlatformID"))
            {
                labelPlatformID = label;
                
                // Non-guests see the platform number, moved up 20 units. Guests see their email,
                // or the label is hidden when the email is empty.
                if(GameSetting.Instance.GuestLogin == false)
                {
                    labelPlatformID.text = "게임회원번호  " + Config.Instance.GetPlatformDisplayID();
                    Vector3 pos = labelPlatformID.transform.localPosition;
                    pos.y += 20f;
                    labelPlatformID.transform.localPosition = pos;
                }
                else
                {
                    if (GameSetting.Instance.Email.Equals(string.Empty) == true)
                        labelPlatformID.gameObject.SetActive(false);
                    else
                        labelPlatformID.text = "Email  " + GameSetting.Instance.Email;
                }
            }
            else if (label.name.Equals("Version"))
            {
                COMPILE compile = Network.Instance.GetCompile();
                
                string strVer = GameSetting.GetVersionFromString();
                // Product builds show only the version. Any other compile adds " - B - " and the
                // Database setting value.
                if (compile == COMPILE.PRODUCT)
                    label.text = "Ver " + strVer;
                else
                    label.text = "Ver " + strVer + " - B - " + JsonParse.Instance.GetSettingValue(SettingType.Database).ToString();
            }
            else
            {

            }
        }

        // Second pass: each recognised button gets an EventDelegate click handler and a sprite
        // matching the current state. A button with an unmatched name gets no handler.
        UIButton[] buttonAll = objPrefab.GetComponentsInChildren<UIButton>();

		foreach ( UIButton button in buttonAll )
		{
			if ( button.name.Equals("CloseBtn") )
			{
				button.onClick.Add(new EventDelegate(ClickClose));
			}
            else if (button.name.Equals("BgmBtn"))
            {
                btnBGM = button;
                btnBGM.onClick.Add(new EventDelegate(ClickBGM));
                // ChangeBGM also pauses or resumes background music, so opening the popup
                // re-applies the saved music state.
                ChangeBGM(GameSetting.Instance.Music);
            }
            else if (button.name.Equals("SoundEffectBtn"))
            {
                btnSoundEffect = button;
                btnSoundEffect.onClick.Add(new EventDelegate(ClickSoundEffect));
                ChangeSoundEffect(GameSetting.Instance.Sound);
            }
			else if(button.name.Equals("GamePushBtn") )
            {
                btnGamePush = button;
                btnGamePush.onClick.Add(new EventDelegate(ClickGamePush));
                ChangeGamePush(isGamePush);

            }
			else if(button.name.Equals("NightPushBtn") )
            {
                btnNightPush = button;
                btnNightPush.onClick.Add(new EventDelegate(ClickNightPush));
                ChangeNightPush(isNightPush);
            }
            else if (button.name.Equals("FacebookBtn"))
            {
                btnFacebook = button;
                btnFacebook.onClick.Add(new EventDelegate(ClickFacebook));
                // Runs after the label pass on purpose, because SetFacebookImage writes to
                // labelPlatformID when logged in.
                SetFacebookImage(FacebookSDKManager.Instance.Login);
            }
            else if (button.name.Equals("GoogleBtn"))
            {
                btnGoogle = button;
                // The Google button starts hidden and gets its handler only when ObnenixSDKManager
                // reports a login.
                btnGoogle.gameObject.SetActive(false);
                bool isPlatformLogin = false;
                isPlatformLogin = ObnenixSDKManager.Instance.Login;
                if (isPlatformLogin == true)
                {
                    btnGoogle.gameObject.SetActive(true);
                    btnGoogle.onClick.Add(new EventDelegate(ClickGoogle));
                    SetGoogleImage(true);
                }
            }
            else if (button.name.Equals("ObnenixLogoutBtn"))
            {
                btnObnenixLogout = button;
                btnObnenixLogout.onClick.Add(new EventDelegate(ClickObnenixLogout));
                // One button serves both actions; its sprite shows logout when logged in and login
                // otherwise.
                if (ObnenixSDKManager.Instance.Login)
                {
                    btnObnenixLogout.normalSprite = "obnenix_logout";
                }
                else
                {
                    btnObnenixLogout.normalSprite = "obnenix_login";
                }
            }
            else if (button.name.Equals("ObnenixLeaveBtn"))
            {
                btnObnenixLeave = button;
                btnObnenixLeave.onClick.Add(new EventDelegate(ClickObnenixLeave));
                if (!ObnenixSDKManager.Instance.Login)
                {
                    btnObnenixLeave.gameObject.SetActive(false);
                }
            }
            else if (button.name.Equals("CopyBtn"))
            {
                btnCopy = button;
                btnCopy.onClick.Add(new EventDelegate(ClickCopy));
            }
            else if (button.name.Equals("WinnerCheckBtn"))
            {
                btnWinnerCheck = button;
                btnWinnerCheck.onClick.Add(new EventDelegate(ClickWinnerCheck));
                
                // When GameSetting.Review is true, this button and the inquiry, community, terms,
                // coupon, privacy, support, GDPR, delete-data and opt-out buttons are all hidden.
                if (GameSetting.Instance.Review == true)
                {
                    btnWinnerCheck.gameObject.SetActive(false);
                }
            }
            else if (button.name.Equals("InquiryBtn"))
			{
				btnInquiry = button;
				btnInquiry.onClick.Add(new EventDelegate(ClickInquiry));

                if (GameSetting.Instance.Review == true)
                {
                    btnInquiry.gameObject.SetActive(false);
                }
            }
			else if ( button.name.Equals("LanguageBtn") )
			{
                button.onClick.Add(new EventDelegate(ClickLanguage));

				UISprite s = button.GetComponent<UISprite>();
				// Maps the current language to a flag sprite index; for example, Japanese gives
				// "bigcountry_2". Chinese and ChineseTraditional share index 4, and any unlisted
				// language falls back to index 1, the English sprite.
				switch ( Config.Instance.LANGUAGE )
				{
				case SystemLanguageEx.Korean:	
					s.spriteName = "bigcountry_0";	
					break;
				case SystemLanguageEx.English:	
					s.spriteName = "bigcountry_1";
					break;
				case SystemLanguageEx.Japanese:	
					s.spriteName = "bigcountry_2";	
					break;
				case SystemLanguageEx.ChineseSimplified:	
					s.spriteName = "bigcountry_3";	
					break;
				case (SystemLanguageEx.ChineseTraditional):
				case SystemLanguageEx.Chinese:	
					s.spriteName = "bigcountry_4";	
					break;
				case SystemLanguageEx.Spanish:	
					s.spriteName = "bigcountry_5";
					break;
				case SystemLanguageEx.French:	
					s.spriteName = "bigcountry_6";
					break;
				case SystemLanguageEx.German:	
					s.spriteName = "bigcountry_7";
					break;
				case SystemLanguageEx.Thai:	
					s.spriteName = "bigcountry_8";
					break;
				case SystemLanguageEx.Russian:	
					s.spriteName = "bigcountry_9";
					break;
				case SystemLanguageEx.Portuguese:	
					s.spriteName = "bigcountry_10";
					break;
				case SystemLanguageEx.Italian:	
					s.spriteName = "bigcountry_11";
					break;
				case SystemLanguageEx.Swedish:	
					s.spriteName = "bigcountry_12";
					break;
				case SystemLanguageEx.Turkish:	
					s.spriteName = "bigcountry_13";
					break;
				case SystemLanguageEx.Vietnamese:	
					s.spriteName = "bigcountry_14";
					break;
				case SystemLanguageEx.Indonesian:	
					s.spriteName = "bigcountry_15";
					break;
				case SystemLanguageEx.Arabic:	
					s.spriteName = "bigcountry_16";
					break;
				case SystemLanguageEx.Hindi:	
					s.spriteName = "bigcountry_17";
					break;
				default:	
					s.spriteName = "bigcountry_1";
					break;
				}
			}
			else if ( button.name.Equals("CommunityBtn") )
			{
                button.onClick.Add(new EventDelegate(ClickCommunity));

                if (GameSetting.Instance.Review == true)
                {
                    button.gameObject.SetActive(false);
                }
            }
			else if (button.name.Equals("TermsBtn"))
			{
                button.onClick.Add(new EventDelegate(ClickTerms));

                if (GameSetting.Instance.Review == true)
                {
                    button.gameObject.SetActive(false);
                }
            }
			else if (button.name.Equals("CouponBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickCoupon));
				
				if (GameSetting.Instance.Review == true)
				{
					button.gameObject.SetActive(false);
				}
			}
			else if (button.name.Equals("PrivacyBtn"))
			{
                button.onClick.Add(new EventDelegate(ClickPrivacy));

                if (GameSetting.Instance.Review == true)
                {
                    button.gameObject.SetActive(false);
                }
            }
			else if ( button.name.Equals("SupportBtn") )
			{
                button.onClick.Add(new EventDelegate(ClickSupport));

                if (GameSetting.Instance.Review == true)
                {
                    button.gameObject.SetActive(false);
                }
            }
			else if ( button.name.Equals("CreditsBtn") )
			{
				button.onClick.Add(new EventDelegate(ClickCredits));
			}
			else if ( button.name.Equals("SynopsysBtn") )
			{
				button.onClick.Add(new EventDelegate(ClickSynopsys));
			}
            else if (button.name.Equals("GDPRBtn"))
            {
                button.onClick.Add(new EventDelegate(this.OnBtnGDPR));
                UILabel[] btnLabel = button.gameObject.GetComponentsInChildren<UILabel>();
                foreach (UILabel label in btnLabel)
                {
                    if (label.name.Equals("Label"))
                    {
                        // The caption is set to fixed English text whatever the current language.
                        label.text = "Ad choice";
                        label.trueTypeFont = Config.Instance.FONT;
                    }
                }

                if (GameSetting.Instance.Review == true)
                {
                    button.gameObject.SetActive(false);
                }
            }
            else if (button.name.Equals("DeleteMyDataBtn"))
            {
                button.onClick.Add(new EventDelegate(this.OnBtnDeleteMyData));
                UILabel[] btnLabel = button.gameObject.GetComponentsInChildren<UILabel>();
                foreach (UILabel label in btnLabel)
                {
                    if (label.name.Equals("Label"))
                    {
                        label.trueTypeFont = Config.Instance.FONT;
                    }
                }

                if (GameSetting.Instance.Review == true)
                {
                    button.gameObject.SetActive(false);
                }

                // Hidden when either the review flag is set or the country is not GDPR-enforced;
                // neither check re-enables a button the other hid.
                if (CMPGDPRUtils.Instance.checkIsGDPREnforcedCountry() == false)
                {
                    button.gameObject.SetActive(false);
                }
            }
            else if (button.name.Equals("OptoutBtn"))
            {
                button.onClick.Add(new EventDelegate(this.OnBtnOptOut));
                UILabel[] btnLabel = button.gameObject.GetComponentsInChildren<UILabel>();
                foreach (UILabel label in btnLabel)
                {
                    if (label.name.Equals("Label"))
                    {
                        label.trueTypeFont = Config.Instance.FONT;
                    }
                }

                if (GameSetting.Instance.Review == true)
                {
                    button.gameObject.SetActive(false);
                }

                if (CMPGDPRUtils.Instance.checkIsGDPREnforcedCountry() == false)
                {
                    button.gameObject.SetActive(false);
                }
            }
        }
        if (btnCopyForUserID != null)
            btnCopyForUserID.gameObject.SetActive(false);

        if (btnCopyForEmail != null)
            btnCopyForEmail.gameObject.SetActive(false);
    }

    private void onBtnCopyUserID()
    {
        if (Network.Instance.GetActivity() != null)
        {
            Network.Instance.GetActivity().CallStatic("SetClipBoard", GameSetting.Instance.UserID);
        }

        if (Application.isEditor == true)
        {
            GUIUtility.systemCopyBuffer = GameSetting.Instance.UserID;
        }

        DefaultToast.Instance.Init(Extern.GetMsg("GUEST_CLIPBOARD"), 2f, 0, 0);
    }

    private void onBtnCopyEmail()
    {
        if (Network.Instance.GetActivity() != null)
        {
            Network.Instance.GetActivity().CallStatic("SetClipBoard", GameSetting.Instance.Email);
        }

        if (Application.isEditor == true)
        {
            GUIUtility.systemCopyBuffer = GameSetting.Instance.Email;
        }

        DefaultToast.Instance.Init(Extern.GetMsg("GUEST_CLIPBOARD"), 2f, 0, 0);
    }

    /// <summary>
    /// Records the login state, swaps the sprite and, on login, shows the Facebook display ID. It
    /// needs btnFacebook and labelPlatformID to have been found, and it also asks WorldMenuUI to
    /// refresh its friends button.
    /// </summary>
    private void SetFacebookImage(bool IsLogin)
    {
        isFacebookLogin = IsLogin;

        if (IsLogin == true)
        {
            btnFacebook.normalSprite = "setting_facebook_on";

            labelPlatformID.text = "FBID  " + Config.Instance.GetPlatformDisplayID();
        }
        else
        {
            btnFacebook.normalSprite = "setting_facebook_off";
        }

		WorldMenuUI.Instance.ChangeFreindsButtonImage();
	}

	/// <summary>
	/// A value of 0 means off and any other value means on. SendMessage is used with its default
	/// options, so WorldObjectManager must have a PauseSound or ResumeSound receiver, or Unity logs
	/// an error.
	/// </summary>
	private void ChangeBGM( int BGM )
	{
		if ( BGM == 0 )
		{
			btnBGM.normalSprite = "music_off_ko";
			WorldObjectManager.Instance.gameObject.SendMessage("PauseSound", SOUND_TYPE.BGM );
		}
		else
		{
			btnBGM.normalSprite = "music_on_ko";
			WorldObjectManager.Instance.gameObject.SendMessage("ResumeSound", SOUND_TYPE.BGM );
		}
	}

	/// <summary>
	/// Only changes the sprite; no audio call is made here.
	/// </summary>
	private void ChangeSoundEffect( int SoundEffect )
	{
		if ( SoundEffect == 0 )
		{
			btnSoundEffect.normalSprite = "sound_off_ko";
		}
		else
		{
			btnSoundEffect.normalSprite = "sound_on_ko";
		}
	}

    private void ChangeGamePush(bool Push)
    {
        if (Push)
        {
            btnGamePush.normalSprite = "alram_on_ko";
        }
        else
        {
            btnGamePush.normalSprite = "alram_off_ko";
        }
    }

    private void ChangeNightPush(bool Push)
    {
		if ( Push == true )
        {
            btnNightPush.normalSprite = "push_on_ko";
        }
        else
        {
			btnNightPush.normalSprite = "push_off_ko";
        }
    }

    private void ClickBGM()
    {
		if ( isOpenCompleted == false )
			return;

		// XOR with 1 flips 0 to 1 and 1 to 0, for example 1 ^ 1 = 0. The value is saved before the
		// sprite and playback are updated.
		GameSetting.Instance.Music ^= 1;
		GameSetting.Instance.SaveSetting();
		
		ChangeBGM( GameSetting.Instance.Music );
		Sound.Play (SND.SELECT_BT_SND, false, false );
	}

	private void ClickSoundEffect()
	{
		if ( isOpenCompleted == false )
			return;

		// Same flip-and-save as ClickBGM, but only the sprite changes afterwards.
		GameSetting.Instance.Sound ^= 1;
		GameSetting.Instance.SaveSetting();

		ChangeSoundEffect( GameSetting.Instance.Sound );
		Sound.Play (SND.SELECT_BT_SND, false, false );
	}

    private void ClickGamePush()
    {
        if (isOpenCompleted == false)
            return;

        // Flips only the local copy. Both push flags and the user ID are then sent together
        // through VirtualServer, so the night flag is resent unchanged.
        isGamePush = !isGamePush;

        ChangeGamePush(isGamePush);

        DefaultToast.Instance.TermsCheckBox(isGamePush);

        Sound.Play(SND.SELECT_BT_SND, false, false);

        VirtualServer.Instance.ChangePushInfo(isGamePush, isNightPush, ModelManager.Instance.GetUserData().UserID);
    }

    private void ClickNightPush()
    {
		if ( isOpenCompleted == false )
			return;

        // Mirror of ClickGamePush; the game-push flag goes along unchanged.
        isNightPush = !isNightPush;
		
		ChangeNightPush( isNightPush );

        DefaultToast.Instance.PushCheckBox(isNightPush);

        Sound.Play (SND.SELECT_BT_SND, false, false );

        VirtualServer.Instance.ChangePushInfo(isGamePush, isNightPush, ModelManager.Instance.GetUserData().UserID);

    }

    /// <summary>
    /// Opens a fixed community page in the external browser. It has no open-animation guard, unlike
    /// the toggles.
    /// </summary>
    private void ClickCommunity()
    {
        string strURL = "http://cafe.naver.com/mylittlechef";
        Application.OpenURL(strURL);
    }

	/// <summary>
	/// Opens the language picker on top of this popup; nothing here refreshes the flag sprite
	/// afterwards.
	/// </summary>
	private void ClickLanguage()
	{
		LanguagePopup.Instance.Init();
	}

	private void ClickTerms()
	{
		string strURL = "http://m.dralatro.com/policy/";
		Application.OpenURL(strURL);
	}

	private void ClickPrivacy()
	{
		SystemLanguageEx languageEx = Config.Instance.LANGUAGE;
		switch(languageEx)
		{
		case SystemLanguageEx.Korean:
			{
				string strURL = "http://www.renmeza.com/protocol/site/privacy.html";
				Application.OpenURL(strURL);
			}
			break;
		default:
			{
				string strURL = "http://www.renmeza.com/protocol/site/privacy.html";
				Application.OpenURL(strURL);
			}
			break;
		}
	}
	
	private void ClickSupport()
	{
        string strURL = string.Empty;
        
		strURL = "https://evdalin.zendesk.com/hc/en-us";

        Application.OpenURL(strURL);
	}
	
	private void ClickCredits()
	{
		CreditsPopup.Instance.Init();
	}

	
	/// <summary>
	/// Opens the coupon popup with an empty starting value.
	/// </summary>
	private void ClickCoupon()
	{
		CouponPopup.Instance.Init(string.Empty);
	}
	
	/// <summary>
	/// Replays the intro scene for the current world. Worlds other than the first two do nothing.
	/// </summary>
	private void ClickSynopsys()
	{	
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			Extern.GoScene(SCENE.FIRST_INTRO, SCENE.NONE);
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			Extern.GoScene(SCENE.SECOND_INTRO, SCENE.NONE);
		}
	}

	/// <summary>
	/// Toggles the Google Play login. Logout updates the sprite at once, while login passes
	/// SetGoogleImage as its completion callback.
	/// </summary>
	private void ClickGoogle()
	{
		if (GooglePlayManager.Instance.IsLogin())
		{
			GooglePlayManager.Instance.Logout(null, null);
			SetGoogleImage(false);
		}
		else
		{
			GooglePlayManager.Instance.Login(SetGoogleImage);
		}
	}

	/// <summary>
	/// The sprite follows GooglePlayManager.IsLogin at call time rather than the argument, so the
	/// same method works as a login callback and as a direct refresh.
	/// </summary>
	public void SetGoogleImage(bool result)
	{
		if (GooglePlayManager.Instance.IsLogin() == true)
		{
			btnGoogle.normalSprite = "setting_google_on_ko";
		}
		else
		{
			btnGoogle.normalSprite = "setting_google_off_ko";
		}

		WorldMenuUI.Instance.ChangeGoogleButtonImage();
	}
	
	private void ClickFacebook()
	{
		if ( isOpenCompleted == false )
			return;

        // While a Facebook packet is pending, further clicks are ignored.
        if (isWaitServerResponse == true)
			return;

        Sound.Play(SND.SELECT_BT_SND, false, false);

        if ( FacebookSDKManager.Instance.Login )
		{
			GameExtern.ConfirmBox( Extern.GetMsg("LOGOUT_MENT"), FacebookLogOut ,null );
		}
		else
		{
			GameExtern.ConfirmBox( Extern.GetMsg("GUEST_FACEBOOK_LOGIN"), FacebookJoin, null );
		}
	}

    /// <summary>
    /// Logs out of Google Play and Facebook, and sets the logout flags before going to the title
    /// scene with file deletion, since the scene change ends this popup.
    /// </summary>
    private void FacebookLogOut()
    {
        GooglePlayManager.Instance.Logout(null, null);

        FacebookSDKManager.Instance.Logout();

		GameSetting.Instance.LogOut = true;
        GameSetting.Instance.ReleaseCheck(false);

        Extern.GoTitleSceneWithDeleteFile();
    }

    private void FacebookJoin()
    {
        // Raised before Join so clicks and close are blocked until FacebookLoginCallback clears
        // it.
        isWaitServerResponse = true;

        FacebookSDKManager.Instance.Join(new MyFaceBookFunc(FacebookLoginCallback));
    }

    /// <summary>
    /// Clears the wait flag, then classifies the account: a null snapshot gives NONE, an equal ID
    /// gives MATCH, and a different ID gives NEW_ID. For example, snapshot "A" with current "A" is
    /// MATCH, while current "B" is NEW_ID. A failed login shows an error box and stops.
    /// </summary>
    private void FacebookLoginCallback(bool isLogin)
    {
        isWaitServerResponse = false;

        if (isLogin)
        {
            if (platformID == null)
                idState = FACEBOOK_ID_STATE.NONE;
            else if (platformID.Equals(Config.Instance.PLATFORM_ID))
				idState = FACEBOOK_ID_STATE.MATCH;
			else
				idState = FACEBOOK_ID_STATE.NEW_ID;
	
			// Continues the chain RequestMyInfoCallback, then SendFacebookPacket, then
			// RecvFacebookPacket.
			FacebookSDKManager.Instance.RequestMyInfo(new MyFaceBookFunc(RequestMyInfoCallback));
        }
        else
        {
            GameExtern.OkBox(Extern.GetMsg("FB_LOGIN_FAIL"), null);
        }
    }

    private void RestartGame()
    {
        Extern.GoTitleScene();
    }

    private void RequestMyInfoCallback(bool isAutoLogin)
    {
        // Forwards the Facebook ID to the server step; the callback's flag is not used.
        SendFacebookPacket(FacebookSDKManager.Instance.FacebookID);
    }

    /// <summary>
    /// Builds a Request component on a new GameObject with the session key and Facebook ID, routes
    /// the reply to RecvFacebookPacket, and queues it on VirtualServer. The wait flag is raised
    /// again for this round trip.
    /// </summary>
    private void SendFacebookPacket(string fb_id)
    {
        isWaitServerResponse = true;

        ModelManager MM = ModelManager.Instance;

        string strSessionKey = MM.GetSessionKey();

        GameObject obj = new GameObject("Request");
        Request request = obj.AddComponent<Request>();
        request.JsonInsertString(strSessionKey, "session_key");
        request.JsonInsertString(fb_id, "fb_id");
        request.DoneFun = RecvFacebookPacket;
        request.m_nCmd = Cmds.FACEBOOK;

        VirtualServer.Instance.PushPacket(request);
    }

    /// <summary>
    /// On success the button switches on. NONE and NEW_ID show a message whose OK restarts at the
    /// title, while MATCH loads the friend data in place. On error the button switches off and
    /// Facebook is logged out, keeping both sides consistent.
    /// </summary>
    private void RecvFacebookPacket(JSONNode response, Errors error)
    {
        isWaitServerResponse = false;

        if (error == Errors.NO_ERROR)
        {
            SetFacebookImage(true);

            switch (idState)
            {
                case FACEBOOK_ID_STATE.NONE:
                    GameExtern.OkBox(Extern.GetMsg("FB_NEW_ACCOUNT"), RestartGame);
                    break;

                case FACEBOOK_ID_STATE.NEW_ID:
                    GameExtern.OkBox(Extern.GetMsg("FB_ANOTHER_ACCOUNT"), RestartGame);
                    break;

                default:
                    FacebookSDKManager.Instance.SetFriendFromMyInfo();
					FacebookSDKManager.Instance.RequestMyFriendsList("?fields=id,name,picture");
					
                    break;
            }
        }
        else
        {
            SetFacebookImage(false);
            FacebookSDKManager.Instance.Logout();

            GameExtern.OkBox(Extern.GetMsg("FB_LOGIN_FAIL"), null);
        }
    }

    /// <summary>
    /// Blocks a second inquiry while one is pending. StartCoroutine takes the method name as a
    /// string, so SendInquiryPacket must keep that exact name.
    /// </summary>
    private void ClickInquiry()
    {
		if (isWaitServerResponse == true)
			return;

        isWaitServerResponse = true;

        StartCoroutine("SendInquiryPacket");
    }

    /// <summary>
    /// With no winner code it shows a message without touching the wait flag; otherwise the flag is
    /// raised and the request coroutine starts.
    /// </summary>
    private void ClickWinnerCheck()
    {
		if (isWaitServerResponse == true)
			return;

        if (strWinnerCode == null)
        {
            GameExtern.OkBox("당첨자 정보가 없습니다.", null);
            return;
        }

        isWaitServerResponse = true;

        StartCoroutine("SendWinnerCheckPacket");
	}

	/// <summary>
	/// On Android, when an activity is available, a static Java SetClipBoard is called; in the
	/// editor the system copy buffer is used. The toast is shown in every case.
	/// </summary>
	private void ClickCopy()
	{
		if (Network.Instance.GetActivity() != null)
		{
			Network.Instance.GetActivity().CallStatic("SetClipBoard", GameSetting.Instance.UserID);
		}
		
		if ( Application.isEditor == true )
		{
			GUIUtility.systemCopyBuffer = GameSetting.Instance.UserID;
		}
		
		DefaultToast.Instance.Init("클립보드에 복사하였습니다.", 2f, 0, 0);
	}
	
	/// <summary>
	/// One button covers both actions, choosing a confirm box by login state. The click sound plays
	/// after the box is opened.
	/// </summary>
	private void ClickObnenixLogout()
	{
		if (isOpenCompleted == false)
			return;

		if (ObnenixSDKManager.Instance.Login)
		{
			GameExtern.ConfirmBox(Extern.GetMsg("LOGOUT_MENT"), ObnenixLogOut, null);
		}
		else
		{
			GameExtern.ConfirmBox(Extern.GetMsg("GUEST_OBNENIX_LOGIN"), LogInWithPlatform, null);
		}

        Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    /// <summary>
    /// Logs out of Google Play, then calls the SDK logout with false; RecvUnLinkPacket calls the
    /// same method with true.
    /// </summary>
    private void ObnenixLogOut()
    {
        GooglePlayManager.Instance.Logout(null, null);

		ObnenixSDKManager.Instance.KakaLogOut(false);
    }

    /// <summary>
    /// Performs no login itself. It marks the logout flags and returns to the title scene, which,
    /// unlike FacebookLogOut, does not delete files.
    /// </summary>
    private void LogInWithPlatform()
    {
        GameSetting.Instance.LogOut = true;
        GameSetting.Instance.ReleaseCheck(false);

        Extern.GoTitleScene();
    }

    /// <summary>
    /// Asks for confirmation with a fixed warning message; only a yes reaches ObnenixUnLink.
    /// </summary>
    private void ClickObnenixLeave()
    {
        if (isOpenCompleted == false)
            return;

        GameExtern.ConfirmBox("탈퇴하시면,7일 이후 모든 데이터가 삭제됩니다.\n7일 전까지는 실제 탈퇴가 아닌  탈퇴 유예기간으로 친구목록에 보여질 수 있습니다.\n정말 탈퇴하시겠습니까?", ObnenixUnLink, null);

        Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    private void ObnenixUnLink()
    {
        GooglePlayManager.Instance.Logout(null, null);

        StartCoroutine("SendUnLinkPacket");
    }

    /// <summary>
    /// Posts to the notice URL plus "account/unlink", with an Authorization header built from the
    /// user ID. It clears the wait flag and disposes the request whether or not the call succeeded.
    /// </summary>
    private IEnumerator SendUnLinkPacket()
    {
        string url = Network.Instance.GetNoticeUrl() + "account/unlink";

        WWWForm form = new WWWForm();

        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Authorization", "Bearer {com.evdalin.cookingadventureforkakao-" + ModelManager.Instance.GetUserData().UserID + "}");

        form.AddField("unlink", "unlink");

        WWW www = new WWW(url, form.data, header);

        // The do-while yields at least one frame, then polls isDone once per frame.
        do
            yield return null;
        while (!www.isDone);

        // On a transport error nothing is parsed and no message is shown.
        if (string.IsNullOrEmpty(www.error))
        {
            RecvUnLinkPacket(www.text);
        }

        isWaitServerResponse = false;

        www.Dispose();
    }

    /// <summary>
    /// A true "result" logs out through the SDK when logged in, or else returns to the title.
    /// Otherwise "reason" is read as Errors: UNLINK_COMPLETE shows a message and then GoTitle,
    /// which deletes files; REQUESTED_UNLINK shows a message only; anything else shows a failure
    /// message.
    /// </summary>
    private void RecvUnLinkPacket(string data)
    {
        JSONNode response = JSONNode.Parse(data);

        if (response["result"].AsBool == true)
		{
            if (ObnenixSDKManager.Instance.Login == true)
            {
                ObnenixSDKManager.Instance.KakaLogOut(true);
            }
            else
            {
                Extern.GoTitleScene();
            }
		}
		else
		{
            Errors reason = (Errors)response["reason"].AsInt;
			switch (reason)
			{
			    case Errors.UNLINK_COMPLETE:
                    GameExtern.OkBox("이미 탈퇴되었습니다.", GoTitle);
				    break;
                case Errors.REQUESTED_UNLINK:
                    GameExtern.OkBox("이미 탈퇴요청을 하였습니다.", null);
                    break;
				default:
                    GameExtern.OkBox("탈퇴처리에 실패하였습니다.", null);
				    break;
			}
		}
    }

    private void GoTitle()
    {
        Extern.GoTitleSceneWithDeleteFile();
    }

    /// <summary>
    /// Removes the popup from the manager before the close animation, which names Release as its
    /// end target. Both guards keep the popup from closing mid-open or mid-request.
    /// </summary>
    private void ClickClose()
    {
        if (isOpenCompleted == false)
            return;

        if (isWaitServerResponse == true)
			return;

		Sound.Play (SND.SELECT_BT_SND, false, false );
		
		PopupUIManager.Instance.RemoveObject( this.gameObject );
		PopupUIManager.Instance.StartCloseShow_GrowEdge( widgetBg.gameObject, this.gameObject, "Release" );
	}

	private void Release()
	{		
		Destroy( objPrefab );
        Destroy(gameObject);
	}

    /// <summary>
    /// Posts the game version, device model, platform name and OS version to "support/qa", with the
    /// same header scheme and cleanup as SendUnLinkPacket.
    /// </summary>
    private IEnumerator SendInquiryPacket()
    {
        string url = Network.Instance.GetNoticeUrl() + "support/qa";

        WWWForm form = new WWWForm();

        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Authorization", "Bearer {com.evdalin.cookingadventureforkakao-" + ModelManager.Instance.GetUserData().UserID + "}");

        form.AddField("gameVer", GameSetting.GetVersion().ToString());
        form.AddField("device", SystemInfo.deviceModel);
        form.AddField("platform", Config.Instance.PLATFORM_NAME);
        form.AddField("osVer", GameSetting.GetOSVersion());

        WWW www = new WWW(url, form.data, header);

        do
            yield return null;
        while (!www.isDone);

        if (string.IsNullOrEmpty(www.error))
        {
            RecvInquiryPacket(www.text);
        }

        isWaitServerResponse = false;

        www.Dispose();
    }

    private void RecvInquiryPacket(string data)
    {
        JSONNode response = JSONNode.Parse(data);
        // "result" is read as an Errors value. NO_ERROR opens the returned URL,
        // DRALATRO_NOT_RESPONSE shows a retry message, and any other value does nothing.
        switch ((Errors)response["result"].AsInt)
        {
            case Errors.NO_ERROR:
                Application.OpenURL(response["url"].Value);
                break;
			case Errors.DRALATRO_NOT_RESPONSE:
				GameExtern.OkBox("오류가 발생하였습니다.\n다시 시도해 주세요 .", null);
				break;
        }
    }

    /// <summary>
    /// Posts the cached winner code as "giftCode" to "support/winner"; otherwise it runs like
    /// SendInquiryPacket.
    /// </summary>
    private IEnumerator SendWinnerCheckPacket()
    {
        string url = Network.Instance.GetNoticeUrl() + "support/winner";

        WWWForm form = new WWWForm();

        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Authorization", "Bearer {com.evdalin.cookingadventureforkakao-" + ModelManager.Instance.GetUserData().UserID + "}");

        form.AddField("giftCode", strWinnerCode);

        WWW www = new WWW(url, form.data, header);
        
        do
            yield return null;
        while (!www.isDone);

        if (string.IsNullOrEmpty(www.error))
        {
            RecvWinnerCheckPacket(www.text);
        }

        isWaitServerResponse = false;

        www.Dispose();
    }

    private void RecvWinnerCheckPacket(string data)
    {
        JSONNode response = JSONNode.Parse(data);
        
        switch ((Errors)response["result"].AsInt)
        {
            case Errors.NO_ERROR:
                Application.OpenURL(response["url"].Value);
                break;
            case Errors.DRALATRO_NOT_RESPONSE:
                GameExtern.OkBox("오류가 발생하였습니다.\n다시 시도해 주세요 .", null);
                break;
            case Errors.GIFT_CODE_INVALIDE:
                int reason = response["reason"].AsInt;
                // Reasons 1001 and 1003 show the same message that ClickWinnerCheck shows for a
                // missing code. 1004 and 1005 each have their own message, and any other reason
                // shows the generic retry text.
                if (reason == 1001 || reason == 1003)
                {
                    GameExtern.OkBox("당첨자 정보가 없습니다.", null);
                }
                else if (reason == 1004)
                {
                    GameExtern.OkBox("이미 경품 정보를 입력하였습니다.", null);
                }
                else if (reason == 1005)
                {
                    GameExtern.OkBox("당첨되지 않았습니다.\n이벤트에 참여해 주셔서 감사합니다.", null);

                }
                else
                {
                    GameExtern.OkBox("오류가 발생하였습니다.\n다시 시도해 주세요 .", null);
                }
                break;
        }
    }
    /// <summary>
    /// Opens a fixed ad-choice page; its button is hidden in review mode.
    /// </summary>
    private void OnBtnGDPR()
    {
        Application.OpenURL("http://www.renmeza.com/protocol/site/ad-choice.html");
    }

    /// <summary>
    /// Opens an external data-deletion page; the button is shown only in GDPR-enforced countries
    /// outside review mode.
    /// </summary>
    private void OnBtnDeleteMyData()
    {
        Application.OpenURL("http://www.renmeza.com/en-us/opt-out/index.html?pkg=om.evdalin.cookingadventure");
    }

    private void OnBtnOptOut()
    {
        string message = "Opt out of interest-based ads " +
            "No more customized ads will be sent to you using your ad ID." +
            "With this feature turned off, you will continue to game and watch ads, but those ads are not placed based on your interest." +
            "Note that you have to manually restart the game to turn off this feature; restart might cause you to lose your game progress and settings.\n\n" +
            "Are you sure to“restart the game”and opt out of interest-based ads?";
        // Creates a Yes/No popup on a new GameObject; only yes reaches onRunOptOut. The message
        // font is enlarged after ShowYesNoBox, so labelMessage must be set by then.
        DefaultPopup popup = new GameObject().AddComponent<DefaultPopup>();
        popup.ShowYesNoBox(message, onRunOptOut, null, true);
        UILabel label = popup.labelMessage;
        
        label.fontSize = 40;
    }

    private void onRunOptOut()
    {
        // Only records the opt-out; nothing here restarts the game, matching the message's note
        // that the player restarts it by hand.
        CMPGDPRUtils.Instance.setGDPRAgreedAdStayInformed(false);
    }
}

/// <summary>
/// Outcome of comparing the platform ID captured when the popup opened with the one after a
/// Facebook login: NONE when nothing was captured, MATCH when they are equal, and NEW_ID when they
/// differ.
/// </summary>
public enum FACEBOOK_ID_STATE
{
	NONE,
	MATCH,
	NEW_ID
}
