using UnityEngine;

/// <summary>
/// One picture of the profile choice in the ranking sign-up popup. The slot carries a UIButton; a
/// tap selects its picture in the popup. The child "Icon" shows the picture "profile_N" and the
/// child "Select" marks the chosen slot.
/// </summary>
public class RankingProfileSlot : MonoBehaviour
{
	private int m_nIconIndex = 0;
	private UISprite m_sprIcon = null;
	private UISprite m_sprSelect = null;
	private bool m_bBindButton = false;

	private void FindChild()
	{
		if (m_sprIcon == null)
		{
			Transform icon = transform.Find("Icon");
			if (icon != null)
				m_sprIcon = icon.gameObject.GetComponent<UISprite>();
		}

		if (m_sprSelect == null)
		{
			Transform select = transform.Find("Select");
			if (select != null)
				m_sprSelect = select.gameObject.GetComponent<UISprite>();
		}
	}

	public void SetIconIndex(int nIndex)
	{
		m_nIconIndex = nIndex;

		FindChild();

		if (m_sprIcon != null)
		{
			m_sprIcon.spriteName = "profile_" + nIndex;
		}

		// The click is bound once; the index it selects is read when the slot is tapped.
		if (m_bBindButton == false)
		{
			UIButton button = GetComponent<UIButton>();
			if (button != null)
			{
				button.onClick.Add(new EventDelegate(OnBtnSelect));
				m_bBindButton = true;
			}
		}
	}

	public void SetSelect(bool bSelect)
	{
		FindChild();

		if (m_sprSelect != null)
		{
			m_sprSelect.gameObject.SetActive(bSelect);
		}
	}

	private void OnBtnSelect()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);

		RankingSelectProfilePopup.GetClass().SetNowSelectProfileIndex(m_nIconIndex);
	}
}
