/*
 * Controls a fire's Spine animation and accepts dragged wood pieces. It loops PLAY normally, and
 * Selected and UnSelected switch between PLAY and READY. When a wood object collides while this
 * fire is GameManager's collision object, FIRE plays once. The pizza shop is notified and the
 * dragged object is deleted with "success". When FIRE completes, the shop's fire time is set and
 * the fire returns to PLAY.
 */
using UnityEngine;
using Spine;

public class WoodFire : MonoBehaviour
{
    Spine.Unity.SkeletonAnimation m_Ani = null;
    WOODFIRE_MOTION m_CurMotion;

    public void InitWoodFire()
    {
        gameObject.transform.localPosition = new Vector3(730.0f, -490.0f, -170.0f);

        gameObject.name = "WoodFire";
        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += CompleteWoodFireMotion;
        MyAssetBundle.ChangeShader(gameObject);
        SetWoodFireMotion(WOODFIRE_MOTION.PLAY);
    }

    public void PauseSound()
    {
    }
    public void ResumeSound()
    {
    }
    public void SetWoodFireMotion(WOODFIRE_MOTION motion)
    {
        m_CurMotion = motion;
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        switch (m_CurMotion)
        {
            case WOODFIRE_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, "01_play", true); // 평소 활활활
                break;
            case WOODFIRE_MOTION.READY:
                m_Ani.state.SetAnimation(0, "02_ready", true); // 피자소재 올렸을때 불이꺼짐
                break;
            case WOODFIRE_MOTION.FIRE:
                Sound.Play(SND.PIZZA_FIRE_SND);
                m_Ani.state.SetAnimation(0, "03_fire", false); // 나무를 불에넣음 슉
                break;
        }
    }
    /// <summary>
    /// Only FIRE ends; PLAY and READY loop, so their completions change nothing.
    /// </summary>
    void CompleteWoodFireMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case WOODFIRE_MOTION.FIRE:
                ThemeManager.Instance.m_PizzaShop.SetFireTime();
                SetWoodFireMotion(WOODFIRE_MOTION.PLAY);
                break;
        }
    }

    public bool Collision(GameObject obj)
    {
        // Accepts a drop only when GameManager has already taken this fire as the collision
        // object.
        if (ReferenceEquals(gameObject, GameManager.Instance.m_CollisionObj))
        {
            // 나무를 드래그했을때
            if (obj.name.Contains("S_17058"))
            {
                // During FIRE the wood is refused and Collision returns false, so a second piece
                // cannot restart the animation.
                if (m_CurMotion != WOODFIRE_MOTION.FIRE)
                {
                    SetWoodFireMotion(WOODFIRE_MOTION.FIRE);
                    // The shop is notified before the dragged object is deleted, so the deletion
                    // happens after the fire state has changed.
                    ThemeManager.Instance.m_PizzaShop.SetFireMotion();

                    // 삭제.
                    GameManager.Instance.DeleteSelectObj("success");

                    return true;
                }
            }
        }

        return false;

    }

    #region Collider
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (ReferenceEquals(GameManager.Instance.m_SelectObj, gameObject))
        {
            return;
        }

        // Only objects whose name contains "S_17058" are reported to GameManager as touching this
        // fire.
        if (col.gameObject.name.Contains("S_17058"))
        {
            GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
        }
    }
    private void OnTriggerStay2D(Collider2D col)
    {
        // Re-runs the enter check on every stay callback until GameManager has taken this fire as
        // its collision object.
        if (ReferenceEquals(GameManager.Instance.m_CollisionObj, gameObject))
        {
            return;
        }

        OnTriggerEnter2D(col);

    }
    private void OnTriggerExit2D(Collider2D col)
    {
        if (ReferenceEquals(GameManager.Instance.m_SelectObj, gameObject))
        {
            return;
        }

        // 나갔을때
        GameManager.Instance.TriggerExit(gameObject);
    }
    #endregion


    void Selected()
    {
        // READY is entered only from PLAY, so selection never cuts a running FIRE short.
        if (m_CurMotion == WOODFIRE_MOTION.PLAY)
        {
            SetWoodFireMotion(WOODFIRE_MOTION.READY);
        }
    }
    void UnSelected()
    {
        // Returns to PLAY only from READY, leaving FIRE to finish through its completion handler.
        if (m_CurMotion == WOODFIRE_MOTION.READY)
        {
            SetWoodFireMotion(WOODFIRE_MOTION.PLAY);
        }
    }
}

public enum WOODFIRE_MOTION
{
	PLAY,
	READY,
	FIRE
}
