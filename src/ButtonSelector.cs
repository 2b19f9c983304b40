/*
 * Sends clicks from a pair of NGUI buttons, one shown for the active state and one for the
 * inactive, to a single callback that receives this selector's index. Awake wires both buttons,
 * InitData supplies the index and the callback, and SetActiveState shows one button of the pair.
 */
using UnityEngine;
using System;

public class ButtonSelector : MonoBehaviour {

	public UIButton m_btnActive;
	public UIButton m_btnInactive;
	public bool m_bActiveState;   // アクティブのときtrue,インアクティブはfalse

	public int	 m_nIndex;		  // 独自のIndex
	public Action<int>	m_funcSelect; // 押下時のコールバック

	public void Awake()
	{
		if (m_btnActive != null)
		{
			m_btnActive.onClick.Add(new EventDelegate(OnBtnSelect));
		}

		if (m_btnInactive != null)
		{
			m_btnInactive.onClick.Add(new EventDelegate(OnBtnSelect));
		}
	}

	public void InitData( int nIndex , Action<int> funcSelect )
	{
		m_nIndex	= nIndex;
		m_funcSelect = funcSelect;
	}

	public void SetActiveState(bool bActive)
	{
		// Both buttons must be assigned; otherwise nothing changes, not even m_bActiveState.
		if (m_btnActive == null || m_btnInactive == null)
		{
			return;
		}

		m_bActiveState = bActive;

		if (bActive)
		{
			m_btnActive.gameObject.SetActive(true);
			m_btnInactive.gameObject.SetActive(false);
		}
		else
		{
			m_btnActive.gameObject.SetActive(false);
			m_btnInactive.gameObject.SetActive(true);
		}
	}

	public void OnBtnSelect()
	{
		if (m_funcSelect != null)
		{
			m_funcSelect(m_nIndex);
		}
	}
}
