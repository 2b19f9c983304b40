using UnityEngine;

/// <summary>
/// Shown at the title when permissions were refused for good: it tells the player to allow them in
/// the app settings. The texts come from the local message table.
/// </summary>
public class PermissionDetailPopup : MessagePopup
{
	#region Singleton
	static PermissionDetailPopup _instance = null;
	public static PermissionDetailPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(PermissionDetailPopup)) as PermissionDetailPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("PermissionDetailPopup");
					_instance = obj.AddComponent(typeof(PermissionDetailPopup)) as PermissionDetailPopup;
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

	protected override string ViewPath { get { return "Over100/UI/PermissionDetailPopup"; } }
	protected override string Message { get { return Extern.GetMsgFromLocal("PERMISSION_DETAIL_INFO"); } }
}
