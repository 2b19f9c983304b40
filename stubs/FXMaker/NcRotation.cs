// Stand-in for FXMaker's NcRotation: spins its transform while enabled.
using UnityEngine;

public class NcRotation : MonoBehaviour
{
	public bool m_bWorldSpace;
	public Vector3 m_vRotationValue = new Vector3(0f, 0f, 360f); // degrees per second

	void Update()
	{
		Vector3 step = m_vRotationValue * Time.deltaTime;
		if (m_bWorldSpace) transform.rotation = Quaternion.Euler(step) * transform.rotation;
		else transform.Rotate(step);
	}
}
