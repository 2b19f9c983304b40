using UnityEngine;

//------------------------------------------------------------------------
// EpisodeMainSlot
// 
// 설명 : 에피소드 메인 슬롯.
//------------------------------------------------------------------------
public class EpisodeMainSlot : MonoBehaviour {

	/// <summary>
	/// Set by SetSlotInfo and sent to EpisodePopup when selection changes.
	/// </summary>
	public int m_nIndex;

	// 에피가 있는 경우
	public UITexture m_textureBg;
	public UISprite m_sprIcon;
	public UILabel m_labelBaseInfo;
	public UISprite m_sprSelect;

	// 에피가 없는 경우
	public UILabel m_labelNextInfo;

	// 버튼
	public UIButton m_btnSelect;

	// 에피 정보
	public EpisodeStruct m_episodeData;

	// 선택 상태.
	public bool m_bSelect = false;

	// Awake
	void Awake()
	{
		// 에피소드 정보
		m_textureBg = transform.Find ("Texture_bg").gameObject.GetComponent<UITexture>();
		m_sprIcon = transform.Find ("spr_icon").gameObject.GetComponent<UISprite>();
		m_labelBaseInfo = transform.Find ("Label_base_info").gameObject.GetComponent<UILabel>();
		m_sprSelect = transform.Find ("Sprite_select").gameObject.GetComponent<UISprite>();
		m_labelNextInfo = transform.Find ("Label_next_info").gameObject.GetComponent<UILabel>();
		// 버튼
		m_btnSelect = GetComponent<UIButton>();
		
		// 트루타입 셋팅
		m_labelBaseInfo.trueTypeFont = Config.Instance.FONT;
		m_labelNextInfo.trueTypeFont = Config.Instance.FONT;

		// 버튼 전달
		EventDelegate ed = new EventDelegate(this, "OnBtnSelect");
		EventDelegate.Add(m_btnSelect.onClick, ed);
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	// 슬롯에 정보 세팅
	public void SetSlotInfo(int nIndex, EpisodeStruct _episode)
	{
		m_episodeData = _episode;
		m_nIndex = nIndex;

		// 해당 슬롯에 해당하는 에피가 없는 경우
		if (_episode == null)
		{
			// 기본 에피 정보 숨기기
			m_textureBg.gameObject.SetActive (false);
			m_sprIcon.gameObject.SetActive (false);
			m_labelBaseInfo.gameObject.SetActive (false);
			m_sprSelect.gameObject.SetActive (false);
			
			// 다음 단계 에코멘트 표시
			m_labelNextInfo.gameObject.SetActive (true);
			
			// 클릭 막기
			gameObject.GetComponent<UIButton>().enabled= false;
			gameObject.GetComponent<BoxCollider>().enabled= false;

			// comming soon
            m_labelNextInfo.text = Extern.GetMsg("STORY_KEYWORD_0051");
            
		}
		else
		{
			// 기본 에피 정보 리셋
			m_textureBg.gameObject.SetActive (true);
			m_sprIcon.gameObject.SetActive (true);
			m_labelBaseInfo.gameObject.SetActive (true);
			m_sprSelect.gameObject.SetActive (true);
			
			// 다음 단계 에코멘트 숨기기
			m_labelNextInfo.gameObject.SetActive (false);
			
			// 클릭 허용
			gameObject.GetComponent<UIButton>().enabled= true;
			gameObject.GetComponent<BoxCollider>().enabled= true;

			// BG
			if(nIndex >= 5)
			{
				nIndex = nIndex%5;
			}
			string strPath = "icon_bg_";
			Texture p = Resources.Load("Over100/Texture/"+strPath+nIndex) as Texture;
			m_textureBg.mainTexture = p;

			// Icon
			UIAtlas atlas = MyAssetBundle.LoadAtlas("secnario", "Scenario_icon_Atlas");
			m_sprIcon.atlas = atlas;
			m_sprIcon.spriteName = m_episodeData.Icon;

			// 에피소드 제목
			m_labelBaseInfo.text = m_episodeData.Name;

			// comming soon
            m_labelNextInfo.text = Extern.GetMsg("STORY_KEYWORD_0051");
		}
	}

	// 선택 여부
	public void SetSelect(bool bSelect)
	{
		// The highlight is always refreshed. The popup is told only when the state actually
		// changes, so tapping a slot that is already selected sends nothing.
		m_sprSelect.gameObject.SetActive (bSelect);

		// 선택이 바뀐 경우
		if (m_bSelect != bSelect)
		{
			// Only the newly chosen index is reported. Deselecting sends this slot's index too.
			m_bSelect = bSelect;
		
			// 선택된 에피 슬롯 인덱스 보내기
			EpisodePopup.Instance.SetNowEpisodeMainSlotIndex(m_nIndex);
		}
	}

	// 선택
	public void OnBtnSelect()
	{
		SetSelect (true);

		Sound.Play(SND.SELECT_BT_SND);
	}
}
