/*
 * Shows one local mail message in a popup. Init looks the mail up by ID, marks it read, builds the
 * popup prefab under "UI Root" with the message text and a close handler, and starts the open
 * animation. EndOpen then sets isOpenCompleted and adds the sender's character, which springs
 * upward into place. ClickClose is ignored until opening has finished; it removes the character,
 * plays the close animation and ends in Release, which destroys the prefab and this object.
 */
using System;
using System.Collections;
using UnityEngine;

using JsonFx.Json;

using Spine;

public class MessageDetailPopup : MonoBehaviour
{
	private GameObject objPrefab = null;
	
	private static MessageDetailPopup _instance = null;
	/// <summary>
	/// Returns the cached instance. If there is none, it looks for one in the scene and otherwise
	/// creates a new GameObject with this component. OnDestroy clears the cache, so the next access
	/// searches again.
	/// </summary>
	public static MessageDetailPopup Instance
	{
		get
		{
			// 인스턴스에 아무것도 없을 때 초기화.
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(MessageDetailPopup)) as MessageDetailPopup;
				if (!_instance)
				{
					var obj = new GameObject("MessageDetailPopup");
					_instance = obj.AddComponent(typeof(MessageDetailPopup)) as MessageDetailPopup;
				}
			}

			return _instance;
		}
	}

	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	private MailData _MailData = null;
	private UIPanel _UIPanel = null;

	private UIWidget widgetBg = null;
	private GameObject objCharacter = null;
	private Spine.Unity.SkeletonAnimation saCharacter = null;

	/// <summary>
	/// Set false in Init and true only in EndOpen. ClickClose checks it, so the character is never
	/// removed before it was created.
	/// </summary>
	private bool isOpenCompleted = false;

	/// <summary>
	/// Copied from the mail's Icon. "C_0000" selects the shared character shown through GameExtern;
	/// any other value is used as the name of a customer prefab, with "_Prefab" added.
	/// </summary>
	private string strSenderID = string.Empty;

	/// <summary>
	/// 초기화.
	/// </summary>
	public void Init(string ID)
	{
		isOpenCompleted = false;

		PopupUIManager.Instance.AddPopup(gameObject);

		// List.Find returns the first mail whose ID, as a string, equals the argument, or null.
		_MailData = ModelManager.Instance.GetMailManager().GetLocalMailList().Find(item => item.ID.ToString().Equals(ID));

		if (_MailData != null)
        {
			ModelManager.Instance.GetMailManager().ReadLocalMail(_MailData.ID);
        }
		else
		{
			// Without a matching mail, the popup unregisters and destroys itself before any prefab
			// exists, and nothing below runs.
			PopupUIManager.Instance.RemoveObject(gameObject);
			Destroy(gameObject);
			return;
		}

		strSenderID = _MailData.Icon;

		// CreatePopup reads _MailData.Content, so the lookup above must come first.
		CreatePopup();

		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			if (widget.name.Equals("Bg"))
			{
				widgetBg = widget;
				// Only the first widget named "Bg" is used. It is handed over together with this
				// object and the name "EndOpen"; if no child is named Bg, widgetBg stays null and
				// EndOpen is never reached from here.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, gameObject, "EndOpen");
				break;
			}
		}

		Sound.Play( SND.MAIL_SND, false );
	}

	void EndOpen()
	{
		isOpenCompleted = true;

		CreateCharacter();
	}

	/// <summary>
	/// Both branches start the character at local (-550, -1080). The iTween call at the end springs
	/// it to y = -680 over 0.5 s.
	/// </summary>
	private void CreateCharacter()
	{
		if (strSenderID.Equals("C_0000"))
		{
			objCharacter = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(-550, -1080, 0), DIR.LEFT, _UIPanel.sortingOrder + 1, objPrefab.transform);

			if (objCharacter != null)
			{
				GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.HELLO);
			}
		}
		else
		{
			objCharacter = Instantiate<GameObject>(MyAssetBundle.LoadPrefab("customer", strSenderID.ToString() + "_Prefab"));

			MyAssetBundle.ChangeShader(objCharacter);

			objCharacter.transform.parent = objPrefab.transform;
			objCharacter.gameObject.layer = objPrefab.layer;
			objCharacter.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
			objCharacter.transform.localPosition = new Vector3(-550, -1080, 0);
			// A 180° turn around Y mirrors the customer prefab horizontally.
			objCharacter.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));


			saCharacter = objCharacter.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
			saCharacter.gameObject.layer = objPrefab.layer;
			// Sorting order is panel order + 1, so the skeleton draws above the popup panel.
			saCharacter.gameObject.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1;
			saCharacter.skeleton.SetToSetupPose();
			saCharacter.state.SetAnimation(0, "wait_1", true);
		}

		Hashtable hash = new Hashtable();
		hash.Add("islocal", true);
		hash.Add("y", -680);
		hash.Add("time", 0.5f);
		hash.Add("easetype", iTween.EaseType.spring);
		iTween.MoveTo(objCharacter, hash);
	}

	private void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/WorldUI/MessageDetailPopup")) as GameObject;
		GameObject cameraGameObject = GameObject.Find("UI Root");
		objPrefab.transform.parent = cameraGameObject.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		_UIPanel = objPrefab.GetComponent<UIPanel>();

		UILabel[] uiLabels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach (UILabel uiLabel in uiLabels)
		{
			if (uiLabel.name.Equals("MsgLabel"))
			{
				uiLabel.trueTypeFont = Config.Instance.FONT;
				uiLabel.text = _MailData.Content;
			}
		}

		UIButton[] objBtns = objPrefab.GetComponentsInChildren<UIButton>();

		foreach (UIButton objBtn in objBtns)
		{
			if (objBtn.name.Equals("CloseBtn"))
			{
				objBtn.onClick.Add(new EventDelegate(ClickClose));
			}
		}
	}

	void ClickClose()
	{
		// Clicks that arrive before EndOpen has run are dropped.
		if (!isOpenCompleted)
		{
			return;
		}

		if (strSenderID.Equals("C_0000"))
		{
			GameExtern.Instance.m_Norma.HideNorma();
		}
		else
		{
		Destroy(objCharacter);
		}

		
		// The popup is unregistered first; the close animation then ends in Release.
		PopupUIManager.Instance.RemoveObject(gameObject);

		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");

		Sound.Play( SND.SELECT_BT_SND, false );
	}

	/// <summary>
	/// Destroys both the instantiated prefab and the host object, which triggers OnDestroy.
	/// </summary>
	void Release()
	{
		Destroy(objPrefab);
		Destroy(this.gameObject);
	}
}
