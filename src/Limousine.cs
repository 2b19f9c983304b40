/*
 * Animates a Spine skeleton that idles with random variations and, when tapped, plays a touch
 * animation and then moves the player between the first and second world. InitLimousine places and
 * orients the object for the current world, hooks EndLimousineMotion to Complete and starts the
 * idle. From then on, each completed animation chooses the next one through m_CurMotion. A tap
 * locks world clicks and plays the touch. When the touch completes, it either opens LimousinePopup
 * (first world with an area star count below zero) or starts a fade and schedules ChangeWorld,
 * which stores the new world and loads its scene.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class Limousine : MonoBehaviour 
{
    /// <summary>
    /// NONE is never assigned by this class.
    /// </summary>
    enum LIMOUSINE_MOTION
    {
        NONE,
        TOUCH,
        WAIT_1,
        WAIT_2,
        WORLD
    }

    SkeletonAnimation m_Ani;
    /// <summary>
    /// Written only by SetLimousionMotion; EndLimousineMotion reads it to choose what follows.
    /// </summary>
    LIMOUSINE_MOTION m_CurMotion;

    Vector3 m_ClickPos;

    void Update()
    {
        if (UICamera.Raycast(Input.mousePosition))
            return;

        if (!WorldManager.Instance.m_bEnableClick)
            return;

        if (PopupUIManager.Instance.IsShowPopup())
            return;

        if (Input.GetMouseButtonDown(0))
        {
            m_ClickPos = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 mousePosition = Input.mousePosition;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit_2d = Physics2D.Raycast(worldPos, Vector2.zero);
            if (hit_2d.collider != null && gameObject == hit_2d.collider.gameObject)
            {
                float distance = Vector3.Distance(m_ClickPos, mousePosition);
                if (distance <= 20f)
                {
                    ClickLimousine();
                }
            }
        }
    }
    public void InitLimousine()
    {
        if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
        {
            // Other worlds keep the object's current position.
            gameObject.transform.position = new Vector3(2602f, -663f, -150f);
        }
        else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
        {
            gameObject.transform.position = new Vector3(-685f, -720f, -150f);

            // A 180-degree turn about Y mirrors the skeleton in the second world.
            gameObject.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        }

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndLimousineMotion;

        SetLimousionMotion(LIMOUSINE_MOTION.WORLD);
    }

    void SetLimousionMotion(LIMOUSINE_MOTION motion)
    {
        // Track 0 is cleared before every change, so the new animation replaces the old one
        // outright.
        m_Ani.state.ClearTrack(0);

        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case LIMOUSINE_MOTION.WAIT_1:
                {
                    m_Ani.state.SetAnimation(0, "wait_1", false);
                }
                break;
            case LIMOUSINE_MOTION.WAIT_2:
                {
                    m_Ani.state.SetAnimation(0, "wait_2", false);
                }
                break;
            case LIMOUSINE_MOTION.WORLD:
                {
                    // Only the idle resets to the setup pose; the wait and touch animations start
                    // from whatever pose was left behind.
                    m_Ani.skeleton.SetToSetupPose();

                    // Any world other than the first uses the second idle.
                    if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
                    {
                        m_Ani.state.SetAnimation(0, "world_1", false);
                    }
                    else
                    {
                        m_Ani.state.SetAnimation(0, "world_2", false);
                    }
                }
                break;
            case LIMOUSINE_MOTION.TOUCH:
                {
                    // As with the idle, every world other than the first gets the second touch
                    // animation.
                    if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
                    {
                        m_Ani.state.SetAnimation(0, "touch", false);
                    }
                    else
                    {
                        m_Ani.state.SetAnimation(0, "touch2", false);
                    }
                }
                break;
        }
    }

    void EndLimousineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case LIMOUSINE_MOTION.WORLD:
                {
                    // Range(0,100) yields 0 to 99: values 0 to 79 repeat the idle (80%), 80 to 89
                    // play wait_1 (10%), and 90 to 99 play wait_2 (10%).
                    int random = Random.Range(0, 100);
                    if (random < 80)
                    {
                        SetLimousionMotion(LIMOUSINE_MOTION.WORLD);
                    }
                    else if (random >= 80 && random < 90)
                    {
                        SetLimousionMotion(LIMOUSINE_MOTION.WAIT_1);
                    }
                    else
                    {
                        SetLimousionMotion(LIMOUSINE_MOTION.WAIT_2);
                    }
                }
                break;
            case LIMOUSINE_MOTION.WAIT_1:
            case LIMOUSINE_MOTION.WAIT_2:
                {
                    // Each variation plays once and then returns to the idle.
                    SetLimousionMotion(LIMOUSINE_MOTION.WORLD);
                }
                break;
            case LIMOUSINE_MOTION.TOUCH:
                {
                    if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
                    {
                        // A negative star count for this area opens the popup instead of
                        // travelling; zero or more lets the move go ahead.
                        int starNumber = ModelManager.Instance.GetStageModel().GetAreaStars(AreaItems.A_0012);
                        if (starNumber < 0)
                        {
                            LimousinePopup.Instance.Init();
                        }
                        else
                        {
                            FadeInOut.Instance.StartAlphaFade(Color.black, false, 1f, 0f);
                            // Invoke calls ChangeWorld by its name one second later, so renaming
                            // that method breaks this call without a compile error.
                            Invoke("ChangeWorld", 1f);
                        }
                    }
                    else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
                    {
                        FadeInOut.Instance.StartAlphaFade(Color.black, false, 1f, 0f);
                        Invoke("ChangeWorld", 1f);
                    }

                    // The idle restarts and clicks unlock whether or not a world change was
                    // scheduled; in the popup case, this is what frees clicks again.
                    SetLimousionMotion(LIMOUSINE_MOTION.WORLD);
                    WorldManager.Instance.m_bEnableClick = true;
                }
                break;
        }
    }

    void ClickLimousine()
    {
        if (UITutorialManager.Instance.m_IsTutorial)
            return;

        // Clicks lock before the state check, so a tap during TOUCH only locks them again;
        // EndLimousineMotion unlocks them.
        WorldManager.Instance.m_bEnableClick = false;

        if (m_CurMotion != LIMOUSINE_MOTION.TOUCH)
        {
            SetLimousionMotion(LIMOUSINE_MOTION.TOUCH);
            Sound.Play(SND.WORLD_MOVE_SND);
        }
    }

    /// <summary>
    /// The world is stored in GameSetting before the scene loads, so anything reading CurWorld
    /// afterwards sees the destination.
    /// </summary>
    void ChangeWorld()
    {
        if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
        {
            GameSetting.Instance.SetCurWorld(WORLD.SECOND_WORLD);

            // The second-world intro scene is shown once: the flag is set and saved before that
            // scene loads, and later trips go straight to the world scene.
            if (GameSetting.Instance.ShowSecondIntro == true)
            {
                Extern.GoScene(SCENE.SECOND_WORLD);
            }
            else
            {
                GameSetting.Instance.ShowSecondIntro = true;
                GameSetting.Instance.SaveSetting();

                Extern.GoScene(SCENE.SECOND_INTRO);
            }
        }
        else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
        {
            GameSetting.Instance.SetCurWorld(WORLD.FIRST_WORLD);

            Extern.GoScene(SCENE.FIRST_WORLD);
        }
    }
}
