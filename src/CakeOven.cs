/*
 * Runs one cake oven slot. When selected in WAIT it opens to READY, and an item dropped in starts
 * baking for OperationTime seconds. After that it enters DANGER, where clicking takes the cake
 * out, while waiting until the burn time runs out turns it into waste. Selected and UnSelected
 * switch between WAIT and READY; Collision accepts an item only in READY and starts CLOSE. Spine
 * completions chain CLOSE to PLAY and FAIL to FAIL_WAIT, and the Update timer moves PLAY to DANGER
 * to FAIL. Callbacks from the spawned items return the oven to WAIT or to its previous motion.
 */
using UnityEngine;

public class CakeOven : MonoBehaviour
{
    int m_SlotID;
    Spine.Unity.SkeletonAnimation m_Ani;
    enum CAKEOVEN_MOTION
    {
        NONE, WAIT, READY, CLOSE, PLAY, DANGER, OPEN, OPEN_WAIT, FAIL, FAIL_WAIT
    }

    CAKEOVEN_MOTION m_CurMotion;
    /// <summary>
    /// Holds the motion in use before the latest change, so Complete("free") can restore it.
    /// </summary>
    CAKEOVEN_MOTION m_OldMotion;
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
    /// <summary>
    /// The burn limit comes from the time output of Making in Collision, not from the machine info.
    /// </summary>
    byte[] _burntime = null;
    int m_BurnTime
    {
        get { return MemEnc.GetInt(_burntime); }
        set { _burntime = MemEnc.SetInt(value); }
    }

    StuffItems m_SelectItem;
    MachineInfo m_MachineInfo;

    BoxCollider2D m_BoxCollider;

