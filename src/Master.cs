using UnityEngine;
using Spine.Unity;

/// <summary>
/// The master chef of a master-mode stage (GameManager.OpenAnimation). When the master gauge fills
/// (GameManager.SetCheckScore) he rewards the service: all customers' patience back to full, extra
/// play time, or an appetizer flown to the counter (ThemeManager.CreateAppetizerEffect).
/// </summary>
public class Master : MonoBehaviour
{
	private const int ADD_PLAY_TIME = 5;		// seconds the time reward adds

	private static Master _instance = null;

	public static Master Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(Master)) as Master;
				if (_instance == null)
				{
					GameObject obj = new GameObject("Master");
					_instance = obj.AddComponent(typeof(Master)) as Master;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	// Where the master stands (UI Root space, as the item effects are placed).
	private Vector3 m_Pos = new Vector3(-760.0f, 250.0f, -100.0f);
	private GameObject m_Obj = null;
	private SkeletonAnimation m_Ani = null;

	public void Init()
	{
		GameObject prefab = MyAssetBundle.LoadPrefab("customer", "Master_Prefab");
		if (prefab == null)
		{
			return;
		}
		m_Obj = Instantiate(prefab) as GameObject;
		MyAssetBundle.ChangeShader(m_Obj);
		m_Obj.transform.parent = gameObject.transform;
		m_Obj.transform.localPosition = m_Pos;
		m_Obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		m_Ani = m_Obj.GetComponentInChildren<SkeletonAnimation>();
		if (m_Ani != null)
		{
			m_Ani.state.SetAnimation(0, "idle", true);
		}
	}

	/// <summary>
	/// The master cheers the service of the customer on chair_id: "good", or "time" for the wait-time
	/// reward, then back to idle.
	/// </summary>
	public void SetMasterMotion(MASTER_MOTION motion, int chair_id)
	{
		if (m_Ani == null)
		{
			return;
		}
		string name = (motion == MASTER_MOTION.TIME) ? "time" : "good";
		m_Ani.state.SetAnimation(0, name, false);
		m_Ani.state.AddAnimation(0, "idle", true, 0.0f);
	}

	/// <summary>
	/// Every waiting customer's patience back to full.
	/// </summary>
	public void FullWaitTime()
	{
		GameManager.Instance.ShowItemEffect(m_Pos, "wait");
		CustomerManager.Instance.FullWaitTime();
	}

	/// <summary>
	/// Extra play time, added when the effect has played.
	/// </summary>
	public void CreateTimeEffect()
	{
		float time = GameManager.Instance.ShowItemEffect(m_Pos, "time");
		Invoke("AddPlayTime", time);
	}

	private void AddPlayTime()
	{
		GameManager.Instance.AddPlayTime(ADD_PLAY_TIME);
	}

	/// <summary>
	/// An appetizer flies from the master to the counter; the shop keeps it (AddAppetizer).
	/// </summary>
	public void CreateAppetizer()
	{
		ThemeManager.Instance.CreateAppetizerEffect(m_Pos, 0, true);
	}
}
