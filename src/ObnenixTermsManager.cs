/*
 * Builds the terms agreement popup from a prefab and finds its check buttons, link buttons, login
 * buttons and check sprites by exact GameObject name. It wires click handlers to them. Three flags
 * at indexes 0 to 2 (terms, privacy, push) drive the button and sprite images through
 * CheckButtonState. Both login handlers call ObnenixTitleManager only when the first two flags are
 * set, or for a reviewer on guest login, and they copy the push flag into NightPush. Init must run
 * before ShowTerms, which needs m_Terms.
 */
using UnityEngine;

public class ObnenixTermsManager : MonoBehaviour
{
	UIButton	btnTermsLink;
	UIButton	btnPrivacyLink;
	UIButton 	btnObnenixLogin;
	UIButton	btnGuestLogin;
	/// <summary>
	/// btnCheck, check and sprCheck share indexes: 0 is terms, 1 is privacy and 2 is push.
	/// </summary>
	UIButton[]	btnCheck = new UIButton[3];
	
	bool[]		check = new bool[3];
	
	// 이미지 주소가 달라서 스프라이트 별도 처리
	UISprite[]	sprCheck = new UISprite[3];
	
	//--------------------------------------------------
	// ObnenixTermsManager : 싱글톤으로 사용되는 Class
	//--------------------------------------------------
	static ObnenixTermsManager _Instance = null;
	public static ObnenixTermsManager Instance {
		get
		{
			if(!_Instance)
			{
				_Instance = FindObjectOfType(typeof(ObnenixTermsManager)) as ObnenixTermsManager;
				
				if (!_Instance)
				{
					GameObject container = new GameObject();
					container.name = "ObnenixTermsManager";
					_Instance = container.AddComponent(typeof(ObnenixTermsManager)) as ObnenixTermsManager;
				}
			}
			return _Instance;
		}
	}
	
	void OnDestroy()
	{
		_Instance = null;
	}
	
	//--------------------------------------------------
	// 메인 팝업
	//--------------------------------------------------
	GameObject	m_Terms;

	public void Init()
	{
		GameObject root = GameObject.Find("UI Root");
		
		m_Terms = Instantiate(Resources.Load("Prefabs/Logo/ObnenixTerms")) as GameObject;
		m_Terms.transform.parent = root.transform;
		m_Terms.transform.localScale = new Vector3(1f, 1f, 1f);
		
		// Sprite 담아  놔두고 나중에 상태 변경
		UISprite[] sprites = m_Terms.GetComponentsInChildren<UISprite>();
		// A child whose name is not found leaves its slot null, and CheckButtonState would then
		// fail on that index.
		foreach(UISprite sprite in sprites)
		{
			if(sprite.name.Equals("Terms"))
			{	sprCheck[0] = sprite;	}
			
			if(sprite.name.Equals("Privacy"))
			{	sprCheck[1] = sprite;	}

			if(sprite.name.Equals("Push"))
			{	sprCheck[2] = sprite;	}
		}

		UIButton[] btns = m_Terms.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in btns)
		{
			if(btn.name.Equals("TermsCheck"))
			{
				btnCheck[0] = btn;
				btnCheck[0].onClick.Add(new EventDelegate(ClickTermsCheck));
			}
			
			if(btn.name.Equals("TermsLink"))
			{
				btnTermsLink = btn;
				btnTermsLink.onClick.Add(new EventDelegate(ClickTermsLink));
			}
			
			if(btn.name.Equals("PrivacyCheck"))
			{
				btnCheck[1] = btn;
				btnCheck[1].onClick.Add(new EventDelegate(ClickPrivacyCheck));
			}
			
			if(btn.name.Equals("PrivacyLink"))
			{
				btnPrivacyLink = btn;
				btnPrivacyLink.onClick.Add(new EventDelegate(ClickPrivacyLink));
			}
			
			if(btn.name.Equals("obnenixLogin"))
			{
				btnObnenixLogin = btn;
				btnObnenixLogin.onClick.Add(new EventDelegate(ClickObnenixLogin));
			}

			if(btn.name.Equals("guestLogin"))
			{
				btnGuestLogin = btn;
				btnGuestLogin.onClick.Add(new EventDelegate(ClickGuestLogin));
			}
			
			if(btn.name.Equals("PushCheck"))
			{
				btnCheck[2] = btn;
				btnCheck[2].onClick.Add(new EventDelegate(ClickPushCheck));
			}
		}
		
