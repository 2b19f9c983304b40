/*
 * Builds and drives a four-tab ranking popup: one medal tab and three score tabs, each owning a
 * child RankingTopInfoPopup. GetClass creates the prefab under "UI Root" on first use and keeps
 * one static instance, which Awake also sets and OnDestroy clears. Awake wires buttons by child
 * path, registers with PopupUIManager and calls InitData. InitData labels the score tabs with the
 * open areas, then either requests a fresh leaderboard or, within two minutes of the last request,
 * reuses cached RankingEvent data; either way every child popup is rebuilt through InitDataPopup.
 * Tab selection only toggles panel depths, sprites and which child popup is active.
 */
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------
// Title       : 랭킹 팝업 뷰 베이스
//------------------------------------------------------------------------------
public class RankingTopInfoBasePopup : MonoBehaviour
{

    #region 변수 및 프로퍼티

    //---------------------------------------------------------- 싱글톤 관련 부분
    private static RankingTopInfoBasePopup _instance = null;
    //------------------------------------------------------------------------------

    //----------------------------------------------------------------------- 버튼
    private UIButton m_btnExit;
    //------------------------------------------------------------------------------

    //------------------------------------------------------------------ 서브 팝업
    // 탭별 패널
    private int m_nNowTabIndex = 0;
    /// <summary>
    /// Index 0 is the medal tab and 1 to 3 are the score tabs; all four arrays use this order, and
    /// SetTabIndex walks them in parallel.
    /// </summary>
    private UIPanel[] m_panelForTabs = new UIPanel[4];

    // 탭버튼
    private UIButton[] m_btnForTabs  = new UIButton[4];
    /// <summary>
    /// The score-tab icons get area-specific sprite names in InitData; index 0 is looked up in
    /// Awake but is never renamed or moved.
    /// </summary>
    private UISprite[] m_sprIconForTabs = new UISprite[4];

    // 트판별 팝업
    private RankingTopInfoPopup[] m_popupForRankings = new RankingTopInfoPopup[4];
    //------------------------------------------------------------------------------

    #endregion


    #region 싱글톤 관련 부분

