/*
 * Drives two rotating carousels of stage icons, one for normal stages and one for master stages,
 * laid out on an ellipse and scrolled by mouse or touch drags. InitCircleManager builds one stage
 * object per stage for each mode, turns them to the focus stage, then creates twelve CircleSlot
 * anchors 30 degrees apart; each slot takes the stage object whose angle equals its own. Each
 * frame, Update turns a short tap on a "Stage_" collider into a stage popup, or feeds drags to
 * ScrollCircle. ScrollCircle rotates 2 degrees per sample while the pointer is held, and a release
 * sets an inertia power that RotationStage spends over later frames. Stage objects and slots
 * always rotate by the same amounts, so their angles stay matched and m_ScrollAngle tracks the
 * total turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CircleManager : MonoBehaviour
{
    /// <summary>
    /// Twelve slots at the 30 degree interval cover the full 360 degrees.
    /// </summary>
    private const int MAX_POINT = 12;
    /// <summary>
    /// Half-axes of the ellipse used by GetSlotPos; GetScale uses RADIUS_Y * 2 (740) as the full
    /// height from bottom to top.
    /// </summary>
    private const int RADIUS_X = 715;
    private const int RADIUS_Y = 370;

    /// <summary>
    /// Set to 30 in InitCircleManager and used as the angle step between stage objects and between
    /// slots.
    /// </summary>
    private float m_Interval;
    private static CircleManager _instance = null;

    public int m_FoucsStage = 0;

    public GameObject m_NormalStageStarPrefab = null;
    public GameObject m_MasterStageStarPrefab = null;
    public GameObject m_OpenGoodsPrefab = null;
    public GameObject m_OpenEventPrefab = null;
    public GameObject m_Point = null;

    private Vector3 m_ClickPos;
    /// <summary>
    /// Time of the last drag sample taken in ScrollCircle; both modes share it for the 0.01 second
    /// throttle.
    /// </summary>
    private float preUpdateTime = 0f;

    public GameObject m_NormalStage = null;
    public GameObject m_MasterStage = null;
    #region Rotation Variable
    /// <summary>
    /// Each two-entry array below is indexed by casting GameMode.NORMAL or GameMode.MASTER to int.
    /// m_Power holds the inertia left in degrees, and m_ScrollAngle holds the degrees turned from
    /// stage 1, kept within 0..m_MaxAngle.
    /// </summary>
    private float[] m_Power = new float[2];
    private bool[] m_bLeftSpin = new bool[2] { false, false };
    private bool[] m_bRotation = new bool[2] { false, false };
    private int[] m_MaxSlot = new int[2];
    private int[] m_ScrollAngle = new int[2];
    private int[] m_MaxAngle = new int[2];
    #endregion

    #region View Variable
    /// <summary>
    /// Each slot list holds the twelve ellipse anchors for its mode; each object list holds one
    /// entry per stage, in stage order, so stage n is at index n - 1.
    /// </summary>
    private List<CircleSlot> m_NormalStageSlotList = new List<CircleSlot>();
    private List<NormalStageObj> m_NormalStageObjList = new List<NormalStageObj>();
    private List<CircleSlot> m_MasterStageSlotList = new List<CircleSlot>();
    public List<MasterStageObj> m_MasterStageObjList = new List<MasterStageObj>();
    /// <summary>
    /// Bottom point of the ellipse, (0, -RADIUS_Y); GetScale measures from it, so slots nearer the
    /// bottom are drawn larger.
    /// </summary>
    private Vector3[] m_ScalePoint = new Vector3[2];
    #endregion

    /// <summary>
    /// Keyed by normal stage number from 2 up; SetNormalData fills it with what that stage unlocks.
    /// </summary>
    public Dictionary<int, StageOpen> m_StageOpenDic = new Dictionary<int, StageOpen>();
    public Dictionary<int, string> m_PictureDic = new Dictionary<int, string>();
    public Dictionary<int, StageGiftBox> m_MasterGiftBox = new Dictionary<int, StageGiftBox>();

    #region Mouse Pos
    /// <summary>
    /// A start position of (0,0) means no press has been recorded yet, and ScrollCircle ignores
    /// drags until one is.
    /// </summary>
    private Vector3[] m_StartPos = new Vector3[2];
    private Vector3[] m_MovePos = new Vector3[2];
    private List<Vector3>[] m_MoveList = new List<Vector3>[2];
    #endregion

    public static CircleManager Instance
    {
        get
        {
            // Uses the Unity object bool test, so a destroyed instance also counts as missing and
            // leads to a new search or a new GameObject.
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(CircleManager)) as CircleManager;
                if (!_instance)
                {
                    GameObject obj = new GameObject("CircleManager");
                    _instance = obj.AddComponent(typeof(CircleManager)) as CircleManager;
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Unlike Instance, this never searches the scene or creates an object.
    /// </summary>
    public static bool IsCreatedInstance()
    {
        if (_instance == null)
            return false;

        return true;
    }
    private void Awake()
    {
        // Frees unused assets and forces a collection each time this scene object wakes.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        // ScrollCircle and MouseUp add to and read these lists, so they must exist before the
        // first Update.
        for (int i = 0; i < 2; ++i)
            m_MoveList[i] = new List<Vector3>();
    }

    private void OnDestroy()
    {
        // Clearing the static reference makes the next Instance access search again rather than
        // return the destroyed object.
        _instance = null;
        m_NormalStageStarPrefab = null;
        m_MasterStageStarPrefab = null;
        m_OpenGoodsPrefab = null;
        m_OpenEventPrefab = null;
    }

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Input is ignored while the mode is switching, while the pointer is over NGUI UI, or
        // while a popup is open.
        if (CycleStageManager.Instance.m_ModeChanging)
            return;
        if (UICamera.Raycast(Input.mousePosition))
            return;

        if (PopupUIManager.Instance.IsShowPopup())
            return;
        if (Input.GetMouseButtonDown(0))
        {
            // Used only to measure how far the pointer moved between press and release, in screen
            // positions at both ends.
            m_ClickPos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            Vector3 temp = Input.mousePosition;
            // The world point becomes a Vector2 (z dropped), and a zero-direction 2D raycast
            // returns the collider under that point.
            Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hitInfo = Physics2D.Raycast(pos, Vector2.zero);
            if (hitInfo.collider != null)
            {
                float dis = Vector3.Distance(m_ClickPos, temp);
                // A release within 20 screen pixels of the press counts as a tap; a longer move is
                // treated as a drag.
                if (dis <= 20f)
                {
                    if (hitInfo.collider.name.Contains("Stage_"))
                    {
                        ClickStage(hitInfo.collider.gameObject);
                        // Returning here skips ScrollCircle for this frame, so a tap on a stage
                        // does not also start inertia.
                        return;
                    }
                }
                
            }
        }
        
        // During the tutorial, taps on stages still work but the carousel cannot be scrolled.
        if (UITutorialManager.Instance.m_IsTutorial)
            return;

        ScrollCircle(GameExtern.Instance.m_GameMode);
        RotationStage(GameExtern.Instance.m_GameMode);
    }

    void ClickStage(GameObject obj)
    {
        // The tutorial manager can veto the tap by the collider's name.
        if (!UITutorialManager.Instance.IsButtonDown(obj.name))
            return;

        switch (GameExtern.Instance.m_GameMode)
        {
            case GameMode.NORMAL:
                // The stage number comes from the collider name, e.g. "Stage_7" gives 7; the stage
                // is stored even if it is not yet playable.
                GameExtern.Instance.NormalStage = Convert.ToInt32(obj.name.Replace("Stage_", string.Empty));
                // Only stages up to the highest playable normal stage open the start popup;
                // spinning stops so the list holds still under it.
                if (ModelManager.Instance.GetStageModel().GetNormalTryStage() >= GameExtern.Instance.NormalStage)
                {
                    StartPopup.Instance.Init();
                    StopRotation(GameExtern.Instance.m_GameMode);

                    if (GameExtern.Instance.AreaItem == AreaItems.A_0003)
                        m_NormalStageObjList[GameExtern.Instance.NormalStage - 1].DeletePointHand();
                }
                break;
            case GameMode.MASTER:
                Dictionary<int, bool> tryStage = ModelManager.Instance.GetStageModel().GetMasterTryStage();
                GameExtern.Instance.MasterStage = Convert.ToInt32(obj.name.Replace("Stage_", string.Empty));
                // Master stages are gated per stage by the try-stage dictionary rather than by a
                // single highest stage.
                if (tryStage[GameExtern.Instance.MasterStage])
                {
                    StartPopup.Instance.Init();
                    StopRotation(GameExtern.Instance.m_GameMode);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The steps run in a required order: the stage objects must exist before the slots are built,
    /// because each CircleSlot constructor finds its child through GetObject.
    /// </summary>
    public void InitCircleManager(int normal_max_stage, int normal_cur_stage, int normal_focus_stage, int master_max_stage, int master_cur_stage, int master_focus_stage)
    {
        m_NormalStage = GameObject.Find("NormalStage");
        m_MasterStage = GameObject.Find("MasterStage");
        m_Point = GameObject.Find("UI Root");

        m_MaxSlot[(int)GameMode.NORMAL] = normal_max_stage;
        m_MaxSlot[(int)GameMode.MASTER] = master_max_stage;
        m_Interval = 30;
        m_FoucsStage = normal_focus_stage;

        // The scroll limit is one interval per stage, e.g. 20 stages gives 600 degrees.
        m_MaxAngle[(int)GameMode.NORMAL] = (int)(normal_max_stage * m_Interval);
        m_MaxAngle[(int)GameMode.MASTER] = (int)(master_max_stage * m_Interval);

        // Friend pictures, unlock data and master gift boxes are filled in before the stage
        // objects are created.
        SetFriendMapInfo();
        SetNormalData(m_MaxSlot[(int)GameMode.NORMAL]);
        SetMasterData(m_MaxSlot[(int)GameMode.MASTER]);

        LoadSlotNormalStageObject(normal_cur_stage, GameMode.NORMAL);
        LoadSlotMasterStageObject(master_cur_stage, GameMode.MASTER);

        // The carousel is turned to the focus stage before any slot exists, so only stage objects
        // turn here; the slots built next then find the stage objects at their rotated angles.
        InitRotationForNormalStage(normal_focus_stage);
        InitRotationForMasterStage(master_focus_stage);

        InitNormalStageCycle();
        InitMasterStageCycle();

        UserMoneyUI.Instance.Init();

        // Only one entry flow runs: the upgrade shop flag first, then a grade level-up popup, and
        // only if neither applies, the quest trigger or cheer-up path.
        if (GameExtern.Instance.m_IsUpgradeShop == true)
        {
            GameExtern.Instance.m_IsUpgradeShop = false;
            UpgradePopup.Instance.Init(0, false, 1);
        }
        else
        {
            if (CheckLevelUpShop() == false)
                CheckShareAndQuestPopup();
        }
        CycleStageManager.Instance.CurrentGameMode();
        
        // StageMenuUI setup and the achievement checks are delayed 0.1 seconds by name through
        // Invoke.
        Invoke("DelayStageMenuUI", 0.1f);
    }
    private void DelayStageMenuUI()
    {
        StageMenuUI.Instance.Init();
        CheckGoogleAchievements();
    }
    private void CheckGoogleAchievements()
    {
        // The area achievement is unlocked once the star total reaches a sales group with grade 1
        // or higher.
        int grade = 0;
        int star = ModelManager.Instance.GetStageModel().GetAreaStars(GameExtern.Instance.AreaItem);
        AreaAutoSales sales = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).GetSalesGroup(star);
        if(sales != null)
            grade = sales.Grade;

        if (grade >= 1)
            GooglePlayManager.Instance.Achievements(GameExtern.Instance.AreaItem); 

        //max_normal_stage
        int normal = 0;
        int max_normal_stage = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
        // The mode achievements need at least one star on the last stage of that mode in the
        // current area.
        normal = ModelManager.Instance.GetStageModel().GetNormalStage(max_normal_stage).STAR;
        if(normal >= 1)
            GooglePlayManager.Instance.Achievements(GameExtern.Instance.AreaItem, GameMode.NORMAL);
        
        //max_master_stage
        int master = 0;
        int max_master_stage = JsonParse.Instance.GetMasterStageCount(GameExtern.Instance.AreaItem);
        master = ModelManager.Instance.GetStageModel().GetMasterStage(max_master_stage).STAR;
        if (master >= 1)
            GooglePlayManager.Instance.Achievements(GameExtern.Instance.AreaItem, GameMode.MASTER);
    }

    public void CheckShareAndQuestPopup()
    {
        SendTriggerPacket();
    }

    private bool CheckFacebookShare()
    {
        if (GameExtern.Instance.IsMasterMode)
            return false;

        if (Extern.m_OldScene != SCENE.GAME)
            return false;

        if (FacebookSDKManager.Instance.Login == false)
            return false;

        int max_normal_stage = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
        int show_stage = 0;
        if (m_FoucsStage >= max_normal_stage)
        {
            int star = ModelManager.Instance.GetStageModel().GetNormalStage(m_FoucsStage).STAR;
            if (star != 0)
                show_stage = max_normal_stage;
        }
        else
        {
            show_stage = m_FoucsStage - 1;
        }

        string key = GameExtern.Instance.AreaItem.ToString() + "_" + show_stage;
        if (Config.Instance.IsDoneShare(key))
            return false;

        if (JsonParse.Instance.IsShowFacebookShare(GameExtern.Instance.AreaItem, show_stage) == true)
        {
            string stage_key = GameExtern.Instance.AreaItem.ToString() + "_" + show_stage;
            FacebookSharePopup.Instance.Init(stage_key);
            return true;
        }
        return false;
    }
    
    private bool CheckLevelUpShop()
    {
        // The level-up popup is only considered when returning from the game scene.
        if (Extern.m_OldScene != SCENE.GAME)
            return false;

        int grade = 0;
        int star = ModelManager.Instance.GetStageModel().GetAreaStars(GameExtern.Instance.AreaItem);
        AreaAutoSales sales = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).GetSalesGroup(star);
        if (sales != null)
            grade = sales.Grade;

        // Storing the new grade makes each grade raise the popup only once.
        if (Extern.m_OldGrade < grade)
        {
            Extern.m_OldGrade = grade;
            LevelUpPopup.Instance.Init(false);
            return true;

        }
        return false;
    }

    private void LoadSlotNormalStageObject(int cur_stage, GameMode mode)
    {
        // These four shared prefabs are loaded here and released in OnDestroy.
        m_NormalStageStarPrefab = Resources.Load("Prefabs/CircleStage/NormalStageStar") as GameObject;
        m_MasterStageStarPrefab = Resources.Load("Prefabs/CircleStage/MasterStageStar") as GameObject;
        m_OpenGoodsPrefab = Resources.Load("Prefabs/CircleStage/OpenGoods") as GameObject;
        m_OpenEventPrefab = Resources.Load("Prefabs/CircleStage/GB_0001") as GameObject;
        GameObject prefab = Resources.Load("Prefabs/CircleStage/NormalStage") as GameObject;
        for (int i = 0; i < m_MaxSlot[(int)mode]; ++i)
        {
            GameObject obj = Instantiate(prefab) as GameObject;
            // New stage objects are parked far above the view until a slot adopts them.
            obj.transform.position = new Vector3(0, 2000f, 0);

            NormalStageObj normalStageObj = obj.AddComponent<NormalStageObj>();
            // Stage i starts at 180 + 30*i degrees, so stage 1 (i = 0) sits at 180, the bottom
            // front point of the ellipse, and stage 3 sits at 240.
            float angle = 180f + (m_Interval * i);
            normalStageObj.InitNormalStageObj(i, angle, cur_stage);
            m_NormalStageObjList.Add(normalStageObj);
        }
    }
    private void LoadSlotMasterStageObject(int cur_stage, GameMode mode)
    {
        GameObject prefab = Resources.Load("Prefabs/CircleStage/MasterStageIcon") as GameObject;
        for (int i = 0; i < m_MaxSlot[(int)mode]; ++i)
        {
            GameObject obj = Instantiate(prefab) as GameObject;
            obj.transform.position = new Vector3(0f, 2000f, 0);

            MasterStageObj normalStageObj = obj.AddComponent<MasterStageObj>();
            float angle = 180f + (m_Interval * i);
            normalStageObj.InitMasterStageObj(i, angle, cur_stage);
            m_MasterStageObjList.Add(normalStageObj);
        }
    }

    private void InitRotationForNormalStage(int cur_stage)
    {
        m_ScrollAngle[(int)GameMode.NORMAL] = 0;
        // Focus stage 1 needs no turn, and the scroll angle stays 0.
        if (cur_stage == 1)
        {
            return;
        }

        // Each earlier stage adds one interval, e.g. focus stage 4 turns everything left by 90
        // degrees, which brings stage 4 from 270 to 180.
        int angle = (cur_stage - 1) * 30;
        for (int i = 0; i < m_NormalStageObjList.Count; ++i)
        {
            m_NormalStageObjList[i].Rotation(angle, true);
        }

        // When called from InitCircleManager, the slot list is still empty here, because the
        // cycles are built afterward.
        for (int i = 0; i < m_NormalStageSlotList.Count; ++i)
        {
            m_NormalStageSlotList[i].Rotation(angle, true);
            m_NormalStageSlotList[i].SetPos(GetSlotPos(m_NormalStageSlotList[i].m_Angle));
            m_NormalStageSlotList[i].SetScale(GetScale(m_NormalStageSlotList[i].m_Obj.transform.position.y, GameMode.NORMAL));
        }

        // Records the initial turn so RotationStage and DircetRotation stop at 0 and m_MaxAngle
        // relative to stage 1.
        m_ScrollAngle[(int)GameMode.NORMAL] += angle;
    }
    private void InitRotationForMasterStage(int cur_stage)
    {
        m_ScrollAngle[(int)GameMode.MASTER] = 0;
        if (cur_stage == 1)
        {
            return;
        }

        int angle = (cur_stage - 1) * 30;
        for (int i = 0; i < m_MasterStageObjList.Count; ++i)
        {
            m_MasterStageObjList[i].Rotation(angle, true);
        }

        for (int i = 0; i < m_MasterStageSlotList.Count; ++i)
        {
            m_MasterStageSlotList[i].Rotation(angle, true);
            m_MasterStageSlotList[i].SetPos(GetSlotPos(m_MasterStageSlotList[i].m_Angle));
            m_MasterStageSlotList[i].SetScale(GetScale(m_MasterStageSlotList[i].m_Obj.transform.position.y, GameMode.MASTER));
        }

        m_ScrollAngle[(int)GameMode.MASTER] += angle;
    }

    /// <summary>
    /// Builds twelve slots for normal mode on angles 0, 30, ..., 330; each slot adopts a stage
    /// object at a matching angle and becomes a child of the NormalStage object.
    /// </summary>
    public void InitNormalStageCycle()
    {
        GameObject prefab = Resources.Load("Prefabs/CircleStage/CircleSlot") as GameObject;
        m_ScalePoint[(int)GameMode.NORMAL] = new Vector3(0, -RADIUS_Y, 0);

        for (int i = 0; i < MAX_POINT; ++i)
        {
            float angle = m_Interval * i;
            CircleSlot node = new CircleSlot(i, angle, prefab, GetSlotPos(angle), GameMode.NORMAL);
            node.SetScale(GetScale(node.m_Obj.transform.position.y, GameMode.NORMAL));
            node.m_Obj.transform.parent = m_NormalStage.transform;
            m_NormalStageSlotList.Add(node);
        }
    }

    public void InitMasterStageCycle()
    {
        GameObject prefab = Resources.Load("Prefabs/CircleStage/CircleSlot") as GameObject;
        // The master carousel shares the same ellipse and bottom scale point as the normal one.
        m_ScalePoint[(int)GameMode.MASTER] = new Vector3(0, -RADIUS_Y, 0);

        for (int i = 0; i < MAX_POINT; ++i)
        {
            float angle = m_Interval * i;
            CircleSlot node = new CircleSlot(i, angle, prefab, GetSlotPos(angle), GameMode.MASTER);
            node.SetScale(GetScale(node.m_Obj.transform.position.y, GameMode.MASTER));
            node.m_Obj.transform.parent = m_MasterStage.transform;
            m_MasterStageSlotList.Add(node);
        }
    }

    /// <summary>
    /// Matches by exact float equality, so it finds a stage only while that stage and the slot have
    /// been turned by identical amounts; it returns null when no stage is at that angle.
    /// </summary>
    public GameObject GetObject(float angle, GameMode mode)
    {
        GameObject obj = null;
        switch (mode)
        {
            case GameMode.NORMAL:
                for (int i = 0; i < m_NormalStageObjList.Count; ++i)
                {
                    if (m_NormalStageObjList[i].m_Angle == angle)
                    {
                        obj = m_NormalStageObjList[i].gameObject;
                        break;
                    }
                }
                break;
            case GameMode.MASTER:
                for (int i = 0; i < m_MasterStageObjList.Count; ++i)
                {
                    if (m_MasterStageObjList[i].m_Angle == angle)
                    {
                        obj = m_MasterStageObjList[i].gameObject;
                        break;
                    }
                }
                break;
        }

        return obj;
    }

    /// <summary>
    /// Adds 90 degrees so angle 0 lands at the top (0, 370) and 180 at the bottom (0, -370); angle
    /// 90 gives (-715, 0). Depth is fixed at -350.
    /// </summary>
    private Vector3 GetSlotPos(float angle)
    {
        Vector3 pos = Vector3.zero;
        double tmpAngle = Math.PI * (angle + 90) / 180;
        pos.x = (float)(RADIUS_X * Math.Cos(tmpAngle));
        pos.y = (float)(RADIUS_Y * Math.Sin(tmpAngle));
        pos.z = -350f;

        return pos;
    }

    /// <summary>
    /// Scale falls linearly with height: the bottom (y = -370) gives 1, the middle (y = 0) gives
    /// 0.65, and the top (y = 370) gives 0.3.
    /// </summary>
    private Vector3 GetScale(float y, GameMode mode)
    {
        float d = Vector2.Distance(m_ScalePoint[(int)mode], new Vector2(0, y));
        float ratio = d / (RADIUS_Y * 2);

        float scale = 1f - (0.7f * ratio);
        if (scale >= 1f)
            scale = 1f;

        return new Vector3(scale, scale, 1);
    }

    /// <summary>
    /// Arms inertia for RotationStage; left is the drag-left direction, which lowers slot angles
    /// and raises m_ScrollAngle.
    /// </summary>
    private void SetPower(int power, bool left, GameMode mode)
    {
        m_bRotation[(int)mode] = true;
        m_Power[(int)mode] = power;
        m_bLeftSpin[(int)mode] = left;
    }

    private void StopRotation(GameMode mode)
    {
        m_bRotation[(int)mode] = false;
        m_Power[(int)mode] = 0f;
    }

    /// <summary>
    /// Spends m_Power over frames: each frame turns power/30 whole degrees and removes that amount
    /// from the power. Starting at 150, steps of 5, 4, ..., 1 leave 29, for 121 degrees in total,
    /// and the next frame's step of 0 stops the spin.
    /// </summary>
    private void RotationStage(GameMode mode)
    {
        if (!m_bRotation[(int)mode])
            return;

        int angle = (int)(m_Power[(int)mode] / 30);
        if (m_bLeftSpin[(int)mode])
        {
            // The limit is checked before the step, so a turn can pass 0 or m_MaxAngle by less
            // than one step; at the limit the frame is skipped and the power is not spent.
            if (m_ScrollAngle[(int)mode] >= m_MaxAngle[(int)mode])
                return;
        }
        else
        {
            if (m_ScrollAngle[(int)mode] <= 0)
                return;
        }

        switch (mode)
        {
            case GameMode.NORMAL:
                for (int i = 0; i < m_NormalStageObjList.Count; ++i)
                {
                    m_NormalStageObjList[i].Rotation(angle, m_bLeftSpin[(int)mode]);
                }

                for (int i = 0; i < m_NormalStageSlotList.Count; ++i)
                {
                    m_NormalStageSlotList[i].Rotation(angle, m_bLeftSpin[(int)mode]);
                    m_NormalStageSlotList[i].SetPos(GetSlotPos(m_NormalStageSlotList[i].m_Angle));
                    m_NormalStageSlotList[i].SetScale(GetScale(m_NormalStageSlotList[i].m_Obj.transform.position.y, mode));
                }
                break;
            case GameMode.MASTER:
                for (int i = 0; i < m_MasterStageObjList.Count; ++i)
                {
                    m_MasterStageObjList[i].Rotation(angle, m_bLeftSpin[(int)mode]);
                }

                for (int i = 0; i < m_MasterStageSlotList.Count; ++i)
                {
                    m_MasterStageSlotList[i].Rotation(angle, m_bLeftSpin[(int)mode]);
                    m_MasterStageSlotList[i].SetPos(GetSlotPos(m_MasterStageSlotList[i].m_Angle));
                    m_MasterStageSlotList[i].SetScale(GetScale(m_MasterStageSlotList[i].m_Obj.transform.position.y, mode));
                }
                break;
        }

        if (m_bLeftSpin[(int)mode])
            m_ScrollAngle[(int)mode] += angle;
        else
            m_ScrollAngle[(int)mode] -= angle;

        m_Power[(int)mode] -= angle;

        if (angle <= 0)
            StopRotation(mode);
    }

    /// <summary>
    /// Drag-time rotation: turns 2 degrees per call in the given direction, with the same limits as
    /// RotationStage.
    /// </summary>
    private void DircetRotation(bool left, GameMode mode)
    {
        m_bLeftSpin[(int)mode] = left;

        if (m_bLeftSpin[(int)mode])
        {
            if (m_ScrollAngle[(int)mode] >= m_MaxAngle[(int)mode])
                return;
        }
        else
        {
            if (m_ScrollAngle[(int)mode] <= 0)
                return;
        }



        switch (mode)
        {
            case GameMode.NORMAL:
                for (int i = 0; i < m_NormalStageObjList.Count; ++i)
                {
                    m_NormalStageObjList[i].Rotation(2f, m_bLeftSpin[(int)mode]);
                }

                for (int i = 0; i < m_NormalStageSlotList.Count; ++i)
                {
                    m_NormalStageSlotList[i].Rotation(2f, m_bLeftSpin[(int)mode]);
                    m_NormalStageSlotList[i].SetPos(GetSlotPos(m_NormalStageSlotList[i].m_Angle));
                    m_NormalStageSlotList[i].SetScale(GetScale(m_NormalStageSlotList[i].m_Obj.transform.position.y, mode));
                }
                break;
            case GameMode.MASTER:
                for (int i = 0; i < m_MasterStageObjList.Count; ++i)
                {
                    m_MasterStageObjList[i].Rotation(2f, m_bLeftSpin[(int)mode]);
                }

                for (int i = 0; i < m_MasterStageSlotList.Count; ++i)
                {
                    m_MasterStageSlotList[i].Rotation(2f, m_bLeftSpin[(int)mode]);
                    m_MasterStageSlotList[i].SetPos(GetSlotPos(m_MasterStageSlotList[i].m_Angle));
                    m_MasterStageSlotList[i].SetScale(GetScale(m_MasterStageSlotList[i].m_Obj.transform.position.y, mode));
                }
                break;
        }

        if (m_bLeftSpin[(int)mode])
            m_ScrollAngle[(int)mode] += 2;
        else
            m_ScrollAngle[(int)mode] -= 2;
    }

    /// <summary>
    /// For each normal stage from 2 on, records the first unlock found, in priority order: stuff
    /// first, then guest, then a non-None event; a stage with none of these gets no entry.
    /// </summary>
    private void SetNormalData(int max_stage)
    {
        for (int i = 2; i <= max_stage; ++i)
        {
            if (JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, i).OpenStuff.Count > 0)
            {
                // Existing keys are kept, so repeated calls don't overwrite or throw.
                if (!m_StageOpenDic.ContainsKey(i))
                    m_StageOpenDic.Add(i, new StageOpen(STAGE_OPEN_TYPE.STUFF, JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, i).OpenStuff[0].ToString()));
            }
            else if (JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, i).OpenGuest.Count > 0)
            {
                if (!m_StageOpenDic.ContainsKey(i))
                    m_StageOpenDic.Add(i, new StageOpen(STAGE_OPEN_TYPE.CUSTOMER, JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, i).OpenGuest[0].ToString()));
            }
            else if (JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, i).EventType != GuestItems.None)
            {
                if (!m_StageOpenDic.ContainsKey(i))
                    m_StageOpenDic.Add(i, new StageOpen(STAGE_OPEN_TYPE.EVENT, JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, i).EventType.ToString()));
            }
            else
            {
                //NOTHING
            }
        }
    }

    private void SetMasterData(int max_stage)
    {
        // Each master stage from 1 up gets its gift box event type from the stage settings.
        for (int i = 1; i <= max_stage; ++i)
        {
            if(!m_MasterGiftBox.ContainsKey(i))
                m_MasterGiftBox.Add(i, JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, i).EventType);
        }
    }

    private void SetFriendMapInfo()
    {
        // Friend photos are shown only for a logged-in Obnenix user with friend data loaded.
        if (ObnenixSDKManager.Instance.Login == false)
            return;

        if (GameExtern.Instance.m_ObnenixFriend == null)
            return;

        // The friend map is keyed by stage number, with the friends shown at that stage as values.
        Dictionary<int, List<ObnenixFriend>> friendDic = GameExtern.Instance.m_ObnenixFriend.GetFriendMap(GameExtern.Instance.AreaItem);
        List<string> idList = new List<string>();

        foreach (KeyValuePair<int, List<ObnenixFriend>> obj in friendDic)
        {
            if (obj.Value.Count < 1)
                continue;

            // Prefers the entry marked as the player (ME true); otherwise it takes the first
            // friend listed for that stage.
            ObnenixFriend friend = obj.Value.Find(f => { bool me = true; return f.ME == me; });
            if (friend == null)
                friend = obj.Value[0];

            // Each friend ID is used for at most one stage, the first one seen while walking the
            // map, and each stage gets at most one picture.
            if (!m_PictureDic.ContainsKey(obj.Key) && !idList.Contains(friend.ObnenixID))
            {
                m_PictureDic.Add(obj.Key, friend.PictureUrl);
                idList.Add(friend.ObnenixID);
            }
        }
    }

    /// <summary>
    /// A press cancels any inertia and records the start; a release hands off to MouseUp; while the
    /// pointer is held, samples taken at most every 0.01 seconds drive DircetRotation.
    /// </summary>
    private void ScrollCircle(GameMode mode)
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_bRotation[(int)mode] = false;
            m_MovePos[(int)mode] = m_StartPos[(int)mode] = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            MouseUp(mode);
            return;
        }

        // Before the first press the start is (0,0), so held-button frames do nothing.
        if (m_StartPos[(int)mode].x == 0 && m_StartPos[(int)mode].y == 0)
            return;

        if (Input.GetMouseButton(0))
        {
            if (Time.time - preUpdateTime < 0.01f)
                return;

            preUpdateTime = Time.time;

            m_MovePos[(int)mode] = Input.mousePosition;
            m_MoveList[(int)mode].Add(m_MovePos[(int)mode]);
            // The direction comes from the total offset from the press point, not the last sample,
            // so holding 6 or more pixels to one side keeps turning 2 degrees per sample.
            int x = (int)(m_MovePos[(int)mode].x - m_StartPos[(int)mode].x);
            if (Math.Abs(x) > 5)
            {
                if (x < 0)
                    DircetRotation(true, GameExtern.Instance.m_GameMode);
                else if (x > 0)
                    DircetRotation(false, GameExtern.Instance.m_GameMode);
            }
        }
    }

    private void MouseUp(GameMode mode)
    {
        // With fewer than two samples there is no flick speed, so any spin is stopped.
        if (m_MoveList[(int)mode].Count <= 1)
        {
            StopRotation(mode);
        }
        else
        {
            Vector3 pos1 = m_MoveList[(int)mode][m_MoveList[(int)mode].Count - 1];
            Vector3 pos2 = m_MoveList[(int)mode][m_MoveList[(int)mode].Count - 2];

            // Flick speed is the x change between the last two samples: a gap of 8 pixels gives
            // 120 power, and any gap of 10 or more pixels is capped at 150.
            float dir = pos1.x - pos2.x;
            int x = (int)Mathf.Abs(dir);
            int move = (int)(x * 15f);

            if (move >= 150)
                move = 150;

            if (dir < 0)
                SetPower(move, true, mode);
            else
                SetPower(move, false, mode);

            // The samples are cleared so the next drag measures only its own movement.
            m_MoveList[(int)mode].Clear();
        }
    }

    public void ShowStageHand()
    {
        // Only area A_0003 uses the pointing hand, placed on the currently selected normal stage.
        if (GameExtern.Instance.AreaItem == AreaItems.A_0003)
            m_NormalStageObjList[GameExtern.Instance.NormalStage - 1].ShowPointHand();
    }

    public void SendTriggerPacket()
    {
        string strTriggerJson = ModelManager.Instance.GetGuestQuestManager().GetTriggerString();
        // With no pending quest triggers no request is sent, and the cheer-up check runs at once.
        if (strTriggerJson.Length == 0)
        {
            CheckCheerUpPopup();
            return;
        }

        // The request is a new GameObject carrying the session key and trigger JSON;
        // RecvTriggerPacket receives the reply.
        Request req = new GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        req.JsonInsertString(strTriggerJson, "trigger");
        req.DoneFun = RecvTriggerPacket;
        req.m_nCmd = Cmds.QUEST_TRIGGER;
        VirtualServer.Instance.PushPacket(req);
    }

    void RecvTriggerPacket(SimpleJSON.JSONNode response, Errors error)
    {
        // A failed reply falls back to the cheer-up check, so the player still gets that popup.
        if (error != Errors.STATUS_OK)
        {
            CheckCheerUpPopup();
            return;
        }

        List<GuestQuestItems> successList = new List<GuestQuestItems>();
        for (int i = 0; i < response["quest"].Count; ++i)
        {
            // Each returned quest id is parsed as a GuestQuestItems member name; Enum.Parse throws
            // on a name that isn't a member.
            GuestQuestItems item = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value);
            successList.Add(item);
        }
        
        QuestPopupManager.Instance.InitQuestManager(successList, GuestQuestStatus.NotEnought, false);
    }

    public void CheckCheerUpPopup()
    {
        // The cheer-up shop only opens when a special promotion exists.
        if (GameExtern.Instance.SpecialPromotion != null)
            CheerUpShopPopup.Instance.Init();
    }
}

/// <summary>
/// One anchor point on the ellipse. It shows the stage object whose angle matches its own while it
/// is away from the top, and hands that object off as it passes the top.
/// </summary>
public class CircleSlot
{
    /// <summary>
    /// Width of the hand-off zone on each side of angle 0: children are dropped and picked up only
    /// outside the range 30 to 330.
    /// </summary>
    private const int ANGLE_GAP = 30;

    public GameObject m_Obj;
    public GameObject m_Child;
    public float m_Angle;
    public int m_Idx;
    public float m_TotalAngle;
    private GameMode m_Mode = GameMode.NONE;

    public CircleSlot(int idx, float angle, GameObject prefab, Vector3 pos, GameMode mode)
    {
        m_Mode = mode;
        m_Idx = idx;
        m_Angle = angle;
        m_Obj = GameObject.Instantiate(prefab) as GameObject;
        m_Obj.name = "CircelSlot_" + idx;
        SetPos(pos);

        // A slot created at the top (angle 0) starts empty; any other angle tries to adopt a stage
        // right away.
        if (m_Angle == 0 || m_Angle == 360)
        {
        }
        else
            AddChild(m_Angle);
    }

    private void AddChild(float angle)
    {
        // A slot keeps its current child until RemoveChild clears it.
        if (m_Child != null)
            return;

        m_Child = CircleManager.Instance.GetObject(angle, m_Mode);
        if (m_Child != null)
        {
            m_Child.transform.parent = m_Obj.transform;
            // The adopted stage is placed 20 units above the slot at unit local scale, so the
            // slot's scale sizes it.
            m_Child.transform.localPosition = new Vector3(0, 20, 0);
            m_Child.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    private void RemoveChild()
    {
        if (m_Child != null)
        {
            // A released stage goes back under the UI Root object found in InitCircleManager, at
            // its origin.
            m_Child.transform.parent = CircleManager.Instance.m_Point.transform;
            m_Child.transform.localPosition = new Vector3(0, 0, 0);
            m_Child.transform.localScale = new Vector3(1, 1, 1);

            m_Child = null;
        }
    }

    public void SetPos(Vector3 pos)
    {
        m_Obj.transform.position = pos;
    }

    public void SetScale(Vector3 scale)
    {
        // A slot without a stage is shrunk to zero, so only filled slots are visible.
        if (m_Child)
        {
            m_Obj.transform.localScale = scale;
        }
        else
        {
            m_Obj.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Left lowers the angle and right raises it, wrapping into 0..360. Example left by 4 from 32:
    /// 28 drops the child; later, going from -2 wraps to 358, and once it falls below 330 the slot
    /// adopts a stage whose angle equals its own.
    /// </summary>
    public void Rotation(float angle, bool left)
    {
        if (left)
        {
            m_Angle -= angle;
            if (m_Angle < ANGLE_GAP)
                RemoveChild();
            if (m_Angle < 0)
                m_Angle += 360;

            if ((m_Angle < 330) && (m_Angle > ANGLE_GAP))
                AddChild(m_Angle);
        }
        else
        {
            m_Angle += angle;
            // Moving right, the child is dropped from 330 up, and the slot adopts again once it is
            // past 30 after wrapping.
            if (m_Angle >= 360 - ANGLE_GAP)
                RemoveChild();
            if (m_Angle >= 360)
                m_Angle -= 360;

            if ((m_Angle > ANGLE_GAP) && (m_Angle < 360 - ANGLE_GAP))
                AddChild(m_Angle);
        }
    }
}

/// <summary>
/// Records what opening a normal stage unlocks: the kind and the item, guest or event name as text.
/// </summary>
public class StageOpen
{
    public STAGE_OPEN_TYPE Type { get; set; }
    public string ID { get; set; }

    public StageOpen(STAGE_OPEN_TYPE type, string id)
    {
        Type = type;
        ID = id;
    }
}

/// <summary>
/// The order matches SetNormalData's priority: stuff, then customer, then event.
/// </summary>
public enum STAGE_OPEN_TYPE
{
	STUFF,
	CUSTOMER,
	EVENT
}
