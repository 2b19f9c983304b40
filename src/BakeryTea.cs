/*
 * Runs one tea machine in a repeating cycle. After a start delay based on its slot, it waits
 * OperationTime seconds, plays the start, pour and end clips, and leaves a cup of S_16021 that the
 * shop registers as a bowl. Update advances the timer only in WAIT and only while the game is
 * neither paused nor over. Spine Complete events in EndBakeryTeaMotion step START to PLAY to END
 * to COMPLETE, and the cycle returns to WAIT only when the cup's callback reports "success".
 * m_CurMotion is the state these methods share, and m_FxEffect holds the one steam effect in use.
 */
using UnityEngine;

public class BakeryTea : MonoBehaviour
{
    Spine.Unity.SkeletonAnimation m_Ani = null;
    StuffInfo m_InputStuff;
    /// <summary>
    /// Backing bytes for m_Time; every read and write goes through MemEnc, so the += in the timer
    /// converts both ways each frame.
    /// </summary>
    byte[] _time = null;

    float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    byte[] _maketime = null;

    int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    GameObject m_CompleteGoods;
    GameObject m_GoodsPrefab;
    GameObject m_FxEffect;

    enum BAKERY_TEA_MOTION
    {
        NONE, DELAY, WAIT, START, PLAY, END, COMPLETE
    }

    BAKERY_TEA_MOTION m_CurMotion;
    MachineInfo m_MachineInfo;
    int m_ID;

