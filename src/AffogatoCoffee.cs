/*
 * Drives one affogato machine through a looping animation cycle and hands out one finished item
 * per cycle. InitAffogatoMachine places the machine, loads its skin and item prefab, and enters
 * WAIT. A click while idle starts START, and Spine's Complete event then steps the machine through
 * PLAY and END to COMPLETE. At END a draggable item is created, and its "success" callback marks
 * the machine empty so the next click can start another cycle. m_CurMotion, m_bEmpty and
 * m_MachineInfo are shared by the click handler, the animation callback and the item callback.
 */
using UnityEngine;
using System;
using JsonFx.Json;
using ZalsaTo;
using UnityEngine.SceneManagement;
using Spine;
using Spine.Unity;

public class AffogatoCoffee : MonoBehaviour
{
    enum AFFOCATO_MACHINE_MOTION
    {
        NONE,
        WAIT,
        START,
        PLAY,
        END,
        COMPLETE
    }

    int m_SlotID;
    SkeletonAnimation m_Ani;
    AFFOCATO_MACHINE_MOTION m_CurMotion = AFFOCATO_MACHINE_MOTION.NONE;
    /// <summary>
    /// World positions indexed by slot ID, so only slots 0 to 2 are valid.
    /// </summary>
    Vector3[] m_MachinePos = { new Vector3(-532, -54, -140), new Vector3(-625, -54, -135), new Vector3(-714, -54, -130) };

    /// <summary>
    /// The time scale is kept only as bytes produced by MemEnc, and the property converts on each
    /// read and write.
    /// </summary>
    byte[] _timescale;
    float m_TimeScale
    {
        set { this._timescale = MemEnc.SetFloat(value); }
        get { return MemEnc.GetFloat(this._timescale); }
    }

    byte[] _oldtimescale;
    float m_OldTimeScale
    {
        set { this._oldtimescale = MemEnc.SetFloat(value); }
        get { return MemEnc.GetFloat(this._oldtimescale); }
    }

