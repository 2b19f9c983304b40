using UnityEngine;

/// <summary>
/// The gift code of a prize winner, kept in winnercode.dat. Without one the player has no winner
/// information (GetWinnerCode gives null).
/// </summary>
public class WinnerCode : MonoBehaviour
{
	private static WinnerCode _instance = null;
	public static WinnerCode Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(WinnerCode)) as WinnerCode;
				if (!_instance)
				{
					GameObject obj = new GameObject("WinnerCode");
					_instance = obj.AddComponent(typeof(WinnerCode)) as WinnerCode;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	private const string WINNER_CODE_FILE = "winnercode.dat";

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public string GetWinnerCode()
	{
		string path = Extern.GetFilePath(WINNER_CODE_FILE);
		if (!Extern.GetFileExists(path))
			return null;

		string code = Extern.LoadFile(path).Trim();
		return code.Length > 0 ? code : null;
	}
}
