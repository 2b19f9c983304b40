/*
 * Runs a beer machine's Spine animation through a fixed cycle and makes one goods object per
 * cycle. InitRamenBeer places and scales the object by slot, sets the skin from the input stuff's
 * image, and derives a play time scale from the machine's operation time. Each animation
 * completion advances m_CurMotion from WAIT to START, PLAY, END and then COMPLETE. END spawns the
 * goods, and that goods' "success" callback restarts the cycle at WAIT.
 */
using Spine.Unity;
using UnityEngine;

public class RamenBeer : MonoBehaviour
{
    enum RAMENBEER_MOTION
    {
        NONE,
        WAIT,
        START,
        PLAY,
        END,
        COMPLETE,
    }

    int m_SlotID;
    SkeletonAnimation m_Ani = null;
    RAMENBEER_MOTION m_CurMotion = RAMENBEER_MOTION.NONE;

    byte[] _timescale;
    /// <summary>
    /// Holds OperationTime divided by the play animation's duration. PLAY uses 1/m_TimeScale so the
    /// play lasts OperationTime; for example, a 2 s animation with OperationTime 6 gives
    /// m_TimeScale 3 and a timeScale of 1/3, running 6 s.
    /// </summary>
    float m_TimeScale { get { return (MemEnc.GetFloat(_timescale)); } set { _timescale = MemEnc.SetFloat(value); } }

    byte[] _oldtimescale;
    float m_OldTimeScale { get { return (MemEnc.GetFloat(_oldtimescale)); } set { _oldtimescale = MemEnc.SetFloat(value); } }


    MachineInfo m_MachineInfo;
    StuffInfo m_InputStuff;

    GameObject m_GoodsPrefab = null;

    /// <summary>
    /// World positions indexed by slot, so the slot must be 0, 1 or 2.
    /// </summary>
    Vector3[] m_BeerPos = new Vector3[3] { new Vector3(-836.0f, -239.0f, -160.0f),
                                          new Vector3(-726.0f, -134.0f, -150.0f),
                                          new Vector3(-627.0f, -41.0f, -140.0f)};

    public void Pause()
    {
        // Resume restores whatever speed was saved here, such as the slowed PLAY speed.
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = (0.0f);
    }
    public void Resume()
    {
        m_Ani.timeScale = (m_OldTimeScale);
    }

    public void InitRamenBeer(MachineInfo info, int slot)
    {
        m_MachineInfo = info;
        m_SlotID = slot;
        gameObject.name = info.ID.ToString();
        gameObject.transform.position = m_BeerPos[m_SlotID];
        // Scale shrinks by 0.1 per slot: slot 0 gives 0.9, slot 1 gives 0.8 and slot 2 gives 0.7.
        gameObject.transform.localScale = new Vector3(0.9f - (0.1f * m_SlotID), 0.9f - (0.1f * m_SlotID), 1.0f);
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_9009);

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndRamenBeerMotion;
        // The skin name is the input stuff's image string with every underscore removed.
        string skinName = m_InputStuff.Image.Replace("_", string.Empty);
        m_Ani.skeleton.SetSkin(skinName.ToString());
        string lv = info.OperationLv.ToString();
        Spine.Animation findAnimation = m_Ani.Skeleton.Data.FindAnimation("2_play_lv" + lv);
        m_TimeScale = info.OperationTime / findAnimation.duration;
        SetRamenBeerMotion(RAMENBEER_MOTION.WAIT);
        MyAssetBundle.ChangeShader(gameObject);
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_9010");
    }

    void SetRamenBeerMotion(RAMENBEER_MOTION motion)
    {
        // Resetting to the setup pose and clearing track 0 keeps the previous animation from
        // leaving bones in place.
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        m_Ani.state.ClearTrack(0);
        string lv = m_MachineInfo.OperationLv.ToString();
        switch (m_CurMotion)
        {
            case RAMENBEER_MOTION.WAIT:
                // WAIT refills MachineInfo with the input stuff and runs Making, so Output[0] is
                // ready when END spawns the goods. Because the wait animation's completion moves
                // on to START, the machine restarts on its own.
                m_MachineInfo.Clear();
                int res = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out res);
                m_Ani.timeScale = (1.0f);
                m_Ani.state.SetAnimation(0, "4_wait_lv" + lv, false);
                break;
            case RAMENBEER_MOTION.START:
                m_Ani.state.SetAnimation(0, "1_start_lv" + lv, false);
                break;
            case RAMENBEER_MOTION.PLAY:
                Sound.Play(SND.RAMEN_DRAFT_BEER_SND);
                m_Ani.timeScale = (1.0f / m_TimeScale);
                m_Ani.state.SetAnimation(0, "2_play_lv" + lv, false);
                break;
            case RAMENBEER_MOTION.END:
                m_Ani.timeScale = (1.0f);
                m_Ani.state.SetAnimation(0, "3_end_lv" + lv, false);
                break;
            case RAMENBEER_MOTION.COMPLETE:
                m_Ani.timeScale = (1.0f);
                m_Ani.state.SetAnimation(0, "4_wait_lv" + lv, false);
                break;
        }
    }
    /// <summary>
    /// Complete handler for track 0. COMPLETE has no case, so the machine stays there until
    /// DeleteGoods gets "success".
    /// </summary>
    void EndRamenBeerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case RAMENBEER_MOTION.WAIT:
                SetRamenBeerMotion(RAMENBEER_MOTION.START);
                break;
            case RAMENBEER_MOTION.START:
                SetRamenBeerMotion(RAMENBEER_MOTION.PLAY);
                break;
            case RAMENBEER_MOTION.PLAY:
                SetRamenBeerMotion(RAMENBEER_MOTION.END);
                break;
            case RAMENBEER_MOTION.END:
                CreateGoods(m_MachineInfo.Output[0]);
                SetRamenBeerMotion(RAMENBEER_MOTION.COMPLETE);
                break;
        }
    }
    void CreateGoods(StuffInfo stuff)
    {
        GameObject goods = GameObject.Instantiate(m_GoodsPrefab);
        MyAssetBundle.ChangeShader(goods);
        goods.transform.parent = (gameObject.transform);
        // The goods are parented to the machine at a fixed local offset.
        goods.transform.localPosition = new Vector3(121.0f, 54.53696f, 1.0f);
        Bowl comp = goods.AddComponent<Bowl>();
        comp.InitBowl(stuff, TABLE_TYPE.NONE, 0, goods.transform.position, new Vector3(1.0f, 1.0f, 1.0f), "");
        // Registers the new bowl with the shop object through SendMessage.
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", comp);

        // 버리기 콜백 설정
        MyCallBack call = goods.AddComponent<MyCallBack>();
        call.SetCallBack(DeleteGoods);
    }

    /// <summary>
    /// Only "success" restarts the cycle; any other result leaves the machine idle in COMPLETE.
    /// </summary>
    void DeleteGoods(string str)
    {
        if (str.Equals("success"))
        {
            SetRamenBeerMotion(RAMENBEER_MOTION.WAIT);
        }
    }

}
