/*
 * Plays one of three Spine animations picked at random and picks again each time one completes,
 * for as long as the object exists. InitLasvegasAddObj starts the cycle and hooks the Complete
 * event.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class LasvegasAddObj : MonoBehaviour
{
    SkeletonAnimation m_Ani;

    public void InitLasvegasAddObj()
    {
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndLasvegasObjMotion;

        SetLasvegasAddObjMotion();
    }

    void SetLasvegasAddObjMotion()
    {
        // The integer Range excludes its upper bound, so the value is 1, 2 or 3, giving names such
        // as "2_loop".
        int random = Random.Range(1, 4);

        m_Ani.state.ClearTrack(0);
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.SetAnimation(0, random + "_loop", false);
    }

    void EndLasvegasObjMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        SetLasvegasAddObjMotion();
    }
}
