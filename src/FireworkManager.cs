using UnityEngine;

/// <summary>
/// The fireworks shop's launches (A_0017). Near the end of the stage's time the interface calls
/// Finale: from then on the launches go in a rapid-fire finale until the stage ends.
/// </summary>
public class FireworkManager : MonoBehaviour
{
	private static FireworkManager _instance = null;
	public static FireworkManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(FireworkManager)) as FireworkManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("FireworkManager");
					_instance = obj.AddComponent(typeof(FireworkManager)) as FireworkManager;
				}
			}
			return _instance;
		}
	}

	private bool m_bFinale = false;

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	// 乱れ打ち開始: starts once; later calls change nothing.
	public void Finale()
	{
		if (m_bFinale)
			return;

		m_bFinale = true;
	}
}
