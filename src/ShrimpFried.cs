/*
 * Runs a fryer whose two cooking phases are timed in Update, not by animation events. One overload
 * only shows the machine locked; the other stores MachineInfo and the make time, then starts in
 * WAIT if open or LOCK if not. A click in WAIT loads the input stuff and starts PLAY_1. After half
 * the make time the fryer moves to PLAY_2, and after another half it returns to WAIT and creates
 * goods. The goods go onto free SECOND tables of the pizza shop.
 */
using UnityEngine;
using Spine;

public class ShrimpFried : MonoBehaviour
{
    enum SHRIMPFRIED_MOTION
    {
        NONE,
        WAIT,   
        PLAY_1,
        PLAY_2,
        LOCK
    }

    byte[] _maketime;
    int m_MakeTime { get { return (MemEnc.GetInt(_maketime)); } set { _maketime = MemEnc.SetInt(value); } }

    byte[] _time;
    float m_Time { get { return (MemEnc.GetFloat(_time)); } set { _time = MemEnc.SetFloat(value); } }

    MachineInfo m_MachineInfo = null;
    Spine.Unity.SkeletonAnimation m_Ani = null;
    SHRIMPFRIED_MOTION m_CurMotion = SHRIMPFRIED_MOTION.NONE;

    bool m_Open = false;

    GameObject m_GoodsPrefab = null;
    StuffInfo m_InputStuff = null;
    private void Update()
    {
        // The timer stops while the game is paused or over.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }

        CheckShrimpFriedTimer();
    }

    /// <summary>
    /// Each phase gets half of OperationTime; OperationTime 8 gives 4 s in PLAY_1 and 4 s in
    /// PLAY_2.
    /// </summary>
    float GetMakeTime()
    {
        return (float)(m_MakeTime) / 2.0f;
    }
    void CheckShrimpFriedTimer()
    {
        switch (m_CurMotion)
        {
            case SHRIMPFRIED_MOTION.PLAY_1:
                m_Time += Time.deltaTime;
                // m_Time is reset to 0 rather than reduced, so frame time past the threshold is
                // dropped.
                if (m_Time >= GetMakeTime())
                {
                    m_Time = 0.0f;
                    SetShrimpFriedMotion(SHRIMPFRIED_MOTION.PLAY_2);
                }
                break;
            case SHRIMPFRIED_MOTION.PLAY_2:
                m_Time += Time.deltaTime;
                if (m_Time >= GetMakeTime())
                {
                    m_Time = 0.0f;
                    SetShrimpFriedMotion(SHRIMPFRIED_MOTION.WAIT);
                    CreateGoods();
                }
                break;
        }
    }

    /// <summary>
    /// Sets no MachineInfo, input stuff or prefab and shows only LOCK; m_Open stays false, so
    /// ClickShrimpFried does nothing.
    /// </summary>
    public void InitShrimpFried()
    {
        gameObject.name = "ShrimpFried";
        gameObject.transform.position = new Vector3(-471.0f, -453.0f, -100.0f);

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += CompleteShrimpFriedMotion;
        m_Ani.skeleton.SetSkin("1");
        SetShrimpFriedMotion(SHRIMPFRIED_MOTION.LOCK);
        MyAssetBundle.ChangeShader(gameObject);
    }
    public void InitShrimpFried(MachineInfo info, bool open)
    {
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_17015);
        m_Open = open;
        gameObject.name = "ShrimpFried";
        gameObject.transform.position = new Vector3(-471.0f, -453.0f, -100.0f);
        m_MachineInfo = info;
        m_Time = 0.0f;
        m_MakeTime = info.OperationTime;

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        int lv = 1;
        // If reading OperationLv throws, the skin level stays at 1.
        try
        {
            lv = info.OperationLv;
        }
        catch
        {
        }
        m_Ani.state.Complete += CompleteShrimpFriedMotion;
        // The skin follows the machine's operation level, while SetShrimpFriedMotion picks
        // animations by the price level of S_17015.
        m_Ani.skeleton.SetSkin(lv.ToString());
        if (m_Open)
        {
            SetShrimpFriedMotion(SHRIMPFRIED_MOTION.WAIT);
        }
        else
        {
            SetShrimpFriedMotion(SHRIMPFRIED_MOTION.LOCK);
        }
        MyAssetBundle.ChangeShader(gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_17002");
    }
    void SetShrimpFriedMotion(SHRIMPFRIED_MOTION motion)
    {
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;
        int lv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_17015.ToString());
        switch (m_CurMotion)
        {
            case SHRIMPFRIED_MOTION.WAIT:
                // Entering WAIT always clears the timer, so a new cook starts from zero.
                m_Time = 0.0f;
                m_Ani.skeleton.SetToSetupPose();
                m_Ani.state.SetAnimation(0, "01_wait_lv" + lv, true);
                break;
            case SHRIMPFRIED_MOTION.PLAY_1:
                Sound.Play(SND.PIZZA_FRY_SND);
                m_Ani.state.SetAnimation(0, "02_play_lv" + lv, true);
                break;
            case SHRIMPFRIED_MOTION.PLAY_2:
                m_Ani.state.SetAnimation(0, "03_play_lv" + lv, true);
                break;
            case SHRIMPFRIED_MOTION.LOCK:
                // LOCK plays once without looping; the play and wait animations loop until the
                // timer or a click changes motion.
                m_Ani.state.SetAnimation(0, "04_lock", false);
                break;
        }
    }
    void CompleteShrimpFriedMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
    }
    public void ClickShrimpFried()
    {
        // Clicks are ignored unless TutorialManager allows this object's button.
        if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
        {
            return;
        }
        if (m_Open)
        {
            if (m_CurMotion == SHRIMPFRIED_MOTION.WAIT)
            {
                int res = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out res);
                SetShrimpFriedMotion(SHRIMPFRIED_MOTION.PLAY_1);
            }
        }
    }
    void CreateGoods()
    {
        // Makes up to SlotCount bowls. An iteration that finds no empty SECOND table is skipped,
        // so fewer bowls can appear.
        for (int i = 0; i < m_MachineInfo.SlotCount; ++i)
        {
            int tableID = -1;
            tableID = ThemeManager.Instance.m_PizzaShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);
            if (tableID == -1)
            {
                continue;
            }
            Vector3 tablePos = ThemeManager.Instance.m_PizzaShop.GetTablePos(TABLE_TYPE.SECOND, tableID);
            Vector3 tableScale = ThemeManager.Instance.m_PizzaShop.GetTableScale(TABLE_TYPE.SECOND, tableID);
            CreateBowl(m_MachineInfo.Output[0], tableID, tablePos, tableScale);
        }
    }
    void CreateBowl(StuffInfo stuff, int table_id, Vector3 pos, Vector3 scale)
    {
        GameObject goods = GameObject.Instantiate(m_GoodsPrefab);
        MyAssetBundle.ChangeShader(goods);
        goods.transform.localPosition = pos;
        Bowl comp = goods.AddComponent<Bowl>();
        // The bowl records the SECOND table type and table id at which it was placed.
        comp.InitBowl("B_17002", TABLE_TYPE.SECOND, table_id, goods.transform.position, scale, GoodsType.Combine);
        comp.AddStuff(stuff);
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", comp);
    }
}
