/*
 * Shows one story illustration full screen with its title and info text, driven by a step counter.
 * SetStageData fills the labels and loads the photo, and PlayPhoto runs NextStep, which at step 0
 * fades in the back panel, the photo and then the info panel, and moves to step 1. At step 1 a tap
 * on the background toggles the info panel, and Exit runs NextStep again, which fades the whole
 * viewer out and destroys it. The static instance is set in Awake and cleared in OnDestroy, so
 * GetClass returns null outside that span.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


// 사진 보는 화면 관련
public class ScenarioPhotoPlayer : MonoBehaviour
{
	private static   ScenarioPhotoPlayer s_instance = null;

	private	UIPanel		m_panelBack		= null;
	private	UIPanel		m_panelPhoto	= null;
	private	UIPanel		m_panelBaseInfo = null;		// 상단 캐릭터 정보만
	private	UIPanel		m_panelBase     = null;

	private	UITexture	m_textureForPhoto   = null;

	private	UIButton	m_btnExit	= null;
	private	UIButton	m_btnScreen	= null;

	private	UILabel		m_labelTitle	= null;
	private	UILabel		m_labelInfo		= null;

	private	StoryStruct		m_stroyData	= null;

	/// <summary>
	/// 0 before the intro has played, 1 while the photo is being viewed, 2 once closing has begun;
	/// both buttons act only at 1.
	/// </summary>
	private	int			m_nNowStep		= 0;
	private	bool		m_bShowInfo		= false;
	/// <summary>
	/// Kept so that a new tap can destroy the running toggle tween before adding another; two
	/// tweens on one panel would both drive its alpha.
	/// </summary>
	private TweenAlpha m_tweenAlpha;


	// Init 대신 씀
	static public  ScenarioPhotoPlayer  GetClass()
	{
		return s_instance;
	}
	// Use this for destruction
	void OnDestroy()
	{
		m_textureForPhoto = null;
		m_tweenAlpha = null;
		s_instance = null;
	}

	// Initialization
	void Awake ()
	{
		s_instance = this;

		m_panelBase			= 		gameObject.GetComponent<UIPanel>();
		m_panelBack			=		transform.Find("PanelBack").				gameObject.GetComponent<UIPanel>();
		m_panelPhoto		=		transform.Find("PanelPhoto").				gameObject.GetComponent<UIPanel>();
		m_panelBaseInfo		=		transform.Find("PanelBase").				gameObject.GetComponent<UIPanel>();
		m_textureForPhoto	=		transform.Find("PanelPhoto/TexturePhoto").	gameObject.GetComponent<UITexture>();
		m_btnExit			=		transform.Find("PanelBase/btn_exit").		gameObject.GetComponent<UIButton>();

		m_btnScreen			=		transform.Find("PanelBack/BaseBack").		gameObject.GetComponent<UIButton>();

		m_labelTitle		=		transform.Find("PanelBase/LabelTitle").		gameObject.GetComponent<UILabel>();
		m_labelInfo			=		transform.Find("PanelBase/LabelInfo").		gameObject.GetComponent<UILabel>();

		m_labelTitle.trueTypeFont = Config.Instance.FONT;
		m_labelInfo.trueTypeFont  = Config.Instance.FONT;

		EventDelegate	ed	= null;
		ed	=	new	EventDelegate( this, "OnBtnExit" );
		EventDelegate.Add( m_btnExit.onClick, ed );

		ed	=	new	EventDelegate( this, "OnBtnScreen" );
		EventDelegate.Add( m_btnScreen.onClick, ed );
		// Stays disabled until NextStep reaches step 1, so taps during the intro do nothing.
		m_btnScreen.enabled		= false;
	}

	// Data Setting
	public	void	SetStageData( StoryStruct story )
	{
		m_stroyData =		story;

		// With a null story the field is still cleared, but the labels and texture keep whatever
		// they showed before.
		if (m_stroyData != null)
		{
			m_labelTitle.text		=	m_stroyData.IllustMsg1;
			m_labelInfo.text		=	m_stroyData.IllustMsg2;

			// The texture is looked up by the story's full illustration name in the "secnario"
			// bundle.
			m_textureForPhoto.mainTexture = MyAssetBundle.LoadTexture("secnario", m_stroyData.IllustFull);
		}
	}

	// 실제 재생하면 이 함수 부른다.
	public	void	PlayPhoto()
	{
		StartCoroutine (NextStep());
	}

	private	IEnumerator	NextStep()
	{
		if (m_nNowStep == 0)
		{
			// Pane 보이게 한다.
			TweenAlpha tweenAlpha	=	m_panelBack.		gameObject.AddComponent<TweenAlpha>();
			tweenAlpha.from			=	0.0f;
			tweenAlpha.to			=	1.0f;
			tweenAlpha.duration		=	0.5f;
			tweenAlpha.method	=	UITweener.Method.Linear;
			// Waiting 0.6 s, 0.1 s longer than the tween's 0.5 s, lets the fade reach 1 before its
			// component is destroyed.
			yield return new WaitForSeconds( 0.6f );		// 이 시간동안 등장해라.

			UnityEngine.Object.Destroy(tweenAlpha);


			// Photo 이미지 보이게 한다.
			tweenAlpha				=	m_panelPhoto.	gameObject.AddComponent<TweenAlpha>();
			tweenAlpha.from			=	0.0f;
			tweenAlpha.to			=	1.0f;
			tweenAlpha.duration		=	0.5f;
			tweenAlpha.method	=	UITweener.Method.Linear;
			yield return new WaitForSeconds( 0.6f );		// 이 시간동안 등장해라.
			UnityEngine.Object.Destroy(tweenAlpha);

			// 1초뒤에 UI가 보이게 함.
			yield return new WaitForSeconds( 1.0f );

			// Pane 보이게 한다.
			tweenAlpha				=	m_panelBaseInfo.	gameObject.AddComponent<TweenAlpha>();
			tweenAlpha.from			=	0.0f;
			tweenAlpha.to			=	1.0f;
			tweenAlpha.duration		=	0.5f;
			tweenAlpha.method	=	UITweener.Method.Linear;
			yield return new WaitForSeconds( 0.6f );		// 이 시간동안 등장해라.
			UnityEngine.Object.Destroy(tweenAlpha);

			m_nNowStep	=	1;

			m_btnScreen.enabled		=	true;
			m_bShowInfo		=	true;
		}

		else
			if (m_nNowStep == 1)
			{
				// Set before the fade starts, so further Exit or screen presses during the 0.6 s
				// wait fail their step-1 check.
				m_nNowStep	=	2;

				// Pane 사라지게 한다.
				TweenAlpha tweenAlpha	=	m_panelBase.	gameObject.AddComponent<TweenAlpha>();
				tweenAlpha.from			=	1.0f;
				tweenAlpha.to			=	0.0f;
				tweenAlpha.duration		=	0.5f;
				tweenAlpha.method	=	UITweener.Method.Linear;
				yield return new WaitForSeconds( 0.6f );		// 이 시간동안 사라져라.

				// Destroys the whole viewer; OnDestroy then clears the static instance.
				GameObject.Destroy( gameObject );
			}

		yield return null;
	}

	// Exit 버튼
	private	void	OnBtnExit()
	{
        Sound.Play(SND.SELECT_BT_SND, false, false);
        // The click sound plays even when the press is ignored.
        if (m_nNowStep != 1 ) return;

        StartCoroutine(NextStep());
	}

	// 화면 아무 선택지면 UI On Off
	private	void	OnBtnScreen()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);
		if (m_nNowStep != 1)
			return;

		m_bShowInfo		=	!m_bShowInfo;

		if (m_tweenAlpha!=null) 
		{
			GameObject.Destroy(m_tweenAlpha);
			m_tweenAlpha = null;
		}

		if (m_bShowInfo)
		{
			m_tweenAlpha				=	m_panelBaseInfo.gameObject.AddComponent<TweenAlpha>();
			// Starting from the panel's current alpha lets a tap reverse a fade midway, e.g. a
			// fade-in that has reached 0.4 turns into a fade from 0.4 down to 0 over 0.5 s.
			m_tweenAlpha.from			=	m_panelBaseInfo.alpha;
			m_tweenAlpha.to				=	1.0f;
			m_tweenAlpha.duration		=	0.5f;
			m_tweenAlpha.method	=	UITweener.Method.Linear;
		}
		else
		{
			m_tweenAlpha				=	m_panelBaseInfo.gameObject.AddComponent<TweenAlpha>();
			m_tweenAlpha.from			=	m_panelBaseInfo.alpha;
			m_tweenAlpha.to				=	0.0f;
			m_tweenAlpha.duration		=	0.5f;
			m_tweenAlpha.method	=	UITweener.Method.Linear;
		}
	}
}