		// The sprites are set from the initial flags, which are all false, and the popup starts
		// hidden until ShowTerms(true).
		for (int i = 0; i < check.Length; i++)			CheckButtonState(i);
		
		ShowTerms(false);
		
		CheckReview();
	}
	
	//--------------------------------------------------
	// 기존 유저는 약관 체크를 숨기고 동의된 상태로 둔다.
	//--------------------------------------------------
	void CheckReview()
	{
		if(GameSetting.Instance.IsNew == false)
		{
			// Only terms and privacy are pre-agreed for existing players, and their check sprites
			// are hidden. Push is reset to false for everyone.
			for(int i=0; i<2; ++i)
			{
				sprCheck[i].gameObject.SetActive(false);
				check[i] = true;
			}
		}
		
		// 푸시 체크는 항상 해제 해둠
		check[2] = false;
		
	}
	
	//--------------------------------------------------
	// 버튼 상태 변경
	//--------------------------------------------------
	void CheckButtonState(int idx)
	{
		// Checked uses the "_1" sprite names and unchecked the "_0" ones, on both the button and
		// its separate sprite.
		if(check[idx])
		{
			btnCheck[idx].normalSprite = "obnenix_check_1";
			sprCheck[idx].spriteName = "obnenix_btn_1";
		}
		else
		{
			btnCheck[idx].normalSprite = "obnenix_check_0";
			sprCheck[idx].spriteName = "obnenix_btn_0";
		}
	}
	
	public void ShowTerms(bool show)
	{
		m_Terms.SetActive(show);
	}
	
	//--------------------------------------------------
	// 각각 체크 버튼
	//--------------------------------------------------
	void ClickTermsCheck()
	{
		check[0] = !check[0];
		CheckButtonState(0);
		
		DefaultToast.Instance.TermsCheckBox(check[0]);
	}
	
	void ClickTermsLink()
	{
		Application.OpenURL("http://policy.example/policy/");
	}
	
	void ClickPrivacyCheck()
	{
		check[1] = !check[1];
		CheckButtonState(1);
	}
	
	void ClickPrivacyLink()
	{
		Application.OpenURL("http://policy.example/policy/#tab3");
	}
	
	void ClickObnenixLogin()
	{
		DefaultToast.Instance.Release();
		// 약관 동의 체크
		if(check[0] && check[1])
		{
			// 푸시 체크 상태 입력
			GameSetting.Instance.NightPush = check[2];
			ObnenixTitleManager.Instance.ClickObnenixLoginButton();
		}
		else
		{
			GameExtern.OkBox("게임이용약관과 개인정보 수집, 이용에 동의해주세요.", null);
		}
	}

	void ClickGuestLogin()
	{
		DefaultToast.Instance.Release();
		// 리뷰어인 경우 약관체크 생략
		if(GameSetting.Instance.Review)
		{
			ObnenixTitleManager.Instance.ClickGuestLoginButton();
		}
		else if(check[0] && check[1])
		{
			// 푸시체크 상태 입력
			GameSetting.Instance.NightPush = check[2];
			ObnenixTitleManager.Instance.ClickGuestLoginButton();
		}
		else
		{
			GameExtern.OkBox("게임이용약관과 개인정보 수집, 이용에 동의해주세요.", null);
		}
	}
	
	void ClickPushCheck()
	{
		// The push flag always toggles. The toast confirming the push state appears only when both
		// required items are checked; otherwise a 2-second toast asks for the terms first.
		check[2] = !check[2];
		CheckButtonState(2);
		
		if(check[0] && check[1])
		{
			DefaultToast.Instance.PushCheckBox(check[2]);
		}
		else
		{
			DefaultToast.Instance.Init("게임이용약관 항목을 먼저 동의해주세요.", 2f, 0, 0);
		}
	}
}
