/*
 * Drives a clickable world-map board whose Spine animation follows the ranking event's running
 * state (play, reward or lock). InitRankingBoard places the board for the current world, hooks the
 * animation-complete callback, builds the time bar and optional beta badge, then syncs to the
 * event state. A tap found in Update swaps the looping motion for its one-shot touch variant. When
 * that finishes, EndRankingBoardMotion returns to the loop and either shows a message or loads the
 * ranking bundle and changes scene.
 */
using UnityEngine;
using Spine;

public class RankingBoard : MonoBehaviour
{
    Spine.Unity.SkeletonAnimation m_Ani;
    /// <summary>
    /// Last motion requested; ClickRankingBoard and EndRankingBoardMotion both branch on it, and it
    /// stays NONE until the first SetRankingBoardMotion call.
    /// </summary>
    RANKING_BOARD_MOTION m_CurMotion;

    /// <summary>
    /// Screen position at button press, compared with the release position to tell a tap from a
    /// drag.
    /// </summary>
    Vector3 m_ClickPos = new Vector3();

    /// <summary>
    /// The first three values after NONE are looping idle motions; each TOUCH value is a one-shot
    /// that hands back to its loop when it completes.
    /// </summary>
    enum RANKING_BOARD_MOTION
    {
        NONE = 0,
        PLAY,
        REWARD,
        LOCK,

        PLAY_TOUCH,
        REWARD_TOUCH,
        LOCK_TOUCH,
    }

    GameObject m_TimeBar = null;
    GameObject m_Beta = null;
    UILabel m_labelTime = null;

    /// <summary>
    /// Starts at the enum's default value, so if the event is already in that state, the first
    /// UpdateState call returns early.
    /// </summary>
    RankingRunningState m_CurRankingState;

    /// <summary>
    /// Taps are ignored while the pointer is over an NGUI widget, while world clicks are disabled,
    /// or while a popup is shown.
    /// </summary>
    void Update()
    {
        if (UICamera.Raycast(Input.mousePosition))
            return;

        if (WorldManager.Instance.m_bEnableClick == false)
            return;

        if (PopupUIManager.Instance.IsShowPopup())
            return;

        if (Input.GetMouseButtonDown(0))
        {
            m_ClickPos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            Vector3 pos = Input.mousePosition;
            Vector3 screenPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // A zero direction makes the 2D raycast report the collider lying under the release
            // point.
            RaycastHit2D hit = Physics2D.Raycast(screenPos, Vector2.zero);
            if (hit.collider != null)
            {
                // 오브젝트 체크
                if (gameObject == hit.collider.gameObject)
                {
                    // Distance in screen pixels: a press at (100,200) and a release at (112,216)
                    // give 20, which still counts as a tap, while anything over 20 counts as a
                    // drag.
                    float dist = Vector3.Distance(m_ClickPos, pos);
                    if (dist <= 20.0f)
                    {
                        ClickRankingBoard();
                    }
                }
            }
        }
    }

    public void InitRankingBoard()
    {
        // Only FIRST_WORLD and SECOND_WORLD have a position here; other worlds keep the board's
        // existing localPosition.
        switch(GameSetting.Instance.CurWorld)
        {
            case WORLD.FIRST_WORLD:
                gameObject.transform.localPosition = new Vector3(718.0f, -704.0f, -150.0f);
                break;
            case WORLD.SECOND_WORLD:
                gameObject.transform.localPosition = new Vector3(-6.0f, -702.0f, -150.0f);
                break;
        }

        gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += EndRankingBoardMotion;

        CreateRankingTimeBar();
        CreateRankingBeta();

        // Passing false makes a PLAY state start its motion directly, without asking the server
        // first.
        UpdateState(false);
    }

    void CreateRankingTimeBar()
    {
        GameObject obj = Resources.Load("Over100/WorldUI/RankingTime") as GameObject;
        m_TimeBar = Instantiate(obj) as GameObject;
        m_TimeBar.transform.parent = gameObject.transform;
        m_TimeBar.transform.localPosition = new Vector3(0.0f, -85.0f, -1.0f);
        m_TimeBar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        m_labelTime = m_TimeBar.GetComponentInChildren<UILabel>();
        m_labelTime.trueTypeFont = Config.Instance.FONT;
    }

