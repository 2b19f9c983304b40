/*
 * Shows one leaderboard: medal totals when m_nowAreaType is None, otherwise scores for that area,
 * plus a reward table, the player's own row and a claim button. InitBase finds the children, loads
 * the two slot prefabs and fills the fixed labels once. InitData, called by the owning tab popup,
 * destroys and rebuilds the ranking and reward slots from RankingEvent and decides whether the
 * claim button shows. Pressing the button checks a time window and sends one claim packet guarded
 * by m_bSendReward; on success it updates money, plays flying-reward effects and hides the button
 * after 2.5 seconds. Update rewrites the minutes-since-refresh label every 60 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------
// Title       : 랭킹 팝업 뷰 (탑3 정보)
//------------------------------------------------------------------------------
public class RankingTopInfoPopup : MonoBehaviour
{ 

    #region 변수 및 프로퍼티

    // 어느 지역 타입인지 
    [HideInInspector] public AreaItems  m_nowAreaType = AreaItems.None;


    //------------------------------------------------------------------------------
    // 랭킹 정보 판 관련 변수들
    //------------------------------------------------------------------------------

    private List<RankingTopInfoRankingSlot>  m_listRankingSlots = new List<RankingTopInfoRankingSlot>();
    /// <summary>
    /// Loaded once in InitBase. Each rebuild instantiates one copy per leaderboard entry under the
    /// ranking grid and tracks it in m_listRankingSlots so the next rebuild can destroy it.
    /// </summary>
    private GameObject  m_prefabRankingSlot;


    //------------------------------------------------------------------------------
    // 보상 정보 판 관련 변수들
    //------------------------------------------------------------------------------

    private List<RankingRewardSlot>  m_listRewardSlots = new List<RankingRewardSlot>();
    /// <summary>
    /// Reward rows follow the same pattern; the list also holds the extra row for players outside
    /// the listed ranks.
    /// </summary>
    private GameObject  m_prefabRewardSlot;

    //------------------------------------------------------------------------------
    // 내 랭킹 정보 판 관련 변수들
    //------------------------------------------------------------------------------

    // 슬롯 프리팹
    private RankingTopInfoRankingSlot m_myRankingSlot;


    //------------------------------------------------------------------------------
    // 기능 버튼,라벨 관련 부분
    //------------------------------------------------------------------------------

    private UIButton m_btnExit;
    private UIGrid m_gridForRanking;
    private UIScrollView m_scrollViewForRanking;

    private UIGrid m_gridForReward;
    private UIScrollView m_scrollViewForReward;

    /// <summary>
    /// The claim button and its disabled sprite are always toggled as a pair, so after InitBase,
    /// InitData or CompleteRewardEffect exactly one of them is active.
    /// </summary>
    private UIButton m_btnGetReward;
    private UISprite m_sprRewardDisable;

    //------------------------------------------------------------------------------

    #endregion


    #region 기본 MonoBehaviour 이벤트 함수

    void Start()
    {
        // Start and InitData both call InitBase; whichever runs first does the setup.
        InitBase();
    }

    #endregion


    #region 내부 기능 함수

    // 공통적으로 무조건 호출해줘야 하는 부분 미리 세팅하기!
    private void InitBase()
    {
        // m_gridForRanking doubles as the done flag, so the rest of InitBase runs once per
        // instance.
        if (m_gridForRanking != null)
            return;

        m_gridForRanking = this.transform.Find("Scroll View/Grid").gameObject.GetComponent<UIGrid>();
        m_scrollViewForRanking = this.transform.Find("Scroll View").gameObject.GetComponent<UIScrollView>();

        m_gridForReward = this.transform.Find("BasePanel/Scroll View_RewardInfo/RankingRewardSlots").gameObject.GetComponent<UIGrid>();
        m_scrollViewForReward =  this.transform.Find("BasePanel/Scroll View_RewardInfo").gameObject.GetComponent<UIScrollView>();

        // -----------------------------------------------------더미 테스트인포 텍스트
        UILabel labelInfo = null;

        labelInfo = this.transform.Find("BasePanel/Label_Info_time_t").gameObject.GetComponent<UILabel>();
        labelInfo.trueTypeFont = Config.Instance.FONT;
        labelInfo.text = Extern.GetMsg("RANKING_BOARD_MENT7");

        labelInfo = this.transform.Find("BasePanel/Label_Info_time_v").gameObject.GetComponent<UILabel>();
        labelInfo.trueTypeFont = Config.Instance.FONT;
        // Storing this label lets Update start rewriting it; before InitBase runs, Update does
        // nothing.
        labelInfo.text = this.GetRefreshTimeForPTS();
        m_labelRefreshInfo = labelInfo;
        
        labelInfo = this.transform.Find("BasePanel/Label_Info_text").gameObject.GetComponent<UILabel>();
        labelInfo.trueTypeFont = Config.Instance.FONT;
        labelInfo.text = Extern.GetMsg("RANKING_BOARD_MENT1");
        //------------------------------------------------------------------------------
        
        // -----------------------------------------------------더미 보상 버튼
        m_btnGetReward = this.transform.Find("BasePanel/btn_get_reward").gameObject.GetComponent<UIButton>();
        m_sprRewardDisable = this.transform.Find("BasePanel/Spr_reward_disable").gameObject.GetComponent<UISprite>();
        
        m_btnGetReward.onClick.Add(new EventDelegate(this, "OnBtnGetReward"));

        // The button starts hidden; InitData decides whether to show it.
        m_btnGetReward.gameObject.SetActive(false);
        m_sprRewardDisable.gameObject.SetActive(true);
        //------------------------------------------------------------------------------
        
        // -----------------------------------------------------더미 진짜 텍스트들
        UISprite infotSpriteLabel= null;

        // 등수 텍스트
        infotSpriteLabel = this.transform.Find("BasePanel/Spr_Rank").gameObject.GetComponent<UISprite>();
        infotSpriteLabel.spriteName = "txt_rank_ko";

        // 아이디 텍스트
        infotSpriteLabel= this.transform.Find("BasePanel/Spr_ID").gameObject.GetComponent<UISprite>();
        infotSpriteLabel.spriteName = "txt_id_ko";

        // 메달 텍스트
        if( this.transform.Find("BasePanel/Spr_Medal") != null)
        {
            // Spr_Medal and Spr_BestScore may be absent from a given layout, so their Find results
            // are checked before use, unlike the other headers.
            infotSpriteLabel= this.transform.Find("BasePanel/Spr_Medal").gameObject.GetComponent<UISprite>();
            infotSpriteLabel.spriteName = "txt_medal_ko";
        }

        // 점수 텍스트
        if( this.transform.Find("BasePanel/Spr_BestScore") != null)
        {
            infotSpriteLabel= this.transform.Find("BasePanel/Spr_BestScore").gameObject.GetComponent<UISprite>();
            infotSpriteLabel.spriteName = "txt_score_ko";
        }

        // 보상 텍스트
        infotSpriteLabel= this.transform.Find("BasePanel/Spr_Reward").gameObject.GetComponent<UISprite>();
        infotSpriteLabel.spriteName = "txt_reward_ko";

        m_sprRewardDisable.spriteName = "btn_reward_off_en";
        //------------------------------------------------------------------------------

        // Prefab
        m_prefabRankingSlot = MyAssetBundle.LoadPrefab("ranking","RankingTopInfoRankingSlot");
        // The own-row slot found next copies m_nowAreaType only here, so the area must already be
        // assigned when InitBase first runs. The owning popup does this in its InitData before any
        // child call.
        m_prefabRewardSlot = MyAssetBundle.LoadPrefab("ranking","RankingRewardSlot");

        // slot
        m_myRankingSlot = this.transform.Find("BasePanel/MyRankingTopInfoRankingSlot").gameObject.GetComponent<RankingTopInfoRankingSlot>();

        // 지역 타입 설정하기 (점수판에서만 필요한 정보임!)
        m_myRankingSlot.m_nowAreaType = m_nowAreaType;

        // 내 랭킹 정보 갱신하기!!
        SetMyRankInfo();
    }

    #endregion

    #region 다른 곳에서 쓰는 public 함수

    public void InitData()
    {
        // Calling InitBase first lets InitData work even when it runs before Start, as it does
        // when the owning popup rebuilds from its Awake.
        this.InitBase();

        // -------------------------------------------------------------------- 랭킹 판 갱신
        {
            // 일단 리스트 지우기!!
            for (int i = 0; i < m_listRankingSlots.Count; i++)
            {
                // Destroy is deferred to the end of the frame, but Clear drops the references at
                // once, so the list tracks only the new slots.
                Destroy(m_listRankingSlots[i].gameObject);
            }
            m_listRankingSlots.Clear();

            // 보상 리스트도 지우기!!
            for (int i = 0; i < m_listRewardSlots.Count; i++)
            {
                Destroy(m_listRewardSlots[i].gameObject);
            }
            m_listRewardSlots.Clear();


            List<RankingLeaderBoardInfo> listRanking = null;

            // 메달
            if (m_nowAreaType == AreaItems.None)
            {
                listRanking = RankingEvent.Instance.m_listLeaderBoardInfo;
            }

            // 점수
            else
            {
                // If the chosen list is null, no rows are built, yet the grid is still
                // repositioned and the own row refreshed.
                listRanking = RankingEvent.Instance.GetRankingScoreLeaderBoardInfoList( m_nowAreaType );
            }

            // 판 갱신
            if (listRanking != null)
            {
                for (int i = 0; i < listRanking.Count; i++)
                {
                    RankingLeaderBoardInfo rankingInfo = listRanking[i]; 
                    GameObject obj = GameObject.Instantiate(m_prefabRankingSlot, m_gridForRanking.transform) as GameObject;

                    obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                    // Init Data 
                    RankingTopInfoRankingSlot scrollviewslot = obj.GetComponent<RankingTopInfoRankingSlot>();

                    // 지역 타입 설정하기 (점수판에서만 필요한 정보임!)
                    scrollviewslot.m_nowAreaType = m_nowAreaType;

                    // 데이터 초기화
                    scrollviewslot.InitData( rankingInfo.m_nProfileIndex, rankingInfo.m_nRankNum, rankingInfo.m_strNickName, rankingInfo.m_nMedalCount); 

                    // 리스트에 넣기
                    m_listRankingSlots.Add(scrollviewslot);
                }
            }

            // Reposition lays out the grid's children, and Refresh updates the scroll view's panel
            // so the rebuilt rows are drawn.
            m_gridForRanking.Reposition();
            m_scrollViewForRanking.GetComponent<UIPanel>().Refresh();

            // 내 정보 갱신
            this.SetMyRankInfo();
        }
        // -------------------------------------------------------------------- 보상판 갱신
        {
            List<RankingReward> rewardList = null;
            if( m_nowAreaType == AreaItems.None )
                rewardList = RankingEvent.Instance.RankReward();
            else
                rewardList = RankingEvent.Instance.RankReward( m_nowAreaType );

            
            for (int i = 0; i < rewardList.Count; i++)
            {
                RankingReward rankingReward = rewardList[i]; 
                GameObject obj = GameObject.Instantiate(m_prefabRewardSlot, m_gridForReward.transform) as GameObject;

                obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);


                // Init Data 
                var rankingRewardSlot = obj.gameObject.GetComponent<RankingRewardSlot>();
                bool bFirstReward = false;

                // The first three reward rows by list position get the top-rank flag; for example,
                // rows 0, 1 and 2 are flagged and row 3 is not.
                if( i < 3)
                {
                    bFirstReward = true;
                }

                // Only one or two rewards per rank fill the slot; with one reward, the second type
                // and value are passed as 0.
                if( rankingReward.Reward.Count == 1 )
                {
                    rankingRewardSlot.InitData(bFirstReward, rankingReward.Rank, (int)rankingReward.Reward[0].Type, rankingReward.Reward[0].Value, 0, 0);
                }
                else if ( rankingReward.Reward.Count == 2 )
                {
                    rankingRewardSlot.InitData(bFirstReward, rankingReward.Rank, (int)rankingReward.Reward[0].Type, rankingReward.Reward[0].Value, (int)rankingReward.Reward[1].Type, rankingReward.Reward[1].Value);
                }

                // 리스트에 넣기
                m_listRewardSlots.Add(rankingRewardSlot);
            }


            // 기타 사람 보상 따로 처리하기!
            RankingReward otherReward = null;

            // The catch-all row for players outside the listed ranks is appended last and never
            // gets the top-rank flag.
            if( m_nowAreaType == AreaItems.None )
                otherReward = RankingEvent.Instance.OtherReward();
            else
                otherReward = RankingEvent.Instance.OtherReward(m_nowAreaType);
            

            if( otherReward != null )
            {
                GameObject obj = GameObject.Instantiate(m_prefabRewardSlot, m_gridForReward.transform) as GameObject;

                obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);


                // Init Data 
                var rankingRewardSlot = obj.gameObject.GetComponent<RankingRewardSlot>();
                bool bFirstReward = false;

                if( otherReward.Reward.Count == 1 )
                {
                    rankingRewardSlot.InitData(bFirstReward, otherReward.Rank, (int)otherReward.Reward[0].Type, otherReward.Reward[0].Value, 0, 0);
                }
                else if ( otherReward.Reward.Count == 2 )
                {
                    rankingRewardSlot.InitData(bFirstReward, otherReward.Rank, (int)otherReward.Reward[0].Type, otherReward.Reward[0].Value, (int)otherReward.Reward[1].Type, otherReward.Reward[1].Value);
                }

                // 리스트에 넣기
                m_listRewardSlots.Add(rankingRewardSlot);
            }


            m_gridForReward.Reposition();
            m_scrollViewForReward.GetComponent<UIPanel>().Refresh();


            // 점수판일 경우 내 정보가 없을 경우... 거지처럼 보여주면 안되므로 버튼을 비활성화 시킨다.
            bool bpossbleRewardButton = false;
            // A score board allows the button only when the player has an entry in that area's
            // leaderboard; the medal board always allows it here.
            if( m_nowAreaType != AreaItems.None )
            {
                if( RankingEvent.Instance.GetMyScoreRankingLeaderBoardInfo(m_nowAreaType) != null )
                {
                    bpossbleRewardButton = true;
                }
            }
            else
            {
                bpossbleRewardButton = true;
            }
            
            // 보상을 받을 수 있는 시기인지 체크하기
            if( 
                RankingEvent.Instance.State == RankingRunningState.REWARD &&
                RankingEvent.Instance.m_myLeaderBoardInfo != null && 
                RankingEvent.Instance.CheckRankingRewardComplete(m_nowAreaType) == false &&
                bpossbleRewardButton == true
              )
            {
                // Shown only when all four conditions hold: the event is in the REWARD state, the
                // player has a medal leaderboard entry (checked for score boards too), this
                // board's reward is not yet claimed, and the flag above is true. Any miss falls to
                // the else branch.
                m_btnGetReward.gameObject.SetActive(true);
                m_sprRewardDisable.gameObject.SetActive(false);


                // 보상 내부 데이터들 갱신해주기!!
                UISprite spriteRewardIcon_First = this.transform.Find("BasePanel/btn_get_reward/Sprite_icon_1").gameObject.GetComponent<UISprite>();
                UILabel labelRewardCount_First = this.transform.Find("BasePanel/btn_get_reward/Sprite_icon_1/Label_count").gameObject.GetComponent<UILabel>();

                UISprite spriteRewardIcon_Second = this.transform.Find("BasePanel/btn_get_reward/Sprite_icon_2").gameObject.GetComponent<UISprite>();
                UILabel labelRewardCount_Second = this.transform.Find("BasePanel/btn_get_reward/Sprite_icon_2/Label_count").gameObject.GetComponent<UILabel>();


                RankingReward nowRankReward = null; 
                // The reward is looked up by the player's rank, taken from the medal entry for
                // None, otherwise from the area's score entry, which the flag above has already
                // shown to exist.
                if( m_nowAreaType == AreaItems.None )
                    nowRankReward = RankingEvent.Instance.MyReward(RankingEvent.Instance.m_myLeaderBoardInfo.m_nRankNum);
                else
                    nowRankReward = RankingEvent.Instance.MyReward(m_nowAreaType, RankingEvent.Instance.GetMyScoreRankingLeaderBoardInfo(m_nowAreaType).m_nRankNum);

                // One reward uses only the first icon, moved to its single-item position; two
                // rewards show both icons, with the first moved aside. Icon names are
                // "reward_icon_" plus the type's integer value, so type 3 gives "reward_icon_3".
                if( nowRankReward.Reward.Count == 1)
                {
                    spriteRewardIcon_Second.gameObject.SetActive(false);
                    spriteRewardIcon_First.gameObject.SetActive(true);

                    spriteRewardIcon_First.spriteName = "reward_icon_" + ((int)nowRankReward.Reward[0].Type).ToString();
                    labelRewardCount_First.text = Extern.GetByTheThousands(nowRankReward.Reward[0].Value);

                    spriteRewardIcon_First.transform.localPosition = new Vector3( -47.1f, 0, 0);
                }
                else if(nowRankReward.Reward.Count == 2)
                {
                    spriteRewardIcon_First.gameObject.SetActive(true);
                    spriteRewardIcon_Second.gameObject.SetActive(true);

                    spriteRewardIcon_First.spriteName = "reward_icon_" + ((int)nowRankReward.Reward[0].Type).ToString();
                    labelRewardCount_First.text = Extern.GetByTheThousands(nowRankReward.Reward[0].Value);
                    spriteRewardIcon_First.transform.localPosition = new Vector3( -169.7f, 0, 0);

                    spriteRewardIcon_Second.spriteName = "reward_icon_" + ((int)nowRankReward.Reward[1].Type).ToString();
                    labelRewardCount_Second.text = Extern.GetByTheThousands(nowRankReward.Reward[1].Value);
                }
            }
            else
            {
                m_btnGetReward.gameObject.SetActive(false);
                m_sprRewardDisable.gameObject.SetActive(true);
            }

            // 라벨 관련도 갱신해주기!
            m_labelRefreshInfo = this.transform.Find("BasePanel/Label_Info_time_v").gameObject.GetComponent<UILabel>();
            m_labelRefreshInfo.text = this.GetRefreshTimeForPTS();
        }
    }

    /// <summary>
    /// Returns the localized RANKING_BOARD_MENT8 text with its first three characters replaced by
    /// the whole-minute count and a space.
    /// </summary>
    private string GetRefreshTimeForPTS()
    {
        // Elapsed game time since the last leaderboard request, in seconds.
        float fRefreshTime = Time.time - RankingEvent.Instance.m_fLeaderBoardRefreshTime;

        fRefreshTime /= 60;

        // 반올림!!
        fRefreshTime++;

        string strResult = Extern.GetMsg("RANKING_BOARD_MENT8");
        strResult = strResult.Remove( 0, 3 );
        // Adding one before the cast raises the count: 150 s gives 2.5 + 1 = 3.5, shown as 3;
        // exactly 120 s also gives 3; 30 s gives 1. The message must be at least three characters
        // long, or Remove throws.
        strResult = strResult.Insert(0, ((int)fRefreshTime).ToString() + " ");
        return strResult;
    }

    // 랭킹 정보를 리프레시 해줘야할때
    private void GoRefreshRankingData()
    {
        // Same flow as the owning popup: the ranking event's notice data is reloaded, then
        // GoWorldScene runs.
        NoticeManager.Instance.InitForOnlyRankingEvent(GoWorldScene);
    }

    // 해당 월드로 다시 들어가는 함수
    private void GoWorldScene()
    {
        // NONE maps to the first world; worlds other than NONE and SECOND_WORLD cause no scene
        // change.
        if( GameSetting.Instance.CurWorld == WORLD.NONE)
        {
            Extern.GoScene(SCENE.FIRST_WORLD, SCENE.RANKING_LOBBY);
        }
        else if( GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
        {
            Extern.GoScene(SCENE.SECOND_WORLD, SCENE.RANKING_LOBBY);
        }
    }

    // 보상받기 버튼 이벤트
    private void OnBtnGetReward()
    {
        // 만약 시간이 아직 안끝났다면!!
        System.DateTime endTime = RankingEvent.Instance.FinshTime.AddMinutes( 30 );
        // A claim is sent only once the current time passes FinshTime plus 30 minutes.
        System.DateTime nowTime = Extern.GetCurTime();

        TimeSpan TSP = endTime - nowTime;

        // TimeSpan.Minutes is the minutes component only, so 10 min 20 s left gives 10.
        string strMinute = String.Format(Extern.GetMsg("MAIL_DEADLINE_MINUTE"), TSP.Minutes);

        // Past the window, the claim goes to the medal or the score endpoint depending on the area
        // type.
        if( endTime < nowTime )
        {
            if( m_nowAreaType == AreaItems.None)
                SendRankingGetTotalReward();
            else
                SendRankingGetTotalRewardForScore();

            Sound.Play( SND.SELECT_BT_SND, false);
        }
        else
        {
            // Under a minute left gives a Minutes value of 0, which is shown as 1 instead, so 40 s
            // left reads as one minute.
            if( TSP.Minutes <= 0 )
            {
                strMinute = String.Format(Extern.GetMsg("MAIL_DEADLINE_MINUTE"), 1 );
            }

            GameExtern.OkBox( Extern.GetMsg("RANKING_BOARD_MENT3") + "\n\n" + strMinute +".", null);
        }
    }

    //--------------------------------------------------------------------------

    // 내 랭킹 정보 갱신...
    private void SetMyRankInfo()
    {
        // 메달
        if( m_nowAreaType == AreaItems.None ) 
        {
            // A player absent from the medal board gets rank 0 and medal count 0, with their own
            // photo index and nickname from RankingEvent.
            if( RankingEvent.Instance.m_myLeaderBoardInfo == null)
            {
                // 데이터 초기화 (랭킹에 없으므로 무조건 0임!!)
                m_myRankingSlot.InitData(RankingEvent.Instance.m_nPhotoIndex, 0, RankingEvent.Instance.m_strNickName, 0);
            }
            else
            {
                // 데이터 초기화
                m_myRankingSlot.InitData(RankingEvent.Instance.m_myLeaderBoardInfo.m_nProfileIndex, RankingEvent.Instance.m_myLeaderBoardInfo.m_nRankNum, 
                    RankingEvent.Instance.m_myLeaderBoardInfo.m_strNickName, RankingEvent.Instance.m_myLeaderBoardInfo.m_nMedalCount);
            }
        }
        // 점수
        else
        {
            // Score boards fall back to the same zero row when the area's entry is missing.
            RankingLeaderBoardInfo lebleoardInfo = RankingEvent.Instance.GetMyScoreRankingLeaderBoardInfo(m_nowAreaType);

            // 점수 판에서는 자기 데이터가 없을 수도 있다!!
            if( lebleoardInfo == null)
            {
                // 데이터 초기화 (랭킹에 없으므로 무조건 0임!!)
                m_myRankingSlot.InitData(RankingEvent.Instance.m_nPhotoIndex, 0, RankingEvent.Instance.m_strNickName, 0);
            }
            else
            {
                // 데이터 초기화
                m_myRankingSlot.InitData(lebleoardInfo.m_nProfileIndex, lebleoardInfo.m_nRankNum, 
                    lebleoardInfo.m_strNickName, lebleoardInfo.m_nMedalCount);
            }
        }

    }
    //--------------------------------------------------------------------------

    private bool m_bSendReward = false;
    private bool m_bInit = false;
    /// <summary>
    /// m_bSendReward stops repeat sends from this instance. It is cleared only by the retry-type
    /// errors in the reply handlers, so after a success or any other error, further presses send
    /// nothing.
    /// </summary>
    private void SendRankingGetTotalReward()
    {
        if( m_bSendReward == true)
            return;

        m_bSendReward = true;

        // 패킷!!
        Request pAPI = new GameObject("Request").AddComponent<Request>();

        pAPI.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        pAPI.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");

        pAPI.DoneFun = this.RecvRankingGetTotalReward;
        pAPI.m_nCmd = Cmds.RANKING_GET_REWARD;
        VirtualServer.Instance.PushPacket(pAPI);
    }

    //------------------------------------------------------------------------------
    // Desc : 레이드보드 보상 정보 받고 처리하는 함수
    //------------------------------------------------------------------------------
    private void RecvRankingGetTotalReward(SimpleJSON.JSONNode response, Errors error)
    {
        // NO_ERROR refreshes money and plays the effect. RANKING_CLOSE and RANKING_NOT_REGIST show
        // a box and then reload ranking data and the world scene. NOT_REWARD_TIME and
        // REWARD_COMPETED only show a box. REWARD_TRYNEXT shows a box and clears the send latch.
        // Errors not listed do nothing.
        switch( error )
        {
            case Errors.NO_ERROR:
                
                // 재화 증가해준 연출하자!! (UI 하나만 등록해주면 갱신된다!)
                UserMoneyUI.Instance.UpdateUserMoney(true);

                // 보상 연출하기!!
                RunRewardEffect();
                break;
            
            // 랭킹 시간이 종료된 경우 무조건 랭킹공지를 갖다와야함!!
            case Errors.RANKING_CLOSE:
                GameExtern.OkBox( Extern.GetMsg("RANKING_CLOSE"), GoRefreshRankingData);
                break;

            case Errors.RANKING_NOT_REGIST:
                GameExtern.OkBox( Extern.GetMsg("RANKING_NOT_REGIST"), GoRefreshRankingData );
                break;

            case Errors.RANKING_NOT_REWARD_TIME:
                GameExtern.OkBox( Extern.GetMsg("RANKING_NOT_REWARD_TIME"), null );
                break;

            case Errors.RANKING_REWARD_COMPETED:
                GameExtern.OkBox( Extern.GetMsg("RANKING_REWARD_COMPETED"), null );
                break;

            case Errors.RANKING_REWARD_TRYNEXT:
                GameExtern.OkBox( Extern.GetMsg("RANKING_BOARD_MENT3"), null );
                m_bSendReward = false;
                break;
        }
    }

    //--------------------------------------------------------------------------

    private void SendRankingGetTotalRewardForScore()
    {
        if( m_bSendReward == true)
            return;

        m_bSendReward = true;

        // 패킷!!
        Request pAPI = new GameObject("Request").AddComponent<Request>();

        pAPI.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        pAPI.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
        // The score claim differs only in sending the area's enum name under area_id and in using
        // the score command and handler.
        pAPI.JsonInsertString( m_nowAreaType.ToString() , "area_id");

        pAPI.DoneFun = this.RecvRankingGetTotalRewardForScore;
        pAPI.m_nCmd = Cmds.RANKING_GET_REWARD_SCORE;
        VirtualServer.Instance.PushPacket(pAPI);
    }

    //------------------------------------------------------------------------------
    // Desc : 레이드보드 보상 정보 받고 처리하는 함수
    //------------------------------------------------------------------------------
    private void RecvRankingGetTotalRewardForScore(SimpleJSON.JSONNode response, Errors error)
    {
        // Same outcomes as the medal handler, plus NOT_EXIST_AREA, which shows the error name as
        // literal text and, like REWARD_TRYNEXT, clears the latch.
        switch( error )
        {
            case Errors.NO_ERROR:
                
                // 재화 증가해준 연출하자!! (UI 하나만 등록해주면 갱신된다!)
                UserMoneyUI.Instance.UpdateUserMoney(true);

                // 보상 연출하기!!
                RunRewardEffect();
                break;
            
            // 랭킹 시간이 종료된 경우 무조건 랭킹공지를 갖다와야함!!
            case Errors.RANKING_CLOSE:
                GameExtern.OkBox( Extern.GetMsg("RANKING_CLOSE"), GoRefreshRankingData);
                break;

            case Errors.RANKING_NOT_REGIST:
                GameExtern.OkBox( Extern.GetMsg("RANKING_NOT_REGIST"), GoRefreshRankingData );
                break;

            case Errors.RANKING_NOT_REWARD_TIME:
                GameExtern.OkBox( Extern.GetMsg("RANKING_NOT_REWARD_TIME"), null );
                break;

            case Errors.RANKING_REWARD_COMPETED:
                GameExtern.OkBox( Extern.GetMsg("RANKING_REWARD_COMPETED"), null );
                break;

            case Errors.NOT_EXIST_AREA:
                GameExtern.OkBox( "Errors.NOT_EXIST_AREA", null );
                m_bSendReward = false;
                break;

            case Errors.RANKING_REWARD_TRYNEXT:
                GameExtern.OkBox( Extern.GetMsg("RANKING_BOARD_MENT3"), null );
                m_bSendReward = false;
                break;
        }
    }

    //--------------------------------------------------------------------------
    // 보상 버튼 누르고 이펙트 연출하기!!
    private void RunRewardEffect()
    {   
        // 내 보상 정보 가져오기!!
        RankingReward nowRankReward = null; 
        // The reward is recomputed from the current rank rather than kept from InitData. A null
        // result returns before the sound and before CompleteRewardEffect is scheduled, so the
        // button stays visible.
        if( m_nowAreaType == AreaItems.None )
            nowRankReward = RankingEvent.Instance.MyReward(RankingEvent.Instance.m_myLeaderBoardInfo.m_nRankNum);
        else
            nowRankReward = RankingEvent.Instance.MyReward(m_nowAreaType, RankingEvent.Instance.GetMyScoreRankingLeaderBoardInfo(m_nowAreaType).m_nRankNum);

        if( nowRankReward == null)
            return;
        //-------------------------------------------------------------

        Sound.Play( SND.RANKING_REWARD_SND, false, true);

        // 첫번째 보상 보내기!!
        UISprite spriteRewardIcon_First = this.transform.Find("BasePanel/btn_get_reward/Sprite_icon_1").gameObject.GetComponent<UISprite>();

        UISprite spriteRewardIcon_Second = this.transform.Find("BasePanel/btn_get_reward/Sprite_icon_2").gameObject.GetComponent<UISprite>();

        // The first reward's effect starts at icon 1; every later reward, not only the second,
        // starts at icon 2.
        for( int i=0; i<nowRankReward.Reward.Count; i++)
        {
            if( i == 0 )
            {
                GameExtern.Instance.CreateInGameMoneyEffect( nowRankReward.Reward[i].Type, nowRankReward.Reward[i].Value, Vector3.zero, spriteRewardIcon_First.transform);
            }
            else
            {
                GameExtern.Instance.CreateInGameMoneyEffect( nowRankReward.Reward[i].Type, nowRankReward.Reward[i].Value, Vector3.zero, spriteRewardIcon_Second.transform);
            } 
        }

        // Invoke finds CompleteRewardEffect by name; after 2.5 seconds it swaps the button back to
        // the disabled sprite.
        this.Invoke("CompleteRewardEffect", 2.5f);
    }

    //--------------------------------------------------------------------------
    // 받기 연출 완료하고 이벤트!
    private void CompleteRewardEffect()
    {
        m_btnGetReward.gameObject.SetActive(false);
        m_sprRewardDisable.gameObject.SetActive(true);
    }
    
    //--------------------------------------------------------------------------
    // 갱신 시간 라벨 주기적으로 갱신하기
    private UILabel m_labelRefreshInfo;
    /// <summary>
    /// Seconds since the label was last rewritten. It starts at 0 for each instance, so the ticks
    /// are not aligned with the stored refresh time.
    /// </summary>
    private float m_fNowRefreshCheckTime = 0.0f;

    void Update()
    {
        // Update only runs while this popup's GameObject is active, so hidden tabs stop counting;
        // m_labelRefreshInfo stays null until InitBase has run.
        if( m_labelRefreshInfo != null)
        {
            m_fNowRefreshCheckTime += Time.deltaTime;
            if( m_fNowRefreshCheckTime >= 60.0f)
            {
                // Resetting to zero rather than subtracting 60 discards the time past 60 s, so
                // each interval runs slightly longer than a minute.
                m_fNowRefreshCheckTime = 0;
                m_labelRefreshInfo.text = this.GetRefreshTimeForPTS();
            }
        }
    }
    #endregion
}
