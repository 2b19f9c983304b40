/*
 * Keeps a single lazily created host that shows one costume's icon, name and description. Init
 * stores the costume, registers the host with PopupUIManager, builds the prefab under UI Root,
 * then starts an open animation on the child widget named Back. The close button removes the host
 * from the manager and starts a close animation, passing this object and the method name Release.
 * Release destroys the prefab and the host.
 */
using UnityEngine;

public class CostumeInfoPopup : MonoBehaviour
{
	private static CostumeInfoPopup _instance = null;
	//#################### Cache ####################
	private GameObject objPrefab;
	private UIWidget widgetBg;

	private CostumeStructV2 curCostumeStruct;
	//#################### Cache ####################
	
	public static CostumeInfoPopup Instance
	{
		get
		{
			// Reuses a component already in the scene if there is one; otherwise it creates a new
			// GameObject carrying the component.
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(CostumeInfoPopup)) as CostumeInfoPopup;
				
				if (!_instance)
				{
					GameObject obj = new GameObject("CostumeInfoPopup");
					_instance = obj.AddComponent(typeof(CostumeInfoPopup)) as CostumeInfoPopup;
				}
			}
			
			return _instance;
		}
	}

	void OnDestroy()
	{
		// Clearing the static lets the next Instance access find or create a fresh host.
		_instance = null;
		objPrefab = null;
	}
	
	public void Init(CostumeStructV2 CostumeStruct)
	{
		// This must be stored before CreatePopup, which reads its ID, Name and Description1.
		curCostumeStruct = CostumeStruct;
		PopupUIManager.Instance.AddPopup(this.gameObject);
		
		CreatePopup();

		UIWidget[] Widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in Widgets)
		{
			// widgetBg is set only when a child is named Back, and ClickClose needs it.
			if(widget.name.Equals("Back"))
			{
				widgetBg = widget;
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, null, string.Empty);
				break;
			}
		}
	}

	private void CreatePopup()
	{
		objPrefab = Instantiate(MyAssetBundle.LoadPrefab("interface", "CostumeInfoPopup")) as GameObject;
		GameObject rootObj = GameObject.Find("UI Root");
		objPrefab.transform.parent = rootObj.transform;
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		UITexture textureBg = objPrefab.GetComponentInChildren<UITexture>();
		// The icon key is icon_ followed by the costume ID, so ID 12 loads icon_12.
		Texture texture = MyAssetBundle.LoadTexture("normaskin", "icon_"+curCostumeStruct.ID);
		GameExtern.ChangeUITextures(textureBg, texture, 1.2f, 1.2f);
		
		
		UILabel[] Labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in Labels)
		{
			if(label.name.Equals("CostumeName"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = curCostumeStruct.Name;
			}
			else if(label.name.Equals("CostumeExplain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = curCostumeStruct.Description1;
			}
		}

		UIButton[] Buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in Buttons)
		{
			if(btn.name.Equals("CloseBtn"))
			{
				btn.onClick.Add(new EventDelegate(ClickClose));
			}
		}
	}
	
	private void ClickClose()
	{
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
		Sound.Play(SND.SELECT_BT_SND);
	}
	
	/// <summary>
	/// ClickClose refers to this method by its name string, so renaming it means changing that
	/// string too.
	/// </summary>
	private void Release()
	{
		Destroy(objPrefab);
		Destroy(this.gameObject);
	}
}
