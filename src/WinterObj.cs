/*
 * Plays a Spine "wait" animation once and restarts it from the setup pose each time it completes,
 * so it repeats; InitWinterObj must be called to start the cycle.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class WinterObj : MonoBehaviour
{
    SkeletonAnimation m_Ani;

    public void InitWinterObj()
    {
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndWinterObjMotion;
        SetWinterObjMotion();
    }

    void SetWinterObjMotion()
    {
        m_Ani.state.ClearTrack(0);
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.SetAnimation(0, "wait", false);
    }

    void EndWinterObjMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        SetWinterObjMotion();
    }
}
