/*
 * Each Play that the settings allow creates a "Sound" GameObject with this component. That
 * component instantiates the sound prefab under it. Update destroys both once the audio stops
 * playing, after a one-second grace period. Pause sets the PAUSE state, so a paused source is not
 * auto-stopped.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
	GameObject m_SndObj = null;
	AudioSource	m_Audio = null;
	SOUND_STAGE m_State = SOUND_STAGE.STOP;
	float m_Volume;
	float m_Time;

	//****************************************************
	public void PlayOn(string prefab, GameObject parent, bool ranking)
	{ 
		// Resources is tried first. If that fails, the prefab comes from the "ranking" bundle or
		// the current area's bundle.
		GameObject snd_prefab = (GameObject)Resources.Load("Sound/" + prefab);
		if (snd_prefab == null)
		{
			if (ranking)
			{
				snd_prefab = MyAssetBundle.LoadPrefab("ranking", prefab);
			}
			else
			{
				snd_prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), prefab);
			}
		}
		if (snd_prefab != null)
		{
			m_SndObj = (GameObject)GameObject.Instantiate(snd_prefab);
			m_SndObj.transform.parent = parent.transform;
			parent.name = prefab;
			m_Audio = m_SndObj.GetComponent<AudioSource>();
			m_State = SOUND_STAGE.PLAY;
			// The prefab's base volume is stored so that SetVolume scales from it; a base of 0.8
			// at percent 0.5 gives 0.4.
			m_Volume = m_Audio.volume;
			m_Time = 0;
		}
	}

	void Update()
	{
		m_Time += Time.deltaTime;
		// Nothing is checked during the first second, so a source that is not yet reported as
		// playing is not stopped.
		if (m_Time <= 1.0F)
		{
			return;
		}
		if (m_SndObj == null)
		{
			return;
		}
		if (m_Audio == null)
		{
			return;
		}
		if (!m_Audio.isPlaying && m_State == SOUND_STAGE.PLAY)
		{
			Stop();
		}
	}

	/// <summary>
	/// Returns null when the setting for that category is off, so callers must handle null.
	/// </summary>
	public static Sound Play(SND idx, bool bgm = false, bool ranking = false)
	{
		Sound sound = null; 
		//setting json情報(TrueならON)
		if (CheckPlay(idx, bgm))
		{
			GameObject t = new GameObject("Sound");
			sound = t.AddComponent<Sound>();
			sound.PlayOn(idx.ToString(), t, ranking);
		}
		return sound;
	}
	
	//*********************************************
	public void SetVolume(float percent)
	{
		if (m_Audio != null)
		{
			float volume = m_Volume * percent;
			m_Audio.volume = volume;
		}
	}

	public void Stop()
	{
		// Checking the state makes repeated Stop calls destroy the objects only once.
		if (m_State != SOUND_STAGE.STOP)
		{
			m_State = SOUND_STAGE.STOP;
			GameObject.Destroy(m_SndObj);
			GameObject.Destroy(gameObject);
		}
	}
	public void Pause()
	{
		if (m_Audio != null)
		{
			m_State = SOUND_STAGE.PAUSE;
			m_Audio.Pause();
		}
	}
	public void Resume()
	{
		if (m_Audio != null)
		{
			m_State = SOUND_STAGE.PLAY;
			m_Audio.UnPause();
		}
	}
	//*********************************************
	private static bool CheckPlay(SND idx, bool bgm)
	{
		// BGM checks the Music setting and everything else checks Sound; a value of 0 disables
		// playback.
		if (bgm)
		{
			if (GameSetting.Instance.Music == 0)
			{
				return false;
			}
		}
		else
		{
			if (GameSetting.Instance.Sound == 0)
			{
				return false;
			}
		}
		return true;
	}

	public void Speed(float speed)
	{
		m_Audio.pitch = speed;
	}
}

public enum SOUND_STAGE
{
	STOP,
	PLAY,
	PAUSE
}
