/*
 * Runs a drink machine's Spine animation through START, PLAY, END and COMPLETE, and creates a
 * child table object at init. WAIT has no completion transition, so a cycle begins only when
 * ClickSoftDrink is called in WAIT or COMPLETE. When END finishes, one drink bowl is spawned if
 * m_bEmpty allows, and the motion moves to COMPLETE. The drink's "success" callback sets m_bEmpty
 * again and returns the machine to WAIT if it is still in COMPLETE. This keeps at most one
 * undeleted drink from this machine between inits.
 */
using UnityEngine;
using Spine;

public class SoftDrink : MonoBehaviour
{
    enum SOFTDRINK_MOTION
    {
        NONE,
        WAIT,
        START,
        PLAY,
        END,
        COMPLETE,
    }

    int m_SlotID;
    Spine.Unity.SkeletonAnimation m_Ani = null;
    SOFTDRINK_MOTION m_CurMotion = SOFTDRINK_MOTION.NONE;

    byte[] _timescale;
    /// <summary>
    /// OperationTime divided by the duration of "02_play_lv1"; the level 1 duration is used
    /// whatever level PLAY actually plays.
    /// </summary>
    float m_TimeScale { get { return (MemEnc.GetFloat(_timescale)); } set { _timescale = MemEnc.SetFloat(value); } }

    byte[] _oldtimescale;
    float m_OldTimeScale { get { return (MemEnc.GetFloat(_oldtimescale)); } set { _oldtimescale = MemEnc.SetFloat(value); } }


    MachineInfo m_MachineInfo;
    StuffInfo m_InputStuff;

    GameObject m_GoodsPrefab = null;

    /// <summary>
    /// World positions indexed by slot 0 to 2, each slot 97 units further left on x.
    /// </summary>
    Vector3[] m_DrinkPos = new Vector3[3] { new Vector3(-585.0f, -80.0f, -140.0f),
                                          new Vector3(-682.0f, -80.0f, -135.0f),
                                          new Vector3(-779.0f, -80.0f, -130.0f)};

    /// <summary>
    /// False while a spawned drink has not yet reported "success"; CreateBowl checks it.
    /// </summary>
    bool m_bEmpty = true;

    public void Pause()
    {
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0.0f;
    }
    public void Resume()
    {
        m_Ani.timeScale = (m_OldTimeScale);
    }

