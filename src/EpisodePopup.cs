/*
 * Builds and drives the episode album popup: a column of visitor characters, an animated book, and
 * two nested scroll lists of episodes and their stories. Init sorts the characters so that those
 * with new stories come first, instantiates the popup prefab, and starts CreateScroll, which adds
 * one visitor cell per frame and then selects the first cell. Selecting a visitor through
 * ClickVisitor spawns that visitor's model and, once the book has opened, rebuilds the main
 * episode list. Choosing a main slot through SetNowEpisodeMainSlotIndex rebuilds the sub story
 * list. Before either rebuild coroutine is restarted, its stored handle is stopped, so only one
 * outer rebuild of each list is driven at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EpisodePopup : MonoBehaviour {

	/// <summary>
	/// Cached singleton, cleared in OnDestroy so that IsCreatedInstance reports false once the
	/// component is gone.
	/// </summary>
	private static EpisodePopup _instance = null;

	private GameObject objPrefab = null;
	private GameObject objVisitor = null;

	private UIPanel _UIPanel;
	private UIWidget widgetBg;

	private UIScrollView _UIScrollViewForVisitor;
	private UIGrid _UIGridForVisitor;
	private UIPanel _ScrollViewUIPanelForVisitor;

	/// <summary>
	/// Local position of the "VisitorPos" child, where every spawned visitor model is placed.
	/// </summary>
	private Vector3 selectedVisitorPos;
	/// <summary>
	/// Cell id with the "cell_" prefix stripped; ClickVisitor compares against it to ignore a click
	/// on the visitor that is already shown.
	/// </summary>
	private string curSelectVisitorID;
	private GuestItems curSelectedVisitorItem;
	private float showMentTime = 0.0f;

	private Spine.Unity.SkeletonAnimation skelaniBook;

	private GameObject objVisitorCell = null;
	private List<EpisodeVisitorSlot> m_listEpisodeVisitorSlot = new List<EpisodeVisitorSlot>();
	/// <summary>
	/// Characters in display order; entry i becomes visitor cell i, and entry 0 is the visitor
	/// selected automatically.
	/// </summary>
	private List<GuestItems> m_listCharsForSort = new List<GuestItems>();

	/// <summary>
	/// Index of the next cell CreateScroll builds; it stops once this reaches maxCellCount - 1.
	/// </summary>
	private int curCellCount;
	private int maxCellCount;

	/// <summary>
	/// Only the first visitor selection plays the book "open" animation and its delay.
	/// </summary>
	private bool m_bFirstStart = true;

    private UnityEngine.Object m_objPrefabEpisodeMainSlot = null;
    private UIScrollView m_UIScrollViewForMain;
	private UIGrid m_UIGridForMain;
    private UIPanel m_ScrollViewUIPanelForMain;
    private List<EpisodeMainSlot> m_listEpisodeMainList = new List<EpisodeMainSlot>();
    private Coroutine m_coMainSlots = null;
    /// <summary>
    /// -1 means no main slot is chosen; the reset on every main-list rebuild lets the same index
    /// select again after a visitor change.
    /// </summary>
    private int m_nNowSelectEpisodeSlotIndex = -1;
    /// <summary>
    /// Read by EpisodeSubSlot.PlayEventCut as the episode to pass to the event cut player.
    /// </summary>
    public EpisodeStruct m_nowSelectEpisodeData;

    private UnityEngine.Object m_objPrefabEpisodeSubSlot = null;
    private UIScrollView m_UIScrollViewForSub;
    private UIGrid m_UIGridForSub;
    private UIPanel m_ScrollViewUIPanelForSub;
    private List<EpisodeSubSlot> m_listEpisodeSubList = new List<EpisodeSubSlot>();
    private Coroutine m_coSubSlots = null;

	// 에피소드 인별 스토리 설명 팝업
	private EpisodeHintMsg m_hintMsg = null;

	/// <summary>
	/// Lazily finds a popup already in the scene, or else adds the component to a new empty
	/// GameObject; a component created this way has no popup UI until Init runs.
	/// </summary>
	public static EpisodePopup Instance{
		get	{
			if(!_instance){
				_instance = FindObjectOfType(typeof(EpisodePopup)) as EpisodePopup;
				if(!_instance){
					GameObject container = new GameObject("EpisodePopup");
					
					_instance = container.AddComponent(typeof(EpisodePopup)) as EpisodePopup;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
        _instance = null;
        
        m_listEpisodeVisitorSlot.Clear();
        objPrefab = null;
        objVisitor = null;
        objVisitorCell = null;
        m_listCharsForSort.Clear();
    }

    public static bool IsCreatedInstance()
    {
        if(_instance == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Two passes over the characters put those with new stories first while keeping the model's
    /// order inside each group, e.g. chars A, B, C with only C new gives C, A, B. The cell prefab
    /// must be loaded before StartCoroutine, because the coroutine's first step runs immediately
    /// and calls CreateCell.
    /// </summary>
    public GameObject Init(Transform ScenarioPanel)
	{
		// 캐릭터 정렬 작업 
		// 빨간색 -> 흰색 순서로 정렬 한다
		for(int i = 0; i < ModelManager.Instance.GetScenarioData().GetChars().Count; ++i)
		{
			if(ModelManager.Instance.GetScenarioData().CheckNewStoryForChar(ModelManager.Instance.GetScenarioData().GetChars()[i]))
				m_listCharsForSort.Add( ModelManager.Instance.GetScenarioData().GetChars()[i] );
		}
		for(int i = 0; i < ModelManager.Instance.GetScenarioData().GetChars().Count; ++i)
		{
			if(!ModelManager.Instance.GetScenarioData().CheckNewStoryForChar(ModelManager.Instance.GetScenarioData().GetChars()[i]))
				m_listCharsForSort.Add( ModelManager.Instance.GetScenarioData().GetChars()[i] );
		}

		CreatePopup();

		// CreatePopup parents the popup under "UI Root"; this moves it under the caller's panel
		// instead, and the scale is reset afterwards.
		objPrefab.transform.parent = ScenarioPanel;
		objPrefab.transform.localScale = new Vector3(1, 1, 1);

		objVisitorCell = Resources.Load("Over100/StageUI/EpisodeVisitorSlot") as GameObject;
		curCellCount = 0;
		maxCellCount = m_listCharsForSort.Count;

        m_objPrefabEpisodeMainSlot = Resources.Load("Over100/StageUI/EpisodeMainSlot");
        m_objPrefabEpisodeSubSlot = Resources.Load("Over100/StageUI/EpisodeSubSlot");

        StartCoroutine(CreateScroll());

		return this.gameObject;
    }

	public void Show()
	{
		if(objPrefab != null)
			objPrefab.SetActive(true);
	}

	public void Hide()
	{
		if(objPrefab != null)
			objPrefab.SetActive(false);
	}

	/// <summary>
	/// Instantiates the popup under "UI Root" at local (0, -110, 0) and caches its parts by fixed
	/// child paths; a path missing from the prefab makes Find return null and the GetComponent
	/// chain throw.
	/// </summary>
	private void CreatePopup( )
	{
		objPrefab = Instantiate(Resources.Load("Over100/StageUI/EpisodePopup")) as GameObject;
		GameObject objUIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = objUIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1, 1, 1);
		objPrefab.transform.localPosition = new Vector3(0, -110, 0);

		_UIPanel = objPrefab.GetComponent<UIPanel>();

		_UIScrollViewForVisitor = objPrefab.transform.Find("Bg/ScrollViewVisitor").gameObject.GetComponent<UIScrollView>();
		_UIGridForVisitor = _UIScrollViewForVisitor.transform.Find("GridVisitor").gameObject.GetComponent<UIGrid>();
		_ScrollViewUIPanelForVisitor = _UIScrollViewForVisitor.GetComponent<UIPanel>();

		selectedVisitorPos = objPrefab.transform.Find("VisitorPos").transform.localPosition;

		skelaniBook = objPrefab.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        // Puts the book skeleton in its setup pose until ClickVisitor plays "open".
        skelaniBook.skeleton.SetToSetupPose();

        m_UIScrollViewForMain = objPrefab.transform.Find("EpisodeMainScrollView").gameObject.GetComponent<UIScrollView>();
        m_UIGridForMain = objPrefab.transform.Find("EpisodeMainScrollView/Grid").gameObject.GetComponent<UIGrid>();
        m_ScrollViewUIPanelForMain = m_UIScrollViewForMain.GetComponent<UIPanel>();

        m_UIScrollViewForSub = objPrefab.transform.Find("EpisodeSubScrollView").gameObject.GetComponent<UIScrollView>();
        m_UIGridForSub = objPrefab.transform.Find("EpisodeSubScrollView/Grid").gameObject.GetComponent<UIGrid>();
        m_ScrollViewUIPanelForSub = m_UIScrollViewForSub.GetComponent<UIPanel>();

        // 힌트 메시지
        m_hintMsg = objPrefab.transform.Find("VisitorPos/Panel/EpisodeHint").gameObject.GetComponent<EpisodeHintMsg>();
        // The hint stays hidden until ShowHintMsg turns it on.
        m_hintMsg.gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds one cell, yields a frame, and then recurses for the next index, so n characters take
	/// n frames. After the deepest call returns, every level falls through to select cell 0; only
	/// the first of these ClickVisitor calls acts, because the rest match curSelectVisitorID. With
	/// 3 characters, cells 0, 1 and 2 appear over three frames, and ClickVisitor is called three
	/// times but acts once.
	/// </summary>
	private IEnumerator CreateScroll()
	{
		bool load = CreateCell(curCellCount);
		
		yield return load;
		
		if(curCellCount < maxCellCount-1)
		{
			curCellCount++;
			yield return StartCoroutine(CreateScroll());
		}

		// The cell is found by the "cell_" + id name given in CreateCell.
		GuestItems id = m_listCharsForSort[0];
		GameObject cellObj = objPrefab.transform.Find("Bg/ScrollViewVisitor/GridVisitor/cell_" + id.ToString()).gameObject;

		ClickVisitor(cellObj);
	}


	/// <summary>
	/// An index past the end of the list returns true without creating anything. The cell's sprite
	/// name is the character id, and its button invokes ClickVisitor by method name, passing the
	/// cell itself as the GameObject parameter.
	/// </summary>
	private bool CreateCell(int Index)
	{
		if(Index >= m_listCharsForSort.Count)
			return true;

		GuestItems tempID = m_listCharsForSort[Index];
		List<EpisodeStruct> listEpisode = ModelManager.Instance.GetScenarioData().GetEpisodes(tempID);

		GameObject cellObj = GameObject.Instantiate(objVisitorCell) as GameObject;

		cellObj.name = "cell_" + tempID.ToString();
		cellObj.transform.parent = _UIGridForVisitor.gameObject.transform;
		cellObj.transform.localScale = new Vector3(1, 1, 1);

		UISprite s = cellObj.GetComponent<UISprite>(); 
		s.spriteName = tempID.ToString();

		UIButton b = cellObj.GetComponent<UIButton>();
		EventDelegate d = new EventDelegate(this, "ClickVisitor");
		d.parameters[0] = new EventDelegate.Parameter();
		d.parameters[0].obj = cellObj;
		d.parameters[0].expectedType = typeof(GameObject);
		EventDelegate.Add(b.onClick, d);

		EpisodeVisitorSlot slot = cellObj.GetComponent<EpisodeVisitorSlot>();
		slot.SetSlotInfo(tempID, ModelManager.Instance.GetScenarioData().CheckNewStoryForChar(tempID));
		m_listEpisodeVisitorSlot.Add(slot);
		// Repositioning after each add makes the grid lay out progressively as cells arrive.
		_UIGridForVisitor.Reposition();
		_ScrollViewUIPanelForVisitor.Refresh();

		return true;
	}
	
	private void ClickVisitor(GameObject cellObj)
	{
		// Stripping the prefix gives back tempID.ToString(), which also names the asset loaded
		// below as id + "_Prefab" from the "customer" bundle.
		string id = cellObj.name.Replace("cell_", string.Empty);
		if(id.Equals(curSelectVisitorID))
			return;

		curSelectVisitorID = id;

		curSelectedVisitorItem = cellObj.GetComponent<EpisodeVisitorSlot>().m_charID;

		// Destroys the previous visitor's model so that only the model for the selected visitor
		// stays under the popup.
		Destroy(objVisitor);

		objVisitor = Instantiate(MyAssetBundle.LoadPrefab("customer", id + "_Prefab")) as GameObject;
		MyAssetBundle.ChangeShader(objVisitor);
		objVisitor.transform.parent = objPrefab.transform;
		objVisitor.gameObject.layer = objPrefab.layer;
		MeshRenderer[] meshs = objVisitor.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mesh in meshs)
		{
			// Sets the model's meshes to three above the popup panel's sorting order, so they sort
			// after the panel.
			mesh.sortingOrder = _UIPanel.sortingOrder + 3;
		}
		objVisitor.transform.localScale = new Vector3(1, 1, 1);
		objVisitor.transform.localPosition = selectedVisitorPos;

		objVisitor.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "wait_0", true);

		// The first selection waits 0.7 s for the book animation before it builds the episode
		// list; later selections build at once.
		if(m_bFirstStart)
		{
			m_bFirstStart = false;
			skelaniBook.state.SetAnimation(0, "open", false);
			Invoke("CompleteBookOpen", 0.7f);
			
			Sound.Play(SND.SCENARI_ALBUM_SND);
			
		}
		else
		{
			CompleteBookOpen();
		}

		Sound.Play(SND.SELECT_BT_SND);
	}

	public void Release()
	{
		if(objVisitor != null)
			Destroy(objVisitor);
		Destroy(objPrefab);
		Destroy(this.gameObject);

		objVisitor = null;
		objPrefab = null;
	}
   
	/// <summary>
	/// CancelInvoke matters when a second visitor is clicked during the 0.7 s wait: the list is
	/// built now, and the pending call does not rebuild it again. A running main-list rebuild is
	/// stopped before a new one starts.
	/// </summary>
	private void CompleteBookOpen()
	{
        CancelInvoke("CompleteBookOpen");
        if (m_coMainSlots != null)
            StopCoroutine(m_coMainSlots);
        m_coMainSlots = StartCoroutine(CreateAllEpisodeMainSlots());
    }

	// Update is called once per frame
	void Update ()
	{
	}

    /// <summary>
    /// Called after a story's state changes. It recomputes the new flag for the selected visitor's
    /// cell and reapplies every sub slot whose m_storyData == storyData, so those slots pick up the
    /// new status.
    /// </summary>
    public void RefreshCurentSlotData(StoryStruct storyData)
    {
        // new 상태 지우기 
        ScenarioPopup.Instance.RefreshEpisodeNewMark();

        // visitor slot refresh 
        bool bNewForChar = ModelManager.Instance.GetScenarioData().CheckNewStoryForChar(curSelectedVisitorItem);
        EpisodeVisitorSlot visitorSlot = null;
        for(int ii = 0; ii < m_listEpisodeVisitorSlot.Count; ++ii)
        {
            if(m_listEpisodeVisitorSlot[ii].m_charID == curSelectedVisitorItem)
            {
                visitorSlot = m_listEpisodeVisitorSlot[ii];
                break;
            }
        }
        visitorSlot.SetSlotInfo(visitorSlot.m_charID, bNewForChar);

        //  sub episode slot refresh
        for (int ii = 0; ii < m_listEpisodeSubList.Count; ++ii)
        {
            if(m_listEpisodeSubList[ii].m_storyData == storyData)
            {
                m_listEpisodeSubList[ii].SetSlotInfo(m_listEpisodeSubList[ii].m_nIndex, storyData);
            }
        }
    }

    //==============================================================================================
    // episodes main slot
    //==============================================================================================
    IEnumerator CreateAllEpisodeMainSlots()
    {
        // Selection is cleared first, because the old slot index no longer refers to this
        // visitor's episodes.
        m_nNowSelectEpisodeSlotIndex = -1;
        m_nowSelectEpisodeData = null;

        // Old slots are destroyed one per 0.01 s, with the grid refreshed each time.
        for (int ii = 0; ii < m_listEpisodeMainList.Count; ++ii)
        {
            if (m_listEpisodeMainList[ii] != null)
                GameObject.Destroy(m_listEpisodeMainList[ii].gameObject);

            m_UIGridForMain.Reposition();
            m_ScrollViewUIPanelForMain.Refresh();

            yield return new WaitForSeconds(0.01f);
        }
        m_listEpisodeMainList.Clear();

        GuestItems info = curSelectedVisitorItem;
        List<EpisodeStruct> listEpisode = ModelManager.Instance.GetScenarioData().GetEpisodes(info);

        // A slot is created for each episode in model order, so slot index i matches episode i,
        // which CreateAllEpisodeSubSlots relies on.
        for (int ii = 0; ii < listEpisode.Count; ++ii)
        {
            yield return StartCoroutine(CreateEpisodeMainSlot(ii, listEpisode[ii]));
        }

        // 더 이상 스토리가 없는 빈 슬롯 생성  
        yield return StartCoroutine(CreateEpisodeMainSlot(listEpisode.Count, null));

        // The trailing empty slot is always added, so at least one slot exists unless the
        // coroutine was stopped.
        m_UIGridForMain.Reposition();
        m_ScrollViewUIPanelForMain.Refresh();

        if(m_listEpisodeMainList.Count > 0)
            m_listEpisodeMainList[0].SetSelect(true);

        yield return null;
    }

    /// <summary>
    /// Names the slot "episode_" + index and waits 0.03 s, so the slots appear one by one. For
    /// example, 4 episodes give slots 0 to 3 plus slot 4 with a null episode.
    /// </summary>
    public IEnumerator CreateEpisodeMainSlot(int nEpisodeIndex, EpisodeStruct episode)
    {
        GameObject objSlot = Instantiate(m_objPrefabEpisodeMainSlot) as GameObject;
        EpisodeMainSlot slot = objSlot.GetComponent<EpisodeMainSlot>();

        objSlot.name = "episode_" + nEpisodeIndex.ToString();
        objSlot.transform.parent = m_UIGridForMain.gameObject.transform;
        objSlot.transform.localScale = new Vector3(1, 1, 1);

        slot.SetSlotInfo(nEpisodeIndex, episode);
        slot.SetSelect(false);

        m_listEpisodeMainList.Add(slot);
        m_UIGridForMain.Reposition();
        m_ScrollViewUIPanelForMain.Refresh();

        yield return new WaitForSeconds(0.03f);
    }

    /// <summary>
    /// nSlotIndex indexes m_listEpisodeMainList; choosing the index already selected does nothing.
    /// </summary>
    public void SetNowEpisodeMainSlotIndex(int nSlotIndex)
    {
        if (m_nNowSelectEpisodeSlotIndex == nSlotIndex)
            return;

        m_nNowSelectEpisodeSlotIndex = nSlotIndex;
        m_nowSelectEpisodeData = m_listEpisodeMainList[nSlotIndex].m_episodeData;

        if (m_coSubSlots != null)
            StopCoroutine(m_coSubSlots);
        m_coSubSlots = StartCoroutine(CreateAllEpisodeSubSlots(m_nNowSelectEpisodeSlotIndex));
    }

    //==============================================================================================
    // episodes sub slot
    //==============================================================================================
    IEnumerator CreateAllEpisodeSubSlots(int nEpisodeIndex)
    {
        // Scrolls the sub list back to its start before its contents are replaced.
        m_UIScrollViewForSub.ResetPosition();

        for(int ii = 0; ii < m_listEpisodeSubList.Count; ++ii)
        {
            if (m_listEpisodeSubList[ii] != null)
                GameObject.Destroy(m_listEpisodeSubList[ii].gameObject);

            m_UIGridForSub.Reposition();
            m_ScrollViewUIPanelForSub.Refresh();

            yield return new WaitForSeconds(0.01f);
        }
        m_listEpisodeSubList.Clear();

        GuestItems info = curSelectedVisitorItem;
        List<EpisodeStruct> listEpisode = ModelManager.Instance.GetScenarioData().GetEpisodes(info);
        // The episode list is fetched again from the model, and nEpisodeIndex indexes it directly,
        // so it must be a real episode index.
        List<StoryStruct> listStory = ModelManager.Instance.GetScenarioData().GetStory(listEpisode[nEpisodeIndex].ID);

        for (int ii = 0; ii < listStory.Count; ++ii)
        {
            yield return StartCoroutine(CreateEpisodeSubSlot(ii, listStory[ii]));
        }

        // Waits one frame after the last slot is created, then does a final layout pass.
        yield return null;

        m_UIGridForSub.Reposition();
        m_ScrollViewUIPanelForSub.Refresh();

        yield return null;
    }

    public IEnumerator CreateEpisodeSubSlot(int nStroyIndex, StoryStruct storyData)
    {
        GameObject objSlot = Instantiate(m_objPrefabEpisodeSubSlot) as GameObject;
        EpisodeSubSlot slot = objSlot.GetComponent<EpisodeSubSlot>();

        // Sub slots are named by story ID rather than by position.
        objSlot.name = "episode_story_" + storyData.ID.ToString();
        objSlot.transform.parent = m_UIGridForSub.gameObject.transform;
        objSlot.transform.localScale = new Vector3(1, 1, 1);

        slot.SetSlotInfo(nStroyIndex, storyData);

        m_listEpisodeSubList.Add(slot);

        m_UIGridForSub.Reposition();
        m_ScrollViewUIPanelForSub.Refresh();

        yield return new WaitForSeconds(0.03f);
    }

    // 힌트 메시지
    public void ShowHintMsg(int nStoryIndex)
    {
        // 스토리 상태 가져오기 
        GuestItems id = curSelectedVisitorItem;
        // The story is resolved through the current main-slot index, so a main slot must already
        // be selected.
        List<EpisodeStruct> listEpisode = ModelManager.Instance.GetScenarioData().GetEpisodes(id);
        List<StoryStruct> listStory = ModelManager.Instance.GetScenarioData().GetStory(listEpisode[m_nNowSelectEpisodeSlotIndex].ID);

        string msg = string.Empty;
        bool ShowSpeechBubble = false;

        // A locked story shows the title of its prerequisite, when that is neither ST_0000 nor the
        // enum default. The prerequisite guest's name, wrapped in NGUI color tags, is added only
        // when that story belongs to a different guest. Any other status shows the story's
        // OpenTip. A locked story with no usable prerequisite shows an empty message with no
        // speech bubble.
        if (listStory[nStoryIndex].STATUS == StoryStatus.NONE)
        {
            if (listStory[nStoryIndex].PrevStroy != StoryTypes.ST_0000 && listStory[nStoryIndex].PrevStroy != default(StoryTypes))
            {
                StoryStruct prevStoryData = ModelManager.Instance.GetScenarioData().GetStoryStruct(listStory[nStoryIndex].PrevStroy);
                if (prevStoryData != null)
                {
                    msg = msg + Extern.GetMsg("STORY_KEYWORD_0054") + "\n";
                    msg += prevStoryData.Title;

                    GuestItems StoryGuestId = ModelManager.Instance.GetScenarioData().GetGuestIDForStoryType(listStory[nStoryIndex].ID);
                    GuestItems PrevStoryGuestId = ModelManager.Instance.GetScenarioData().GetGuestIDForStoryType(prevStoryData.ID);
					if(StoryGuestId != PrevStoryGuestId)
                    {
                        GuestStruct db = JsonParse.Instance.GetItemInfo(PrevStoryGuestId);
                        msg += "\n\n[FF0000]" + db.Name + "[-]";
                    }
            
                    ShowSpeechBubble = true;
                }
            }
        }
        else
        {
            msg += listStory[nStoryIndex].OpenTip;
        }

        // 버튼 활성화 
        m_hintMsg.gameObject.SetActive(true);

        // 힌트 메시지 표시 
        m_hintMsg.ShowHint(msg, ShowSpeechBubble);
    }
}
