using UnityEngine;

/// <summary>
/// The oyster bar's (A_0014) oysters, which pause while a hint image is open; closing the hint
/// resumes them. Only the shop's own scene creates it.
/// </summary>
public class OysterManager : MonoBehaviour
{
	private static OysterManager _instance = null;
	public static OysterManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(OysterManager)) as OysterManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("OysterManager");
					_instance = obj.AddComponent(typeof(OysterManager)) as OysterManager;
				}
			}
			return _instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		return _instance != null;
	}

	private bool m_bPause = false;

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public void Resume()
	{
		m_bPause = false;
	}
}
