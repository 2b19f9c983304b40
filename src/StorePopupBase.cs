/*
 * Opens a store window with six tabs and an animated background and NPC, and passes tab choices to
 * StoreDisplayPopup, which shows the goods. Init registers with PopupUIManager, builds the window
 * from an asset-bundle prefab and finds the tab buttons by name. It then lays the tabs out around
 * the selected one and asks StoreDisplayPopup to display that tab. A coroutine started in Start
 * plays a random idle animation once nextIdleTime passes, and SetNpcAnimation pushes that time
 * forward whenever any animation starts. Closing refreshes price colors on the first of
 * BeautyShopPopup, UpgradePopup or DogPopup that exists, then destroys the window and this object.
 */
using UnityEngine;
using System.Collections;

public class StorePopupBase : MonoBehaviour
{
	private static StorePopupBase _instance = null;
	/// <summary>
	/// Returns the cached component, else one found in the scene, else a fresh component on a new
	/// GameObject, so reading Instance creates an object when none exists.
	/// </summary>
	public static StorePopupBase Instance {
		get {
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(StorePopupBase)) as StorePopupBase;
				
				if(!_instance)
				{
					GameObject obj = new GameObject("StorePopupBase");
					_instance = obj.AddComponent(typeof(StorePopupBase)) as StorePopupBase;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Checks the field only, so unlike Instance it never creates an object.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if (_instance == null)
			return false;
		return true;
	}

	private GameObject objPrefab;
	public UIPanel _UIPanel;

	/// <summary>
	/// CreatePopup fills these slots by button name: 0 EnergyTap, 1 GemTap, 2 CoinTap, 3 TiaraTap,
	/// 4 PackageTap, 5 EventTap. ChangeTapButton and SetClickEffect index them with
	/// (int)StoreTapKind.
	/// </summary>
	private UIButton[] btnTap = new UIButton[6];

	private UISprite[] sprTap = new UISprite[6];
	private UI2DSprite[] spriteCell = new UI2DSprite[5];

	private StoreTapKind curTapKind;

	/// <summary>
	/// Layout inputs read in CreatePopup: the x of EnergyTap as the start, the EventTap sprite
	/// width as the selected width and the EnergyTap sprite width as the unselected width, all as
	/// the prefab has them.
	/// </summary>
	private float tapButtonStartPos;
	private int onButtonWidth;
	private int offButtonWidth;

	private Spine.Unity.SkeletonAnimation skelaniBg;
	private Spine.Unity.SkeletonAnimation skelaniNpc;

	/// <summary>
	/// CheckUpdate may start the next idle animation only after this time, and SetNpcAnimation sets
	/// it six seconds ahead.
	/// </summary>
	private float nextIdleTime;

	void OnDestroy()
	{
		StopCoroutine (CheckUpdate ());
		// Clearing the static field lets the next read of Instance build a new store object.
		_instance = null;
		objPrefab = null;
	}

	void Start()
	{
		StartCoroutine (CheckUpdate ());
	}

	private IEnumerator CheckUpdate()
	{
		while(true)
		{
			// Checks every frame, so an animation started in the meantime pushes nextIdleTime back
			// and delays the idle pick.
			while (Time.time < nextIdleTime)
				yield return null;

			string[] action = {"1_wait", "1_wait1", "1_wait2", "1_wait3", "1_wait4"};
			// Range with int arguments excludes the upper bound, so the index is 1 to 4 and one of
			// the last four names plays.
			int randAction = Random.Range (1, 5);

			SetNpcAnimation (action [randAction]);
			// SetNpcAnimation has just set nextIdleTime to now plus six seconds, so after this
			// wait the inner loop passes at once and idles roll about every six seconds.
			yield return new WaitForSeconds(6f);
		}
	}
	//-----------------------------------------------
	// 초기화
	//-----------------------------------------------
	public void Init(StoreTapKind Kind)
	{
		// CreatePopup must run before ChangeTapButton and SetClickEffect, because it fills btnTap,
		// sprTap and the widths they read.
		curTapKind = Kind;
		
		PopupUIManager.Instance.AddPopup(this.gameObject);
		UserMoneyUI.Instance.MoveStorePosition();
		
		CreatePopup();
		ChangeTapButton();
		SetClickEffect(curTapKind);

		StoreDisplayPopup.Instance.Display(curTapKind);
		Sound.Play(SND.MAIL_SND);
		GameAnalyticsManager.Instance.GAPurchaseNormalLog ("shop page");
	}
	
	private void CreatePopup()
	{
		objPrefab = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("interface", "StorePopup"));
		MyAssetBundle.ChangeShader(objPrefab);
		
		GameObject GoUiRoot = GameObject.Find("UI Root");
		// Assigning parent keeps the world scale, so local scale is reset to 1 to take on UI
		// Root's scale.
		objPrefab.transform.parent = GoUiRoot.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		UIPanel[] aPanel = objPrefab.GetComponentsInChildren<UIPanel>();
		// If no child panel is named Panel, _UIPanel keeps its earlier value.
		UIPanel panel = System.Array.Find(aPanel, (matchUIPanel) => matchUIPanel.name.Equals("Panel"));
		if (panel != null)
		{
			_UIPanel = panel;
		}

		// Both spines use skin event during an event period and nomal otherwise.
		bool isEvent = JsonParse.Instance.IsEventDate ();

		Spine.Unity.SkeletonAnimation[] skelSpine = objPrefab.GetComponentsInChildren<Spine.Unity.SkeletonAnimation> ();

		foreach(Spine.Unity.SkeletonAnimation spine in skelSpine)
		{
			if(spine.name.Equals("BgSpine"))
			{
				skelaniBg = spine;

				if(isEvent)
				{
					skelaniBg.skeleton.SetSkin("event");	
				}
				else
				{
					skelaniBg.skeleton.SetSkin("nomal");	
				}
			}
			else if(spine.name.Equals("NpcSpine"))
			{
				skelaniNpc = spine;

				if(isEvent)
				{
					skelaniNpc.skeleton.SetSkin("event");	
				}
				else
				{
					skelaniNpc.skeleton.SetSkin("nomal");	
				}
			}
		}

		// Plays the start animation once and then loops 1_wait; the null checks in SetNpcAnimation
		// cover a spine the prefab lacks.
		SetNpcAnimation ("0_start");

		UIButton[] at_button = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton matchButton in at_button)
		{
			if(matchButton.name.Equals("CloseBtn"))
			{
				matchButton.onClick.Add( new EventDelegate(ClickClose));
			}
			else if(matchButton.name.Equals("EnergyTap"))
			{
				btnTap[0] = matchButton;
				btnTap[0].onClick.Add( new EventDelegate(ClickEnergyTap) ) ;
				sprTap[0] = matchButton.GetComponent<UISprite>();
				offButtonWidth = sprTap[0].width;
				tapButtonStartPos = btnTap[0].transform.localPosition.x;
			}
			else if(matchButton.name.Equals("CoinTap"))
			{
				btnTap[2] = matchButton;
				btnTap[2].onClick.Add( new EventDelegate(ClickCoinTap) );
				sprTap[2] = matchButton.GetComponent<UISprite>();
			}			
			else if(matchButton.name.Equals("GemTap"))
			{			
				btnTap[1] = matchButton;
				btnTap[1].onClick.Add( new EventDelegate(ClickGemTap) );
				sprTap[1] = matchButton.GetComponent<UISprite>();
			}
			else if(matchButton.name.Equals("TiaraTap"))
			{
				btnTap[3] = matchButton;
				btnTap[3].onClick.Add( new EventDelegate(ClickTiaraTap) );
				sprTap[3] = matchButton.GetComponent<UISprite>();
			}
			else if(matchButton.name.Equals("PackageTap"))
			{
				btnTap[4] = matchButton;
				btnTap[4].onClick.Add( new EventDelegate(ClickPackageTap) );
				sprTap[4] = matchButton.GetComponent<UISprite>();
			}
			else if(matchButton.name.Equals("EventTap"))
			{
				btnTap[5] = matchButton;
				btnTap[5].onClick.Add( new EventDelegate(ClickEventTap) );
				sprTap[5] = matchButton.GetComponent<UISprite>();
				onButtonWidth = sprTap[5].width;
			}
		}

