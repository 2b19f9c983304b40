/*
 * Applies the shared UI root change, then sends the player straight to the title scene.
 */
using UnityEngine;

public class ResumeManager : MonoBehaviour
{
    private void Start()
    {
		Extern.UIRootChange_WebGl();
        Extern.GoTitleScene();
    }
}