    // Get 함수
    public static RankingTopInfoBasePopup GetClass()
    {
        // If the prefab is active, Awake runs inside Instantiate and already assigns _instance;
        // the GetComponent call below then assigns the same component again.
        if( _instance == null )
        {
            // 는 래퍼런스 프리팹
            GameObject pSrcPrefab = MyAssetBundle.LoadPrefab( "ranking", "RankingTopInfoBasePopup");

            GameObject pInstantiatedObj = null;

            pInstantiatedObj = Instantiate(pSrcPrefab) as GameObject;

            _instance = pInstantiatedObj.GetComponent<RankingTopInfoBasePopup>();

            // UIRoot 하위로
            GameObject uiRoot = GameObject.Find("UI Root");

            // Assigning transform.parent keeps the world transform, which is why local position
            // and scale are reset right after parenting under "UI Root".
            pInstantiatedObj.transform.parent = uiRoot.transform;

            pInstantiatedObj.transform.localPosition = Vector3.zero;

            pInstantiatedObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        // Later calls return the existing instance until OnDestroy clears the field, so closing
        // and reopening builds a fresh copy.
        return _instance;
    }
    //------------------------------------------------------------------------------
    void OnDestroy()
    {
        // 최후의 순간에나 없앰 ㄷㄷ
        _instance = null;
    }

    #endregion


    #region 기본 MonoBehaviour 이벤트 함수

    //Awake
    void Awake () 
    {
        // Setting the field here as well means an instance created any other way also becomes the
        // static one.
        _instance = this;

        m_btnExit = transform.Find( "Panel/btn_exit" ).gameObject.GetComponent<UIButton>();
        // EventDelegate looks up the handler by method name, so renaming ClickClose or the
        // OnBtnSelectTab_ methods breaks the buttons without a compile error.
        m_btnExit.onClick.Add( new EventDelegate(this, "ClickClose") );

        // Panel 서브 팝업
        m_panelForTabs[0] = transform.Find("Panel_Tab_Medal").gameObject.GetComponent<UIPanel>();
        m_panelForTabs[1] = transform.Find("Panel_Tab_Socre_0").gameObject.GetComponent<UIPanel>();
        m_panelForTabs[2] = transform.Find("Panel_Tab_Socre_1").gameObject.GetComponent<UIPanel>();
        m_panelForTabs[3] = transform.Find("Panel_Tab_Socre_2").gameObject.GetComponent<UIPanel>();

        // 탭 버튼
        m_btnForTabs[0] = transform.Find("Panel_Tab_Medal/btn_Tab").gameObject.GetComponent<UIButton>();
        m_btnForTabs[0].onClick.Add( new EventDelegate(this, "OnBtnSelectTab_0") );
        m_btnForTabs[1] = transform.Find("Panel_Tab_Socre_0/btn_Tab").gameObject.GetComponent<UIButton>();
        m_btnForTabs[1].onClick.Add( new EventDelegate(this, "OnBtnSelectTab_1") );
        m_btnForTabs[2] = transform.Find("Panel_Tab_Socre_1/btn_Tab").gameObject.GetComponent<UIButton>();
        m_btnForTabs[2].onClick.Add( new EventDelegate(this, "OnBtnSelectTab_2") );
        m_btnForTabs[3] = transform.Find("Panel_Tab_Socre_2/btn_Tab").gameObject.GetComponent<UIButton>();
        m_btnForTabs[3].onClick.Add( new EventDelegate(this, "OnBtnSelectTab_3") );

        // 탭 버튼 아이콘
        m_sprIconForTabs[0] = transform.Find("Panel_Tab_Medal/btn_Tab/Sprite").gameObject.GetComponent<UISprite>();
        m_sprIconForTabs[1] = transform.Find("Panel_Tab_Socre_0/btn_Tab/Sprite").gameObject.GetComponent<UISprite>();
        m_sprIconForTabs[2] = transform.Find("Panel_Tab_Socre_1/btn_Tab/Sprite").gameObject.GetComponent<UISprite>();
        m_sprIconForTabs[3] = transform.Find("Panel_Tab_Socre_2/btn_Tab/Sprite").gameObject.GetComponent<UISprite>();

        // ---------------- 더미 팝업 진짜 세팅
        m_popupForRankings[0] = this.transform.Find("RankingTopInfoPopupMedal").gameObject.GetComponent<RankingTopInfoPopup>();
        m_popupForRankings[1] = this.transform.Find("RankingTopInfoPopupScore_0").gameObject.GetComponent<RankingTopInfoPopup>();
        m_popupForRankings[2] = this.transform.Find("RankingTopInfoPopupScore_1").gameObject.GetComponent<RankingTopInfoPopup>();
        m_popupForRankings[3] = this.transform.Find("RankingTopInfoPopupScore_2").gameObject.GetComponent<RankingTopInfoPopup>();

        // This registration is paired with RemoveObject in ClickClose.
        PopupUIManager.Instance.AddPopup( gameObject );

        PopupUIManager.Instance.StartOpenShow_GrowEdge( gameObject, gameObject );

        // Awake runs before any child popup's Start, but each child's InitData calls its own
        // one-time InitBase, so the children do not rely on Start having run.
        InitData();
    }

    //Use this for initialization
    public void Start () 
    {
        // Invoke finds StartSetTab by name, and the zero delay moves the first tab selection out
        // of Start to a later point in the frame loop.
        this.Invoke("StartSetTab", 0.0f);
    }

    public void StartSetTab()
    {
        SetTabIndex(0);
    }
    #endregion


    #region 다른 class 에서 쓰는 public 부분

    public void InitData()
    {
        // Expects exactly three open areas: entries 0 to 2 feed score tabs 1 to 3, and the icon
        // loop writes to indices i+1, so a fourth entry would index past the four tab icons.
        List<AreaItems> listOpenArea = RankingEvent.Instance.OpenAreaID;
        for( int i=0; i<listOpenArea.Count; i++)
        {
            m_sprIconForTabs[i+1].spriteName = "thema_" + listOpenArea[i].ToString();
        }

        // None marks the medal board, and the child popups branch on this value. Both paths below
        // call child InitData only after these four assignments.
        m_popupForRankings[0].m_nowAreaType = AreaItems.None;
        m_popupForRankings[1].m_nowAreaType = listOpenArea[0];
        m_popupForRankings[2].m_nowAreaType = listOpenArea[1];
        m_popupForRankings[3].m_nowAreaType = listOpenArea[2];

        // 다른 화면갖따오면 2분 지나야지만 다시 갱신해라!!
        if( 
            RankingEvent.Instance.m_fLeaderBoardRefreshTime == 0.0f ||
            Mathf.Abs( RankingEvent.Instance.m_fLeaderBoardRefreshTime - Time.time ) >= 2.0f * 60.0f 
          )
        {
            // 랭킹에 대한 레이드보드 수신 정보 갱신하자!
            SendRankingInfoPacket();
        }
        else
        {
            // Reached when the last request was under 120 seconds of game time ago. For example, a
            // last request at 100 s and a current time of 190 s gives 90 s, so the cached lists
            // are shown without a packet. A stored time of 0 always forces a request.
            InitDataPopup();
        }


    }

    /// <summary>
    /// The popup is unregistered from PopupUIManager before Destroy. Destroy takes effect at the
    /// end of the frame, and OnDestroy then clears the singleton.
    /// </summary>
    public void ClickClose()
    {
        // 주의!!
        PopupUIManager.Instance.RemoveObject(this.gameObject);

        Destroy(this.gameObject);
        
        Sound.Play( SND.SELECT_BT_SND, false);
    }

    // 강제적인 팝업 닫기!!!
    private void Release()
    {
        ClickClose();
    }
    
    private void OnBtnSelectTab_0()
    {
        SetTabIndex(0);
    }

    private void OnBtnSelectTab_1()
    {
        SetTabIndex(1);
    }

    private void OnBtnSelectTab_2()
    {
        SetTabIndex(2);
    }

    private void OnBtnSelectTab_3()
    {
        SetTabIndex(3);
    }

    // 탭 인덱스 설정하여 탭 화면 조정하기
    public void SetTabIndex( int nIndex )
    {
        // Any index outside 0 to 3 leaves every tab unselected and every child popup inactive.
        m_nNowTabIndex = nIndex;

        for( int i=0; i< m_panelForTabs.Length; i++)
        {
            if( i == m_nNowTabIndex )
            {
                // The selected panel gets the higher depth so it draws above the other tabs'
                // panels.
                m_panelForTabs[i].depth = 57;

                // 메달 탭
                if( i == 0 )
                {
                    m_btnForTabs[i].pixelSnap = true;
                    // The medal tab uses sprite t1 and never shifts its icon; score tabs use t2
                    // and move their area icon, which is shifted back when they are deselected.
                    m_btnForTabs[i].normalSprite = "t1";
                }
                // 스코어 탭
                else
                {
                    m_btnForTabs[i].pixelSnap = true;
                    m_btnForTabs[i].normalSprite = "t2";

                    m_sprIconForTabs[i].transform.localPosition = new Vector3( -163.7f, 0, 0);
                }

                m_popupForRankings[i].gameObject.SetActive( true);
            }
            else
            {
                m_panelForTabs[i].depth = 55;

                m_btnForTabs[i].pixelSnap = true;
                m_btnForTabs[i].normalSprite = "t3";

                if( i != 0 )
                {
                    m_sprIconForTabs[i].transform.localPosition = new Vector3( -138, 0, 0);
                }

                // Deactivating the hidden popups also stops their Update, so only the visible
                // tab's refresh label keeps counting.
                m_popupForRankings[i].gameObject.SetActive( false );
            }
        }
    }
    #endregion


    #region 다른 class 에서 쓰는 public 부분

    /// <summary>
    /// The refresh time is stamped before sending, so InitData's two-minute window and the child
    /// popups' elapsed-minute label both count from the request, not from the reply.
    /// </summary>
    private void SendRankingInfoPacket()
    {
        // 2분이상 지나서 랭킹 갱신 체크했음!!
        RankingEvent.Instance.m_fLeaderBoardRefreshTime = Time.time;

        // 패킷!!
        Request pAPI = new GameObject("Request").AddComponent<Request>();

        pAPI.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        pAPI.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");

        // The reply arrives through DoneFun; the Request GameObject created above is handed to
        // VirtualServer's queue.
        pAPI.DoneFun = this.RecvRankingLeaderBoardPacket;
        pAPI.m_nCmd = Cmds.RANKING_RANK;
        VirtualServer.Instance.PushPacket(pAPI);
    }

    //------------------------------------------------------------------------------
    // Desc : 레이드보드 정보 받고 처리하는 함수
    //------------------------------------------------------------------------------
    private void RecvRankingLeaderBoardPacket(SimpleJSON.JSONNode response, Errors error)
    {
        // Only NO_ERROR and RANKING_CLOSE are handled; any other error leaves the child popups as
        // they were.
        switch( error )
        {
            case Errors.NO_ERROR:       InitDataPopup();  break;

            // 랭킹 시간이 종료된 경우 무조건 랭킹공지를 갖다와야함!!
            case Errors.RANKING_CLOSE:
                // After the OK box, GoRefreshRankingData reloads the ranking notice data and then
                // reloads a world scene.
                GameExtern.OkBox( Extern.GetMsg("RANKING_CLOSE"), GoRefreshRankingData);
                break;
        }
    }

    //------------------------------------------------------------------------------
    // Desc : 랭킹 정보를 리프레시 해줘야할때
    //------------------------------------------------------------------------------
    private void GoRefreshRankingData()
    {
        // GoWorldScene is passed as the completion callback, so the scene change follows the
        // notice reload.
        NoticeManager.Instance.InitForOnlyRankingEvent(GoWorldScene);
    }

    //------------------------------------------------------------------------------
    // Desc : 해당 월드로 다시 들어가는 함수
    //------------------------------------------------------------------------------
    private void GoWorldScene()
    {
        // WORLD.NONE is sent to the first world; any world other than NONE and SECOND_WORLD leaves
        // the scene unchanged.
        if( GameSetting.Instance.CurWorld == WORLD.NONE)
        {
            Extern.GoScene(SCENE.FIRST_WORLD, SCENE.RANKING_LOBBY);
        }
        else if( GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
        {
            Extern.GoScene(SCENE.SECOND_WORLD, SCENE.RANKING_LOBBY);
        }
    }

    //------------------------------------------------------------------------------
    // Desc : 각 팝업 초기화
    //------------------------------------------------------------------------------
    private void InitDataPopup()
    {
        // Rebuilds all four popups, including inactive ones, so switching tabs later needs no
        // further data work.
        for ( int i=0; i<m_popupForRankings.Length; i++)
        {
            m_popupForRankings[i].InitData();
        }
    }

    #endregion
}
