/*
 * Animates a Spine sign whose animation names are built from an id, and for id 0 ties taps to an
 * ad offer. InitNeonSign stores the id, places the sign in the second world, hooks
 * EndNeonSignMotion to Complete and starts the first motion. ClickNeonSign plays the touch from a
 * wait state, and EndNeonSignMotion then sends id 0 to WAIT_VITAMIN and other ids to WAIT. For id
 * 0, when no ad-watch time remains, a tap also shows a confirm box whose confirm callback runs
 * ShowAds. Update polls the ad timer once a second for id 0.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class NeonSign : MonoBehaviour
{
    enum NEONSIGN_MOTION
    {
        NONE,
        WAIT,
        WAIT_VITAMIN,
        TOUCH,
        OFF
    }

    const int MAX_DAILY_ADS = 5;

    SkeletonAnimation m_Ani;

    NEONSIGN_MOTION m_CurMotion;

    /// <summary>
    /// Selects the animation set (neon_&lt;id&gt;_...) and enables the ad behaviour when it is 0.
    /// </summary>
    int m_ID;
    /// <summary>
    /// Seconds accumulated since the last ad-timer check.
    /// </summary>
    float m_Time;

    Vector3 m_ClickPos;

    void Update()
    {
        if (UICamera.Raycast(Input.mousePosition))
            return;

        if (!WorldManager.Instance.m_bEnableClick)
            return;

        if (PopupUIManager.Instance.IsShowPopup())
            return;

        if (Input.GetMouseButtonDown(0))
        {
            m_ClickPos = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 mousePosition = Input.mousePosition;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit_2d = Physics2D.Raycast(worldPos, Vector2.zero);
            if (hit_2d.collider != null && gameObject == hit_2d.collider.gameObject)
            {
                float distance = Vector3.Distance(m_ClickPos, mousePosition);
                if (distance <= 20f)
                {
                    ClickNeonSign();
                }
            }
        }

        // This sits after the input checks, so frames cut short by the early returns also pause
        // this timer.
        if (m_ID == 0)
        {
            m_Time += Time.deltaTime;
            // The timer is reset to zero rather than reduced by one second, so any overshoot is
            // dropped; for example, at 1.03 s a check runs and counting restarts from 0.
            if(m_Time >= 1f)
            {
                m_Time = 0f;
                UpdateAdsTime();
            }
        }
    }
    public void InitNeonSign(int id)
    {
        m_ID = id;

        if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
        {
            // Other worlds keep the object's current position.
            gameObject.transform.position = new Vector3(889.0f, 117.0f, -10.0f);
        }

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndNeonSignMotion;

        if (m_ID == 0)
        {
            if (Extern.GetRemainderTimeFromSecond(Config.Instance.m_AdsWatchTime) <= 0)
            {
                SetNeonSignMotion(NEONSIGN_MOTION.OFF);
            }
            else
            {
                SetNeonSignMotion(NEONSIGN_MOTION.OFF);
            }
            // The timer is checked once at start, before Update's one-second polling begins.
            UpdateAdsTime();
        }
        else
        {
            // Signs other than id 0 start in the plain wait loop.
            SetNeonSignMotion(NEONSIGN_MOTION.WAIT);
        }
    }

    void SetNeonSignMotion(NEONSIGN_MOTION motion)
    {
        m_CurMotion = motion;
        m_Ani.skeleton.SetToSetupPose();
        switch (m_CurMotion)
        {
            case NEONSIGN_MOTION.WAIT:
                {
                    m_Ani.state.SetAnimation(0, "neon_" + m_ID + "_wait", false);
                }
                break;
            case NEONSIGN_MOTION.WAIT_VITAMIN:
                {
                    m_Ani.state.SetAnimation(0, "neon_" + m_ID + "_wait_vitamin", false);
                }
                break;
            case NEONSIGN_MOTION.TOUCH:
                {
                    m_Ani.state.SetAnimation(0, "neon_" + m_ID + "_touch", false);
                }
                break;
            case NEONSIGN_MOTION.OFF:
                {
                    // OFF loops, has no case in EndNeonSignMotion, and is ignored by
                    // ClickNeonSign, so the sign stays off until SetNeonSignMotion is called with
                    // another motion.
                    m_Ani.state.SetAnimation(0, "neon_" + m_ID + "_off", true);
                }
                break;
        }
    }

    void EndNeonSignMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case NEONSIGN_MOTION.WAIT:
                {
                    SetNeonSignMotion(NEONSIGN_MOTION.WAIT);
                }
                break;
            case NEONSIGN_MOTION.WAIT_VITAMIN:
                {
                    SetNeonSignMotion(NEONSIGN_MOTION.WAIT_VITAMIN);
                }
                break;
            case NEONSIGN_MOTION.TOUCH:
                {
                    // After a touch, id 0 settles into WAIT_VITAMIN and other ids into WAIT, and
                    // each then replays itself on every Complete.
                    SetNeonSignMotion(m_ID == 0 ? NEONSIGN_MOTION.WAIT_VITAMIN : NEONSIGN_MOTION.WAIT);
                }
                break;
        }
    }

    void ShowAds()
    {
        // The ad is shown, the next one for this sign is loaded, and then the sign switches to
        // OFF.
        Config.Instance.ShowAds();
        TnkAdsManager.Instance.Load(ADS_KIND.NEON_SIGN);
        SetNeonSignMotion(NEONSIGN_MOTION.OFF);
    }

    void ClickNeonSign()
    {
        if (UITutorialManager.Instance.m_IsTutorial)
            return;

        // Only the wait states accept a tap; TOUCH and OFF ignore it.
        if (m_CurMotion == NEONSIGN_MOTION.WAIT ||
            m_CurMotion == NEONSIGN_MOTION.WAIT_VITAMIN)
        {
            SetNeonSignMotion(NEONSIGN_MOTION.TOUCH);

            // The touch animation starts first; the confirm box appears only for id 0 when the
            // remaining ad-watch time is zero or less.
            if (m_ID == 0 && Extern.GetRemainderTimeFromSecond(Config.Instance.m_AdsWatchTime) <= 0)
            {
                GameExtern.ConfirmBox(Extern.GetMsg("AD_WATCH"), ShowAds, null);
            }
        }
    }

    void UpdateAdsTime()
    {
        int nRemainSecond = Extern.GetRemainderTimeFromSecond(Config.Instance.m_AdsWatchTime);
        if(nRemainSecond <= 0)
        {
        }
    }
}