    /// <summary>
    /// Saves the current speed before freezing the animation, so Resume can restore whatever the
    /// active motion had set.
    /// </summary>
    public void Pause()
    {
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0.0f;          
    }

    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }

    private MachineInfo m_MachineInfo;
    private StuffInfo m_InputStuff;
    private GameObject m_StuffPrefab;
    private bool m_bEmpty = true;

    /// <summary>
    /// Must run before any click or pause, because every other method uses m_Ani and m_MachineInfo,
    /// which are assigned here.
    /// </summary>
    public void InitAffogatoMachine(MachineInfo info, int slot)
    {
        m_bEmpty = true;
        m_MachineInfo = info;
        m_SlotID = slot;
        name = info.ID.ToString();
        gameObject.transform.position = m_MachinePos[m_SlotID];
        gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_18021);

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Every non-looping motion reports back through this handler, which is what moves the
        // machine through its stages.
        m_Ani.state.Complete += EndAffogatoMachineMotion;

        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_18021.ToString());
        // The skin is chosen from operation level and price level, for example level 2 with price
        // level 3 gives "2_3".
        string skinName = string.Format("{0}_{1}", m_MachineInfo.OperationLv, priceLv);
        m_Ani.skeleton.SetSkin(skinName);

        Spine.Animation ani = m_Ani.Skeleton.Data.FindAnimation("3_play");
        // Ratio of configured operation time to the play clip's length; PLAY later uses its
        // inverse as the speed. For example, OperationTime 6 and a 2 second clip give 3, so PLAY
        // runs at 1/3 speed and lasts 6 seconds.
        m_TimeScale = info.OperationTime / ani.duration;

        SetAffogatoMachineMotion(AFFOCATO_MACHINE_MOTION.WAIT);

        MyAssetBundle.ChangeShader(gameObject);

        m_StuffPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_18022");

    }

    /// <summary>
    /// Resets the pose and clears track 0 first, so bones keyed by the previous clip do not carry
    /// into the new one.
    /// </summary>
    private void SetAffogatoMachineMotion(AFFOCATO_MACHINE_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        m_Ani.state.ClearTrack(0);

        switch (m_CurMotion)
        {
            case AFFOCATO_MACHINE_MOTION.WAIT:
                // Entering WAIT resets the machine's contents and preloads the input item, so
                // Output is filled before the next cycle.
                m_MachineInfo.Clear();

                int outTime = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out outTime);

                m_Ani.timeScale = 1.0f;
                m_Ani.state.SetAnimation(0, "1_wait", false);

                break;
            case AFFOCATO_MACHINE_MOTION.START:
                Sound.Play(SND.PANCAKE_COFFEE_SND);
                m_Ani.state.SetAnimation(0, "2_start", false);

                break;
            case AFFOCATO_MACHINE_MOTION.PLAY:
                // Spreads the play clip over the configured operation time instead of its authored
                // length.
                m_Ani.timeScale = 1.0f / m_TimeScale;
                m_Ani.state.SetAnimation(0, "3_play", false);

                break;
            case AFFOCATO_MACHINE_MOTION.END:
                m_Ani.timeScale = 1.0f;
                m_Ani.state.SetAnimation(0, "4_end", false);

                break;
            case AFFOCATO_MACHINE_MOTION.COMPLETE:
                m_Ani.timeScale = 1.0f;
                m_Ani.state.SetAnimation(0, "5_on", false);

                break;
        }
    }

    /// <summary>
    /// Runs when track 0 completes a clip; WAIT and COMPLETE have no case, so the machine stays in
    /// those until a click or the item callback moves it.
    /// </summary>
    private void EndAffogatoMachineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case AFFOCATO_MACHINE_MOTION.START:
                SetAffogatoMachineMotion(AFFOCATO_MACHINE_MOTION.PLAY);
         
                break;
            case AFFOCATO_MACHINE_MOTION.PLAY:
                SetAffogatoMachineMotion(AFFOCATO_MACHINE_MOTION.END);
                
                break;
            case AFFOCATO_MACHINE_MOTION.END:
                // The finished item is taken from the first output slot filled by Making.
                CreateStuff(m_MachineInfo.Output[0]);
                SetAffogatoMachineMotion(AFFOCATO_MACHINE_MOTION.COMPLETE);
              
                break;
        }
    }

    /// <summary>
    /// Ignored during the tutorial, while an item is still out, or while a cycle is already
    /// running.
    /// </summary>
    public void ClickAffogatoMachine()
    {
        if (TutorialManager.Instance.m_IsTutorial)
            return;

        if (m_bEmpty)
        {
            if (m_CurMotion == AFFOCATO_MACHINE_MOTION.WAIT || m_CurMotion == AFFOCATO_MACHINE_MOTION.COMPLETE)
            {
                int outTime = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out outTime);
                SetAffogatoMachineMotion(AFFOCATO_MACHINE_MOTION.START);
            }
        }
    }

    /// <summary>
    /// The empty-flag guard keeps at most one output item in existence per machine.
    /// </summary>
    private void CreateStuff(StuffInfo info)
    {
        if (!m_bEmpty)
        {
            return;
        }

        GameObject stuff = (GameObject)Instantiate(m_StuffPrefab);
        MyAssetBundle.ChangeShader(stuff);
        stuff.transform.parent = gameObject.transform;
        stuff.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        MyCallBack cb = stuff.AddComponent<MyCallBack>();
        // The item reports back through Complete, which is how the machine learns the item was
        // taken.
        cb.SetCallBack(Complete);
        Stuff stuffInfo = stuff.AddComponent<Stuff>();

        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_18021.ToString());
        // The item skin combines item ID, price level and the "on" suffix.
        string skinName = string.Format("{0}_{1}_{2}", info.ID, priceLv, "on");
        stuffInfo.InitStuffWithImageName(info, new Vector3(-9.703125f, -47.952f, -1), skinName, skinName);

        m_bEmpty = false;
    }

    /// <summary>
    /// Only "success" frees the machine; any other result leaves the item counted as still present.
    /// </summary>
    private void Complete(string str)
    {
        if (str.Equals("success"))
        {
            m_bEmpty = true;
            // Returns to WAIT only if the cycle has finished, so an item taken mid-cycle does not
            // cut the animation short.
            if (m_CurMotion == AFFOCATO_MACHINE_MOTION.COMPLETE)
            {
                SetAffogatoMachineMotion(AFFOCATO_MACHINE_MOTION.WAIT);
            }
        }
    }
}
