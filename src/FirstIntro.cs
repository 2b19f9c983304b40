/*
 * Plays an introductory comic in four steps, each a Spine prefab whose cuts play one after another
 * with typed captions from JSON scene data. A mouse press advances one cut through Next and
 * SetToonMotion. When the last cut's animation completes, EndToonMotion moves on to the next step,
 * or after step 4 sends a retention event and changes scene. m_Step, m_Cut and m_MaxCut are shared
 * by these methods, and m_MaxCut must be refreshed from MAX_PAGE whenever m_Step changes. The skip
 * button leaves for the same scene at any time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FirstIntro : MonoBehaviour {

	enum TOON_MOTION
	{
		NONE,
		PAGE_1,
		PAGE_2,
		PAGE_3,
		PAGE_4,
		PAGE_5,
		PAGE_6,
		PAGE_7,
	};

	private int     m_Step;						// ستƒeƒbƒv
	private int     m_MaxStep;					// “ٌŸستƒeƒbƒv‚ج‹———£
	private int     m_Cut;                      // ƒJƒbƒgno
	private int     m_MaxCut;                   // ƒXƒeƒbƒv‚²‚ئ‚جƒJƒbƒgگ”
	/// <summary>
	/// Cut count per step, indexed by m_Step; index 0 is a placeholder so steps 1 to 4 map
	/// directly, and m_MaxStep must stay below the array length.
	/// </summary>
	private int[] MAX_PAGE = { 0,7,7,7,6 };     // ƒxپ[ƒX“WٹJ—p

    private GameObject m_ToonObj;               // ƒgƒD[ƒ“
    private Spine.Unity.SkeletonAnimation m_ToonAni;    // ƒgƒD[ƒ“ƒAƒjƒپƒNƒ‰ƒX
    private List<IntroScene> m_Info = new List<IntroScene>();       // JSON‰آˆت—p

    private UILabel m_labelMent;                              // ƒƒbƒZپ[ƒWII
    private TypingString m_TypingStr;                         // “ٌٹضگ”

    private bool    m_AutoPage;                 // ژ©“®ƒ}ƒ“ƒKƒچڈˆ

	void Start ()
	{
        System.GC.Collect();
        Extern.UIRootChange_WebGl();

        GameObject go = GameObject.Find("UI Root");

        // ƒlپ[ƒ€ƒhDOINGƒIƒuƒWƒFƒNƒg‚ًژو“¾
        m_labelMent = go.GetComponentInChildren<UILabel>();
        m_labelMent.trueTypeFont = Config.Instance.FONT;
        // TypingString is added at runtime on the label's object; UpdateMent copies its current
        // text into the label every frame.
        m_TypingStr = m_labelMent.gameObject.AddComponent(typeof(TypingString)) as TypingString;

        // ƒqƒbƒgƒIƒuƒWƒFƒNƒg‚ًژو“¾
        UIButton btn = go.GetComponentInChildren<UIButton>();
        btn.onClick.Add(new EventDelegate(ClickSkip));

		m_Step = 1;
		m_MaxStep = 4;
        m_Cut = 1;
        m_MaxCut = MAX_PAGE[m_Step];
        LoadToonStep ();
        Sound.Play(SND.INTOR_STAGE_SND, true, false);
	}
	
	void Update ()
	{
        // Each press moves one cut forward; once the last cut is showing, presses do nothing and
        // the step ends only when that cut's animation completes.
        if (Input.GetMouseButtonDown(0))
        {
            Next();
        }
        UpdateMent ();
	}

    /// <summary>
    /// ƒXƒLƒbƒvƒ{ƒ^ƒ“‰ں‰؛
    /// </summary>
    private void ClickSkip()
    {
        Extern.GoScene(SCENE.FIRST_WORLD, SCENE.FIRST_INTRO);
    }

    /// <summary>
    /// ‰ï˜bXV
    /// </summary>
    private void UpdateMent()
    {
        if (m_labelMent != null)
        {
            m_labelMent.text = m_TypingStr.GetTypingString();
        }
    }

    /// <summary>
    /// ƒgƒD[ƒ“ƒچپ[ƒhپiڈˆ—‚²‚ئپj
    /// </summary>
    private void LoadToonStep()
    {
        // JSON‚©‚çƒV[ƒ“ڈît‚ًژو“¾
        m_Info = JsonParse.Instance.GetIntroScene(string.Format("scene{0}",m_Step));

        GameObject main = Resources.Load("World/Toon_" + m_Step) as GameObject;
        m_ToonObj = GameObject.Instantiate(main) as GameObject;
        m_ToonAni = m_ToonObj.GetComponent<Spine.Unity.SkeletonAnimation>();
        // Fires when a cut's non-looping animation ends; EndToonMotion ignores it except on the
        // last cut.
        m_ToonAni.state.Complete += EndToonMotion;

        // Caption height differs by step: y 5 for step 1, 15 for step 2, 0 for step 4, and 10
        // otherwise, which covers step 3.
        switch(m_Step)
        {
            case 1:
                m_labelMent.gameObject.transform.localPosition = new Vector3(0,5,0);
                break;
            case 2:
                m_labelMent.gameObject.transform.localPosition = new Vector3(0, 15, 0);
                break;
            case 4:
                m_labelMent.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                break;
            default:
                m_labelMent.gameObject.transform.localPosition = new Vector3(0, 10, 0);
                break;
        }

        SetToonMotion(m_Cut);
    }

    /// <summary>
    /// ƒgƒD[ƒ“ƒ‚پ[ƒVƒ‡ƒ“گف’èپiڈˆ—‚²‚ئپj
    /// </summary>
    private void SetToonMotion(int page)
    {
        m_ToonAni.skeleton.SetToSetupPose();
        // The animation name is built from m_Cut, not page; both callers pass m_Cut, so cut 3
        // plays the animation named cut3.
        m_ToonAni.state.SetAnimation(0, "cut" + m_Cut, false);

        // “ٌŒڈ–ع‚ح‰ï˜bڈ‘‚«
        int index = page - 1;
        if (page == m_MaxCut)
        {
            m_TypingStr.gameObject.SetActive(false);
        }
        // Cuts with no JSON entry leave the current caption unchanged; page 1 maps to entry 0.
        if(index >= m_Info.Count)
        {
            return;
        }

        if(index == 0)
        {
            m_TypingStr.gameObject.SetActive(true);
            // Typing starts after one second, so it begins once the one-second fade-in below has
            // finished.
            Invoke("DelayShowMent", 1f);

            // ƒtƒFپ[ƒhƒCƒ“
            TweenAlpha ta1 = m_TypingStr.gameObject.AddComponent(typeof(TweenAlpha)) as TweenAlpha;
            ta1.from = 0f;
            ta1.to = 1f;
            ta1.duration = 1f;
            ta1.method = UITweener.Method.Linear;
            Destroy(ta1, 1f);
        }

        // Type 0 replaces the caption; any other value appends to it.
        if (m_Info[index].Type == 0)
        {
            m_TypingStr.SetOrgString(m_Info[index].Text, true);
        }
        else
        {
            m_TypingStr.AddString(m_Info[index].Text, true);
        }

        if (m_Info[index].Effect == 1)
        {
            SetAlphaText();
        }
    }

    /// <summary>
    /// ƒƒbƒZپ[ƒWƒXƒ^پ[ƒgپi’x‰„ڈˆ—پj
    /// </summary>
    private void DelayShowMent()
    {
        m_TypingStr.StartTyping();
    }

    /// <summary>
    /// ‰ï˜bƒAƒ‹ƒtƒ@ڈˆ—
    /// </summary>
    private void SetAlphaText()
    {
        // ƒtƒFپ[ƒhƒAƒEƒg
        TweenAlpha ta1 = m_TypingStr.gameObject.AddComponent(typeof(TweenAlpha)) as TweenAlpha;
        ta1.from = 1f;
        ta1.to = 0f;
        ta1.duration = 1f;
        ta1.method = UITweener.Method.Linear;
        Destroy(ta1, 1f);
    }

	/// <summary>
	/// ƒgƒD[ƒ“ƒ‚پ[ƒVƒ‡ƒ“Œ»—تڈI—¹ژ‍چi’èڈ’‚نڈˆ—^ƒچƒ‹گ”•¶j
	/// </summary>
	/// <param name="state">Animation state.</param>
	/// <param name="trackIndex">Track index.</param>
	/// <param name="loopcnt">Loop count.</param>
	void EndToonMotion (Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		if (m_Cut >= m_MaxCut)
		{
            if (m_Step >= m_MaxStep)
            {
                // çإڈIƒXƒeƒbƒv‚إڈIژq
                Dictionary<string, object> arg = new Dictionary<string, object>();
                arg.Clear();
                arg.Add("Log", "intro_success");
                KochavaManager.Instance.SendRetention("firstTimeExperience", arg);
                Extern.GoScene(SCENE.FIRST_WORLD, SCENE.FIRST_INTRO);
            }
            else
            {
                // Finishing cut 7 of step 2 destroys that prefab, sets step 3 and cut 1, sets
                // m_MaxCut to MAX_PAGE[3] = 7, and loads the next prefab.
                GameObject.Destroy(m_ToonObj);
                ++m_Step;
                m_Cut = 1;
                m_MaxCut = MAX_PAGE[m_Step];
                LoadToonStep();
            }
		}
	}
		
	/// <summary>
	/// ژ©“®ƒyپ[ƒWˆع“®
	/// </summary>
	void AutoNextPage()
	{
        // Behaves like a click only while m_AutoPage is set, and Next clears it, so one setting
        // yields at most one automatic advance.
        if (m_AutoPage)
        {
            Next();
        }
	}

	void Next()
	{
        m_AutoPage = false;
		if (m_Cut < m_MaxCut)
		{
			++m_Cut;
            SetToonMotion(m_Cut);
		}
	}
}
