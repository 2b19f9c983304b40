using UnityEngine;

/// <summary>
/// Notice shown when the limousine is tapped while the way to the second world is still closed.
/// </summary>
public class LimousinePopup : MessagePopup
{
	#region Singleton
	static LimousinePopup _instance = null;
	public static LimousinePopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(LimousinePopup)) as LimousinePopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("LimousinePopup");
					_instance = obj.AddComponent(typeof(LimousinePopup)) as LimousinePopup;
				}
			}
			return _instance;
		}
	}
	protected override void OnDestroy()
	{
		_instance = null;
		base.OnDestroy();
	}
	#endregion

	protected override string ViewPath { get { return "Over100/WorldUI/LimousinePopup"; } }
	protected override string Message { get { return Extern.GetMsg("LIMOUSINE_LOCK"); } }
}
