/*
 * Runs a pancake mixer that alternates between an idle loop and a "caught" loop. InitPanCakeMixer
 * positions and skins the mixer for the given ingredient and enters WAIT. A click in WAIT switches
 * to CATCH and asks the pancake shop to spawn the ingredient. That ingredient's callback then
 * returns the mixer to WAIT, so only one ingredient can be pulled from a mixer at a time.
 */
using UnityEngine;
using JsonFx.Json;
using ZalsaTo;

using Spine;
using Spine.Unity;

public class PanCakeMixer : MonoBehaviour
{
    enum PANCAKE_MIXER_MOTION
    {
        NONE,
        WAIT,
        CATCH
    }

    SkeletonAnimation m_Ani;
    PANCAKE_MIXER_MOTION m_CurMotion = PANCAKE_MIXER_MOTION.NONE;
    private StuffItems curStuff;

    public void InitPanCakeMixer(StuffItems stuff)
    {
        curStuff = stuff;

        name = "PanCakeMixer";

        // Ingredient S_18001 uses the left position and every other ingredient uses the right one.
        if (stuff == StuffItems.S_18001)
        {
            gameObject.transform.localPosition = new Vector3(-490, -460, -100);
        }
        else
        {
            gameObject.transform.localPosition = new Vector3(-359, -460, -100);
        }

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(curStuff.ToString());
        m_Ani.state.Complete += CompletePanCakeMixerMotion;

        // The skin combines the ingredient enum name and its price level.
        string skinName = string.Format("{0}_{1}", stuff.ToString(), priceLv);
        m_Ani.skeleton.SetSkin(skinName);

        SetPanCakeMixerMotion(PANCAKE_MIXER_MOTION.WAIT);

        MyAssetBundle.ChangeShader(gameObject);
    }
    /// <summary>
    /// Both motions loop, so the mixer stays in a motion until another call changes it.
    /// </summary>
    private void SetPanCakeMixerMotion(PANCAKE_MIXER_MOTION motion)
    {
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case PANCAKE_MIXER_MOTION.WAIT:
                m_Ani.skeleton.SetToSetupPose();
                m_Ani.state.SetAnimation(0, "wait", true);

                break;
            case PANCAKE_MIXER_MOTION.CATCH:
                m_Ani.skeleton.SetToSetupPose();
                m_Ani.state.SetAnimation(0, "on", true);

                break;
        }
    }

    private void CompletePanCakeMixerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {

    }

    public void ClickPanCakeMixer()
    {
        if (TutorialManager.Instance.m_IsTutorial)
            return;

        // The WAIT check blocks further clicks until the spawned ingredient calls back.
        if (m_CurMotion == PANCAKE_MIXER_MOTION.WAIT)
        {
            SetPanCakeMixerMotion(PANCAKE_MIXER_MOTION.CATCH);

            GameObject obj = ThemeManager.Instance.m_PanCakeShop.CreateStuffFromPanCakeMixer(curStuff);
            MyCallBack cb = obj.AddComponent<MyCallBack>();
            // Any callback string resets the mixer, whatever the ingredient's outcome.
            cb.SetCallBack(CallbackPanCakeMixer);
        }
    }

    private void CallbackPanCakeMixer(string str)
    {
        SetPanCakeMixerMotion(PANCAKE_MIXER_MOTION.WAIT);
    }
}
