using UnityEngine;

/// <summary>
/// Announces, over the result screen of the Game scene, that the last normal stage of the area got
/// its first star and the master mode is open. Closing it fades out and returns to the stage menu,
/// as the result screen does otherwise.
/// </summary>
public class MasterModeOpen : MessagePopup
{
	#region Singleton
	static MasterModeOpen _instance = null;
	public static MasterModeOpen Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(MasterModeOpen)) as MasterModeOpen;

				if (!_instance)
				{
					GameObject obj = new GameObject("MasterModeOpen");
					_instance = obj.AddComponent(typeof(MasterModeOpen)) as MasterModeOpen;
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

	protected override string ViewPath { get { return "Over100/StageUI/MasterModeOpen"; } }
	protected override string Message { get { return Extern.GetMsg("MASTER_MODE_OPEN"); } }

	protected override void Close()
	{
		// The same 1 s black fade as the result screen, then the scene changes.
		FadeInOut.Instance.StartAlphaFade(Color.black, false, 1.0f, 0.0f, null);
		Invoke("GoStageScene", 1.0f);
	}

	void GoStageScene()
	{
		Release();

		Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
	}
}
