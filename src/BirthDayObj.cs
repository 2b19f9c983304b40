using UnityEngine;

using Spine;
using Spine.Unity;

/// <summary>
/// One of the birthday decorations of the world map ("BirthDay/Birth_1" to "Birth_4"; each
/// prefab carries its position). It only loops its idle.
/// </summary>
public class BirthDayObj : MonoBehaviour
{
	SkeletonAnimation m_Ani;
	int m_Index;

	public void InitBirthDayObj(int index)
	{
		m_Index = index;
		name = "Birth_" + m_Index;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndBirthDayObjMotion;

		SetBirthDayObjMotion();
	}

	/// <summary>
	/// Replays "wait" from the setup pose on every completion, giving an endless idle loop.
	/// </summary>
	void SetBirthDayObjMotion()
	{
		m_Ani.state.ClearTrack(0);
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.SetAnimation(0, "wait", false);
	}

	void EndBirthDayObjMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		SetBirthDayObjMotion();
	}
}
