/*
 * Sets the camera's aspect ratio to WIDTH / HEIGHT once at start, which is 16:9 with the defaults.
 */
using UnityEngine;

public class CameraAspect : MonoBehaviour
{
	public float WIDTH  = 1920.0f;
	public float HEIGHT = 1080.0f;

	void Start () {

		GetComponent<Camera>().aspect = WIDTH / HEIGHT;
	}
}
