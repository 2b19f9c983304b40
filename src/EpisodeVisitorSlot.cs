/*
 * Marks a visitor cell with its character id, and SetSlotInfo shows the "SpriteNew" child only
 * when the flag is true.
 */
using UnityEngine;

public class EpisodeVisitorSlot : MonoBehaviour
{
    public UISprite m_sprNew;
    public bool m_bNew;
    public GuestItems m_charID;

    private void Awake()
    {
        m_sprNew = this.transform.Find("SpriteNew").gameObject.GetComponent<UISprite>();
    }

    public void SetSlotInfo(GuestItems id, bool bNew)
    {
        m_charID = id;
        m_bNew = bNew;

        m_sprNew.gameObject.SetActive(bNew);
    }
}
