/*
 * Holds one shared credits popup: Instance reuses a component found in the scene or creates a
 * GameObject with one, and OnDestroy clears the cached reference so the next access looks again.
 * The overrides give the base popup its view path and message.
 */
using UnityEngine;

/// <summary>
/// The credits text, opened from the option popup.
/// </summary>
public class CreditsPopup : MessagePopup
{
	#region Singleton
	static CreditsPopup _instance = null;
	public static CreditsPopup Instance
	{
		get
		{
			// Unity's bool test on a component is false once it is destroyed, so a destroyed popup
			// also counts as missing here.
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(CreditsPopup)) as CreditsPopup;

				if (!_instance)
				{
					GameObject obj = new GameObject("CreditsPopup");
					_instance = obj.AddComponent(typeof(CreditsPopup)) as CreditsPopup;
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

	protected override string ViewPath { get { return "Over100/OptionUI/CreditsPopup"; } }
	protected override string Message { get { return Extern.GetMsg("CREDITS"); } }
}
