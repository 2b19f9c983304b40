/*
 * Sends all customers out and plays the end-of-game Spine clip: "animation" with the time-over
 * sound, or a referee clip named from the ranking stage's AcceptMiss. When it completes, the
 * object hides, and 2.5 s later it destroys itself, triggers AutoTipClick and calls
 * GameManager.GameOver.
 */
using UnityEngine;

public class GameOverEffect : MonoBehaviour
{
	private Spine.Unity.SkeletonAnimation m_Ani = null;

	public void InitGameOverEffect(GAME_OVER_EFFECT type)
	{
		CustomerManager.Instance.GetOutAllCustomer();
		m_Ani = gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += EndTimeOverMotion;
		m_Ani.skeleton.SetToSetupPose();
		if (type == GAME_OVER_EFFECT.TIME_OVER)
		{
			m_Ani.state.SetAnimation(0, "animation", false);
			Sound.Play(SND.TIMEOVER_SND);
		}
		else
		{
			// An AcceptMiss of 3 selects "gameover_referee_3".
			m_Ani.state.SetAnimation(0, "gameover_referee_" + RankingEvent.Instance.GetCurrentRankingStage().AcceptMiss, false);
		}
	}

	void EndTimeOverMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		gameObject.SetActive(false);
		Invoke("GameOver", 2.5f);
	}

	void GameOver()
	{
		Destroy(gameObject);
		ChairManager.Instance.AutoTipClick();
		GameManager.Instance.GameOver();
	}
}