		UI2DSprite[] ap_sprite = objPrefab.GetComponentsInChildren<UI2DSprite>();
		foreach(UI2DSprite sprite in ap_sprite)
		{
			if(sprite.name.Equals("Warning"))
			{
				break;
			}
		}
	}

	void SetNpcAnimation(string Action)
	{
		// Every animation, not only the idle ones, restarts the six-second wait in CheckUpdate.
		nextIdleTime = Time.time + 6f;

		if (skelaniBg != null) 
		{
			// Resetting to the setup pose clears bone values left by the previous animation before
			// Action replaces it on track 0. 1_wait is queued to loop with no delay after Action
			// ends.
			skelaniBg.skeleton.SetToSetupPose();
			skelaniBg.state.SetAnimation (0, Action, false);
			skelaniBg.state.AddAnimation (0, "1_wait", true, 0);
		}

		if (skelaniNpc != null) 
		{
			skelaniNpc.skeleton.SetToSetupPose();
			skelaniNpc.state.SetAnimation (0, Action, false);
			skelaniNpc.state.AddAnimation (0, "1_wait", true, 0);
		}
	}

	public void SetBuySuccessAction()
	{
		SetNpcAnimation ("2_good");
	}
	
	private void ChangeTapButton()
	{
		// Places each tab at calPosX, then moves calPosX on by that tab's width plus an 18-unit
		// gap. With start 0, off width 100, on width 140 and tab 2 selected, x is 0, 118, 236,
		// 394, 512, 630. All six slots must be filled, as each one is dereferenced.
		float calPosX = tapButtonStartPos;

		for (int i = 0; i < 6; ++i) 
		{
			Vector3 pos = btnTap[i].transform.localPosition;
			pos.x = calPosX;
			btnTap [i].transform.localPosition = pos;
			if (i == (int)curTapKind) 
			{
				// Sprite names are built from the index (btn_i_on_ko or btn_i_off), so the atlas
				// needs both for each of the six tabs.
				btnTap [i].normalSprite = "btn_" + i + "_on_ko";
				calPosX += onButtonWidth + 18;
			} 
			else 
			{
				btnTap [i].normalSprite = "btn_" + i + "_off";
				calPosX += offButtonWidth + 18;
			}

			// Resizes to the atlas sprite's own size, so on and off images may differ in size.
			sprTap [i].width = sprTap [i].GetAtlasSprite().width;
			sprTap [i].height = sprTap [i].GetAtlasSprite().height;
		}
	}

	private void SetClickEffect(StoreTapKind ClickTap)
	{
		// Adds a new TweenScale on each call, which scales the tab linearly from 110% to 100% over
		// 0.2 seconds.
		TweenScale scale = btnTap [(int)ClickTap].gameObject.AddComponent<TweenScale> ();
		scale.from = new Vector3 (1.1f, 1.1f, 1);
		scale.to = new Vector3 (1.0f, 1.0f, 1);
		scale.delay = 0;
		scale.duration = 0.2f;
		scale.method = UITweener.Method.Linear;
	}
	
	//-----------------------------------------------
	// 스토어 탭 설정
	//-----------------------------------------------
	private void SetTapAndGoods(StoreTapKind Kind)
	{
		// Tab changes are ignored while StoreDisplayPopup reports it is waiting, so curTapKind and
		// the shown goods stay in step.
		if(StoreDisplayPopup.Instance.IsWait())
			return;
		
		curTapKind = Kind;
		ChangeTapButton();
		SetClickEffect (Kind);
		StoreDisplayPopup.Instance.Display(curTapKind);
		Sound.Play(SND.SELECT_BT_SND);
	}
	
	//-----------------------------------------------
	// 구입 탭 결정
	//-----------------------------------------------
	public void ClickEnergyTap()
	{
		SetTapAndGoods(StoreTapKind.Energy);
	}
	
	public void ClickGemTap()
	{
		SetTapAndGoods(StoreTapKind.Gem);
	}
	
	public void ClickCoinTap()
	{
		SetTapAndGoods(StoreTapKind.Coin);
	}
	
	public void ClickTiaraTap()
	{
		SetTapAndGoods(StoreTapKind.Tiara);
	}
	
	private void ClickPackageTap()
	{
		SetTapAndGoods(StoreTapKind.Package);
	}
	
	private void ClickEventTap()
	{
		SetTapAndGoods(StoreTapKind.Event);
	}
	
	//-----------------------------------------------
	// 버튼 이벤트
	//-----------------------------------------------
	private void ClickClose()
	{
		// Close does nothing while an IAP instance exists.
		if (IAP.IsCreatedInstance())
			return;
		
		Sound.Play(SND.SELECT_BT_SND);

		// Only the first existing popup, in this order, gets its price colors refreshed.
		if (BeautyShopPopup.IsCreatedInstance())
			BeautyShopPopup.Instance.UpdatePriceColor ();
		else if (UpgradePopup.IsCreatedInstance())
			UpgradePopup.Instance.UpdatePriceColor ();
		else if (DogPopup.IsCreatedInstance())
			DogPopup.Instance.UpdatePriceColor ();

		PopupUIManager.Instance.RemoveObject(this.gameObject);
		Release();
	}

	private void Release()
	{
		// Restores the money UI moved in Init and releases the goods display before destroying the
		// window and this object.
		UserMoneyUI.Instance.ResetPosition(true);
		StoreDisplayPopup.Instance.Release();
		
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
