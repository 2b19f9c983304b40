using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tutorials of the world and stage-menu scenes ("World", "World2", "Stage_0", "Upgrade_T_3001"
/// ...), the sibling of the in-game TutorialManager. The step list comes from the UI tutorial table
/// by key. Message steps show the guide with a typed balloon and advance on a tap; action steps
/// point a hand at the Focus object and advance when the buttons report through IsButtonDown.
/// While m_IsTutorial is set the world props and the stage ring ignore taps.
/// </summary>
public class UITutorialManager : MonoBehaviour
{
	public bool							m_IsTutorial = false;

	public int							m_Step = 0;
	private int							m_MaxStep = 0;

	private string						m_Key = string.Empty;
	/// <summary>
	/// Set when the tutorial runs over a popup: its hand and balloon then draw above the popup.
	/// </summary>
	private bool						m_bOnPopup = false;

	private GameObject					m_Hand = null;
	private GameObject					m_Char = null;
	private GameObject					m_Balloon = null;
	private List<TutorialStruct>		m_CurList;

	private UILabel						m_Ment;
	private TypingString				m_TypingStr;

	private GameObject					m_UIRoot;
	private Vector3						m_Start = Vector3.zero;
	private Vector3						m_End = Vector3.zero;

	private Dictionary<string, object>	logParams = new Dictionary<string, object>();

	private const int					SORTING_ORDER = 4;
	private const int					SORTING_ORDER_POPUP = 100;

	public static UITutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(UITutorialManager)) as UITutorialManager;

				if (_instance == null)
				{
					GameObject singleton = new GameObject("UITutorialManager");
					_instance = singleton.AddComponent(typeof(UITutorialManager)) as UITutorialManager;
				}
			}

			return _instance;
		}
	}
	private static UITutorialManager _instance = null;

	private void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// m_CurList is indexed only while m_IsTutorial is set.
	/// </summary>
	private void Update()
	{
		if (!m_IsTutorial)
			return;

		if (m_CurList[m_Step].Type == TutorialTypes.Message)
		{
			if (m_Ment != null && m_TypingStr != null)
			{
				m_Ment.text = m_TypingStr.GetTypingString();
			}

			// The first tap on a message finishes the typing, the second moves on.
			if (Input.GetMouseButtonDown(0))
			{
				NextStep();
			}
		}
	}

	/// <summary>
	/// Starts the tutorial stored under Key. A key with no steps leaves the flag off, and a second
	/// call while a tutorial runs is ignored.
	/// </summary>
	public void InitUITutorialManager(string Key, bool OnPopup)
	{
		if (m_IsTutorial)
			return;

		m_UIRoot = GameObject.Find("UI Root");

		m_CurList = JsonParse.Instance.GetTutorialList(Key);
		if (m_CurList == null || m_CurList.Count <= 0)
			return;

		m_Key = Key;
		m_bOnPopup = OnPopup;

		m_IsTutorial = true;
		m_Step = 0;
		m_MaxStep = m_CurList.Count;
		Next();

		logParams.Clear();
		logParams.Add("Tutorial Key", m_Key);
		GameLog.Instance.LogEvent("UI Tutorial Start", logParams);
	}

	/// <summary>
	/// Every button works when no tutorial runs and none during a message. During an action only
	/// names found in Focus pass; a step with no Target then advances 0.1 s after the press.
	/// </summary>
	public bool IsButtonDown(string name)
	{
		if (!m_IsTutorial)
			return true;

		if (m_CurList[m_Step].Type == TutorialTypes.Message)
			return false;

		if (m_CurList[m_Step].Focus.Contains(name))
		{
			if (m_CurList[m_Step].Target.Length <= 0)
			{
				Invoke("NextStep", 0.1f);
			}

			return true;
		}

		return false;
	}

	private void Next()
	{
		if (m_CurList[m_Step].Type == TutorialTypes.Action)
		{
			CreateHand();
		}
		else
		{
			CreateMent();
		}
	}

	private void NextStep()
	{
		if (!m_IsTutorial)
			return;

		if (m_CurList[m_Step].Type == TutorialTypes.Action)
		{
			if (m_Hand)
			{
				Destroy(m_Hand);
				m_Hand = null;
			}

			if (++m_Step >= m_MaxStep)
			{
				StopTutorial();
			}
			else
			{
				Next();
			}
		}
		else if (DoneTyping())
		{
			if (m_Balloon)
			{
				Destroy(m_Balloon);
				m_Balloon = null;
				m_Ment = null;
			}

			if (++m_Step >= m_MaxStep)
			{
				StopTutorial();
			}
			else
			{
				Next();
			}
		}
	}

	/// <summary>
	/// Clears the flag first, so the scene's taps work again, then removes the guide, the hand
	/// and the balloon and destroys this manager; the next access makes a fresh one.
	/// </summary>
	public void StopTutorial()
	{
		m_IsTutorial = false;
		m_Step = 0;
		m_MaxStep = 0;

		CancelInvoke();

		logParams.Clear();
		logParams.Add("Tutorial Key", m_Key);
		GameLog.Instance.LogEvent("UI Tutorial End", logParams);

		if (m_Char != null && GameExtern.Instance.m_Norma != null)
		{
			GameExtern.Instance.m_Norma.HideNorma();
		}

		if (m_Hand)
		{
			Destroy(m_Hand);
		}

		if (m_Balloon)
		{
			m_TypingStr = null;
			Destroy(m_Balloon);
		}

		Destroy(this.gameObject);
	}

	/// <summary>
	/// Retries every second until the Focus object, and any Target object, exist. While the hand
	/// is shown the guide is moved off screen.
	/// </summary>
	private void CreateHand()
	{
		if (!m_IsTutorial || m_Step >= m_MaxStep)
			return;

		if (m_CurList[m_Step].Type != TutorialTypes.Action)
			return;

		if (m_Char != null)
		{
			m_Char.transform.position = new Vector3(0, 0, -1000);
		}

		GameObject obj = GameObject.Find(m_CurList[m_Step].Focus);

		if (obj == null)
		{
			Invoke("CreateHand", 1.0f);
			return;
		}

		m_Start = GetUIPos(obj);

		if (m_CurList[m_Step].Target.Length > 0)
		{
			GameObject target = GameObject.Find(m_CurList[m_Step].Target);
			if (target == null)
			{
				Invoke("CreateHand", 1.0f);
				return;
			}

			m_End = GetUIPos(target);
		}

		ShowHand(m_Start);
	}

	/// <summary>
	/// The hand lives under "UI Root", which stays on screen. A world object (a shop of the world
	/// map) moves with the camera, so its place on the screen is its position minus the camera's.
	/// </summary>
	private Vector3 GetUIPos(GameObject obj)
	{
		Vector3 pos = obj.transform.position;

		if (m_UIRoot != null && obj.transform.root != m_UIRoot.transform && Camera.main != null)
		{
			Vector3 camera = Camera.main.transform.position;
			pos.x -= camera.x;
			pos.y -= camera.y;
		}

		pos.z = -300;
		return pos;
	}

	private void ShowHand(Vector3 pos)
	{
		if (m_Hand)
		{
			Destroy(m_Hand);
			m_Hand = null;
		}

		if (m_CurList[m_Step].Target.Length > 0)
		{
			m_Hand = Instantiate(Resources.Load("Prefabs/Tutorial/MoveHand")) as GameObject;
		}
		else
		{
			m_Hand = Instantiate(Resources.Load("Prefabs/Tutorial/PointHand")) as GameObject;
		}

		m_Hand.transform.parent = m_UIRoot.transform;
		m_Hand.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
		m_Hand.layer = m_UIRoot.layer;
		m_Hand.transform.localPosition = pos;

		MeshRenderer mesh = m_Hand.GetComponent<MeshRenderer>();
		if (mesh != null)
		{
			mesh.sortingOrder = m_bOnPopup ? SORTING_ORDER_POPUP : SORTING_ORDER;
		}

		if (m_CurList[m_Step].Target.Length > 0)
		{
			MoveHand();
		}
	}

	/// <summary>
	/// Called by iTween when a move ends: the hand jumps back and moves again until destroyed.
	/// </summary>
	private void DoneMove()
	{
		if (m_Hand == null)
			return;

		m_Hand.transform.localPosition = m_Start;
		MoveHand();
	}

	private void MoveHand()
	{
		Hashtable hash = new Hashtable();
		hash.Add("islocal", true);
		hash.Add("x", m_End.x);
		hash.Add("y", m_End.y);
		hash.Add("time", 1.2f);
		hash.Add("easetype", iTween.EaseType.linear);
		hash.Add("oncomplete", "DoneMove");
		hash.Add("oncompletetarget", this.gameObject);

		iTween.MoveTo(m_Hand, hash);
	}

	/// <summary>
	/// The guide is created once and reused; each message puts it and the balloon on the side
	/// the step asks for.
	/// </summary>
	private void CreateMent()
	{
		bool right = (m_CurList[m_Step].Charpos == TutorialCharPos.Right);

		if (m_Char == null && GameExtern.Instance.m_Norma != null)
		{
			m_Char = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(0, 0, 0), right ? DIR.RIGHT : DIR.LEFT, 10, m_UIRoot.transform);
		}

		if (m_Balloon)
		{
			Destroy(m_Balloon);
		}

		if (right)
		{
			m_Balloon = Instantiate(Resources.Load("Prefabs/Tutorial/Balloon_Right")) as GameObject;
		}
		else
		{
			m_Balloon = Instantiate(Resources.Load("Prefabs/Tutorial/Balloon_Left")) as GameObject;
		}

		m_Balloon.transform.parent = m_UIRoot.transform;
		m_Balloon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		m_Balloon.layer = m_UIRoot.layer;

		if (right)
		{
			if (m_Char != null)
			{
				m_Char.transform.localPosition = new Vector3(670, -540, -300);
				m_Char.transform.localRotation = Quaternion.Euler(0, 180, 0);
			}
			m_Balloon.transform.localPosition = new Vector3(-100.0f, 110.0f, -100.0f);
		}
		else
		{
			if (m_Char != null)
			{
				m_Char.transform.localPosition = new Vector3(-670, -540, -300);
				m_Char.transform.localRotation = Quaternion.Euler(0, 0, 0);
			}
			m_Balloon.transform.localPosition = new Vector3(100.0f, 110.0f, -100.0f);
		}

		if (GameExtern.Instance.m_Norma != null)
		{
			GameExtern.Instance.m_Norma.ChangeZorder(right ? DIR.RIGHT : DIR.LEFT);
			GameExtern.Instance.m_Norma.SetNormaMotion(m_CurList[m_Step].Face, true);
		}

		if (m_bOnPopup)
		{
			UIPanel panel = m_Balloon.GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.sortingOrder = SORTING_ORDER_POPUP;
			}
		}

		m_Ment = m_Balloon.GetComponentInChildren<UILabel>();
		m_Ment.trueTypeFont = Config.Instance.FONT;

		m_TypingStr = m_Balloon.AddComponent<TypingString>();
		m_TypingStr.SetOrgString(m_CurList[m_Step].Text, true);
	}

	/// <summary>
	/// True only when the typing had already finished; otherwise the full text is shown at once.
	/// </summary>
	private bool DoneTyping()
	{
		if (m_TypingStr != null)
		{
			if (m_TypingStr.IsDoneTyping())
			{
				m_TypingStr.DeleteTypingString();
				return true;
			}
			else
			{
				m_TypingStr.SetDoneTyping();
			}
		}

		return false;
	}
}
