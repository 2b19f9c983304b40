/*
 * Plays the startup splash movie, shows a hidden logo object half a second later, then fades to
 * black and loads the title scene. Start builds the logo and calls ShowObnenixLogo, which
 * schedules LoadLogo and StopLogo with Invoke, and StopLogo in turn schedules GoTitleScene.
 * m_ChangeVolume carries over whether the native volume was changed, so StopLogo restores it only
 * in that case.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class LogoManager : MonoBehaviour
{
    /// <summary>
    /// Set only when music or sound is off; StopLogo reads it to decide whether to call
    /// OriginalVolume.
    /// </summary>
    private bool m_ChangeVolume = false;
    private GameObject m_Logo;

    [DllImport("__Internal")]
    private static extern void SetVolume_iOS();
    [DllImport("__Internal")]
    private static extern void OriginalVolume_iOS();

    private void Start()
    {
		Extern.UIRootChange_WebGl();

        GameSetting.Instance.Init(SCENE.LOGO);

        GameObject prefab = null;
        
        TnkAdsManager.Instance.Init();
        
        // 카카오 로고..
        prefab = Resources.Load("Prefabs/Logo/ObnenixLogo") as GameObject;
        

        m_Logo = GameObject.Instantiate<GameObject>(prefab);
        m_Logo.SetActive(false);
        ShowObnenixLogo();

        KochavaManager.Instance.Init();
    }

    void LoadLogo()
    {
        m_Logo.SetActive(true);
    }

    void ShowGlobalLogo()
    {
        LoadLogo();

        Invoke("StopLogo", 0.5f);
    }

    void ShowObnenixLogo()
    {
        if (GameSetting.Instance.Music == 0 || GameSetting.Instance.Sound == 0)
        {
            m_ChangeVolume = true;
            if (Network.Instance.GetActivity() != null)
                Network.Instance.GetActivity().CallStatic("SetVolume");
        }

        // Two listed device models get a separate movie file; every other model plays splash.mp4.
        if (SystemInfo.deviceModel.Equals("iPhone10,3") || SystemInfo.deviceModel.Equals("iPhone10,6"))
            Handheld.PlayFullScreenMovie("splash_x.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
        else
            Handheld.PlayFullScreenMovie("splash.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);

        // From here the logo is shown at 0.5 s and the fade starts at 1 s. The title scene loads
        // at 2 s, through the one-second Invoke inside StopLogo.
        Invoke("LoadLogo", 0.5f);
        Invoke("StopLogo", 1f);
    }

    void StopLogo()
    {
        if (m_ChangeVolume && Network.Instance.GetActivity() != null)
            Network.Instance.GetActivity().CallStatic("OriginalVolume");
        FadeInOut.Instance.StartAlphaFade(Color.black, false, 1f, 0f);
        Invoke("GoTitleScene", 1f);
    }

    void GoTitleScene()
    {
        Extern.GoScene(SCENE.TITLE);
    }
}
