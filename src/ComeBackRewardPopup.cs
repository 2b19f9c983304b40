using UnityEngine;

/// <summary>
/// Tells a returning player about the comeback bonus; opened after the daily reward popup when the
/// daily reply carried comeback information.
/// </summary>
public class ComeBackRewardPopup : MessagePopup
{
	#region Singleton
	static ComeBackRewardPopup _instance = null;
	public static ComeBackRewardPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(ComeBackRewardPopup)) as ComeBackRewardPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("ComeBackRewardPopup");
					_instance = obj.AddComponent(typeof(ComeBackRewardPopup)) as ComeBackRewardPopup;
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

	protected override string ViewPath { get { return "Over100/WorldUI/ComeBackRewardPopup"; } }
	protected override string Message { get { return Extern.GetMsg("COMEBACK_REWARD_INFO"); } }
}
