/*
 * Plays a repeating idle on a Spine skeleton and, on a tap, plays a touch animation, locks world
 * clicks and, once that animation ends, opens DailyRewardPopup and unlocks clicks. Update turns a
 * press and release on this object's 2D collider into a tap. InitFacebookBench must run first,
 * because it fetches the skeleton and hooks the Complete handler that drives every later motion
 * change. m_CurMotion is the state the three methods share, and it decides what the end of an
 * animation leads to.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class FacebookBench : MonoBehaviour
{
    /// <summary>
    /// Set in InitFacebookBench and used by every motion call, so it must be set before the first
    /// tap or Complete event.
    /// </summary>
    SkeletonAnimation m_Ani;

    BENCH_MOTION m_CurMotion;
    /// <summary>
    /// Screen position at mouse-down, compared at mouse-up to tell a tap from a drag.
    /// </summary>
    Vector3 m_ClickPos;

    /// <summary>
    /// The checks run in order: a UI hit, disabled world clicks or an open popup skips the frame,
    /// including the mouse-down record.
    /// </summary>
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
            // A zero direction makes this a point test that returns whatever collider lies under
            // worldPos.
            RaycastHit2D hit_2d = Physics2D.Raycast(worldPos, Vector2.zero);
            if (hit_2d.collider != null && gameObject == hit_2d.collider.gameObject)
            {
                float distance = Vector3.Distance(m_ClickPos, mousePosition);
                // A pointer move of at most 20 screen pixels counts as a tap; for example, a press
                // at (100,100) released at (112,116) is exactly 20 px away and still clicks.
                if (distance <= 20f)
                {
                    ClickBench();
                }
            }
        }
    }

    public void InitFacebookBench()
    {
        // Any other world leaves the position unchanged.
        if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
        {
            gameObject.transform.position = new Vector3(-762.0f, -646.0f, -100f);
        }
        else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
        {
            gameObject.transform.position = new Vector3(-858.0f, -447.0f, -100f);
        }

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Complete fires when a non-looping animation ends; the handler picks what follows from
        // m_CurMotion.
        m_Ani.state.Complete += EndFacebookBenchMotion;

        SetFacebookBenchMotion(BENCH_MOTION.WAIT);
    }

    public void SetFacebookBenchMotion(BENCH_MOTION motion)
    {
        m_CurMotion = motion;

        // Clearing track 0 first lets the new animation replace the old one outright.
        m_Ani.state.ClearTrack(0);
        switch (m_CurMotion)
        {
            case BENCH_MOTION.WAIT:
                {
                    // Played without looping, so Complete fires at its end and
                    // EndFacebookBenchMotion replays it.
                    m_Ani.state.SetAnimation(0, "facebook_wait", false);
                }
                break;
            case BENCH_MOTION.TOUCH:
                {
                    m_Ani.state.SetAnimation(0, "facebook_touch", false);
                }
                break;
        }
    }

    void EndFacebookBenchMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case BENCH_MOTION.WAIT:
                {
                    SetFacebookBenchMotion(BENCH_MOTION.WAIT);
                }
                break;
            case BENCH_MOTION.TOUCH:
                {
                    // Reached only after the touch animation has played in full; clicks are
                    // re-enabled here, undoing the lock set in ClickBench.
                    DailyRewardPopup.Instance.Init(true);
                    SetFacebookBenchMotion(BENCH_MOTION.WAIT);
                    WorldManager.Instance.m_bEnableClick = true;
                }
                break;
        }
    }

    void ClickBench()
    {
        if (UITutorialManager.Instance.m_IsTutorial)
            return;

        // Taps are ignored while the touch animation is already playing.
        if (m_CurMotion == BENCH_MOTION.TOUCH)
            return;

        // Blocks clicks on every object that checks this flag until EndFacebookBenchMotion sets it
        // back.
        WorldManager.Instance.m_bEnableClick = false;

        SetFacebookBenchMotion(BENCH_MOTION.TOUCH);
    }
}
