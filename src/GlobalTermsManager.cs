/*
 * Keeps one terms panel, built from a prefab under UI Root, whose two buttons start Facebook or
 * guest login through GlobalTitleManager. Init must run before ShowTerms, since it creates the
 * panel that ShowTerms toggles, and it leaves the panel hidden.
 */
using UnityEngine;

public class GlobalTermsManager : MonoBehaviour {
    
    private static GlobalTermsManager _Instance = null;

    private GameObject m_Terms;
    private UIButton btnFacebookLogin = null;
    private UIButton btnGuestLogin = null;


    public static GlobalTermsManager Instance
    {
        get
        {
            // Reuses any instance in the scene and otherwise creates a GameObject carrying a new
            // one, so the getter never returns null.
            if (!_Instance)
            {
                _Instance = FindObjectOfType(typeof(GlobalTermsManager)) as GlobalTermsManager;

                if (!_Instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "GlobalTermsManager";
                    _Instance = obj.AddComponent(typeof(GlobalTermsManager)) as GlobalTermsManager;
                }
            }

            return _Instance;
        }
    }

    /// <summary>
    /// Lets callers check for an instance without the getter creating one.
    /// </summary>
    public static bool IsCreatedInstance()
    {
        if (_Instance == null)
        {
            return false;
        }

        return true;
    }
    
    void OnDestroy()
    {
        // Clearing the reference makes the next Instance access search or build again instead of
        // holding a destroyed object.
        _Instance = null;
    }

    public void Init()
    {
        GameObject uiRoot = GameObject.Find("UI Root");
        m_Terms = Instantiate(Resources.Load("Prefabs/Logo/GlobalTerms")) as GameObject;
        m_Terms.transform.parent = uiRoot.transform;
        m_Terms.transform.localScale = new Vector3(1f, 1f, 1f);
        UIButton[] buttons = m_Terms.GetComponentsInChildren<UIButton>();
        foreach(UIButton btn in buttons)
        {
            // Buttons are matched by exact name; any other buttons are left unwired.
            if(btn.name.Equals("facebookLogin"))
            {
                btnFacebookLogin = btn;
                btnFacebookLogin.onClick.Add(new EventDelegate(ClickFacebookLogin));
            }
            if(btn.name.Equals("guestLogin"))
            {
                btnGuestLogin = btn;
                btnGuestLogin.onClick.Add(new EventDelegate(ClickGuestLogin));
            }
        }
        
        ShowTerms(false);
    }
    
    public void ShowTerms(bool show)
    {
        m_Terms.SetActive(show);
    }

    private void ClickFacebookLogin()
    {
        // With no stored email, login starts at once; otherwise the email is shown in a
        // confirmation box and Ok starts the same login.
        if (GameSetting.Instance.Email.Equals(string.Empty))
        {
            GlobalTitleManager.Instance.ClickFacebookLoginButton();
        }
        else
        {
            GameExtern.ConfirmBigBox(GameSetting.Instance.Email + "\n\n" + Extern.GetMsg("GUEST_FACEBOOK_INFO"), Ok, null);
        }
    }

    private void ClickGuestLogin()
    {
        GlobalTitleManager.Instance.ClickGuestLoginButton();
    }

    private void Ok()
    {
        GlobalTitleManager.Instance.ClickFacebookLoginButton();
    }

}
