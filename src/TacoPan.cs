/*
 * Controls one taco pan: filling it, cooking it on a timer, and letting it burn. The pan idles in
 * WAIT, enters READY while selected, and accepts dropped ingredients through Collision. When the
 * recipe is complete it plays START, and the Spine Complete event moves it into COOK_1. Update
 * then advances COOK_1, COOK_2, DANGER and FAIL by elapsed time. The drag callback Moving pauses
 * the timer while the pan is held and, on "success", asks TacoPanManager to replace the pan in its
 * slot.
 */
using UnityEngine;
using System;
using JsonFx.Json;
using ZalsaTo;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class TacoPan : MonoBehaviour
{
    public enum TACO_PAN_MOTION
    {
        NONE,
        WAIT,
        READY,        
        START,
        COOK_1,
        COOK_2,
        DANGER,
        FAIL
    }

    SkeletonAnimation m_Ani;
    TACO_PAN_MOTION m_CurMotion;
    public int m_SlotID;

    /// <summary>
    /// Elapsed cooking time, held only as bytes produced by MemEnc, like the make and burn times
    /// below.
    /// </summary>
    byte[] _time;
    float m_Time
    {
        set { this._time = MemEnc.SetFloat(value); }
        get { return MemEnc.GetFloat(this._time); }
    }

    byte[] _maketime;
    float m_MakeTime
    {
        set { this._maketime = MemEnc.SetFloat(value); }
        get { return MemEnc.GetFloat(this._maketime); }
    }

    byte[] _burntime;
    int m_BurnTime
    {
        set { this._burntime = MemEnc.SetInt(value); }
        get { return MemEnc.GetInt(this._burntime); }
    }

    private MachineInfo m_MachineInfo;
    private Vector3 m_OrgScale;
    private Sound m_Sound;

    /// <summary>
    /// True while the pan is held, which freezes the cooking timer.
    /// </summary>
    bool m_bCatch = false;
    private GameObject m_FxEffect;
    /// <summary>
    /// Effect prefabs keyed by name, filled once in LoadEffectPrefabs.
    /// </summary>
    private Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

    void Update()
    {
        // While the game is paused or over the timer does not advance.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckTacoPanTimer();
    }

    private void CheckTacoPanTimer()
    {
        // A held pan does not cook.
        if (m_bCatch) return;

        switch (m_CurMotion)
        {
            case TACO_PAN_MOTION.COOK_1:
                m_Time += Time.deltaTime;
                // COOK_2 begins at half the make time, and m_Time is not reset here, so COOK_2
                // finishes at the full make time. For example, MakeTime 10 switches at 5 s and
                // reaches DANGER at 10 s.
                if (m_Time >= (m_MakeTime * 0.5f))
                {
                    SetTacoPanMotion(TACO_PAN_MOTION.COOK_2);
                }
                break;
            case TACO_PAN_MOTION.COOK_2:
                // During the tutorial the timer stops in COOK_2, so the pan never burns.
                if (TutorialManager.Instance.m_IsTutorial)
                    return;
                m_Time += Time.deltaTime;
                if (m_Time >= m_MakeTime)
                {
                    m_Time = 0.0f;
                    SetTacoPanMotion(TACO_PAN_MOTION.DANGER);
                }
                break;
            case TACO_PAN_MOTION.DANGER:
                // Burning is suspended while either item is in use or during the tutorial.
                // Otherwise the timer, reset to 0 on entering DANGER, reaches FAIL after
                // m_BurnTime seconds, for example at 14 s total with MakeTime 10 and burn time 4.
                if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0022) && !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0022) && !TutorialManager.Instance.m_IsTutorial)
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= m_BurnTime)
                    {
                        m_Time = 0.0f;
                        SetTacoPanMotion(TACO_PAN_MOTION.FAIL);
                    }
                }                
                break;
        }
    }

    /// <summary>
    /// Sets state directly to WAIT instead of calling SetTacoPanMotion, so no animation is started
    /// here.
    /// </summary>
    public void InitTacoPan(MachineInfo info, int id, Vector3 pos, Vector3 scale)
    {
        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;
        m_MachineInfo = info;
        m_SlotID = id;
        m_Time = 0.0f;
        m_MakeTime = info.OperationTime;

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += CompleteTacoPanMotion;

        name = info.ID + "_" + m_SlotID;
        // The original scale is captured after applying the slot scale, so select and deselect
        // enlarge and restore relative to the slot size.
        m_OrgScale = gameObject.transform.localScale;
        m_CurMotion = TACO_PAN_MOTION.WAIT;
        m_MachineInfo.Clear();

        MyAssetBundle.ChangeShader(gameObject);

        MyCallBack cb = gameObject.AddComponent<MyCallBack>();
        // Drag events for the pan arrive in Moving through this callback.
        cb.SetCallBack(Moving);

        LoadEffectPrefabs();
    }

    private void LoadEffectPrefabs()
    {
        string[] effectNameArr = { "WhiteSteam", "NewBlackSteam" };

        for(int i= 0; i < effectNameArr.Length; i++)
        {
            GameObject prefab = Resources.Load("Prefabs/Effect/" + effectNameArr[i]) as GameObject;
            // Add throws on a duplicate key, so this must run only once per pan.
            m_EffectPrefabsDic.Add(effectNameArr[i], prefab);
        }
    }

    /// <summary>
    /// WAIT replaces the current animation, while every other motion queues its clip after the
    /// current one. Clip names carry the machine's operation level, for example "2_start_lv3".
    /// </summary>
    private void SetTacoPanMotion(TACO_PAN_MOTION motion)
    {
        m_CurMotion = motion;

        int lv = m_MachineInfo.OperationLv;

        switch(m_CurMotion)
        {
            case TACO_PAN_MOTION.WAIT:
                m_Time = 0.0f;
                m_Ani.skeleton.SetToSetupPose();
                // Returning to WAIT also releases the held flag and restarts elapsed time.
                m_bCatch = false;
                m_Ani.state.SetAnimation(0, "1_ready_lv" + lv, false);
                
                break;
            case TACO_PAN_MOTION.READY:
                m_Ani.state.AddAnimation(0, "1_ready_lv" + lv, false, 0);
                
                break;
            case TACO_PAN_MOTION.START:
                // The sound is kept so Moving can stop it when the pan is served.
                m_Sound = Sound.Play(SND.TACO_FRYPAN_SND);                
                m_Ani.state.AddAnimation(0, "2_start_lv" + lv, false, 0);
                
                break;
            case TACO_PAN_MOTION.COOK_1:
                CreateFxEffect("WhiteSteam");

                m_Ani.state.AddAnimation(0, "3_play_1nd_lv" + lv, true, 0);
                
                break;
            case TACO_PAN_MOTION.COOK_2:
                m_Ani.state.AddAnimation(0, "3_play_2nd_lv" + lv, true, 0);
                
                break;
            case TACO_PAN_MOTION.DANGER:
                m_Ani.state.AddAnimation(0, "4_danger_lv" + lv, true, 0);
                
                break;
            case TACO_PAN_MOTION.FAIL:
                CreateFxEffect("NewBlackSteam");

                m_Ani.state.AddAnimation(0, "5_fail_lv" + lv, true, 0);
                
                break;
        }
    }

    /// <summary>
    /// Only START advances on completion; the cooking states loop and are advanced by the timer
    /// instead.
    /// </summary>
    private void CompleteTacoPanMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch(m_CurMotion)
        {
            case TACO_PAN_MOTION.START:
                SetTacoPanMotion(TACO_PAN_MOTION.COOK_1);
       
                break;
        }
    }

    public void Moving(string str)
    {
        // Any message other than "catch" counts as released.
        if( str.Equals("catch") == true )
        {
            m_bCatch = true;
        }
        else
        {
            m_bCatch = false;
        }

        if (str.Equals("success"))
        {
            // Unity's object bool check skips Stop when no sound was started or it has been
            // destroyed.
            if (m_Sound)
            {
                m_Sound.Stop();
            }
            TacoPanManager.Instance.DeleteTacoPan(this);
        }          

    }

    /// <summary>
    /// Only a pan in DANGER reports true.
    /// </summary>
    public bool IsCollision()
    {
        if (m_CurMotion == TACO_PAN_MOTION.DANGER) return true;
        else return false;
    }

    public StuffInfo GetCompleteStuff()
    {
        return m_MachineInfo.Output[0];
    }

    /// <summary>
    /// Accepts a dropped ingredient only in READY. If the recipe is now complete, the pan picks a
    /// skin from the ingredient and level, starts cooking, and stores the burn time. Otherwise it
    /// drops back to WAIT for more ingredients.
    /// </summary>
    public bool Collision(GameObject obj)
    {
        bool bSuccess = false;

        switch(m_CurMotion)
        {
            case TACO_PAN_MOTION.READY:
                {
                    Stuff stuffInfo = obj.GetComponent<Stuff>();
                    gameObject.transform.localScale = m_OrgScale;
                    m_MachineInfo.AddStuff(stuffInfo.m_StuffInfo);

                    // A non-null result means the added ingredients complete a recipe.
                    if (m_MachineInfo.IsCompleteStuff() != null)
                    {
                        switch (stuffInfo.m_StuffInfo.ID)
                        {
                            case StuffItems.S_8001:
                                m_Ani.skeleton.SetSkin("meat_" + stuffInfo.m_StuffInfo.Lv);
                                break;
                            case StuffItems.S_8004:
                                m_Ani.skeleton.SetSkin("shrimp_" + stuffInfo.m_StuffInfo.Lv);
                                break;
                        }
                        
                        SetTacoPanMotion(TACO_PAN_MOTION.START);
                        int burntime;
                        // Making reports the burn time that later limits how long DANGER lasts
                        // before FAIL.
                        if (!m_MachineInfo.Making(out burntime))
                        {
                            return false;
                        }
                        m_BurnTime = burntime;
                    }
                    else
                    {
                        SetTacoPanMotion(TACO_PAN_MOTION.WAIT);
                    }
                    // True tells TacoPanManager the dropped object was consumed.
                    bSuccess = true;
                }

                break;
        }

        return bSuccess;
    }

    /// <summary>
    /// Filters contacts down to plain ingredient objects and, in WAIT, registers the contact with
    /// GameManager if the machine accepts the ingredient.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        // A pan being dragged itself does not accept ingredients.
        if (GameManager.Instance.m_SelectObj == this.gameObject)
        {
            return;
        }

        if (col.name.Contains("UI_"))
        {
            return;
        }
        if (!(col.name.Contains("S_")))
        {
            return;
        }

        Stuff stuff = col.GetComponent<Stuff>();
        if (stuff.m_Type == STUFF_TYPE.SPINE)
        {
            return;
        }

        // The object name must match a StuffItems member exactly, otherwise Enum.Parse throws.
        StuffItems item = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
        switch (m_CurMotion)
        {
            case TACO_PAN_MOTION.WAIT:
                if (m_MachineInfo.IsAddStuff(item))
                {
                    GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                }
                break;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        GameManager.Instance.TriggerExit(this.gameObject);
    }

    void OnTriggerStay2D(Collider2D col)
    {
        // Skips the check once this pan is already the registered target, and otherwise re-runs
        // the enter logic so an ingredient resting on the pan is picked up when the state allows
        // it.
        if (GameManager.Instance.m_CollisionObj == this.gameObject)
        {
            return;
        }

        OnTriggerEnter2D(col);
    }
    /// <summary>
    /// In WAIT, selection enlarges the pan and opens it for ingredients in READY. Cooking pans only
    /// enlarge, for example 0.9 becomes 1.08.
    /// </summary>
    void Selected()
    {
        switch (m_CurMotion)
        {
            case TACO_PAN_MOTION.WAIT:
                {
                    float scale = gameObject.transform.localScale.x;
                    scale = scale * 1.2f;
                    gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);

                    SetTacoPanMotion(TACO_PAN_MOTION.READY);
                }
                break;
            case TACO_PAN_MOTION.COOK_1:
            case TACO_PAN_MOTION.COOK_2:
                {
                    float scale = gameObject.transform.localScale.x;
                    scale = scale * 1.2f;
                    gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);
                }
                break;
        }
    }
    /// <summary>
    /// Restores the stored scale. A READY pan returns to WAIT, so it no longer accepts ingredients.
    /// </summary>
    void UnSelected()
    {
        switch (m_CurMotion)
        {
            case TACO_PAN_MOTION.READY:
                {
                    gameObject.transform.localScale = m_OrgScale;

                    SetTacoPanMotion(TACO_PAN_MOTION.WAIT);
                }
                break;
            case TACO_PAN_MOTION.COOK_1:
            case TACO_PAN_MOTION.COOK_2:
                {
                    gameObject.transform.localScale = m_OrgScale;
                }
                break;
        }
    }

    void CreateFxEffect(string name)
    {
        // Destroying the previous effect keeps at most one effect attached to the pan.
        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }
        // The name must be one loaded in LoadEffectPrefabs, or the dictionary lookup throws.
        m_FxEffect = (GameObject)Instantiate(m_EffectPrefabsDic[name]);

        m_FxEffect.transform.parent = gameObject.transform;
        m_FxEffect.transform.localPosition = new Vector3(0, 40.0f, gameObject.transform.localPosition.z - 1);
        m_FxEffect.transform.localScale = new Vector3(1.8f, 1.8f, 1.0f);
    }
}
