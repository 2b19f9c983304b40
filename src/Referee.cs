using UnityEngine;
using Spine.Unity;

/// <summary>
/// The referee of a ranking stage (GameManager.OpenAnimation). He watches the service: every customer
/// that leaves unserved is a miss, and once the misses pass what the stage accepts
/// (RankingStageInfo.AcceptMiss) the stage is over.
/// </summary>
public class Referee : MonoBehaviour
{
	private static Referee _instance = null;

	public static Referee Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(Referee)) as Referee;
				if (_instance == null)
				{
					GameObject obj = new GameObject("Referee");
					_instance = obj.AddComponent(typeof(Referee)) as Referee;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	private GameObject m_Obj = null;
	private SkeletonAnimation m_Ani = null;
	private int m_AcceptMiss = 0;

	public void Init()
	{
		m_AcceptMiss = RankingEvent.Instance.GetCurrentRankingStage().AcceptMiss;

		GameObject prefab = MyAssetBundle.LoadPrefab("ranking", "Referee");
		if (prefab == null)
		{
			return;
		}
		m_Obj = Instantiate(prefab) as GameObject;
		MyAssetBundle.ChangeShader(m_Obj);
		m_Obj.transform.parent = gameObject.transform;
		m_Obj.transform.localPosition = new Vector3(-760.0f, 300.0f, -100.0f);
		m_Obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		m_Ani = m_Obj.GetComponentInChildren<SkeletonAnimation>();
		if (m_Ani != null)
		{
			m_Ani.state.SetAnimation(0, "wait", true);
		}
	}

	/// <summary>
	/// Another customer left unserved; miss_cnt is how many have so far.
	/// </summary>
	public void Miss(int miss_cnt)
	{
		if (m_Ani != null)
		{
			m_Ani.state.SetAnimation(0, "miss", false);
			m_Ani.state.AddAnimation(0, "wait", true, 0.0f);
		}

		// The stage stops here: the time not played pays no bonus.
		if (miss_cnt > m_AcceptMiss)
		{
			GameManager.Instance.ZeroTimeBonus();
			GameManager.Instance.TimeOver();
		}
	}
}
