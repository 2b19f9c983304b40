/*
 * Runs the album popup with three tabs: episodes, photos and visitors. Init registers the popup
 * with PopupUIManager, builds the prefab under "UI Root", wires its buttons by child name, opens
 * the requested tab and starts the grow animation. Switching tabs swaps each tab's textures, hides
 * every sub-popup that exists and then shows or creates the chosen one under the inner panel.
 * Closing removes the popup from the manager, releases the sub-popups and destroys the prefab and
 * this object, after which Instance builds a new one.
 */
using UnityEngine;
using System;

public class ScenarioPopup : MonoBehaviour
{
	private	bool		isOpenShowing	= false;

	private	GameObject	objPrefab;

	public	UIPanel		_UIPanel;
	/// <summary>
	/// Slot i stands for the tab whose enum value is i, because ChangeTapButton compares i with
	/// (int)curTap; CreatePopup fills slot 0 for Episode, 1 for Photo and 2 for Visitor.
	/// </summary>
	private	UIButton[]	btnTap		= new UIButton[3];
	private UISprite[] sprTap = new UISprite[3];
	private UITexture[] texTapBg = new UITexture[3];

	private	ScenarioTapKind	curTapKind;

	private Spine.Unity.SkeletonAnimation skelaniEpisode;



    // 배경 음영 NGUI
    private UIWidget widgetBg;

    // 신규 등장 표시 닷
    private UISprite m_sprNewMarkForEpisode;



	private static  ScenarioPopup	_instance = null;
	/// <summary>
	/// Looks for an existing popup in the scene first and only then creates a bare GameObject with
	/// this component; an instance made that way has no prefab until Init runs.
	/// </summary>
	public  static	ScenarioPopup	Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType( typeof( ScenarioPopup ) ) as ScenarioPopup;
				if(!_instance)
				{
					GameObject container = new GameObject("ScenarioPopup");
					_instance = container.AddComponent( typeof( ScenarioPopup ) ) as ScenarioPopup;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Unlike Instance, this never searches or creates, so it is true only after Instance has
	/// cached an object that has not been destroyed.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if (_instance == null)
		{
			return false;
		}
		return true;
	}

    // Use this for destruction
    void OnDestroy()
    {
        _instance = null;
		objPrefab = null;
	}

	public void Init( ScenarioTapKind Kind )
	{
		curTapKind = Kind;

        PopupUIManager.Instance.AddPopup(base.gameObject);
        this.isOpenShowing = true;
        CreatePopup();
        // Tab setup and the open animation run only if a widget named "Bg" is found; without one
        // the popup is registered but shows no tab.
        UIWidget[] panels = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget kid in panels)
        {
            if (kid.name.Equals("Bg"))
            {
                widgetBg = kid;

                ChangeTapButton(curTapKind);
                // The prefab is what is animated, while this object is passed as the popup's
                // owner.
                PopupUIManager.Instance.StartOpenShow_GrowEdge(objPrefab, base.gameObject, null);
                break;
            }
        }

		Sound.Play(SND.MAIL_SND);

