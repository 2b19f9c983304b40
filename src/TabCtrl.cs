/*
 * A single-selection tab group. InitData gives each button its index and OnSelect as its callback.
 * OnSelect then activates the chosen button and its target and deactivates the others.
 */
using UnityEngine;

public class TabCtrl : MonoBehaviour
{
	public ButtonSelector[] m_btnSelectors;	// タブボタンのボタンオブジェクト.
	public GameObject[] m_objActiveTargets;
	/// <summary>
	/// Starting at -1 means the first selection of any index, including 0, is applied.
	/// </summary>
	private int m_nNowSelectIndex = -1;
	public void Awake()
	{

	}

	// 初期化.
	public void InitData()
	{
		for (int i = 0; i < m_btnSelectors.Length; i++)
		{
			m_btnSelectors[i].InitData(i, this.OnSelect);
		}
	}

	public void OnSelect(int nIndex)
	{
		if(m_nNowSelectIndex==nIndex)
		{
			return;
		}
		m_nNowSelectIndex = nIndex;
		// m_objActiveTargets must have at least as many entries as m_btnSelectors; null entries
		// are skipped.
		for (int i = 0; i < m_btnSelectors.Length; i++)
		{
			if (i == m_nNowSelectIndex)
			{
				m_btnSelectors[i].SetActiveState(true);
				if (m_objActiveTargets[i] != null) { m_objActiveTargets[i].gameObject.SetActive(true); }
			}
			else
			{
				m_btnSelectors[i].SetActiveState(false);
				if (m_objActiveTargets[i] != null) { m_objActiveTargets[i].gameObject.SetActive(false); }
			}
		}
	}
}
