/*
 * Shows the popup that announces ranking is open. Init registers it, builds the prefab under "UI
 * Root" with a message label and a close button, and adds a referee animation from the "interface"
 * bundle. The referee plays "1_open" once; its Complete handler then switches to a looping
 * "2_wait". Closing plays a sound and calls Release directly, with no close animation. Release
 * destroys everything and then calls WorldManager.LoadAssetBundleData.
 */
using UnityEngine;

using JsonFx.Json;

using Spine;

public class RankingOpenPopup : MonoBehaviour
{
	private GameObject objPrefab = null;
	private GameObject objReferee = null;

	private static RankingOpenPopup _instance = null;
	public static RankingOpenPopup Instance
	{
		get
		{
			// 인스턴스에 아무것도 없을 때 초기화.
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(RankingOpenPopup)) as RankingOpenPopup;
				if (!_instance)
				{
					var obj = new GameObject("RankingOpenPopup");
					_instance = obj.AddComponent(typeof(RankingOpenPopup)) as RankingOpenPopup;
				}
			}

			return _instance;
		}
	}

	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
		objReferee = null;
	}

	private UIPanel _UIPanel = null;
	private Spine.Unity.SkeletonAnimation m_Ani = null;

	/// <summary>
	/// 초기화.
	/// </summary>
	public void Init()
	{
		PopupUIManager.Instance.AddPopup( gameObject );

		CreatePopup();

		CreateReferee();

		Sound.Play( SND.RANKING_INVITE_SND, false );
	}

	private void CreatePopup()
	{
		GameObject cameraObject = GameObject.Find("Main Camera");
		objPrefab = Instantiate(Resources.Load("Over100/WorldUI/RankingOpenPopup")) as GameObject;
		GameObject cameraGameObject = GameObject.Find("UI Root");
		objPrefab.transform.parent = cameraGameObject.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		_UIPanel = objPrefab.GetComponent<UIPanel>();


		// Only the first button and the first label under the prefab are wired up, so the prefab
		// is expected to hold one of each.
		UIButton objBtn = objPrefab.GetComponentInChildren<UIButton>();
		objBtn.onClick.Add(new EventDelegate(ClickClose));


		UILabel uiLabel = objPrefab.GetComponentInChildren<UILabel>();
		uiLabel.trueTypeFont = Config.Instance.FONT;
		uiLabel.text = Extern.GetMsg("RANKING_ETCPOPUP_MENT5");
	}

	private void CreateReferee()
	{
		objReferee = Instantiate<GameObject>(MyAssetBundle.LoadPrefab("interface", "ChampionshipOpen"));

		MyAssetBundle.ChangeShader(objReferee);

		objReferee.transform.parent = objPrefab.transform;
		objReferee.gameObject.layer = objPrefab.layer;
		objReferee.transform.localScale = new Vector3(1, 1, 1);
		objReferee.transform.localPosition = new Vector3(0, -194, 0);
		m_Ani = objReferee.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.gameObject.layer = objPrefab.layer;
		// The sorting order goes on the referee root's MeshRenderer, one above the panel, while
		// the layer goes on the skeleton's object.
		objReferee.gameObject.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1;
		// Subscribed before SetAnimation, so the end of "1_open" is caught.
		m_Ani.state.Complete += EndRefereeMotion;
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.SetAnimation(0, "1_open", false);

	}

	void ClickClose()
	{
		Sound.Play( SND.SELECT_BT_SND, false );

		Release();
	}

	void Release()
	{
		// Unregisters from the popup manager before destroying. LoadAssetBundleData runs last,
		// after the destroys are requested.
		PopupUIManager.Instance.RemoveObject(gameObject);
		Destroy(objReferee);
		Destroy(objPrefab);
		Destroy(this.gameObject);

		WorldManager.Instance.LoadAssetBundleData();
	}

	/// <summary>
	/// Runs on each Complete event, including the end of every "2_wait" loop. Each time it resets
	/// the pose and sets "2_wait" again.
	/// </summary>
	private void EndRefereeMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.SetAnimation(0, "2_wait", true);
	}
}
