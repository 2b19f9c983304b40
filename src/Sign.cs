/*
 * Shows a Spine-animated sign that keeps replaying its wait animation and plays a touch animation
 * when tapped. InitSign stores the id, hooks the Complete event and starts waiting; it must run
 * before any tap, because the animations depend on it. Update counts a release as a tap only when
 * no UI hit, disabled click or popup blocks input. The release point must also hit this object's
 * 2D collider, with the pointer having moved at most 20 pixels since the press.
 */
using Spine;
using Spine.Unity;
using UnityEngine;


public class Sign : MonoBehaviour
{
    enum SIGN_MOTION
    {
        NONE,
        WAIT,
        TOUCH,
    }

    SkeletonAnimation m_Ani;

    SIGN_MOTION m_CurMotion = SIGN_MOTION.NONE;

    int m_ID = 0;

    Vector3 m_ClickPos = Vector3.zero;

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
            // Press and release points are both screen positions, so only their distance is used
            // as a tap test.
            m_ClickPos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            Vector3 clickEndPos = Input.mousePosition;

            Vector3 vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero direction makes the 2D raycast test only the point under the pointer.
            RaycastHit2D hit = Physics2D.Raycast(vec, Vector2.zero);
            if (hit.collider != null)
            {
                if (gameObject == hit.collider.gameObject)
                {
                    float distance = Vector3.Distance(m_ClickPos, clickEndPos);
                    if (distance <= 20)
                    {
                        ClickSign();
                    }
                }
            }
        }
    }

    public void InitSign(int id)
    {
        m_ID = id;

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndSignMotion;

        SetSignMotion(SIGN_MOTION.WAIT);
    }

    void SetSignMotion(SIGN_MOTION motion)
    {
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case SIGN_MOTION.WAIT:
                // Animation names are built from the id, so id 3 plays sign_3_wait or
                // sign_3_touch. Both play once and rely on EndSignMotion to continue.
                m_Ani.state.SetAnimation(0, "sign_" + m_ID + "_wait", false);
                break;
            case SIGN_MOTION.TOUCH:
                m_Ani.state.SetAnimation(0, "sign_" + m_ID + "_touch", false);
                break;
        }
    }

    /// <summary>
    /// Every completed motion returns to wait, so wait repeats endlessly and touch plays once.
    /// </summary>
    void EndSignMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case SIGN_MOTION.WAIT:
                SetSignMotion(SIGN_MOTION.WAIT);
                break;
            case SIGN_MOTION.TOUCH:
                SetSignMotion(SIGN_MOTION.WAIT);
                break;
        }
    }


    void ClickSign()
    {
        // Taps are ignored during the tutorial.
        if (UITutorialManager.Instance.m_IsTutorial)
            return;

        SetSignMotion(SIGN_MOTION.TOUCH);
    }
}
