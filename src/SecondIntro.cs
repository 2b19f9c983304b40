/*
 * Plays the second intro as a numbered series of Spine animation cuts, each with a line of text
 * from the "scene5" intro data. m_Cut is 1-based: a tap advances it while it is below m_MaxCut,
 * SetToonMotion plays the matching cut and UpdateText shows entry m_Cut - 1. The scene moves to
 * the second world when the last cut's animation completes or when skip is pressed.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class SecondIntro : MonoBehaviour 
{
    private List<IntroScene> m_Info = new List<IntroScene>();
    
    private UILabel  m_labelMent;

    private int m_Cut;
    private int m_MaxCut;

    private GameObject m_ToonObj;
    private SkeletonAnimation m_ToonAni;

	// Use this for initialization
	void Start () 
    {
        System.GC.Collect();

		Extern.UIRootChange_WebGl();
		GameObject uiroot = GameObject.Find("UI Root");
        m_labelMent = uiroot.GetComponentInChildren<UILabel>();
        m_labelMent.trueTypeFont = Config.Instance.FONT;        
        UIButton uibutton = uiroot.GetComponentInChildren<UIButton>();
        uibutton.onClick.Add(new EventDelegate(ClickSkip));

        m_Info = JsonParse.Instance.GetIntroScene("scene5");
        m_Cut = 1;
        // There is one cut per text entry, so with three entries the cuts run from 1 to 3.
        m_MaxCut = m_Info.Count;

        LoadPrefab();

        Sound.Play(SND.INTOR_STAGE_SND, true, false);
	}

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && m_Cut < m_MaxCut)
        {
            m_Cut += 1;
            SetToonMotion(m_Cut);
        }
    }

    void ClickSkip()
    {
        Extern.GoScene(SCENE.SECOND_WORLD, SCENE.SECOND_INTRO);
    }
    
    void LoadPrefab()
    {
        // 토끼 이미지 셋팅하기~
        GameObject prefab = Resources.Load("World/SecondIntro") as GameObject;
        m_ToonObj = GameObject.Instantiate<GameObject>(prefab);
        m_ToonAni = m_ToonObj.GetComponent<SkeletonAnimation>();
        m_ToonAni.state.Complete += EndToonMotion;
        SetToonMotion(m_Cut);
    }

    void UpdateText()
    {
        int now = m_Cut - 1;
        
        // Only cuts after the first fade the label in. The TweenAlpha component is removed after
        // its 1.5 s run.
        if (now > 0)
        {
            TweenAlpha ta = m_labelMent.gameObject.AddComponent<TweenAlpha>();
            ta.from = 0f;
            ta.to = 1.5f;
            ta.duration = 1.5f;
            ta.method = UITweener.Method.Linear;
            Destroy(ta, 1.5f);
        }

        m_labelMent.text = m_Info[now].Text;
    }

    void SetToonMotion(int page)
    {
        // 바인드는 보고 싶지 않으니까
        m_ToonAni.skeleton.SetToSetupPose();
        m_ToonAni.state.ClearTrack(0);
        // The animation name uses m_Cut rather than page; the two are equal at every call in this
        // class.
        m_ToonAni.state.SetAnimation(0, "cut" + m_Cut, false);

        if (page == 1)
        {
            // The first cut's text waits 0.5 s; later cuts update at once.
            Invoke("UpdateText", 0.5f);
        }
        else
        {
            UpdateText();
        }
    }

    void EndToonMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Complete fires for every cut, but only the last one leaves the scene. Update ignores
        // taps at the last cut, so the scene waits for this event.
        if (m_Cut == m_MaxCut)
        {            
            Extern.GoScene(SCENE.SECOND_WORLD, SCENE.SECOND_INTRO);
        }
    }
}
