/*
 * Runs a random idle loop on a Spine character and opens LoolooPopup with a sound when the
 * character is tapped. InitWorldLooloo places and scales the object, hooks EndWorldLoolooMotion to
 * Complete and starts the base idle. Each completion then picks the next idle from m_CurMotion.
 * The tap neither changes the animation nor locks world clicks, so the idle keeps cycling while
 * the popup is open.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class Looloo : MonoBehaviour
{
    /// <summary>
    /// NONE is never assigned here; only the three waits are played.
    /// </summary>
    enum WORLD_LOOLOO_MOTION
    {
        NONE,
        WAIT_0,
        WAIT_1,
        WAIT_2
    }

    SkeletonAnimation m_Ani;

    WORLD_LOOLOO_MOTION m_CurMotion;

    /// <summary>
    /// Mouse-down screen position, used to reject releases more than 20 pixels away.
    /// </summary>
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
                    ClickWorldLooloo();
                }
            }
        }
    }

    public void InitWorldLooloo()
    {
        // A fixed position and a quarter scale, the same in every world.
        gameObject.transform.position = new Vector3(1026f, -426.0f, -12f);
        gameObject.transform.localScale = new Vector3(0.25f, 0.25f, 1f);

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndWorldLoolooMotion;

        SetWorldLoolooMotion(WORLD_LOOLOO_MOTION.WAIT_0);
    }

    void SetWorldLoolooMotion(WORLD_LOOLOO_MOTION motion)
    {
        // There is no ClearTrack or setup-pose reset here; SetAnimation replaces the current entry
        // on track 0.
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case WORLD_LOOLOO_MOTION.WAIT_0:
                {
                    m_Ani.state.SetAnimation(0, "st_idle", false);
                }
                break;
            case WORLD_LOOLOO_MOTION.WAIT_1:
                {
                    m_Ani.state.SetAnimation(0, "st_idle2", false);
                }
                break;
            case WORLD_LOOLOO_MOTION.WAIT_2:
                {
                    m_Ani.state.SetAnimation(0, "st_idle3", false);
                }
                break;
        }
    }

    void EndWorldLoolooMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case WORLD_LOOLOO_MOTION.WAIT_0:
                {
                    // Values 0 to 49 repeat the base idle (50%), 50 to 74 play the second idle
                    // (25%), and 75 to 99 play the third (25%).
                    int random = Random.Range(0, 100);
                    if (random < 50)
                    {
                        SetWorldLoolooMotion(WORLD_LOOLOO_MOTION.WAIT_0);
                    }
                    else if (random >= 50 && random < 75)
                    {
                        SetWorldLoolooMotion(WORLD_LOOLOO_MOTION.WAIT_1);
                    }
                    else
                    {
                        SetWorldLoolooMotion(WORLD_LOOLOO_MOTION.WAIT_2);
                    }
                }
                break;
            case WORLD_LOOLOO_MOTION.WAIT_1:
            case WORLD_LOOLOO_MOTION.WAIT_2:
                {
                    // A variation always returns to the base idle, so two variations never play
                    // back to back.
                    SetWorldLoolooMotion(WORLD_LOOLOO_MOTION.WAIT_0);
                }
                break;
        }
    }

    /// <summary>
    /// Tutorial mode suppresses the tap; otherwise every tap plays the sound and calls Init on the
    /// popup.
    /// </summary>
    void ClickWorldLooloo()
    {
        if (UITutorialManager.Instance.m_IsTutorial)
            return;

        Sound.Play(SND.LULU_SND);
        LoolooPopup.Instance.Init();
    }
}
