/*
 * Spawns the Ferris wheel prefab, freezes its animation, and starts a looping animation four
 * seconds later. A lazily found or created singleton gives other code access to it, and OnDestroy
 * clears the static reference so a later scene can create a new one.
 */
using UnityEngine;
using JsonFx.Json;
using ZalsaTo;
using Spine;
using Spine.Unity;

public class FerrisWheel : MonoBehaviour
{
    SkeletonAnimation m_Ani;
    public FerrisWheel()
    {
    }

    static FerrisWheel _instance = null;
    public static FerrisWheel Instance
    {
        get
        {
            // Searches the scene first and creates a new host object only if none exists.
            if (_instance == null)
            {
                _instance = (FerrisWheel)FindObjectOfType(typeof(FerrisWheel));

                if (_instance == null)
                {
                    GameObject container = new GameObject("FerrisWheel");
                    _instance = (FerrisWheel)container.AddComponent(typeof(FerrisWheel));
                }
            }
            return _instance;
        }
    }
    void OnDestroy()
    {
        _instance = null;
    }

    public void InitFerrisWheel(int lv)
    {
        GameObject bundle = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "FerrisWheel");
        GameObject obj = (GameObject)Instantiate(bundle);
        obj.transform.localPosition = new Vector3(782, 531, 392);

        MyAssetBundle.ChangeShader(obj);

        m_Ani = obj.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.skeleton.SetSkin(lv.ToString());
        // Speed 0 holds the skeleton still until PlayAni runs.
        m_Ani.state.TimeScale = 0.0f;

        // Invoke finds the method by its name string, so renaming PlayAni would silently stop the
        // wheel from starting.
        Invoke("PlayAni", 4.0f);
    }

    private void PlayAni()
    {
        // Clearing the track and resetting the pose before the loop starts the animation from a
        // clean setup pose.
        m_Ani.state.ClearTrack(0);
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.TimeScale = 1.0f;
        m_Ani.state.SetAnimation(0, "roof", true);
    }
}
