/*
 * Runs a step-by-step tutorial for the first goods item that a normal-mode stage opens, using a
 * TutorialStruct list loaded by JsonParse. A Message step shows a balloon with typed-out text and
 * advances on a mouse press in Update. An Action step shows a hand pointing at, or sliding
 * between, named scene objects and advances when input code calls IsButtonDown or IsButtonUp with
 * a matching name. Next builds the visuals for m_Step, NextStep tears them down and moves on, and
 * StopTutorial ends the run, sends a retention event and destroys the manager's object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TutorialManager : MonoBehaviour 
{
	public bool							m_IsTutorial = false;

	/// <summary>
	/// Index into m_CurList of the current step; m_MaxStep holds the list's count, and the run ends
	/// once m_Step reaches it.
	/// </summary>
	public int							m_Step = 0;
	private int							m_MaxStep = 0;

	private GameObject					m_Hand = null;

	private GameObject					m_Char = null;
	private GameObject					m_Balloon = null;
	private List<TutorialStruct>		m_CurList;

	private UILabel						m_Ment;
	private TypingString				m_TypingStr;
	private NORMA_MOTION				m_CurMotion;

	private GameObject					m_UIRoot;
    /// <summary>
    /// Endpoints of the hand animation: m_Start comes from the Focus object and m_End from the
    /// Target object, both with z set to -300.
    /// </summary>
    private Vector3 m_Start = Vector3.zero;
    private Vector3 m_End = Vector3.zero;

    /// <summary>
    /// Tint applied to every customer's goods for the current step; it is white during Action steps
    /// and gray during Message steps, and is read back through GetGoodsColor.
    /// </summary>
    private Color m_GoodsColor;

    //Log
    public GoodsItems m_Goods;

    /// <summary>
    /// Reused for the start event and cleared before each use.
    /// </summary>
    private Dictionary<string, object> logParams = new Dictionary<string, object>();

    /// <summary>
    /// Returns a scene instance if one exists, otherwise creates one; OnDestroy resets the cache.
    /// </summary>
    public static TutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;

				if (_instance == null)
				{
					GameObject singleton = new GameObject("TutorialManager");
					_instance = singleton.AddComponent(typeof(TutorialManager)) as TutorialManager;
				}
			}

			return _instance;
		}
	}
	private static TutorialManager _instance = null;

	private void OnDestroy()
	{
		_instance = null;
	}

	private void Start()
	{
		Resources.UnloadUnusedAssets();

		System.GC.Collect();
	}

	/// <summary>
	/// Only Message steps are handled per frame. Any left click calls NextStep, which on unfinished
	/// text only completes it, so the first click reveals the whole text and the next click moves
	/// on.
	/// </summary>
	private void Update()
	{
		if (!m_IsTutorial)
			return;

		if (m_CurList[m_Step].Type == TutorialTypes.Message)
		{
			if (m_Ment != null)
			{
				m_Ment.text = m_TypingStr.GetTypingString();
			}
		
			if (Input.GetMouseButtonDown(0))
			{
				NextStep();
			}
		}
	}

	/// <summary>
	/// Starts only in normal mode, only when the current stage opens at least one goods item, and
	/// only when star is 0 or below. It returns silently if JsonParse has no step list for the
	/// first opened item.
	/// </summary>
	public void InitTutorialManager(string area, int star)
	{
        if (!GameExtern.Instance.IsNormalMode)
            return;

        m_UIRoot = GameObject.Find("UI Root");

		List<GoodsItems>	list = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).OpenGoods;
		if (list.Count <= 0)
			return;

		if (star > 0)
			return;

        this.m_Goods = list[0];

        m_CurList = JsonParse.Instance.GetTutorialList(m_Goods);
		if (m_CurList == null)
			return;

		// These must be set before Next, which indexes m_CurList with m_Step.
		m_IsTutorial = true;

		m_Step = 0;
		m_MaxStep = m_CurList.Count;
		Next();


        //Log
        logParams.Clear();
        logParams.Add("Tutorial Goods", this.m_Goods.ToString());
        GameLog.Instance.LogEvent("Tutorial Start", logParams);
        
	}

	/// <summary>
	/// Sends a retention event labelled by goods item, then hides the character, destroys the
	/// balloon and hand, and destroys this object, which also clears the singleton through
	/// OnDestroy.
	/// </summary>
	private void DeleteTutorial()
	{
        //Log
        Dictionary<string, object> hashAF = new Dictionary<string, object>();

        hashAF.Clear();
        // G_3001, G_3014 and G_3002 report under firstTimeExperience; the other listed items
        // report under retention. Goods items not listed send nothing.
        switch (this.m_Goods)
        {
            // New Version 
            case GoodsItems.G_3001:
                hashAF.Add("Log", "tutorial_3");
                KochavaManager.Instance.SendRetention("firstTimeExperience", hashAF);
                break;
            case GoodsItems.G_3014:
                hashAF.Add("Log", "tutorial_7");
                KochavaManager.Instance.SendRetention("firstTimeExperience", hashAF);
                break;
            case GoodsItems.G_3002:
                hashAF.Add("Log", "tutorial_9");
                KochavaManager.Instance.SendRetention("firstTimeExperience", hashAF);
                break;

            // 楽市楽座
            case GoodsItems.G_1001:
                hashAF.Add("Log", "tutorial_1");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_1002:
                hashAF.Add("Log", "tutorial_2");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_1003:
                hashAF.Add("Log", "tutorial_3");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_1007:
                hashAF.Add("Log", "tutorial_4");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_1011:
                hashAF.Add("Log", "tutorial_5");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_1005:
                hashAF.Add("Log", "tutorial_6");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_1009:
                hashAF.Add("Log", "tutorial_7");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;

            // 長崎
            case GoodsItems.G_2001:
                hashAF.Add("Log", "tutorial_8");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_2028:
                hashAF.Add("Log", "tutorial_9");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;

            // 小樽
            case GoodsItems.G_4001:
                hashAF.Add("Log", "tutorial_10");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_4002:
                hashAF.Add("Log", "tutorial_11");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_4008:
                hashAF.Add("Log", "tutorial_12");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_4006:
                hashAF.Add("Log", "tutorial_13");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_4009:
                hashAF.Add("Log", "tutorial_14");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
            case GoodsItems.G_4012:
                hashAF.Add("Log", "tutorial_15");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;

            // 別府
            case GoodsItems.G_5001:
                hashAF.Add("Log", "tutorial_16");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;

            // 下関
            case GoodsItems.G_6001:
                hashAF.Add("Log", "tutorial_17");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;

            // 高知
            case GoodsItems.G_7001:
                hashAF.Add("Log", "tutorial_18");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;

            // 福井
            case GoodsItems.G_8001:
                hashAF.Add("Log", "tutorial_19");
                KochavaManager.Instance.SendRetention("retention", hashAF);
                break;
        }

        ThemeManager.Instance.CheckImageShot();

		// m_Char is set only in CreateMent, so the character is hidden here only if a message step
		// ran.
		if (m_Char != null)
		{
			GameExtern.Instance.m_Norma.HideNorma();
		}

		// m_TypingStr is a component on the balloon, so the reference is dropped together with it.
		if (m_Balloon)
		{
			m_TypingStr = null;
			Destroy(m_Balloon);
		}

		if (m_Hand)
		{
			Destroy(m_Hand);
			m_Hand = null;
		}

		Destroy(this.gameObject);
	}

	/// <summary>
	/// Builds the hand or the balloon for the current step, then retints every customer in
	/// CustomerManager's list.
	/// </summary>
	private void Next()
	{
        if (m_CurList[m_Step].Type == TutorialTypes.Action)
        {
            CreateHand();
            m_GoodsColor = Color.white;
        }
		else
        {
			CreateMent();
            m_GoodsColor = Color.gray;
        }

        foreach (Customer customer in CustomerManager.Instance.m_CustomerList)
        {
            customer.SetGoodsColor(m_GoodsColor);
        }

    }

    public Color GetGoodsColor() {
        return m_GoodsColor;
    }

	/// <summary>
	/// Customer tints are reset to white before teardown. Once m_IsTutorial is false, Update does
	/// nothing and both IsButtonDown and IsButtonUp let every input through.
	/// </summary>
	public void StopTutorial()
	{
        foreach (Customer customer in CustomerManager.Instance.m_CustomerList)
        {
            customer.SetGoodsColor(Color.white);
        }

        DeleteTutorial();

        m_IsTutorial = false;
		m_Step = 0;
		m_MaxStep = 0;

	}

	/// <summary>
	/// Filters press input. Without a tutorial every button is allowed, during a Message step none
	/// is, and during an Action step only names contained in Focus pass; for example, name Tea
	/// passes when Focus is Goods_Tea. When Target is empty, the press alone completes the step and
	/// NextStep runs 0.1 s later through Invoke.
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

	/// <summary>
	/// Release counterpart: with fullname, name must equal Target; otherwise Target only needs to
	/// contain name. A Target of Order_UI accepts any name in either mode, and each accepted
	/// release schedules NextStep after 0.1 s.
	/// </summary>
	public bool IsButtonUp(string name, bool fullname = false)
	{
		if (!m_IsTutorial)
			return true;

		if (m_CurList[m_Step].Type == TutorialTypes.Message)
			return false;

		if (fullname == true)
		{
			if (m_CurList[m_Step].Target.Equals(name))
			{
				Invoke("NextStep", 0.1f);
				return true;
			}
			else if (m_CurList[m_Step].Target.Equals("Order_UI"))
			{
				Invoke("NextStep", 0.1f);
				return true;
			}
		}
		else
		{
			if (m_CurList[m_Step].Target.Contains(name))
			{
				Invoke("NextStep", 0.1f);
				return true;
			}
			else if (m_CurList[m_Step].Target.Equals("Order_UI"))
			{
				Invoke("NextStep", 0.1f);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Action steps always advance after their hand is removed. Message steps advance only when
	/// DoneTyping reports finished text. Moving past the last index calls StopTutorial instead of
	/// Next.
	/// </summary>
	private void NextStep()
	{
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
	/// Retries every second through Invoke until the Focus object, and the Target object if one is
	/// named, can be found in the scene. If the character is already shown, it is moved out of view
	/// to z -1000 during Action steps.
	/// </summary>
	private void CreateHand()
	{
		if (m_Step >= m_MaxStep)
			return;

		if (m_Char != null)
		{
			m_Char.transform.position = new Vector3(0, 0, -1000);
		}

		GameObject obj = GameObject.Find(m_CurList[m_Step].Focus);

		if (obj == null)
		{
			Invoke("CreateHand", 1.0f);
		}
		else
		{
            m_Start = obj.transform.position;
            m_Start.z = -300;

            if (m_CurList[m_Step].Target.Length > 0)
			{
				obj = GameObject.Find(m_CurList[m_Step].Target);

				if (obj != null)
				{
                    // For Order_UI, the end point uses the object's local x with a fixed y of 100
                    // instead of its world position.
                    if (obj.name.Equals("Order_UI"))
                    {
                        m_End = new Vector3(obj.transform.localPosition.x, 100, -300);
                    }
                    else
                    {
                        m_End = obj.transform.position;
                        m_End.z = -300;
                    }
                    
                    DelayShowHand();
                }
				else
				{
					Invoke("CreateHand", 1.0f);
				}
			}
			else
			{
                DelayShowHand();
            }
        }
    }

    /// <summary>
    /// Skips the call when m_Step is past the list, because ShowHand indexes m_CurList.
    /// </summary>
    private void DelayShowHand()
    {
        if (m_Step >= m_MaxStep)
            return;

        ShowHand(m_Start);
    }

    /// <summary>
    /// Replaces any existing hand with a MoveHand prefab when the step has a Target, or a PointHand
    /// prefab otherwise. Only the MoveHand version is animated.
    /// </summary>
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

		// Sorting order 4 draws the hand above renderers with lower orders.
		m_Hand.GetComponent<MeshRenderer>().sortingOrder = 4;

		if (m_CurList[m_Step].Target.Length > 0)
		{
			MoveHand();
		}
	}

	/// <summary>
	/// The iTween completion callback snaps the hand back to m_Start and starts the same move
	/// again, so the slide loops until the hand is destroyed.
	/// </summary>
	private void DoneMove()
	{
		m_Hand.transform.localPosition = m_Start;
		MoveHand();
	}

	/// <summary>
	/// Moves the hand in local space to m_End's x and y over 1.2 s at a linear pace, leaving z
	/// unchanged. When the move finishes, iTween calls DoneMove on this object by name.
	/// </summary>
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
	/// Creates the character on the first message step and reuses it afterwards. Each message step
	/// gets a new balloon on the side given by Charpos and a TypingString that reveals the step's
	/// Text.
	/// </summary>
	private void CreateMent()
	{
		if (m_Char == null)
		{
			if (m_CurList[m_Step].Charpos == TutorialCharPos.Right)
			{
				m_Char = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(0, 0, 0), DIR.RIGHT, 10, m_UIRoot.transform);
			}
			else
			{
				m_Char = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(0, 0, 0), DIR.LEFT, 10, m_UIRoot.transform);
			}
		}

		// On the Right side, the character sits at x 670, turned 180 degrees on Y, and the balloon
		// at x -100. The Left side mirrors these to -670 and 100 with no rotation.
		if (m_CurList[m_Step].Charpos == TutorialCharPos.Right)
		{
			m_Balloon = Instantiate(Resources.Load("Prefabs/Tutorial/Balloon_Right")) as GameObject;
			m_Balloon.transform.parent = m_UIRoot.transform;
			m_Balloon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			m_Balloon.layer = m_UIRoot.layer;

			if (m_Char != null)
			{
				m_Char.transform.localPosition = new Vector3(670, -540, -300);
				m_Char.transform.localRotation = Quaternion.Euler(0, 180, 0);
			}

			GameExtern.Instance.m_Norma.ChangeZorder(DIR.RIGHT);
			m_Balloon.transform.localPosition = new Vector3(-100.0f, 110.0f, -100.0f);
		}
		else
		{
			m_Balloon = Instantiate(Resources.Load("Prefabs/Tutorial/Balloon_Left")) as GameObject;
			m_Balloon.transform.parent = m_UIRoot.transform;
			m_Balloon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			m_Balloon.layer = m_UIRoot.layer;

			if (m_Char != null)
			{
				m_Char.transform.localPosition = new Vector3(-670, -540, -300);
				m_Char.transform.localRotation = Quaternion.Euler(0, 0, 0);
			}

			GameExtern.Instance.m_Norma.ChangeZorder(DIR.LEFT);
			m_Balloon.transform.localPosition = new Vector3(100.0f, 110.0f, -100.0f);
		}

		m_Ment = m_Balloon.GetComponentInChildren<UILabel>();
        m_Ment.trueTypeFont = Config.Instance.FONT;

        m_TypingStr = m_Balloon.AddComponent<TypingString>();
		m_TypingStr.SetOrgString(m_CurList[m_Step].Text, true);
		// Face selects the character's motion for this step.
		GameExtern.Instance.m_Norma.SetNormaMotion(m_CurList[m_Step].Face, true);
	}

	private	void ClickSkip()
	{
		StopTutorial();
	}

	/// <summary>
	/// On unfinished text it forces the typing to complete and returns false. On finished text it
	/// calls DeleteTypingString and returns true. It returns false when there is no TypingString.
	/// </summary>
	public bool DoneTyping()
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