    /// <summary>
    /// One world position for each slot from 0 to 3; InitCakeOven indexes this directly by slot.
    /// </summary>
    Vector3[] m_OvenPos = new Vector3[]
    {
        new Vector3(-756f, -62f, -130f),
        new Vector3(-741f, -184f, -128f),
        new Vector3(-728f, -306f, -126f),
        new Vector3(-713f, -429f, -124f)
    };

    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;
        CheckOvenTimer();
        // A raycast with zero direction returns the 2D collider under the cursor, and only a hit
        // on this oven's own object counts as a click.
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 scrPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hitInfo = Physics2D.Raycast(scrPos, Vector2.zero);
            if (hitInfo.collider != null)
            {
                if (hitInfo.collider.gameObject == this.gameObject)
                    ClickCakeOven();
            }
        }
    }

    public void InitCakeOven(MachineInfo info, int slot)
    {
        m_MachineInfo = info;
        m_SlotID = slot;
        m_Time = 0.0f;
        m_MakeTime = info.OperationTime;
        name = info.ID.ToString();
        gameObject.transform.position = m_OvenPos[m_SlotID];
        m_BoxCollider = gameObject.GetComponent<BoxCollider2D>();
        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += EndCakeOvenMotion;
        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16022.ToString());
        string str = string.Format("{0}_{1}", info.OperationLv, priceLv);
        m_Ani.Skeleton.SetSkin(str);
        SetCakeOvenMotion(CAKEOVEN_MOTION.WAIT);
        MyAssetBundle.ChangeShader(gameObject);
    }

    void SetCakeOvenMotion(CAKEOVEN_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        // Every motion starts from the setup pose on an emptied track 0.
        m_Ani.state.ClearTrack(0);
        m_OldMotion = m_CurMotion;
        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case CAKEOVEN_MOTION.WAIT:
                // Each return to WAIT resets the timer, empties the machine and turns the collider
                // on.
                m_Time = 0.0f;
                m_MachineInfo.Clear();
                m_BoxCollider.enabled = true;
                m_Ani.state.SetAnimation(0, "0_wait", false);
                break;

            case CAKEOVEN_MOTION.READY:
                m_Ani.state.SetAnimation(0, "1_ready", false);
                break;

            case CAKEOVEN_MOTION.CLOSE:
                Sound.Play(SND.BAKERY_OVENSTART_SND);
                m_Ani.state.SetAnimation(0, "2_closed", false);
                break;

            case CAKEOVEN_MOTION.PLAY:
                // PLAY and DANGER loop, so the timer moves them on rather than a Complete event.
                m_Ani.state.SetAnimation(0, "3_play", true);
                break;

            case CAKEOVEN_MOTION.DANGER:
                m_Ani.state.SetAnimation(0, "4_danger", true);
                break;

            case CAKEOVEN_MOTION.OPEN_WAIT:
                m_Ani.state.SetAnimation(0, "6_open_wait", false);
                break;

            case CAKEOVEN_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, "7_fail", false);
                break;

            case CAKEOVEN_MOTION.FAIL_WAIT:
                m_Ani.state.SetAnimation(0, "8_fail_wait", false);
                break;
        }
    }

    void EndCakeOvenMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Only CLOSE and FAIL chain on completion; completions of the looping clips are ignored.
        switch (m_CurMotion)
        {
            case CAKEOVEN_MOTION.CLOSE:
                SetCakeOvenMotion(CAKEOVEN_MOTION.PLAY);
                break;

            case CAKEOVEN_MOTION.FAIL:
                // The waste is spawned when the fail clip finishes, and the oven then holds in
                // FAIL_WAIT until the waste's callback arrives.
                CreateStuff(m_MachineInfo.Waste);
                SetCakeOvenMotion(CAKEOVEN_MOTION.FAIL_WAIT);
                break;
        }
    }

    void CheckOvenTimer()
    {
        if (m_CurMotion == CAKEOVEN_MOTION.PLAY)
        {
            m_Time += Time.deltaTime;
            // With OperationTime 10, DANGER begins after 10 s of unpaused PLAY; the reset starts
            // the burn countdown from zero.
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0.0f;
                SetCakeOvenMotion(CAKEOVEN_MOTION.DANGER);
            }
        }
        else if (m_CurMotion == CAKEOVEN_MOTION.DANGER)
        {
            // While either IT_0046 or ITI_0046 is in the used-item list, the burn countdown is
            // frozen. Once both are gone, it resumes from the stored m_Time.
            if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0046) == false && GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0046) == false )
            {
                m_Time += Time.deltaTime;
                if (m_Time >= m_BurnTime)
                {
                    m_Time = 0.0f;
                    SetCakeOvenMotion(CAKEOVEN_MOTION.FAIL);
                }
            }
        }
    }

    public bool Collision(string name)
    {
        if (m_CurMotion == CAKEOVEN_MOTION.READY)
        {
            // Enum.Parse throws ArgumentException when the name is not a StuffItems member.
            m_SelectItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), name);
            StuffInfo inputInfo = GameExtern.InputSutff(m_SelectItem);
            m_MachineInfo.AddStuff(inputInfo);
            inputInfo = GameExtern.InputSutff(StuffItems.S_16001);
            // S_16001 is always added with the chosen item before Making is tried.
            m_MachineInfo.AddStuff(inputInfo);
            int tempTime = 0;
            bool isMake = m_MachineInfo.Making(out tempTime);
            if (isMake == false)
                return false;
            m_BurnTime = tempTime;
            SetCakeOvenMotion(CAKEOVEN_MOTION.CLOSE);
            return true;
        }
        return false;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Only colliders whose name contains "S_" are considered; the full name must still parse
        // as a StuffItems member below.
        if (col.name.Contains("S_") == false)
            return;

        if (m_CurMotion == CAKEOVEN_MOTION.WAIT)
        {
            m_SelectItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
            // The drop target is reported to GameManager only when the machine accepts this item
            // in WAIT.
            if (m_MachineInfo.IsAddStuff(m_SelectItem))
            {
                GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
            }
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        GameManager.Instance.TriggerExit(this.gameObject);
    }

    void OnTriggerStay2D(Collider2D col)
    {
        // While an item overlaps and this oven is not yet the recorded collision object, the enter
        // check reruns each frame. That catches an item that becomes acceptable, or the oven
        // reaching WAIT, during the overlap.
        if (GameManager.Instance.m_CollisionObj == this.gameObject)
            return;

        OnTriggerEnter2D(col);
    }

    void Selected()
    {
        if (m_CurMotion == CAKEOVEN_MOTION.WAIT)
        {
            SetCakeOvenMotion(CAKEOVEN_MOTION.READY);
        }
    }

    void UnSelected()
    {
        if (m_CurMotion == CAKEOVEN_MOTION.READY)
        {
            SetCakeOvenMotion(CAKEOVEN_MOTION.WAIT);
        }
    }

    void ClickCakeOven()
    {
        // Clicks in any other motion do nothing.
        if (m_CurMotion == CAKEOVEN_MOTION.DANGER)
        {
            CreateStuff(m_MachineInfo.Output[0]);
            SetCakeOvenMotion(CAKEOVEN_MOTION.OPEN_WAIT);
        }
    }

    void CreateStuff(StuffInfo info)
    {
        // The prefab is looked up by the stuff ID's name within the current area.
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), info.ID.ToString());
        GameObject resget = Instantiate(prefab) as GameObject;

        MyAssetBundle.ChangeShader(resget);
        resget.transform.parent = gameObject.transform;
        resget.transform.localScale = new Vector3(1f, 1f, 1f);
        MyCallBack mc = resget.AddComponent<MyCallBack>();
        mc.SetCallBack(Complete);

        Stuff stuffObj = resget.AddComponent<Stuff>();
        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16022.ToString());
        // For S_16002 at price level 1, both image names are "S_16002_1_on".
        string str = string.Format("{0}_{1}_{2}", info.ID, priceLv, "on");

        stuffObj.InitStuffWithImageName(info, new Vector3(-60.99432f, -67.39989f, -1f), str, str);
        // A spawned S_16002 is selected at once, and Complete("free") later finds it by that name.
        if (info.ID == StuffItems.S_16002)
        {
            GameManager.Instance.SelectObject(resget);
        }
    }

    void Complete(string str)
    {
        if (str.Equals("free"))
        {
            // "free" with a selected S_16002 destroys it and restores m_OldMotion. After a click
            // in DANGER that led to OPEN_WAIT, this returns to DANGER with m_Time not reset, so
            // the burn countdown continues.
            if (GameManager.Instance.m_SelectObj != null)
            {
                if (GameManager.Instance.m_SelectObj.name.Contains(StuffItems.S_16002.ToString()))
                {
                    SetCakeOvenMotion(m_OldMotion);
                    Destroy(GameManager.Instance.m_SelectObj);
                    GameManager.Instance.m_SelectObj = null;
                }
            }
        }
        else if (str.Equals("success"))
        {
            // "success" empties the oven by returning it to WAIT.
            SetCakeOvenMotion(CAKEOVEN_MOTION.WAIT);
        }
    }
}
