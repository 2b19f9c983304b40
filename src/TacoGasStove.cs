using UnityEngine;
using Spine.Unity;

/// <summary>
/// The gas range under one taco pan slot (the Mexican shop). TacoPanManager places it and turns
/// its fire off when the slot's pan is replaced.
/// </summary>
public class TacoGasStove : MonoBehaviour
{
	private SkeletonAnimation m_Ani = null;
	private TACO_GASSTOVE_MOTION m_CurMotion = TACO_GASSTOVE_MOTION.OFF;

	public void InitTacoGasStove(Vector3 pos, Vector3 scale)
	{
		gameObject.transform.localPosition = pos;
		gameObject.transform.localScale = scale;

		MyAssetBundle.ChangeShader(gameObject);
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

		SetTacoGasStoveMotion(TACO_GASSTOVE_MOTION.OFF);
	}

	public void SetTacoGasStoveMotion(TACO_GASSTOVE_MOTION motion)
	{
		m_CurMotion = motion;

		if (m_Ani == null)
		{
			return;
		}

		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
			case TACO_GASSTOVE_MOTION.OFF:
				m_Ani.state.SetAnimation(0, "off", true);
				break;
		}
	}
}
