using UnityEngine;

/// <summary>
/// Panel beside the start popup that introduces the guest who first visits in the chosen stage:
/// the guest's figure from the "customer" bundle, its name and its description. Call Init once,
/// then Release to tear down both the view and this object.
/// </summary>
public class StartVisitorInfoUI : MonoBehaviour
{
	private static StartVisitorInfoUI _instance = null;
	public static StartVisitorInfoUI Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(StartVisitorInfoUI)) as StartVisitorInfoUI;

				if (!_instance)
				{
					GameObject obj = new GameObject("StartVisitorInfoUI");
					_instance = obj.AddComponent(typeof(StartVisitorInfoUI)) as StartVisitorInfoUI;
				}
			}
			return _instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		if (_instance == null)
		{
			return false;
		}
		return true;
	}

	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
		objVisitor = null;
	}

	//---------------------------------------------------------
	GameObject objPrefab;
	GameObject objVisitor;

	public void Init(GuestItems Guest)
	{
		GuestStruct guestInfo = JsonParse.Instance.GetItemInfo(Guest);

		objPrefab = Instantiate(Resources.Load("Over100/StageUI/StartVisitorInfoUI")) as GameObject;
		GameObject objUIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = objUIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.name.Equals("Title"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("NEW_VISITOR");
			}
			else if (label.name.Equals("Name"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = guestInfo.Name;
			}
			else if (label.name.Equals("Explain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = guestInfo.Description1;
			}
		}

		CreateVisitor(Guest);
	}

	/// <summary>
	/// The figure stands on the child "CharPos" and draws above the panel, as in the album's
	/// visitor page.
	/// </summary>
	private void CreateVisitor(GuestItems Guest)
	{
		GameObject prefab = MyAssetBundle.LoadPrefab("customer", Guest.ToString() + "_Prefab");
		if (prefab == null)
			return;

		Transform charPos = objPrefab.transform.Find("CharPos");
		if (charPos == null)
			charPos = objPrefab.transform;

		objVisitor = Instantiate(prefab) as GameObject;
		MyAssetBundle.ChangeShader(objVisitor);

		objVisitor.transform.parent = charPos;
		objVisitor.gameObject.layer = objPrefab.layer;
		objVisitor.transform.localScale = new Vector3(1f, 1f, 1f);
		objVisitor.transform.localPosition = Vector3.zero;

		int order = 0;
		UIPanel panel = objPrefab.GetComponent<UIPanel>();
		if (panel != null)
			order = panel.sortingOrder;

		MeshRenderer[] meshes = objVisitor.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < meshes.Length; i++)
		{
			meshes[i].sortingOrder = order + 2;
		}
	}

	public void Release()
	{
		Destroy(objVisitor);
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
