/*
 * Wraps Unity's Social API with Google Play Games as the active platform: a lazily
 * found-or-created singleton component, sign-in and sign-out, achievement unlocks and leaderboard
 * score posts. Init must run before Login or any report, because Activate is what makes
 * Social.Active the Play Games platform, and Logout casts Social.Active to that type. Every report
 * method first checks IsLogin, which reads the platform's authentication state directly, so
 * reports made while signed out are dropped rather than queued. Each achievement overload turns
 * its input into an ID and reports 100 percent progress.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayManager : MonoBehaviour
{
    public GooglePlayManager()
    {
    }

    /// <summary>
    /// Cached instance for the Instance property; Unity's overloaded bool test treats a destroyed
    /// component as false, so a destroyed instance is looked up again instead of being returned.
    /// </summary>
    private static GooglePlayManager _Instance = null;

    public static GooglePlayManager Instance
    {
        get
        {
            if (!_Instance)
            {
                // Searches the loaded scene first, so a manager already placed in a scene is
                // reused rather than duplicated.
                _Instance = FindObjectOfType(typeof(GooglePlayManager)) as GooglePlayManager;

                if (!_Instance)
                {
                    var obj = new GameObject("GooglePlayManager");
                    _Instance = obj.AddComponent(typeof(GooglePlayManager)) as GooglePlayManager;
                    // Only an instance created here is kept across scene loads; one found in the
                    // scene keeps its normal lifetime.
                    DontDestroyOnLoad(obj);
                }
            }
            return _Instance;
        }
    }
    public void Init()
    {
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
        // After Activate, Social calls such as Authenticate, ReportProgress and ReportScore go to
        // Google Play Games instead of Unity's default platform.
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

    private bool isLogin;

    /// <summary>
    /// Holds the caller's callback until the asynchronous Authenticate result arrives; a second
    /// Login before the first finishes replaces it, so only the latest callback hears the result.
    /// </summary>
    private MyGooglePlayFunc _CallFunc;
        
    public void Login(MyGooglePlayFunc func)
    {
        isLogin = false;
        _CallFunc = func;
        // When the user is already signed in, the callback runs right away with true and no
        // platform round trip is made.
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(LoginCallBack);
        }
        else
        {
            isLogin = true;
            if (_CallFunc != null)
                _CallFunc(true);
        }
    }

    /// <summary>
    /// Runs when the platform finishes authentication; forwards the success flag to whichever
    /// callback Login stored last.
    /// </summary>
    private void LoginCallBack(bool result)
    {
        isLogin = result;
        if (_CallFunc != null)
            _CallFunc(result);
    }

    public void Logout(GameObject CallObj = null, string CallFunc = null)
    {
        if (Social.localUser.authenticated)
        {
            ((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
        }
        isLogin = false;
    }

    /// <summary>
    /// Asks the platform each time, so it stays correct even if authentication changes outside
    /// Login and Logout.
    /// </summary>
    public bool IsLogin()
    {
        return Social.localUser.authenticated;
    }

    #region 成就

    public void Achievements(AreaItems Area)
    {
        if (!IsLogin())
            return;
        string id = string.Empty;
        // Each of the twelve areas A_0001 to A_0012 maps to its own achievement ID.
        switch (Area)
        {
            case AreaItems.A_0001:
                id = "<ACHIEVEMENT_ID_A_0001>";
                break;
            case AreaItems.A_0002:
                id = "<ACHIEVEMENT_ID_A_0002>";
                break;
            case AreaItems.A_0003:
                id = "<ACHIEVEMENT_ID_A_0003>";
                break;
            case AreaItems.A_0004:
                id = "<ACHIEVEMENT_ID_A_0004>";
                break;
            case AreaItems.A_0005:
                id = "<ACHIEVEMENT_ID_A_0005>";
                break;
            case AreaItems.A_0006:
                id = "<ACHIEVEMENT_ID_A_0006>";
                break;
            case AreaItems.A_0007:
                id = "<ACHIEVEMENT_ID_A_0007>";
                break;
            case AreaItems.A_0008:
                id = "<ACHIEVEMENT_ID_A_0008>";
                break;
            case AreaItems.A_0009:
                id = "<ACHIEVEMENT_ID_A_0009>";
                break;
            case AreaItems.A_0010:
                id = "<ACHIEVEMENT_ID_A_0010>";
                break;
            case AreaItems.A_0011:
                id = "<ACHIEVEMENT_ID_A_0011>";
                break;
            case AreaItems.A_0012:
                id = "<ACHIEVEMENT_ID_A_0012>";
                break;
            default:
                break;
        }
        // Progress of 100 marks the achievement as fully unlocked, not partly advanced.
        Social.ReportProgress(id, 100.0f, AchievementsCallBack);
    }
    public void Achievements(AreaItems Area, GameMode Mode)
    {
        if (!IsLogin())
            return;
        // RANKING mode has no achievements here, so nothing is reported for it.
        if (Mode == GameMode.RANKING)
            return;
        string id = string.Empty;
        // NORMAL and MASTER map the same twelve areas to two separate ID sets, so clearing one
        // area earns a different achievement in each mode, for example A_0003 in MASTER reports
        // the M_0003 ID.
        if (Mode == GameMode.NORMAL)
        {
            switch (Area)
            {
                case AreaItems.A_0001:
                    id = "<ACHIEVEMENT_ID_S_0001>";
                    break;
                case AreaItems.A_0002:
                    id = "<ACHIEVEMENT_ID_S_0002>";
                    break;
                case AreaItems.A_0003:
                    id = "<ACHIEVEMENT_ID_S_0003>";
                    break;
                case AreaItems.A_0004:
                    id = "<ACHIEVEMENT_ID_S_0004>";
                    break;
                case AreaItems.A_0005:
                    id = "<ACHIEVEMENT_ID_S_0005>";
                    break;
                case AreaItems.A_0006:
                    id = "<ACHIEVEMENT_ID_S_0006>";
                    break;
                case AreaItems.A_0007:
                    id = "<ACHIEVEMENT_ID_S_0007>";
                    break;
                case AreaItems.A_0008:
                    id = "<ACHIEVEMENT_ID_S_0008>";
                    break;
                case AreaItems.A_0009:
                    id = "<ACHIEVEMENT_ID_S_0009>";
                    break;
                case AreaItems.A_0010:
                    id = "<ACHIEVEMENT_ID_S_0010>";
                    break;
                case AreaItems.A_0011:
                    id = "<ACHIEVEMENT_ID_S_0011>";
                    break;
                case AreaItems.A_0012:
                    id = "<ACHIEVEMENT_ID_S_0012>";
                    break;
                default:
                    break;
            }
        }
        else if (Mode == GameMode.MASTER)
        {
            switch (Area)
            {
                case AreaItems.A_0001:
                    id = "<ACHIEVEMENT_ID_M_0001>";
                    break;
                case AreaItems.A_0002:
                    id = "<ACHIEVEMENT_ID_M_0002>";
                    break;
                case AreaItems.A_0003:
                    id = "<ACHIEVEMENT_ID_M_0003>";
                    break;
                case AreaItems.A_0004:
                    id = "<ACHIEVEMENT_ID_M_0004>";
                    break;
                case AreaItems.A_0005:
                    id = "<ACHIEVEMENT_ID_M_0005>";
                    break;
                case AreaItems.A_0006:
                    id = "<ACHIEVEMENT_ID_M_0006>";
                    break;
                case AreaItems.A_0007:
                    id = "<ACHIEVEMENT_ID_M_0007>";
                    break;
                case AreaItems.A_0008:
                    id = "<ACHIEVEMENT_ID_M_0008>";
                    break;
                case AreaItems.A_0009:
                    id = "<ACHIEVEMENT_ID_M_0009>";
                    break;
                case AreaItems.A_0010:
                    id = "<ACHIEVEMENT_ID_M_0010>";
                    break;
                case AreaItems.A_0011:
                    id = "<ACHIEVEMENT_ID_M_0011>";
                    break;
                case AreaItems.A_0012:
                    id = "<ACHIEVEMENT_ID_M_0012>";
                    break;
                default:
                    break;
            }
        }
        Social.ReportProgress(id, 100.0f, AchievementsCallBack);
    }
    /// <summary>
    /// Takes an achievement ID directly for unlocks that are not tied to an area or mode.
    /// </summary>
    public void Achievements(string ID)
    {
        if (!IsLogin())
            return;
        Social.ReportProgress(ID, 100.0f, AchievementsCallBack);
    }

    private void AchievementsCallBack(bool result)
    {

    }

    public void ShowAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }
    #endregion

    #region リーダーボード

    /// <summary>
    /// Posts a score to the leaderboard named by ID; the score is a long, the type
    /// Social.ReportScore expects.
    /// </summary>
    public void Leaderboard(long score, string ID)
    {
        if (!IsLogin())
            return;
        Social.ReportScore(score, ID, LeaderboardCallBack);
    }

    private void LeaderboardCallBack(bool result)
    {

    }

    public void ShowLeaderboardUI()
    {
        Social.ShowLeaderboardUI();
    }
    #endregion
}