    public void InitSoftDrink(MachineInfo info, int slot)
    {
        m_bEmpty = true;
        m_MachineInfo = info;
        m_SlotID = slot;
        gameObject.name = info.ID.ToString();
        gameObject.transform.position = m_DrinkPos[m_SlotID];
        gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_17012);

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += EndSoftDrinkMotion;
        // The skin follows the price level of S_17012, while animation names follow the machine's
        // operation level.
        int lv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_17012.ToString());
        m_Ani.skeleton.SetSkin(lv.ToString());
        Spine.Animation findAnimation = m_Ani.Skeleton.Data.FindAnimation("02_play_lv1");
        m_TimeScale = info.OperationTime / findAnimation.duration;
        SetSoftDrinkMotion(SOFTDRINK_MOTION.WAIT);
        MyAssetBundle.ChangeShader(gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_17003");
        
        CreateTable();
    }

    void CreateTable()
    {                
        GameObject table = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "T_17002");
        GameObject table_new = GameObject.Instantiate(table);
        table_new.transform.parent = gameObject.transform;
        table_new.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // The table is a child at a fixed local offset, so it moves with the machine.
        table_new.transform.localPosition = new Vector3(-105.0f, -216.587f, 0.0f);
    }

    void SetSoftDrinkMotion(SOFTDRINK_MOTION motion)
    {
        

        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        m_Ani.state.ClearTrack(0);
        string lv = m_MachineInfo.OperationLv.ToString();
        switch (m_CurMotion)
        {
            case SOFTDRINK_MOTION.WAIT:
                // WAIT clears MachineInfo, adds the input stuff and runs Making, so Output[0]
                // holds a result before END.
                m_MachineInfo.Clear();
                int res = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out res);
                m_Ani.timeScale = (1.0f);
                m_Ani.state.SetAnimation(0, "04_wait_lv" + lv, false);
                break;
            case SOFTDRINK_MOTION.START:
                m_Ani.state.SetAnimation(0, "01_start_lv" + lv, false);
                break;
            case SOFTDRINK_MOTION.PLAY:
                Sound.Play(SND.RAMEN_DRAFT_BEER_SND);
                // Slows PLAY so it lasts OperationTime; a 1.5 s play animation with OperationTime
                // 3 gives m_TimeScale 2 and a timeScale of 0.5.
                m_Ani.timeScale = (1.0f / m_TimeScale);
                m_Ani.state.SetAnimation(0, "02_play_lv" + lv, false);
                break;
            case SOFTDRINK_MOTION.END:
                m_Ani.timeScale = (1.0f);
                m_Ani.state.SetAnimation(0, "03_end_lv" + lv, false);
                break;
            case SOFTDRINK_MOTION.COMPLETE:
                m_Ani.timeScale = (1.0f);
                m_Ani.state.SetAnimation(0, "04_wait_lv" + lv, false);
                break;
        }
    }
    /// <summary>
    /// WAIT and COMPLETE have no case here, so the machine idles in them until clicked or until
    /// DeleteDrink.
    /// </summary>
    void EndSoftDrinkMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case SOFTDRINK_MOTION.START:
                Sound.Play(SND.PIZZA_DRINK_SND);
                SetSoftDrinkMotion(SOFTDRINK_MOTION.PLAY);
                break;
            case SOFTDRINK_MOTION.PLAY:
                SetSoftDrinkMotion(SOFTDRINK_MOTION.END);
                break;
            case SOFTDRINK_MOTION.END:
                
                // When a previous drink is still out, CreateBowl makes nothing, yet the motion
                // still moves to COMPLETE.
                CreateBowl(m_MachineInfo.Output[0]);
                SetSoftDrinkMotion(SOFTDRINK_MOTION.COMPLETE);
                break;
        }
    }

    public void ClickSoftDrink()
    {
        // A click from COMPLETE restarts the cycle even while the last drink is still out.
        if (m_CurMotion == SOFTDRINK_MOTION.WAIT || m_CurMotion == SOFTDRINK_MOTION.COMPLETE)
        {
            int res = 0;
            m_MachineInfo.AddStuff(m_InputStuff);
            m_MachineInfo.Making(out res);
            SetSoftDrinkMotion(SOFTDRINK_MOTION.START);
        }
    }

    void CreateBowl(StuffInfo stuff)
    {
        if(m_bEmpty == false)
        {
            return;
        }

        GameObject goods = GameObject.Instantiate(m_GoodsPrefab);
        MyAssetBundle.ChangeShader(goods);
        goods.transform.parent = (gameObject.transform);
        goods.transform.localPosition = new Vector3(-103.5251f, -160.0f, -1.0f);
        Bowl comp = goods.AddComponent<Bowl>();
        comp.InitBowl("B_17003", TABLE_TYPE.NONE, 0, goods.transform.position, new Vector3(0.85f, 0.85f, 1.0f), GoodsType.Combine);
        comp.AddStuff(stuff);
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", comp);

        // 버리기 콜백 설정
        MyCallBack call = goods.AddComponent<MyCallBack>();
        call.SetCallBack(DeleteDrink);

        m_bEmpty = false;
    }

    /// <summary>
    /// Only "success" frees the machine; it returns to WAIT only when it is idle in COMPLETE, not
    /// during a running cycle.
    /// </summary>
    void DeleteDrink(string str)
    {
        if(str.Equals("success"))
        {
            m_bEmpty = true;
            if(m_CurMotion == SOFTDRINK_MOTION.COMPLETE)
            {
                SetSoftDrinkMotion(SOFTDRINK_MOTION.WAIT);
            }
        }
    }

}