    /// <summary>
    /// Indexed directly by the slot id, so InitBakeryTea accepts only ids 0 to 2; any other id
    /// throws IndexOutOfRangeException.
    /// </summary>
    Vector3[] m_TeaPos = new Vector3[]
    {
        new Vector3(825.0f, -131.0f, -130.0f),
        new Vector3(725.0f, -33.0f, -128.0f),
        new Vector3(629.0f, 48.0f, -126.0f)
    };

    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;
        CheckBakeryTeaTimer();
    }

    public void Pause()
    {
        // This freezes only the Spine clip; the WAIT timer stops separately because Update checks
        // GameManager's pause flag.
        m_Ani.timeScale = 0.0f;
    }

    public void Resume()
    {
        m_Ani.timeScale = 1.0f;
    }

    Sound m_Sound = null;
    void StopSound()
    {
        if (m_Sound)
        {
            m_Sound.Stop();
            m_Sound = null;
        }
    }

    public void PauseSound()
    {
        if (m_Sound)
        {
            m_Sound.Pause();
        }
    }

    public void ResumeSound()
    {
        if (m_Sound)
        {
            m_Sound.Resume();
        }
        else
        {
            // With no sound held but the machine pouring, a new pour sound is started in place of
            // the missing one.
            if (m_CurMotion == BAKERY_TEA_MOTION.PLAY)
            {
                m_Sound = Sound.Play(SND.BAKERY_TEA_SND);
            }
        }
    }

    public void InitBakeryTea(MachineInfo info, int id)
    {
        m_MachineInfo = info;
        m_ID = id;
        name = info.ID.ToString();
        gameObject.transform.localPosition = m_TeaPos[id];
        // The scale shrinks with the slot: id 0 gives 0.9, id 1 gives 0.8 and id 2 gives 0.7 in x
        // and y, with z kept at 1.
        gameObject.transform.localScale = new Vector3(0.9f - 0.1f * id, 0.9f - 0.1f * id, 1.0f);
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_16020);
        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16020.ToString());
        // The skin joins machine level and the tea's price level, so level 3 at price level 2 uses
        // skin "3_2".
        string str = string.Format("{0}_{1}", info.OperationLv, priceLv);
        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.skeleton.SetSkin(str);
        m_Ani.state.Complete += EndBakeryTeaMotion;
        m_Time = 0.0f;
        m_MakeTime = info.OperationTime;
        // DELAY staggers the machines: slot 0 reaches WAIT with zero delay, slot 1 after 2 s and
        // slot 2 after 4 s.
        SetBakeryTeaMotion(BAKERY_TEA_MOTION.DELAY);
        MyAssetBundle.ChangeShader(gameObject);

        // The cup prefab is loaded once here, so CreateGoods only has to instantiate it.
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_16021");
    }

    void DelayWaitMotion()
    {
        SetBakeryTeaMotion(BAKERY_TEA_MOTION.WAIT);
    }

    void SetBakeryTeaMotion(BAKERY_TEA_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        int Lv = m_MachineInfo.OperationLv;
        switch (m_CurMotion)
        {
            case BAKERY_TEA_MOTION.DELAY:
                Invoke("DelayWaitMotion", 2.0f * m_ID);
                break;

            case BAKERY_TEA_MOTION.WAIT:
                // Each entry into WAIT refills the machine with a single S_16020 and runs Making.
                // Its time output is ignored because the wait length comes from m_MakeTime. The
                // Output[0] read when PLAY ends is taken after this call.
                m_Time = 0.0f;
                m_MachineInfo.Clear();
                int tempTime = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out tempTime);
                m_Ani.state.SetAnimation(0, "1_wait", true);
                CreateFxEffect(m_CurMotion);
                break;

            case BAKERY_TEA_MOTION.START:
                DeleteFxEffect();
                m_Ani.state.SetAnimation(0, "2_start", false);
                break;

            case BAKERY_TEA_MOTION.PLAY:
                // This handle is kept in m_Sound, so StopSound stops this instance.
                m_Sound = Sound.Play(SND.BAKERY_TEA_SND);
                // The pouring steam is created 0.05 s later through PourTea, not here.
                Invoke("PourTea", 0.05f);
                m_Ani.state.SetAnimation(0, "3_play", false);
                break;

            case BAKERY_TEA_MOTION.END:
                StopSound();
                // The pouring steam is removed 0.2 s after the end clip starts.
                Invoke("DeleteFxEffect", 0.2f);
                m_Ani.state.SetAnimation(0, "4_end", false);
                break;

            case BAKERY_TEA_MOTION.COMPLETE:
                m_Ani.state.SetAnimation(0, "5_end wait", false);
                break;
        }
    }

    void PourTea()
    {
        CreateFxEffect(BAKERY_TEA_MOTION.PLAY);
    }

    void EndBakeryTeaMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Completions in DELAY, WAIT and COMPLETE are ignored: DELAY is left by Invoke, looping
        // WAIT by the timer, and COMPLETE by the cup's callback.
        switch (m_CurMotion)
        {
            case BAKERY_TEA_MOTION.START:
                SetBakeryTeaMotion(BAKERY_TEA_MOTION.PLAY);
                break;

            case BAKERY_TEA_MOTION.PLAY:
                // The cup is created before END starts, so it is present while the end clip plays.
                CreateGoods(m_MachineInfo.Output[0]);
                SetBakeryTeaMotion(BAKERY_TEA_MOTION.END);
                break;

            case BAKERY_TEA_MOTION.END:
                SetBakeryTeaMotion(BAKERY_TEA_MOTION.COMPLETE);
                break;
        }
    }

    void CheckBakeryTeaTimer()
    {
        if (m_CurMotion == BAKERY_TEA_MOTION.WAIT)
        {
            m_Time += Time.deltaTime;
            // With OperationTime 5, about 5 s of unpaused frames in WAIT pass before START; the
            // int is promoted to float for the comparison.
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0.0f;
                SetBakeryTeaMotion(BAKERY_TEA_MOTION.START);
            }
        }
    }

    void CreateGoods(StuffInfo stuff)
    {
        m_CompleteGoods = Instantiate(m_GoodsPrefab) as GameObject;
        m_CompleteGoods.transform.parent = gameObject.transform;
        m_CompleteGoods.transform.localPosition = new Vector3(-300.1895f, -38.53859f, -1.0f);
        m_CompleteGoods.transform.localScale = gameObject.transform.localScale;
        MyAssetBundle.ChangeShader(m_CompleteGoods);
        Bowl bowl = m_CompleteGoods.AddComponent<Bowl>();
        // The bowl gets the cup's world position after the local placement above, with unit scale.
        bowl.InitBowl(stuff, TABLE_TYPE.NONE, 0, m_CompleteGoods.transform.position, new Vector3(1.0f, 1.0f, 1.0f), string.Empty);
        // SendMessage registers the bowl by calling AddBowlList by name on the shop object.
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);
        MyCallBack mc = m_CompleteGoods.AddComponent<MyCallBack>();
        mc.SetCallBack(DeleteGoods);
    }

    void DeleteGoods(string str)
    {
        // Any other callback string leaves the machine in COMPLETE.
        if (str.Equals("success"))
        {
            SetBakeryTeaMotion(BAKERY_TEA_MOTION.WAIT);
        }
    }

    void CreateFxEffect(BAKERY_TEA_MOTION motion)
    {
        // Any existing effect is destroyed first, so only one steam object is alive at a time.
        if (m_FxEffect)
            Destroy(m_FxEffect);
        if (motion == BAKERY_TEA_MOTION.WAIT)
        {
            m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/GreenTeaSteam")) as GameObject;
            m_FxEffect.transform.parent = gameObject.transform;
            // On level 4 the waiting steam sits 34 units further right (-67 instead of -101).
            if (m_MachineInfo.OperationLv == 4)
            {
                m_FxEffect.transform.localPosition = new Vector3(-67f, -28f, gameObject.transform.localPosition.z - 1f);
            }
            else
            {
                m_FxEffect.transform.localPosition = new Vector3(-101f, -28f, gameObject.transform.localPosition.z - 1f);
            }
        }
        else
        {
            m_FxEffect = Instantiate(Resources.Load("Prefabs/Effect/GreenTeaSteam2")) as GameObject;
            m_FxEffect.transform.parent = gameObject.transform;
            m_FxEffect.transform.localPosition = new Vector3(-314f, -12f, gameObject.transform.localPosition.z - 1f);
        }
    }

    void DeleteFxEffect()
    {
        if (m_FxEffect)
            Destroy(m_FxEffect);
    }
}
