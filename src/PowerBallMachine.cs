/*
 * Runs a ball-draw animation made of two Spine skeletons, a machine and a ball box, and advances
 * each one from motion to motion inside its Complete callback. Init places the machine, subscribes
 * to its Complete event, starts IN and builds the box. The machine then plays START and four BALL
 * motions, and each BALL motion spawns a numbered ball one second later that slides into a row.
 * After BALL_4 it triggers the manager's MC motion and, a second later, OUT. The end of OUT sends
 * the box to its own OUT, which clears the cover and the balls, and the box is destroyed once that
 * animation finishes.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

public class PowerBallMachine : MonoBehaviour
{
    /// <summary>
    /// EndPowerBallMachineMotion reads this to pick the next motion, so it is set before the new
    /// animation starts.
    /// </summary>
    POWERBALL_MACHINE_MOTION m_MachineCurMotion;
    SkeletonAnimation m_MachineAni;

    BALLBOX_MOTION m_BoxCurMotion;
    SkeletonAnimation m_BoxAni;

    GameObject m_BallBox;
    GameObject m_BallBoxCover;

    /// <summary>
    /// Balls spawned so far, in order; Count is the index of the next ball's winning number and row
    /// slot.
    /// </summary>
    List<GameObject> m_ShowBallList = new List<GameObject> { };

    /// <summary>
    /// Kept so StopSoundMachine can stop the sound started in START; checked before use.
    /// </summary>
    Sound m_MachineBgm;

    public void Init(GameObject parent)
    {
        gameObject.transform.parent = parent.transform;
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        gameObject.transform.localPosition = new Vector3(-622, -543, 0);

        m_MachineAni = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Every motion is non-looping, so each one fires Complete once and advances the chain by
        // exactly one step.
        m_MachineAni.state.Complete += new Spine.AnimationState.CompleteDelegate(EndPowerBallMachineMotion);

        // Comes after the subscription so the end of IN is caught.
        SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.IN);

        CreateBallBox();
    }

    //파워볼 머신 모션
    void SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION motion)
    {
        // Resets bones so keys from the previous motion don't carry into the next one.
        m_MachineAni.skeleton.SetToSetupPose();
        m_MachineCurMotion = motion;
        // Plays the machine three times faster, but Invoke delays are ordinary scene seconds and
        // are not scaled by this.
        m_MachineAni.timeScale = 3.0f;

        switch (m_MachineCurMotion)
        {
            case POWERBALL_MACHINE_MOTION.IN:
                m_MachineAni.state.SetAnimation(0, "0_in", false);
                break;

            case POWERBALL_MACHINE_MOTION.START:
                PlaySoundMachine();
                m_MachineAni.state.SetAnimation(0, "1_start", false);
                break;

            case POWERBALL_MACHINE_MOTION.BALL_1:
                PlaySoundRolling();
                // CreateShowBall runs one second later, and the list count at that moment decides
                // which ball it is.
                Invoke("CreateShowBall", 1);
                m_MachineAni.state.SetAnimation(0, "2_ball_1", false);
                break;

            case POWERBALL_MACHINE_MOTION.BALL_2:
                PlaySoundRolling();
                Invoke("CreateShowBall", 1);
                m_MachineAni.state.SetAnimation(0, "2_ball_2", false);
                break;

            case POWERBALL_MACHINE_MOTION.BALL_3:
                PlaySoundRolling();
                Invoke("CreateShowBall", 1);
                m_MachineAni.state.SetAnimation(0, "2_ball_3", false);
                break;

            case POWERBALL_MACHINE_MOTION.BALL_4:
                PlaySoundRolling();
                Invoke("CreateShowBall", 1);
                m_MachineAni.state.SetAnimation(0, "2_ball_4", false);
                break;

            case POWERBALL_MACHINE_MOTION.OUT:
                m_MachineAni.state.SetAnimation(0, "3_out", false);
                break;
        }
    }

    void EndPowerBallMachineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_MachineCurMotion)
        {
            case POWERBALL_MACHINE_MOTION.IN:
                SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.START);
                break;
            case POWERBALL_MACHINE_MOTION.START:
                SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_1);
                break;
            case POWERBALL_MACHINE_MOTION.BALL_1:
                SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_2);
                break;
            case POWERBALL_MACHINE_MOTION.BALL_2:
                SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_3);
                break;
            case POWERBALL_MACHINE_MOTION.BALL_3:
                SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_4);
                break;
            case POWERBALL_MACHINE_MOTION.BALL_4:
                // Chain ends here; no further machine motion starts until CheckPowerBallResult
                // runs a second later.
                PowerBallManager.Instance.SetMcMotion(MC_MOTION.IN);
                Invoke("CheckPowerBallResult", 1);
                StopSoundMachine();
                break;
            case POWERBALL_MACHINE_MOTION.OUT:
                // Box OUT starts before the manager's DeleteBallMachine call.
                SetBallBoxMotion(BALLBOX_MOTION.OUT);
                PowerBallManager.Instance.DeleteBallMachine();
                break;
        }
    }

    void PlaySoundRolling()
    {
        // Played once without looping at 1.2x speed; each BALL motion starts a new instance.
        Sound sound = Sound.Play(SND.LUCKYBALL_ROLLING_SND, false, false);
        if (sound)
        {
            sound.Speed(1.2f);
        }
    }

    void PlaySoundMachine()
    {
        m_MachineBgm = Sound.Play(SND.LUCKYBALL_MACHINE_SND, false, false);
    }

    void StopSoundMachine()
    {
        if (m_MachineBgm)
        {
            m_MachineBgm.Stop();
        }
    }

    //파워볼 결과 체크
    void CheckPowerBallResult()
    {
        SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.OUT);
    }

    //////////////////////////////////////////////////
    //파워볼 박스
    void CreateBallBox()
    {
        GameObject ballBoxPref = MyAssetBundle.LoadPrefab("interface", "BallBox");
        m_BallBox = (GameObject)GameObject.Instantiate(ballBoxPref);
        MyAssetBundle.ChangeShader(m_BallBox);
        // Shares the machine's parent instead of sitting under the machine, so it is placed in
        // that parent's space.
        m_BallBox.transform.parent = gameObject.transform.parent;
        m_BallBox.transform.localScale = new Vector3(1f, 1f, 1f);
        m_BallBox.transform.localPosition = new Vector3(341.8f, -415.8f, 0f);

        m_BoxAni = m_BallBox.GetComponentInChildren<SkeletonAnimation>();
        // Separate skeleton and callback, so the box runs its own chain at normal speed alongside
        // the machine.
        m_BoxAni.state.Complete += new Spine.AnimationState.CompleteDelegate(EndBallBoxMotion);

        SetBallBoxMotion(BALLBOX_MOTION.IN);
    }

    void DeleteBallBox()
    {
        Destroy(m_BallBox);
    }

    public void SetBallBoxMotion(BALLBOX_MOTION motion)
    {
        m_BoxAni.skeleton.SetToSetupPose();
        m_BoxCurMotion = motion;

        switch (m_BoxCurMotion)
        {
            case BALLBOX_MOTION.IN:
                m_BoxAni.state.SetAnimation(0, "0_in", false);
                break;

            case BALLBOX_MOTION.WAIT:
                m_BoxAni.state.SetAnimation(0, "1_wait", false);
                break;

            case BALLBOX_MOTION.OUT:
                // Cover and shown balls vanish when box OUT starts, not when it ends.
                DeleteBallBoxCover();
                m_BoxAni.state.SetAnimation(0, "2_out", false);
                break;
        }
    }

    void EndBallBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_BoxCurMotion)
        {
            case BALLBOX_MOTION.IN:
                CreateBallBoxCover();
                SetBallBoxMotion(BALLBOX_MOTION.WAIT);
                break;
            case BALLBOX_MOTION.WAIT:
                // WAIT ends with no follow-up; the box holds its last pose until
                // SetBallBoxMotion(OUT) is called.
                break;
            case BALLBOX_MOTION.OUT:
                // The box object is only destroyed after its OUT animation has completed.
                DeleteBallBox();
                break;
        }
    }

    void CreateBallBoxCover()
    {
        GameObject ballBoxCoverPref = MyAssetBundle.LoadPrefab("interface", "BallBox_Cover");
        m_BallBoxCover = (GameObject)GameObject.Instantiate(ballBoxCoverPref);
        MyAssetBundle.ChangeShader(m_BallBoxCover);
        // Same parent as the machine, offset to sit over the box.
        m_BallBoxCover.transform.parent = gameObject.transform.parent;
        m_BallBoxCover.transform.localScale = new Vector3(1f, 1f, 1f);
        m_BallBoxCover.transform.localPosition = new Vector3(450.68f, -394.1f, 0f);
    }

    void DeleteBallBoxCover()
    {
        DeleteShowBall();
        Destroy(m_BallBoxCover);
    }

    //////////////////////////////////////////////////
    //공
    void CreateShowBall()
    {
        // Worked example: for the third ball count is 2, so it slides to x = 40 + 2×160 = 360 in
        // 0.5 − 0.2 = 0.3 s; the four balls take 0.5, 0.4, 0.3 and 0.2 s.
        int count = m_ShowBallList.Count;

        GameObject sliderIconPref = MyAssetBundle.LoadPrefab("interface", "Ball");
        GameObject showBall = (GameObject)GameObject.Instantiate(sliderIconPref);
        MyAssetBundle.ChangeShader(showBall);
        showBall.transform.parent = gameObject.transform.parent;
        showBall.transform.localScale = new Vector3(1f, 1f, 1f);
        showBall.transform.localPosition = new Vector3(828, -390, 0);

        tk2dSprite sprite = showBall.GetComponent<tk2dSprite>();
        // The manager's number for this index picks the sprite, e.g. 7 gives "ball_7".
        int ball = PowerBallManager.Instance.GetWinnigNumber(count);
        sprite.SetSprite("ball_" + ball);

        TweenPosition tweenPosition = showBall.AddComponent<TweenPosition>();
        tweenPosition.from = showBall.transform.localPosition;
        tweenPosition.to = new Vector3(40f + (count * 160f), -421f, 0f);
        tweenPosition.duration = 0.5f - (count * 0.1f);
        tweenPosition.style = UITweener.Style.Once;
        tweenPosition.method = UITweener.Method.Linear;

        TweenRotation ballRotation = showBall.AddComponent<TweenRotation>();
        // Starts at a random angle and spins every 0.2 s while it travels.
        ballRotation.from = new Vector3(0f, 0f, UnityEngine.Random.Range(0, 360));
        ballRotation.to = new Vector3(0, 0, -360f);
        ballRotation.style = UITweener.Style.Loop;
        ballRotation.duration = 0.2f;
        // The spin is removed once travel ends, leaving the ball at whatever angle it reached.
        Destroy(ballRotation, tweenPosition.duration);

        m_ShowBallList.Add(showBall);
    }

    void DeleteShowBall()
    {
        for (int i = 0; i < m_ShowBallList.Count; ++i)
        {
            Destroy(m_ShowBallList[i]);
        }
        // Clearing resets Count to 0, so a later round starts again at the first winning number
        // and slot.
        m_ShowBallList.Clear();
    }
}

/// <summary>
/// Declared in the order EndPowerBallMachineMotion steps through.
/// </summary>
public enum POWERBALL_MACHINE_MOTION
{
	IN,
	START,
	BALL_1,
	BALL_2,
	BALL_3,
	BALL_4,
	OUT
}

/// <summary>
/// IN and WAIT chain on their own; OUT starts when the machine's OUT ends.
/// </summary>
public enum BALLBOX_MOTION
{
	IN,
	WAIT,
	OUT
}
