/*
 * Plays the bakery hall's Spine curtain through a single shared instance: InitBakeryCurtain spawns
 * the curtain, picks a skin from the level and holds the "1_start" clip still. Two seconds later
 * CurtainOpen plays it, and its Complete event moves on to "2_play". CurtainClose plays "3_end" at
 * most once per initialisation. m_CurMotion is the state that SetCurtainMotion writes and the
 * completion handler reads.
 */
using UnityEngine;

public class BakeryCurtain : MonoBehaviour
{
	static BakeryCurtain _instance = null;

	public static BakeryCurtain Instance
	{
		get
		{
			// The scene is searched only while the cache is empty, and a new GameObject with the
			// component is made if none exists, so callers get a component even when none was
			// placed.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(BakeryCurtain)) as BakeryCurtain;

				if (_instance == null)
				{
					GameObject go = new GameObject("BakeryCurtain");
					_instance = go.AddComponent(typeof(BakeryCurtain)) as BakeryCurtain;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		// Clearing the cache makes the next Instance access search or create again rather than
		// reuse a destroyed component.
		_instance = null;
	}

	enum BAKERYCURTAIN_MOTION
	{
		NONE, WAIT, START, PLAY, END
	}

	BAKERYCURTAIN_MOTION m_CurMotion;
	Spine.Unity.SkeletonAnimation m_Ani = null;

	public void InitBakeryCurtain(int lv)
	{
		// Resetting the flag lets CurtainClose play the end clip again after a new initialisation.
		m_Close = false;
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Hall_Curtain");
		GameObject resget = (GameObject)Instantiate(prefab);
		resget.transform.localPosition = new Vector3(-20f, 120f, 300f);
		resget.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		MyAssetBundle.ChangeShader(resget);

		m_Ani = resget.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.skeleton.SetSkin(lv.ToString());
		m_Ani.state.Complete += CompleteCurtainMotion;
		SetCurtainMotion(BAKERYCURTAIN_MOTION.WAIT);
		Invoke("CurtainOpen", 2.0f);
	}

	void CurtainOpen()
	{
		SetCurtainMotion(BAKERYCURTAIN_MOTION.START);
	}

	bool m_Close = false;
	public void CurtainClose()
	{
		if (!m_Close)
		{
			m_Close = true;
			SetCurtainMotion(BAKERYCURTAIN_MOTION.END);
		}
	}

	void SetCurtainMotion(BAKERYCURTAIN_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);

		switch (m_CurMotion)
		{
			case BAKERYCURTAIN_MOTION.WAIT:
				// A zero time scale freezes "1_start" on its first pose; START replays the same
				// clip at normal speed.
				m_Ani.state.TimeScale = 0.0f;
				m_Ani.state.SetAnimation(0, "1_start", false);
				break;

			case BAKERYCURTAIN_MOTION.START:
				m_Ani.state.TimeScale = 1.0f;
				m_Ani.state.SetAnimation(0, "1_start", false);
				break;

			case BAKERYCURTAIN_MOTION.PLAY:
				m_Ani.state.SetAnimation(0, "2_play", false);
				break;

			case BAKERYCURTAIN_MOTION.END:
				m_Ani.state.SetAnimation(0, "3_end", false);
				break;
		}
	}

	void CompleteCurtainMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// Only START chains onward, so PLAY and END stay on their last pose when they finish.
		switch (m_CurMotion)
		{
			case BAKERYCURTAIN_MOTION.START:
				SetCurtainMotion(BAKERYCURTAIN_MOTION.PLAY);
				break;
		}
	}
}