    void CreateRankingBeta()
    {
        // The badge is made only here, at init, and only while the event is in PLAY or REWARD with
        // the beta world event on; later state changes neither add nor remove it.
        if(RankingEvent.Instance.State == RankingRunningState.PLAY || RankingEvent.Instance.State == RankingRunningState.REWARD)
        {
            if(JsonParse.Instance.IsWorldEvent("beta"))
            {
                GameObject obj = Resources.Load("Over100/WorldUI/RankingBeta") as GameObject;
                m_Beta = Instantiate(obj) as GameObject;
                m_Beta.transform.parent = gameObject.transform;
                m_Beta.transform.localPosition = new Vector3(-115.0f, 116.0f, -1.0f);
                m_Beta.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
    }

    void SetRankingBoardMotion( RANKING_BOARD_MOTION motion )
    {
        m_CurMotion = motion;

        // Only PLAY resets the skeleton to its setup pose, clearing bone and slot changes left by
        // the previous animation.
        if( m_CurMotion == RANKING_BOARD_MOTION.PLAY )
        {
            m_Ani.skeleton.SetToSetupPose();
        }

        // Emptying track 0 first means AddAnimation with zero delay becomes the only entry, while
        // SetAnimation replaces whatever is playing.
        m_Ani.state.ClearTrack( 0 );
        switch( m_CurMotion )
        {
            case RANKING_BOARD_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, "1_play", true);
                break;
            case RANKING_BOARD_MOTION.REWARD:
                m_Ani.state.AddAnimation(0, "2_reward", true, 0.0f);
                break;
            case RANKING_BOARD_MOTION.LOCK:
                m_Ani.state.AddAnimation(0, "3_lock", true, 0.0f);
                break;
            case RANKING_BOARD_MOTION.PLAY_TOUCH:
                m_Ani.state.SetAnimation(0, "1_play_touch", false);
                break;
            case RANKING_BOARD_MOTION.REWARD_TOUCH:
                m_Ani.state.AddAnimation(0, "2_reward_touch", false, 0.0f);
                break;
            case RANKING_BOARD_MOTION.LOCK_TOUCH:
                m_Ani.state.AddAnimation(0, "3_lock_touch", false, 0.0f);
                break;
        }
    }

    /// <summary>
    /// Spine fires Complete at the end of every loop of a looping animation too; only the TOUCH
    /// cases act, so the looping motions fall through here.
    /// </summary>
    void EndRankingBoardMotion( AnimationState state, int trackIndex, int loopcnt )
    {
        switch( m_CurMotion )
        {
            case RANKING_BOARD_MOTION.LOCK_TOUCH:
                SetRankingBoardMotion(RANKING_BOARD_MOTION.LOCK);
                GameExtern.OkBox(Extern.GetMsg("RANKING_BOARD_MENT6"), null);
                break;
            case RANKING_BOARD_MOTION.PLAY_TOUCH:
                SetRankingBoardMotion(RANKING_BOARD_MOTION.PLAY);
                // Returns the board to its loop, then changes scene once the ranking bundle is
                // loaded.
                LoadMyAssetBundle.Instance.Load("ranking", GoRankingLobbyScene, true);
                break;
            case RANKING_BOARD_MOTION.REWARD_TOUCH:
                SetRankingBoardMotion(RANKING_BOARD_MOTION.REWARD);
                LoadMyAssetBundle.Instance.Load("ranking", GoRankingLobbyScene, true);
                break;
        }
    }

    void ClickRankingBoard()
    {
        if(UITutorialManager.Instance.m_IsTutorial)
            return;
        
        Sound.Play(SND.RESTAURANT_BT_SND, false, false);
        // Taps during NONE or a touch motion change nothing, so repeated taps do not restart a
        // one-shot, though the sound still plays.
        switch (m_CurMotion)
        {
            case RANKING_BOARD_MOTION.PLAY:
                SetRankingBoardMotion(RANKING_BOARD_MOTION.PLAY_TOUCH);
                break;
            case RANKING_BOARD_MOTION.REWARD:
                SetRankingBoardMotion(RANKING_BOARD_MOTION.REWARD_TOUCH);
                break;
            case RANKING_BOARD_MOTION.LOCK:
                SetRankingBoardMotion(RANKING_BOARD_MOTION.LOCK_TOUCH);
                break;
        }
    }
    
    void GoRankingLobbyScene()
    {
        Extern.GoScene(SCENE.RANKING_LOBBY, SCENE.NONE);
    }

    public void UpdateState( bool send )
    {
        if(m_CurRankingState == RankingEvent.Instance.State)
            return;
        
        m_CurRankingState = RankingEvent.Instance.State;

        switch(m_CurRankingState)
        {
            case RankingRunningState.PLAY:
                m_TimeBar.SetActive(true);

                // PLAY counts down to the event finish time, while REWARD below counts down to
                // RewardTime.
                System.TimeSpan target = RankingEvent.Instance.FinshTime - Extern.GetCurTime();
                m_labelTime.text = GameExtern.Instance.GetRemainingTime(target);

                if (send)
                {
                    // The motion is left unchanged until the server replies; RecvRankingInfoPacket
                    // then starts PLAY on success.
                    SendRankingInfoPacket();
                }
                else
                {
                    SetRankingBoardMotion(RANKING_BOARD_MOTION.PLAY);
                }
                break;

            case RankingRunningState.REWARD:
                m_TimeBar.SetActive(true);

                System.TimeSpan target2 = RankingEvent.Instance.RewardTime - Extern.GetCurTime();
                m_labelTime.text = GameExtern.Instance.GetRemainingTime(target2);

                SetRankingBoardMotion(RANKING_BOARD_MOTION.REWARD);
                break;

            case RankingRunningState.LOCK:
                // LOCK has no countdown, so the time bar is hidden.
                m_TimeBar.SetActive(false);
                SetRankingBoardMotion(RANKING_BOARD_MOTION.LOCK);
                break;
        }
    }

    public void SendRankingInfoPacket()
    {
        // Each request gets its own GameObject carrying a Request component; VirtualServer queues
        // it, and DoneFun receives the reply.
        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
        request.DoneFun = RecvRankingInfoPacket;
        request.m_nCmd = Cmds.RANKING_INFO;

        VirtualServer.Instance.PushPacket(request);
    }

    void RecvRankingInfoPacket( SimpleJSON.JSONNode response, Errors error )
    {
        switch( error )
        {
            case Errors.NO_ERROR:
                SetRankingBoardMotion(RANKING_BOARD_MOTION.PLAY);
                break;
            // A closed ranking triggers a notice refresh, whose callback reruns UpdateState with
            // send set, so a state still in PLAY sends another request; any other error leaves the
            // motion unchanged.
            case Errors.RANKING_CLOSE:
                NoticeManager.Instance.InitForOnlyRankingEvent(RefreshData);
                break;
        }
    }

    void RefreshData()
    {
        UpdateState(true);
    }
}
