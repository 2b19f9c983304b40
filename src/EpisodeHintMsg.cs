/*
 * Shows a hint message by replaying alpha and scale tweens on this object and setting the text of
 * its LabelMent child label. Awake caches these components and records the label's prefab
 * alignment, which ShowHint restores whenever centering is not requested.
 */
using UnityEngine;

//------------------------------------------------------------------------
// EpisodeHintMsg
// 
// 설명 : 힌트 안내 메세지.
//------------------------------------------------------------------------
public class EpisodeHintMsg : MonoBehaviour {

	// 힌트 내용
	UISprite m_sprHintBack;
	TweenAlpha m_taHintBack;
	TweenScale m_tsHintBack;
	UILabel m_labelHintMent;
    NGUIText.Alignment m_alignmentBuffer;

    void Awake()
	{
		m_sprHintBack = gameObject.GetComponent<UISprite>();
		m_taHintBack = gameObject.GetComponent<TweenAlpha>();
		m_tsHintBack = gameObject.GetComponent<TweenScale>();
		m_labelHintMent = transform.Find ("LabelMent").gameObject.GetComponent<UILabel>();
		m_labelHintMent.trueTypeFont = Config.Instance.FONT;
        m_alignmentBuffer = m_labelHintMent.alignment;
	}

    public void ShowHint(string strMsg, bool bCenter = false)
    {
		// Rewinding both tweens lets a new hint replay the fade and scale from the start, even if
		// the previous hint is still mid-play.
		m_taHintBack.ResetToBeginning();
		m_tsHintBack.ResetToBeginning();
		m_labelHintMent.text = strMsg;
        if (bCenter)
        {
            m_labelHintMent.alignment = NGUIText.Alignment.Center;
        }
        else
        {
            m_labelHintMent.alignment = m_alignmentBuffer;
        }
		m_taHintBack.PlayForward ();
		m_tsHintBack.PlayForward();
    }
}
