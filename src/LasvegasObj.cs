/*
 * Replays one non-looping Spine animation whenever it completes, which gives an endless idle.
 * InitLasvegasObj fetches the skeleton, hooks Complete and starts the first play.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class LasvegasObj : MonoBehaviour
{
    SkeletonAnimation m_Ani;

    public void InitLasvegasObj()
    {
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndLasvegasObjMotion;

        SetLasvegasObjMotion();
    }

    void SetLasvegasObjMotion()
    {
        // Clearing the track and resetting the pose make each replay start from the same base.
        m_Ani.state.ClearTrack(0);
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.SetAnimation(0, "wait", false);
    }

    void EndLasvegasObjMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        SetLasvegasObjMotion();
    }
}
