using UnityEngine;

/// <summary>
/// Explains the master mode; opened by the info button of the stage menu while the master mode is
/// on.
/// </summary>
public class MasterModeInfoPopup : MessagePopup
{
	#region Singleton
	static MasterModeInfoPopup _instance = null;
	public static MasterModeInfoPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(MasterModeInfoPopup)) as MasterModeInfoPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("MasterModeInfoPopup");
					_instance = obj.AddComponent(typeof(MasterModeInfoPopup)) as MasterModeInfoPopup;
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

	protected override string ViewPath { get { return "Over100/StageUI/MasterModeInfoPopup"; } }
	protected override string Message { get { return Extern.GetMsg("MASTER_MODE_INFO"); } }
}
