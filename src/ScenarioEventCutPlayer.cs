/*
 * Plays a scripted story cutscene over the UI. PlayEventCut takes the episode, the story and the
 * numbered script lines, builds hidden character prefabs, and after a short delay drives a step
 * coroutine. The steps run from START (title card, then a touch prompt) through NORMAL (dialogue)
 * to END (fade-out, an optional reward request, then self-destruction). During NORMAL, each text
 * box's next button calls NextScriptStep, which shows the next numbered line until a number is
 * missing. ShowStory, ShowFriend and ShowTextBox share the current script line, the character held
 * on each side and the step counter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

//----------------------------------------------
// 이벤트 컷 플레이 클래스 
//----------------------------------------------
public class ScenarioEventCutPlayer : MonoBehaviour {
    // STATIC VALUE -----------------------
    static private ScenarioEventCutPlayer s_instance = null;
    /// <summary>
    /// Steps change only through SetNowEventCutStep, which ignores a request for the step already
    /// current. StartPlay enters START, the touch button enters NORMAL, and the skip button or an
    /// exhausted script enters END.
    /// </summary>
    public enum EVENT_CUT_STEP {
        NONE = 0,           // 기본
        START,              // 1스테이지 시작 단계
        NORMAL,             // 스토리 진행중 단계
        END,                // 1스테이지 끝 
    }
    // PUBLIC VALUE -----------------------
    public UIPanel m_panelStep_0 = null;                                        // 1스테이지 타이틀
    public UIPanel m_panelStep_1_BlackLine = null;                              // 2스테이지 블랙 라인
    public UIPanel m_panelStep_1_Bg = null;                                     // 2스테이지 배경
    public UIPanel m_panelStep_1_Text = null;                                   // 2스테이지 텍스트 박스
    public UIPanel m_panelCharPosLeft = null;                                   // 좌측 친구 위치
    public UIPanel m_panelCharPosRight = null;                                  // 우측 친구 위치
    public UIPanel m_panelCharFxPosLeft = null;                                 // 좌측 친구 이펙트 위치
    public UIPanel m_panelCharFxPosRight = null;                                // 우측 친구 이펙트 위치
    public UIWidget m_widgetCharPos = null;                                     // CharPositionView 
    public ScenarioEventCutTextBox m_scenarioEventCutTextBoxFriendRight = null; // 텍스트박스 친구 우측
    public ScenarioEventCutTextBox m_scenarioEventCutTextBoxFriendLeft = null;  // 텍스트박스 친구 좌측
    public ScenarioEventCutTextBox m_scenarioEventCutTextBoxNormaRight = null;  // 텍스트박스 노마 우측
    public ScenarioEventCutTextBox m_scenarioEventCutTextBoxNormaLeft = null;   // 텍스트박스 노마 좌측
    /// <summary>
    /// Starts at NONE so the first START request is not dropped as a repeat of the current step.
    /// </summary>
    public EVENT_CUT_STEP m_nowEventCutStep = EVENT_CUT_STEP.NONE;              // 어떤 단계인지?
    // PRIVATE VALUE ----------------------
    private StoryStruct m_storyData = null;                                     // 현재 에피소또의 스토리 인포

    private EpisodeStruct m_episodeData = null;                                 // 현재 에피소드 인포 
    /// <summary>
    /// Keyed by script step number starting at 1; NextScriptStep treats the first missing number as
    /// the end of the story. PlayEventCut replaces this with the caller's own dictionary.
    /// </summary>
    private Dictionary<int, StoryScript> m_dicScenarioScripts = new Dictionary<int, StoryScript>();     // 현재 스토리의 스크립트 데이터들
    /// <summary>
    /// Holds one prefab instance per character, built once in PlayEventCut and reused across lines.
    /// C_9000 never gets an entry because it is drawn with the shared Norma object.
    /// </summary>
    private Dictionary<GuestItems, SkeletonAnimation> m_dicFriends = new Dictionary<GuestItems, SkeletonAnimation>();   // 현재 스토리의 절규들
    /// <summary>
    /// Set only when the story music starts in the NORMAL step, so RunDestory has to handle null
    /// when the cut ends before that point.
    /// </summary>
    private Sound m_Bgm = null;                                                 // 스토리 진행중 플레이될 배경음
    private UIButton m_btnSkip = null;                                          // 스킵버튼
    private UITexture m_textureStroyBg = null;                                  // 스토리 배경 
    /// <summary>
    /// Null until the first script line is shown. ShowFriend reads its face fields, so it must be
    /// assigned before any character is shown.
    /// </summary>
    private StoryScript m_nowStoryScript = null;                                // 현재 진행중인 스토리 
    /// <summary>
    /// Records which character holds each side, so a repeated speaker is not shown again and the
    /// previous occupant can be hidden. GuestItems.None means the side is empty.
    /// </summary>
    private GuestItems m_nowLeftCharID = GuestItems.None;                       // 현재 좌측에 나오는놈 
    private GuestItems m_nowRightCharID = GuestItems.None;                      // 현재 우측에 나오는놈 
    /// <summary>
    /// Incremented before use, so the first line shown is key 1.
    /// </summary>
    private int m_nNowScriptStep = 0;                                           // 현재 스토리의 스크립트 스텝 


    // 카테고리 라벨
    public UILabel m_labelEpisodeTitle = null;
    public UILabel m_labelStoryTitle = null;
    public UILabel m_labelTouch = null;
    public UIButton m_btnTouch = null;     
    public BlinkGameObject m_objBlinkTouch = null;

    //---------------------------------------------------------
    // c#은 인스턴스라는 개념이 있습니다.
    // 해당 함수로 인스턴스를 반환 받으면 클래스의 접근이 가능해요 
    //---------------------------------------------------------
    public static ScenarioEventCutPlayer GetClass() {
        // Null before Awake has run and after OnDestroy.
        return s_instance;
    }
    //---------------------------------------------------------
    // 소멸자  
    //---------------------------------------------------------
    void OnDestroy() {
        m_textureStroyBg = null;
        m_dicFriends.Clear();
        // Dropped rather than cleared: after PlayEventCut this is the caller's dictionary, so
        // Clear would empty it for the caller as well.
        m_dicScenarioScripts = null;

        // Clears the static accessor so GetClass returns null once this player is gone.
        s_instance = null;
    }
    //---------------------------------------------------------
    // 생성자  
    //---------------------------------------------------------
    void Awake() {
        s_instance = this;

        // Every lookup below assumes this exact child hierarchy. A renamed or missing child makes
        // Find return null, and the .gameObject access then throws during Awake.
        m_panelStep_0 = transform.Find("PanelStep_0").gameObject.GetComponent<UIPanel>();
        m_panelStep_1_BlackLine = transform.Find("PanelStep_1_BlackLine").gameObject.GetComponent<UIPanel>();
        m_panelStep_1_Bg = transform.Find("PanelStep_1_Bg").gameObject.GetComponent<UIPanel>();
        m_panelStep_1_Text = transform.Find("PanelStep_1_Text").gameObject.GetComponent<UIPanel>();
        m_panelCharPosLeft = transform.Find("CharPos/LeftPosChar").gameObject.GetComponent<UIPanel>();
        m_panelCharPosRight = transform.Find("CharPos/RightPosChar").gameObject.GetComponent<UIPanel>();
        m_panelCharFxPosLeft = transform.Find("CharPos/LeftPosFx").gameObject.GetComponent<UIPanel>();
        m_panelCharFxPosRight = transform.Find("CharPos/RightPosFx").gameObject.GetComponent<UIPanel>();
        m_widgetCharPos = transform.Find("CharPos").gameObject.GetComponent<UIWidget>();

        m_scenarioEventCutTextBoxFriendRight = transform.Find("PanelStep_1_Text/TextBox_Friend_Right").gameObject.GetComponent<ScenarioEventCutTextBox>();
        m_scenarioEventCutTextBoxFriendLeft = transform.Find("PanelStep_1_Text/TextBox_Friend_Left").gameObject.GetComponent<ScenarioEventCutTextBox>();
        m_scenarioEventCutTextBoxNormaRight = transform.Find("PanelStep_1_Text/TextBox_Norma_Right").gameObject.GetComponent<ScenarioEventCutTextBox>();
        m_scenarioEventCutTextBoxNormaLeft = transform.Find("PanelStep_1_Text/TextBox_Norma_Left").gameObject.GetComponent<ScenarioEventCutTextBox>();

        // Each of the four text boxes advances the script through this player when its next button
        // is pressed.
        m_scenarioEventCutTextBoxFriendRight.m_nextFunc = this.NextScriptStep;
        m_scenarioEventCutTextBoxFriendLeft.m_nextFunc = this.NextScriptStep;
        m_scenarioEventCutTextBoxNormaRight.m_nextFunc = this.NextScriptStep;
        m_scenarioEventCutTextBoxNormaLeft.m_nextFunc = this.NextScriptStep;
        
        m_labelEpisodeTitle = transform.Find("PanelStep_0/LabelEpisodeTitle").gameObject.GetComponent<UILabel>();
        m_labelStoryTitle = transform.Find("PanelStep_0/LabelStoryTitle").gameObject.GetComponent<UILabel>();
        m_labelTouch = transform.Find("PanelStep_0/LabelTouch").gameObject.GetComponent<UILabel>();
        m_btnTouch = transform.Find("PanelStep_0/btnTouch").gameObject.GetComponent<UIButton>();
        m_btnSkip = transform.Find("PanelStep_1_BlackLine/btn_skip").gameObject.GetComponent<UIButton>();
        
        m_labelEpisodeTitle.trueTypeFont = Config.Instance.FONT;
        m_labelStoryTitle.trueTypeFont = Config.Instance.FONT;
        m_labelTouch.trueTypeFont = Config.Instance.FONT;


        // NGUI binds these callbacks by method name, so renaming OnBtnTouch or OnBtnSkip breaks
        // the buttons without a compile error.
        EventDelegate cbTouch = new EventDelegate(this, "OnBtnTouch");        
        EventDelegate.Add(m_btnTouch.onClick, cbTouch);

        EventDelegate cbSkip = new EventDelegate(this, "OnBtnSkip");
        EventDelegate.Add(m_btnSkip.onClick, cbSkip);
        
        m_textureStroyBg = transform.Find("PanelStep_1_Bg/TextureCutBg").gameObject.GetComponent<UITexture>();
    }
    //---------------------------------------------------------
    // 시작  
    //---------------------------------------------------------
    void Start() {

    }
    //---------------------------------------------------------
    void Update() {
    }
    //---------------------------------------------------------
    // 번들을 받야와서 데이터 정리하고 플레이 시작 해요 
    //---------------------------------------------------------
    public void PlayEventCut(EpisodeStruct episodeData, StoryStruct storyData, Dictionary<int, StoryScript> dicStroyScript)  {
        // Expected to be called once after the player is created. The caller's script dictionary
        // is stored by reference and becomes the working data for NextScriptStep.
        m_episodeData = episodeData;
        m_storyData = storyData;
        m_dicScenarioScripts = dicStroyScript;

        m_labelEpisodeTitle.text = m_episodeData.Name;
        m_labelStoryTitle.text = m_storyData.Title;


        foreach ( KeyValuePair<int, StoryScript> kPair in m_dicScenarioScripts) {
            // C_9000 lines get no prefab here because ShowFriend draws that character with the
            // shared Norma object.
            if (kPair.Value.CharID.ToString().Equals("C_9000") == true && m_dicFriends.ContainsKey(kPair.Value.CharID) == false)
                continue;

            // A character who speaks on several lines shares one instance.
            if ( m_dicFriends.ContainsKey ( kPair.Value.CharID ) == false ) {       // 만들어 놓지 않은 놈만 생성 한다.

                string strBundleName = string.Empty;
                // The bundle is chosen from the numeric part of the ID: C_1005 gives 1005 and
                // loads from "customer", while C_9001 gives 9001 and loads from "secnario". If the
                // text left after removing "C_" is not an integer, int.Parse throws.
                int nCharID = int.Parse(kPair.Value.CharID.ToString().Replace("C_", string.Empty));
                if (nCharID >= 9000)
                    strBundleName = "secnario";
                else
                    strBundleName = "customer";

                GameObject objTmp = GameObject.Instantiate(MyAssetBundle.LoadPrefab(strBundleName, kPair.Value.CharID.ToString() + "_Prefab")) as GameObject;
                // Placed under the shared character root, on the left panel's layer and sorting
                // order, so the Spine meshes draw among the UI. ShowFriend later reparents it to a
                // side slot.
                objTmp.transform.parent = m_widgetCharPos.transform;
                objTmp.layer = m_panelCharPosLeft.gameObject.layer;
                MeshRenderer[] arrMesh = objTmp.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer mesh in arrMesh)
                        mesh.sortingOrder = m_panelCharPosLeft.sortingOrder;

                objTmp.transform.localScale = new Vector3(1f, 1f, 1f);
                objTmp.transform.localPosition = Vector3.zero;                
                MyAssetBundle.ChangeShader(objTmp);
                // Kept hidden until ShowFriend places it on a side.
                objTmp.gameObject.SetActive(false);

                m_dicFriends[kPair.Value.CharID] = objTmp.GetComponent<SkeletonAnimation>();
            }
        }
        // The START step begins 0.1 seconds later through StartPlay, not within this call.
        Invoke("StartPlay", 0.1f);
    }
    //---------------------------------------------------------
    // 이벤트 시작 
    //---------------------------------------------------------
    void StartPlay() {
        StartCoroutine(SetNowEventCutStep(EVENT_CUT_STEP.START));
    }
    //---------------------------------------------------------
    // 현재 스탭 지정  
    //---------------------------------------------------------
    public IEnumerator SetNowEventCutStep(EVENT_CUT_STEP step)  {
        // 현재 스텝과 동일 하면 상태 변화 없다.
        if (m_nowEventCutStep == step)
            yield break;

        // Assigned before any wait, so a second request for the same step arrives while this one
        // is still running and is ignored. Pressing skip during END therefore cannot run the end
        // sequence twice.
        m_nowEventCutStep = step;

        switch ( m_nowEventCutStep ) {
            case EVENT_CUT_STEP.NONE:
                // Do not anything
                break;
            case EVENT_CUT_STEP.START:
                // The touch prompt appears after 4.5 seconds: 2.5 seconds of silence, the title
                // sound, then 2 more seconds.
                m_btnSkip.gameObject.SetActive(false);
                m_panelStep_0.gameObject.SetActive(true);                  // 시작 화면 활성
                
                ActiveTouchStepStart(false);                                // 처음에는 터치 못한다                
                yield return new WaitForSeconds(2.5f);                      // 타이틀 연출 시간 필요에 따라 바뀐다.
                Sound.Play(SND.SCENARO_TITLE_SND, false);                   // 시나리오 타이틀 시 사운드

                yield return new WaitForSeconds(2f);
                // 클릭 터치터치
                ActiveTouchStepStart(true);                                 // 이제 부터 터치가 가능하다 
                break;
            // In the two world scenes and the circle stage, the scene's own music is paused here.
            // RunDestory resumes it through the same manager.
            case EVENT_CUT_STEP.NORMAL:
                
                // If maim scenemanager is worldscene or stagescene, need stop bgm for play scenaro bgm
                if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
                    WorldObjectManager.Instance.PauseSound();
                else if (Extern.m_CurScene == SCENE.CIRCLE_STAGE)
                    CycleStageManager.Instance.PauseSound();

                // Fades the title panel over 0.5 seconds. The tween component is removed after 1
                // second, and the 0.6-second wait lets the fade finish before the story panels
                // appear.
                TweenAlpha tAlpaStep_0 = m_panelStep_0.gameObject.AddComponent<TweenAlpha>();
                tAlpaStep_0.from = 1f;
                tAlpaStep_0.to = 0f;
                tAlpaStep_0.duration = 0.5f;
                tAlpaStep_0.method = UITweener.Method.Linear;
                Destroy(tAlpaStep_0, 1f);

                yield return new WaitForSeconds(0.6f);

                m_panelStep_1_BlackLine.gameObject.SetActive(true);
                m_panelStep_1_Bg.gameObject.SetActive(true);
                // Waits one frame after activating the panels before the first script line is
                // applied.
                yield return null;
                this.NextScriptStep();

                yield return new WaitForSeconds(2.5f);
                m_Bgm = Sound.Play(SND.SCENARI_STORYBGM_SND, true);                 // 스토리 시 스토리 배경 사운드

                this.ShowTextBox();
                break;
            // Reached from the skip button or when NextScriptStep finds no next line. Its waits
            // add up to 2.7 seconds (0.6, 1.5, 0.6) before the reward decision.
            case EVENT_CUT_STEP.END:
                m_btnSkip.gameObject.SetActive(false);

                TweenAlpha tAlpaStep_1_Text = m_panelStep_1_Text.gameObject.AddComponent<TweenAlpha>();
                tAlpaStep_1_Text.from = 1f;
                tAlpaStep_1_Text.to = 0f;
                tAlpaStep_1_Text.duration = 0.5f;
                tAlpaStep_1_Text.method = UITweener.Method.Linear;
                Destroy(tAlpaStep_1_Text, 1f);
                yield return new WaitForSeconds(0.6f);

                {
                    // Plays the BackUp and BackDown position tweens in reverse with no delay. Both
                    // children must already carry a TweenPosition, or GetComponent returns null
                    // and this throws.
                    GameObject objBack = m_panelStep_1_BlackLine.transform.Find("BackUp").gameObject;
                    TweenPosition tPos = objBack.gameObject.GetComponent<TweenPosition>();
                    tPos.delay = 0f;
                    tPos.PlayReverse();
                }
                {
                    GameObject objBack = m_panelStep_1_BlackLine.transform.Find("BackDown").gameObject;
                    TweenPosition tPos = objBack.gameObject.GetComponent<TweenPosition>();
                    tPos.delay = 0f;
                    tPos.PlayReverse();
                }
                yield return new WaitForSeconds(1.5f);
                // Disabling the shared root hides every prebuilt character at once. Norma lives
                // under the UI root rather than this player, so it has to be hidden separately.
                m_widgetCharPos.gameObject.SetActive(false);

                GameExtern.Instance.m_Norma.HideNorma();

                // Fades the whole player out before it is destroyed.
                TweenAlpha tAlphaSelf = gameObject.AddComponent<TweenAlpha>();
                tAlphaSelf.from = 1f;
                tAlphaSelf.to = 0f;
                tAlphaSelf.duration = 0.5f;
                tAlphaSelf.method = UITweener.Method.Linear;
                Destroy(tAlphaSelf , 1f);
                
                yield return new WaitForSeconds(0.6f);

                // Only a story still marked NEW asks the server for its reward. In that case the
                // packet callbacks call RunDestory, so destruction waits for the reply.
                if (m_storyData.STATUS == StoryStatus.NEW)
                    SendScenarioRewardPacket(m_storyData.ID);
                else
                    RunDestory();
                break;
        }        
    }
    //---------------------------------------------------------
    // 소멸  
    //---------------------------------------------------------
    void RunDestory() {
        // This is the single exit path for the cut. It stops the story music if it started,
        // resumes the scene music in the same scenes that paused it, and destroys the player,
        // which clears the static accessor through OnDestroy.
        if (m_Bgm != null)
            m_Bgm.Stop(); 

        // If maim scenemanager is worldscene or stagescene, need play bgm again
        if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
            WorldObjectManager.Instance.ResumeSound();
        else if (Extern.m_CurScene == SCENE.CIRCLE_STAGE)
            CycleStageManager.Instance.ResumeSound();
        
        Destroy(this.gameObject);
    }
    //---------------------------------------------------------
    // 리워드 업데이트  
    //---------------------------------------------------------
    void SendScenarioRewardPacket(StoryTypes story) {
        ModelManager mm = ModelManager.Instance;

        // Each request lives on its own new GameObject and reports back through DoneFun. The story
        // enum is sent by its name.
        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(mm.GetSessionKey(), "session_key");
        req.JsonInsertString(story.ToString(), "story");
        req.DoneFun = RecvScenarioRewardPacket;

        req.m_nCmd = Cmds.SCENARIO_REWARD;
        VirtualServer.Instance.PushPacket(req);
    }
    //---------------------------------------------------------
    // 수신  
    //---------------------------------------------------------
    void RecvScenarioRewardPacket(SimpleJSON.JSONNode response, Errors error) {
        // On failure, the UI refreshes and the analytics event are skipped and the cut simply
        // closes.
        if (error != Errors.NONE) {
            RunDestory();
        } else {
            // 리워드 리셋 
            EpisodePopup.Instance.RefreshCurentSlotData(m_storyData);
            // Each of these menus is refreshed only if it currently exists.
            if (PhotoPopup.IsCreatedInstance())
                PhotoPopup.Instance.RefreshPhotoSlot();
            if (WorldMenuUI.IsCreatedInstance())
                WorldMenuUI.Instance.RefreshAlbumNewMark();
            if (StageMenuUI.IsCreatedInstance())
                StageMenuUI.Instance.RefreshVisitorNewMark();

            // 풀사진이 있다면??? 
            if (m_storyData.IllustFull.Length > 0) {
                // Runs only when IllustFull is non-empty. It creates a photo player under the UI
                // root and starts it with this story, separately from this player's lifetime.
                GameObject objTemp = Instantiate(Resources.Load("Over100/StageUI/ScenarioPhotoPlayer") as GameObject);
                GameObject objRoot = GameObject.Find("UI Root");
                objTemp.transform.parent = objRoot.transform;
                objTemp.transform.localScale = new Vector3(1f, 1f, 1f);
                objTemp.transform.localPosition = Vector3.zero;

                ScenarioPhotoPlayer.GetClass().SetStageData(m_storyData);
                ScenarioPhotoPlayer.GetClass().PlayPhoto();
            }

            // 소셜 정보로 파일 보내야 합니다. POST 
            if (response["isPostSend"].AsInt == 1)
                SendSocialPacket();
            else
                RunDestory();

            // 코차바 로그
            Dictionary<string, object> eData = new Dictionary<string, object>();
            // This can run after RunDestory has been called, but Unity's Destroy is deferred to
            // the end of the frame, so m_storyData is still readable. Every counter is fixed at
            // zero, and only the story ID in Content changes between stories.
            eData.Clear();
            eData.Add("LogNo", "30117"); 
            eData.Add("UseCoin", 0);
            eData.Add("GainCoin", 0);
            eData.Add("GainpCoin", 0);
            eData.Add("UseGem", 0);
            eData.Add("GainGem", 0);
            eData.Add("GainpGem", 0);
            eData.Add("UseVitamin", "0");
            eData.Add("GainVitamin", 0);
            eData.Add("GainpVitamin", 0);
            eData.Add("GainTiara", 0);
            eData.Add("GainpTiara", 0);
            eData.Add("UseTiara", 0);
            eData.Add("GainTicket", 0);
            eData.Add("UseTicket", 0);
            eData.Add("BeforeHair", string.Empty);
            eData.Add("BeforeEye", string.Empty);
            eData.Add("BeforeBody", string.Empty);
            eData.Add("BeforeShoulder", string.Empty);
            eData.Add("MailSender", string.Empty);
            eData.Add("MailMessage", string.Empty);
            eData.Add("Content", m_storyData.ID);
            eData.Add("Product_ID", string.Empty);
            eData.Add("Result", 0);
            eData.Add("ETC", string.Empty);
            KochavaManager.Instance.SendEvent("Story Complete", eData);
        }
    }
    //---------------------------------------------------------
    // 소셜 리워드 받기  
    //---------------------------------------------------------
    void SendSocialPacket() {
        // Sent only when the reward reply sets isPostSend to 1. It carries the session key and the
        // SDK manager's social ID.
        ModelManager mm = ModelManager.Instance;

        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(mm.GetSessionKey(), "session_key");
        req.JsonInsertString(ObnenixSDKManager.Instance.ObnenixID, "social_id");
        req.DoneFun = RecvSocialPacket;

        req.m_nCmd = Cmds.SOCIAL;
        VirtualServer.Instance.PushPacket(req);
    }
    //---------------------------------------------------------
    // 소셜 리워드 수신  
    //---------------------------------------------------------
    void RecvSocialPacket(SimpleJSON.JSONNode response, Errors error) {
        // On success, it shows a toast, loads the gift post list into the mail manager, and in the
        // world scenes refreshes the new-mail mark if that menu exists. The cut closes whether or
        // not the request succeeded.
        if (error == Errors.NONE) {
            DefaultToast.Instance.Init(Extern.GetMsg("STORY_KEYWORD_0052"), 3f, 0, 0);
            OperaterMailManager.Instance.Init(response["gift"]["post_list"].AsArray);
            if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD) {
                if (WorldMenuUI.IsCreatedInstance())
                    WorldMenuUI.Instance.CheckNewMail();
            }
        }

        RunDestory();
    }
    //---------------------------------------------------------
    // 다음 스탭 시작 
    //---------------------------------------------------------
    void NextScriptStep() {
        m_nNowScriptStep++;

        if ( m_dicScenarioScripts.ContainsKey ( m_nNowScriptStep ) == true ) {            
            this.ShowStory(m_dicScenarioScripts[m_nNowScriptStep]);            
            if (m_nNowScriptStep > 1)
                this.ShowTextBox();
        } else {
            StartCoroutine(SetNowEventCutStep(EVENT_CUT_STEP.END));
        }
    }
    //---------------------------------------------------------
    // 스토리스크립트 셋팅 
    //---------------------------------------------------------
    void ShowStory(StoryScript storyScript) {
        // Unless the outgoing line is marked Stay, its speaker is hidden and that side is marked
        // empty before the new line is applied. Pos 0 is the left side; any other value means
        // right.
        if ( m_nowStoryScript != null && m_nowStoryScript.Stay == false ) { 
            if (m_nowStoryScript.Pos == 0) {
                ShowFriend(m_nowStoryScript.CharID, false, true);
                m_nowLeftCharID = GuestItems.None;
            }else {
                ShowFriend(m_nowStoryScript.CharID, false, false);
                m_nowRightCharID = GuestItems.None;
            }
        }
        m_nowStoryScript = storyScript;

        // The background texture is reloaded only when its name differs from the new line's
        // Background, so consecutive lines on one background reuse the loaded texture.
        if ( m_textureStroyBg.mainTexture != null ) { 
            if ( m_textureStroyBg.mainTexture.name.Equals ( m_nowStoryScript.Background ) == false )
                m_textureStroyBg.mainTexture = MyAssetBundle.LoadTexture("secnario", m_nowStoryScript.Background);
        } else
            m_textureStroyBg.mainTexture = MyAssetBundle.LoadTexture("secnario", m_nowStoryScript.Background);

        if ( m_nowStoryScript.Pos == 0 ) {
            // A speaker already on this side is left as is. ShowFriend reads m_nowStoryScript,
            // which is why it is assigned above before this call.
            if ( m_nowLeftCharID != storyScript.CharID )
                this.ShowFriend(storyScript.CharID, true, true);
        } else {
            if ( m_nowRightCharID != storyScript.CharID )
                this.ShowFriend(storyScript.CharID, true, false);
        }
    }    
    //---------------------------------------------------------
    // 프랜드 보이기 또는 숨기기  
    //---------------------------------------------------------
    void ShowFriend ( GuestItems id, bool bShow, bool bLeft) {
        // Showing a character first hides whoever else holds that side. That nested hide does not
        // change the side's tracked ID, which is overwritten at the end. Hiding GuestItems.None
        // does nothing because None has no prefab entry.
        if (bShow == true) {
            if ( bLeft == true ) { 
                if (m_nowLeftCharID != id)
                    this.ShowFriend(m_nowLeftCharID, false, true);
            } else {
                if (m_nowRightCharID != id)
                    this.ShowFriend(m_nowRightCharID, false, false);
            }
        }


        // C_9000 is drawn by the shared Norma object under the UI root, not by a prefab from
        // m_dicFriends.
        if ( id == GuestItems.C_9000 ) {
            if (bShow == true) {
                DIR eDir = DIR.NONE;
                Vector3 v3 = Vector3.zero;
                if (bLeft == true) {
                    eDir = DIR.LEFT;
                    v3 = m_panelCharPosLeft.transform.localPosition;                    
                    // Placed 135 units above the chosen side's slot. Both sides use the left
                    // panel's sorting order.
                    v3.y += 135f;
                } else {
                    eDir = DIR.RIGHT;
                    v3 = m_panelCharPosRight.transform.localPosition;                    
                    v3.y += 135f;
                }

                GameObject objParent = GameObject.Find("UI Root");
                GameExtern.Instance.m_Norma.ShowNorma(v3, eDir, m_panelCharPosLeft.sortingOrder + 0, objParent.transform);

                NORMA_MOTION eMotion = NORMA_MOTION.NONE;

                // Face types without a case here leave the motion at NONE.
                switch (m_nowStoryScript.GuestFaceType) {
                    case GuestFaceTypes.idle:
                        eMotion = NORMA_MOTION.IDLE;
                        break;
                    case GuestFaceTypes.pokerface:
                        eMotion = NORMA_MOTION.POKERFACE;
                        break;
                    case GuestFaceTypes.star2:
                        eMotion = NORMA_MOTION.STAR_2;
                        break;
                    case GuestFaceTypes.angry:
                        eMotion = NORMA_MOTION.ANGRY;
                        break;
                    case GuestFaceTypes.cry:
                        eMotion = NORMA_MOTION.CRY;
                        break;
                    case GuestFaceTypes.surprised:
                        eMotion = NORMA_MOTION.SURSPISE;
                        break;
                }
                GameExtern.Instance.m_Norma.SetNormaMotion(eMotion, true);
            } else
                GameExtern.Instance.m_Norma.HideNorma();
        } else { 
            // 데이터 없으면 걍 리턴해버리기             
            if (m_dicFriends.ContainsKey(id) == false)
                return;

            // IDs without a prefab have already returned above, so the side's tracked ID is never
            // set for them.
            if (bShow == true) { 
                Transform tranTemp = null;
                if (bLeft == true) { 
                    tranTemp = m_panelCharPosLeft.transform;
                } else {
                    tranTemp = m_panelCharPosRight.transform;
                }

                // The same instance is reparented whenever it moves to a side, so a character
                // switching sides is moved, not duplicated.
                m_dicFriends[id].transform.parent = tranTemp;
                m_dicFriends[id].transform.localPosition = Vector3.zero;
                // 좌 우 로테이션 기본값인건 오른쪽 방향 이다 
                if (bLeft == false)
                    m_dicFriends[id].transform.localRotation = Quaternion.identity;
                else
                    m_dicFriends[id].transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
                m_dicFriends[id].transform.localScale = new Vector3(1f, 1f, 1f);

                m_dicFriends[id].gameObject.SetActive(true);
                // Plays the line's GuestFaceID as a looping animation on track 0.
                m_dicFriends[id].state.SetAnimation(0, m_nowStoryScript.GuestFaceID, true);
            } else
                m_dicFriends[id].gameObject.SetActive(false);
        }

        // Only a show records the occupant. After a hide, the caller must clear the side itself,
        // as ShowStory does by setting it to None.
        if ( bShow == true ) { 
            if (bLeft == true)
                m_nowLeftCharID = id;
            else
                m_nowRightCharID = id;
        }
    }
    //---------------------------------------------------------
    // 텍스트 박스 쇼  
    //---------------------------------------------------------
    void ShowTextBox() {
        // Enables the skip button, hides all four boxes, then starts exactly one. C_9000 uses the
        // Norma boxes and every other speaker the friend boxes; Pos 0 picks left and any other Pos
        // picks right. The name shown comes from the guest data for the speaker's ID.
        m_btnSkip.gameObject.SetActive(true);

        m_panelStep_1_Text.gameObject.SetActive(true);
        m_scenarioEventCutTextBoxFriendRight.gameObject.SetActive(false);
        m_scenarioEventCutTextBoxFriendLeft.gameObject.SetActive(false);
        m_scenarioEventCutTextBoxNormaRight.gameObject.SetActive(false);
        m_scenarioEventCutTextBoxNormaLeft.gameObject.SetActive(false);

        GuestStruct guestData = JsonParse.Instance.GetItemInfo(m_nowStoryScript.CharID);

        if (m_nowStoryScript.CharID == GuestItems.C_9000) { 
            if ( m_nowStoryScript.Pos == 0 ) { 
                m_scenarioEventCutTextBoxNormaLeft.PlayText(guestData.Name, m_nowStoryScript.Text);
                m_scenarioEventCutTextBoxNormaLeft.gameObject.SetActive(true);
            }
            else {
                m_scenarioEventCutTextBoxNormaRight.PlayText(guestData.Name, m_nowStoryScript.Text);                
                m_scenarioEventCutTextBoxNormaRight.gameObject.SetActive(true);
            }
        } else {
            if ( m_nowStoryScript.Pos == 0 ) { 
                m_scenarioEventCutTextBoxFriendLeft.PlayText(guestData.Name, m_nowStoryScript.Text);
                m_scenarioEventCutTextBoxFriendLeft.gameObject.SetActive(true);
            } else { 
                m_scenarioEventCutTextBoxFriendRight.PlayText(guestData.Name, m_nowStoryScript.Text);                
                m_scenarioEventCutTextBoxFriendRight.gameObject.SetActive(true);
            }
        }
    }


    //---------------------------------------------------------
    // 스킵버튼 
    //---------------------------------------------------------
    void OnBtnSkip() {
        Sound.Play(SND.SELECT_BT_SND, false);           // 선택 시 버튼 사운드

        // If END is already running, the same-step check drops this request.
        StartCoroutine(SetNowEventCutStep(EVENT_CUT_STEP.END));
    }
    //---------------------------------------------------------
    // 시작화면 터치 여부 
    //---------------------------------------------------------      
    void ActiveTouchStepStart(bool bActive) {
        m_btnTouch.gameObject.SetActive(bActive);
        m_labelTouch.gameObject.SetActive(bActive);
    }
    //---------------------------------------------------------
    // 시작화면 이후 터치시 스토리 출력까지 자동 전개   
    //---------------------------------------------------------
    void OnBtnTouch() {
        Sound.Play(SND.SELECT_BT_SND, false);           // 선택 시 버튼 사운드

        // The prompt is hidden before NORMAL starts so a second tap cannot reach the button. The
        // same-step check would drop a repeat anyway.
        ActiveTouchStepStart(false);
        StartCoroutine(SetNowEventCutStep(EVENT_CUT_STEP.NORMAL));
    }
}
