/*
 * Drives a Spine character that opens PowerBallManager when tapped, and that starts in a looping
 * free animation when the spin timer has run out at init. InitLuckMan places the object per world,
 * hooks EndLuckManMotion to Complete, and picks FREE or WAIT from the remaining time of the user's
 * PowerBallSpinTime. A tap locks world clicks and plays the touch; when the touch completes, it
 * opens PowerBallManager, returns to a random wait and unlocks clicks. SetLuckManMotion and
 * LUCKMAN_MOTION are public, so code outside the class can set the motion directly.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class LuckMan : MonoBehaviour 
{
    /// <summary>
    /// Screen position at mouse-down, compared at release to tell a tap from a drag.
    /// </summary>
    Vector3 m_ClickPos;

    SkeletonAnimation m_Ani;

    LUCKMAN_MOTION m_CurMotion;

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
                    ClickLuckMan();
                }
            }
        }
    }

    public void InitLuckMan()
    {
        if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
        {
            gameObject.transform.position = new Vector3(-376f, -553f, -100f);
        }
        else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
        {
            gameObject.transform.position = new Vector3(-337f, -684f, -100f);
        }

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndLuckManMotion;

        // A remaining time of zero or less selects FREE; any positive remainder selects the random
        // wait.
        if (Extern.GetRemainderTimeFromSecond(ModelManager.Instance.GetUserData().PowerBallSpinTime) <= 0)
        {
            SetLuckManMotion(LUCKMAN_MOTION.FREE);
        }
        else
        {
            SetLuckManMotion(LUCKMAN_MOTION.WAIT);
        }
    }

    public void SetLuckManMotion(LUCKMAN_MOTION motion)
    {
        m_CurMotion = motion;

        // The setup pose is reset before every motion, so each one starts from the same base.
        m_Ani.skeleton.SetToSetupPose();
        switch (m_CurMotion)
        {
            case LUCKMAN_MOTION.WAIT:
                {
                    // The integer range gives 0 to 3, so wait_0 through wait_3; a new one is drawn
                    // each time a wait ends.
                    int motion_count = Random.Range(0, 4);
                    m_Ani.state.SetAnimation(0, "wait_" + motion_count, false);
                }
                break;
            case LUCKMAN_MOTION.TOUCH:
                {
                    m_Ani.state.SetAnimation(0, "touch", false);
                }
                break;
            case LUCKMAN_MOTION.FREE:
                {
                    // FREE loops, so Complete fires on every loop, but EndLuckManMotion has no
                    // FREE case; it keeps playing until SetLuckManMotion is called again, for
                    // instance by a tap.
                    m_Ani.state.SetAnimation(0, "free", true);
                }
                break;
        }
    }

    void EndLuckManMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case LUCKMAN_MOTION.WAIT:
                {
                    SetLuckManMotion(LUCKMAN_MOTION.WAIT);
                }
                break;
            case LUCKMAN_MOTION.TOUCH:
                {
                    // Opened only after the touch finishes; the wait that follows never returns to
                    // FREE, whatever the timer says.
                    PowerBallManager.Instance.Init();
                    SetLuckManMotion(LUCKMAN_MOTION.WAIT);
                    WorldManager.Instance.m_bEnableClick = true;
                }
                break;
        }
    }

    void ClickLuckMan()
    {
        if (UITutorialManager.Instance.m_IsTutorial)
            return;

        // Repeat taps during the touch are ignored; a tap in FREE or WAIT goes ahead.
        if (m_CurMotion == LUCKMAN_MOTION.TOUCH)
            return;

        // Stays locked until the touch animation ends.
        WorldManager.Instance.m_bEnableClick = false;

        SetLuckManMotion(LUCKMAN_MOTION.TOUCH);
    }
}

public enum LUCKMAN_MOTION
{
	WAIT,
	TOUCH,
	FREE
}
