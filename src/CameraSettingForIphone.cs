/*
 * A MonoBehaviour whose Start is empty, so attaching it changes no camera setting.
 */
using UnityEngine;

public class CameraSettingForIphone : MonoBehaviour
{
	void Start ()
	{
	}
}
