using UnityEngine;

/// <summary>
/// Explains, at the title, why the game asks for device permissions. The texts come from the local
/// message table, because the static data is not loaded yet.
/// </summary>
public class PermissionPopup : MessagePopup
{
	#region Singleton
	static PermissionPopup _instance = null;
	public static PermissionPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(PermissionPopup)) as PermissionPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("PermissionPopup");
					_instance = obj.AddComponent(typeof(PermissionPopup)) as PermissionPopup;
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

	protected override string ViewPath { get { return "Over100/UI/PermissionPopup"; } }
	// The static data is not loaded yet at the title, so the text comes from the local message table.
	protected override string Message { get { return Extern.GetMsgFromLocal("PERMISSION_INFO"); } }
}
