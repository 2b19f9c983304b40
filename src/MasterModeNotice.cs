using UnityEngine;

/// <summary>
/// Notice shown when the mode button is pressed before every normal stage of the area has a star;
/// {0} of the message is the number of normal stages.
/// </summary>
public class MasterModeNotice : MessagePopup
{
	#region Singleton
	static MasterModeNotice _instance = null;
	public static MasterModeNotice Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(MasterModeNotice)) as MasterModeNotice;

				if (!_instance)
				{
					GameObject obj = new GameObject("MasterModeNotice");
					_instance = obj.AddComponent(typeof(MasterModeNotice)) as MasterModeNotice;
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

	protected override string ViewPath { get { return "Over100/StageUI/MasterModeNotice"; } }
	protected override string Message { get { return string.Format(Extern.GetMsg("MASTER_MODE_NOTICE"), JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem)); } }
}
