/*
 * At start, resets the time counter, finds the UILabel on the scene object named Frame and clears
 * its text.
 */
using UnityEngine;

public class Frame : MonoBehaviour 
{
	private float					m_Time;
	private int						m_Frame;
	private UILabel					m_labelFrame;
	// Use this for initialization
	private void Start () 
	{
		m_Time						= 0.0f;
		m_labelFrame 				= GameObject.Find ("Frame").GetComponent<UILabel> ();
		m_labelFrame.text			= string.Empty;
	}
}
