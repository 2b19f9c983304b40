/*
 * Represents one story row in the sub list. EpisodePopup calls SetSlotInfo, which picks the
 * background, label color, new mark and photo mark from the story's status and illustration.
 * Clicking a row whose status is NONE or the enum default asks the popup for a hint. Any other
 * status opens a ScenarioEventCutPlayer for the popup's selected episode and this story.
 */
using UnityEngine;

public class EpisodeSubSlot : MonoBehaviour
{
    public int m_nIndex;
    public StoryStruct m_storyData;
    // UI 요소 
    public bool m_bNew;
    public bool m_bLock;
    public UITexture m_texBaseBG;
    public UITexture m_texLockBG;
    public UISprite m_sprNew;
    public UISprite m_sprPhotoReward;
    public UILabel m_labelBase;

    public UIButton m_btnSelect;

    /// <summary>
    /// Awake runs while the popup instantiates the row, before SetSlotInfo, so the child references
    /// it finds are set in time; each child name must exist in the prefab.
    /// </summary>
    private void Awake()
    {
        m_texBaseBG = this.transform.Find("Texture_bg").gameObject.GetComponent<UITexture>();
        m_texLockBG = this.transform.Find("Texture_bg_lock").gameObject.GetComponent<UITexture>();
        m_sprNew = this.transform.Find("Sprite_new").gameObject.GetComponent<UISprite>();
        m_sprPhotoReward = this.transform.Find("Sprite_photo_reward").gameObject.GetComponent<UISprite>();
        m_labelBase = this.transform.Find("Label_base").gameObject.GetComponent<UILabel>();

        m_btnSelect = this.gameObject.GetComponent<UIButton>();

        m_labelBase.trueTypeFont = Config.Instance.FONT;

        EventDelegate d = new EventDelegate(this, "OnBtnSelect");
        EventDelegate.Add(m_btnSelect.onClick, d);
    }

    public void OnBtnSelect()
    {
        Sound.Play(SND.SELECT_BT_SND);
        // Locked rows stop here, after playing the click sound, so the event cut player is not
        // opened for them.
        if (m_storyData.STATUS == default(StoryStatus) || m_storyData.STATUS == StoryStatus.NONE)
        {
            // 힌트 메시지 표시 
            EpisodePopup.Instance.ShowHintMsg(m_nIndex);
            return;
        }

        PlayEventCut();
    }

    public void SetSlotInfo(int nIndex, StoryStruct storyData)
    {
        m_nIndex = nIndex;
        m_storyData = storyData;

        // NONE and CLOSE share the locked background and faded label; OPEN and NEW share the open
        // background, and only NEW shows the new mark. Any other status leaves the prefab's
        // visuals as they are.
        switch (storyData.STATUS)
        {
            case StoryStatus.NONE:
                m_texBaseBG.gameObject.SetActive(false);
                m_texLockBG.gameObject.SetActive(true);                
                m_sprNew.gameObject.SetActive(false);
                m_btnSelect.enabled = true;
                gameObject.GetComponent<UIButtonScale>().enabled = true;
                m_labelBase.color = new Color(0.7372549f, 0.6431373f, 0.59607846f, 1f);
                m_labelBase.text = m_storyData.Title;
                break;
            case StoryStatus.CLOSE:
                m_texBaseBG.gameObject.SetActive(false);
                m_texLockBG.gameObject.SetActive(true);
                m_sprNew.gameObject.SetActive(false);
                m_btnSelect.enabled = true;
                gameObject.GetComponent<UIButtonScale>().enabled = true;
                m_labelBase.color = new Color(0.7372549f, 0.6431373f, 0.59607846f, 1f);
                m_labelBase.text = m_storyData.Title;
                break;
            case StoryStatus.OPEN:
                m_texBaseBG.gameObject.SetActive(true);
                m_texLockBG.gameObject.SetActive(false);
                m_sprNew.gameObject.SetActive(false);
                m_btnSelect.enabled = true;
                gameObject.GetComponent<UIButtonScale>().enabled = true;
                m_labelBase.color = new Color(0.45882353f, 0.13725491f, 0.043137256f, 1f);
                m_labelBase.text = m_storyData.Title;
                break;
            case StoryStatus.NEW:
                m_texBaseBG.gameObject.SetActive(true);
                m_texLockBG.gameObject.SetActive(false);
                m_sprNew.gameObject.SetActive(true);
                m_btnSelect.enabled = true;
                gameObject.GetComponent<UIButtonScale>().enabled = true;
                m_labelBase.color = new Color(0.45882353f, 0.13725491f, 0.043137256f, 1f);
                m_labelBase.text = m_storyData.Title;
                break;
        }

        // The photo reward mark shows only when the story has a full illustration name.
        if (m_storyData.IllustFull.Length == 0)
        {
            m_sprPhotoReward.gameObject.SetActive(false);
        }
        else
        {
            m_sprPhotoReward.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Builds the event cut player under "UI Root" at the origin and passes it the popup's selected
    /// episode, this story, and the story's scenario scripts.
    /// </summary>
    private void PlayEventCut()
    {
        // ScenarioEventCutPlayer 창이 중복으로 뜨지 않게 예외 처리
        if (ScenarioEventCutPlayer.GetClass() != null)
            return;

        GameObject objUIRoot = GameObject.Find("UI Root");
        Object obj = Resources.Load("Over100/StageUI/ScenarioEventCutPlayer");
        GameObject objPrefab = Instantiate(obj) as GameObject;
        objPrefab.transform.parent = objUIRoot.transform;
        objPrefab.transform.localScale = new Vector3(1, 1, 1);
        objPrefab.transform.localPosition = Vector3.zero;

        ScenarioEventCutPlayer popup = objPrefab.GetComponent<ScenarioEventCutPlayer>();
        popup.PlayEventCut(EpisodePopup.Instance.m_nowSelectEpisodeData, m_storyData, JsonParse.Instance.GetScenarioScripts(m_storyData.ID));
    }

}