		GameAnalyticsManager.Instance.GAPopupLog("10.album page show");
    }

    /// <summary>
    /// 팝업이 다 열린 다음 처리해야할 내용들을 넣어준다.
    /// </summary>
    void EndOpen()
    {
		ChangeTapButton(curTapKind);
    }

    private void CreatePopup()
    {
		// A new copy of the prefab is instantiated on each call, parented to "UI Root" and placed
		// 130 units down.
		objPrefab = Instantiate(Resources.Load("Over100/StageUI/ScenarioPopup")) as GameObject;
		GameObject objParents = GameObject.Find("UI Root");
		objPrefab.transform.parent = objParents.transform;
		objPrefab.transform.localScale = new Vector3(1, 1, 1);
		objPrefab.transform.localPosition = new Vector3(0, -130, 0);

		UIPanel[] panelList = objPrefab.GetComponentsInChildren<UIPanel>();
		// Sub-popups are parented to the panel named "Panel"; if there is none, _UIPanel keeps its
		// earlier value.
		UIPanel targetPanel = Array.Find(panelList, delegate (UIPanel a)
		{
			return a.name.Equals("Panel");
		});
		if( targetPanel != null )
		{
			_UIPanel	=	targetPanel;
		}

		UIButton[] buttonList = objPrefab.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttonList)
		{
			if (button.name.Equals("CloseBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickClose));
			}

			else
				if (button.name.Equals("EpisodeTap"))
			{
				btnTap[0]	=	button;
				button.onClick.Add(new EventDelegate(ClickEpisodeTap));
				texTapBg[0]	=	btnTap[0].GetComponent<UITexture>();
				sprTap[0]	=	btnTap[0].GetComponentInChildren<UISprite>();
			}

			else
				if (button.name.Equals("PhotoTap"))
			{
				btnTap[1]	=	button;
				button.onClick.Add(new EventDelegate(ClickPhotoTap));
				texTapBg[1]	=	btnTap[1].GetComponent<UITexture>();
				sprTap[1]	=	btnTap[1].GetComponentInChildren<UISprite>();
			}

			else
				if (button.name.Equals("VisitorTap"))
			{
				btnTap[2]	=	button;
				button.onClick.Add(new EventDelegate(ClickVisitorTap));
				texTapBg[2]	=	btnTap[2].GetComponent<UITexture>();
				sprTap[2]	=	btnTap[2].GetComponentInChildren<UISprite>();
			}
		}

        // Looked up by a fixed child path, so the prefab must contain Bg/EpisodeTap/Sprite_new.
        m_sprNewMarkForEpisode = objPrefab.gameObject.transform.Find("Bg/EpisodeTap/Sprite_new").gameObject.GetComponent<UISprite>();

		RefreshEpisodeNewMark();
	}

	void ChangeTapButton( ScenarioTapKind curTap )
	{
		// The selected tab loads the "_0" texture and the others load "_1"; for Photo that is
		// title_photo_0 with title_episode_1 and title_guest_1.
		string[]	TexName = {"title_episode", "title_photo", "title_guest" };

		for( int i=0; i<3; i++ )
		{
			if( i == (int)curTap )
			{
				Texture	tex = Resources.Load( "Over100/Texture/"+TexName[i]+"_0" ) as Texture;
				texTapBg[i].mainTexture	=	tex;
				// Each tab widget is resized to the loaded texture's pixel size.
				texTapBg[i].width	=	tex.width;
				texTapBg[i].height	=	tex.height;
				sprTap[i].alpha	=	1.0f;
				sprTap[i].transform.localScale	=	new Vector3(1,1,1);
			}
			else
			{
				Texture	tex = Resources.Load( "Over100/Texture/"+TexName[i]+"_1" ) as Texture;
				texTapBg[i].mainTexture	=	tex;
				texTapBg[i].width	=	tex.width;
				texTapBg[i].height	=	tex.height;
				sprTap[i].alpha	=	0.7f;
				sprTap[i].transform.localScale	=	new Vector3(0.8f,0.8f,1);
			}
		}

		// Every existing sub-popup is hidden first, so only the chosen tab's content is shown
		// afterwards.
		if (EpisodePopup.IsCreatedInstance())
		{
			EpisodePopup.Instance.Hide();
		}
		if (PhotoPopup.IsCreatedInstance())
		{
			PhotoPopup.Instance.Hide();
		}
		if (VisitorPopup.IsCreatedInstance())
		{
			VisitorPopup.Instance.Hide();
		}
		switch (curTap)
		{
			case ScenarioTapKind.Episode:
				// The first visit creates the sub-popup under _UIPanel through Init; later visits
				// only call Show on the cached one.
				if (EpisodePopup.IsCreatedInstance())
				{
					EpisodePopup.Instance.Show();
				}
				else
				{
					EpisodePopup.Instance.Init(_UIPanel.transform);
				}
            break;

            case ScenarioTapKind.Photo:
                if (PhotoPopup.IsCreatedInstance())
				{
					PhotoPopup.Instance.Show();
				}
				else
				{
					PhotoPopup.Instance.Init(_UIPanel.transform);
				}
                break;

            case ScenarioTapKind.Visitor:
                if (VisitorPopup.IsCreatedInstance())
				{
					VisitorPopup.Instance.Show();
				}
				else
				{
					VisitorPopup.Instance.Init(_UIPanel.transform);
				}
                break;
		}
	}

    public void ClickEpisodeTap()
    {
		ChangeTapButton( ScenarioTapKind.Episode );
	}

    public void ClickPhotoTap()
    {
		ChangeTapButton(ScenarioTapKind.Photo);
	}

    public void ClickVisitorTap()
    {

		ChangeTapButton(ScenarioTapKind.Visitor);
	}

    private void ClickClose()
    {
		Sound.Play(SND.SELECT_BT_SND);

        // The popup is removed from the manager before Release destroys the objects.
        PopupUIManager.Instance.RemoveObject(base.gameObject);

		Release();
    }
    /// <summary>
    /// Sub-popups are released first, then the prefab and this object are destroyed; OnDestroy
    /// clears the cached instance.
    /// </summary>
    void Release()
    {
		if (VisitorPopup.IsCreatedInstance())
		{
			VisitorPopup.Instance.Release();
		}
		if (PhotoPopup.IsCreatedInstance())
		{
			PhotoPopup.Instance.Release();
		}
		if (EpisodePopup.IsCreatedInstance())
		{
			EpisodePopup.Instance.Release();
		}

		Destroy(objPrefab);
        Destroy(base.gameObject);
    }

	public void RefreshEpisodeNewMark()
	{
		// 신규 에피소드 달기
		bool check = ModelManager.Instance.GetScenarioData().CheckNewStoryForTotal();
        // The dot shows only when the scenario data reports a new story anywhere.
        m_sprNewMarkForEpisode.gameObject.SetActive(check);
	}
}
