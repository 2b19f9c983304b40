/*
 * Shows a static ranking rules popup. Creating it through GetClass runs Awake and InitData, which
 * register the popup and fill two title labels and six info labels from message keys using the
 * configured font. InitData also hooks the exit button and plays the opening effect. ClickClose
 * unregisters and destroys the popup and plays the button sound.
 */
using UnityEngine;

public class RankingInfoPopup : MonoBehaviour
{
	private static RankingInfoPopup _instance = null;

	private UILabel m_labelTitleF = null;
	private UILabel m_labelTitleB = null;
	private UILabel m_labelInfo_1 = null;
	private UILabel m_labelInfo_2 = null;
	private UILabel m_labelInfo_3 = null;
	private UILabel m_labelInfo_4 = null;
	private UILabel m_labelInfo_5 = null;
	private UILabel m_labelInfo_6 = null;
	private UIButton m_btnExit = null;

	// getter
	public static RankingInfoPopup GetClass()
	{
		// Lazily instantiates the prefab from the "ranking" bundle under "UI Root" at zero local
		// position and unit scale. _instance prevents a second copy while one is alive, and
		// OnDestroy clears it so a later call builds a fresh popup.
		if (_instance == null)
		{
			GameObject prefab = MyAssetBundle.LoadPrefab("ranking", "RankingInfoPopup");
			GameObject obj = (GameObject)Instantiate(prefab);
			
			_instance = obj.GetComponent<RankingInfoPopup>();
			
			GameObject uiroot = GameObject.Find("UI Root");
			obj.transform.parent = uiroot.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
		
		return _instance;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void Awake()
	{
		_instance = this;
		InitData ();
	}

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	void InitData()
	{
		PopupUIManager.Instance.AddPopup(this.gameObject);
		// 사용되는 라벨들 텍스트 셋팅하기.
		m_labelTitleF = transform.Find("BasePanel/Label_Title_Front").gameObject.GetComponent<UILabel>();
		m_labelTitleF.trueTypeFont = Config.Instance.FONT;
		// The front and back title labels show the same message.
		m_labelTitleF.text = Extern.GetMsg("RANKING_INFO_MENT1");
		m_labelTitleB = transform.Find("BasePanel/Label_Title_Back").gameObject.GetComponent<UILabel>();
		m_labelTitleB.trueTypeFont = Config.Instance.FONT;
		m_labelTitleB.text = Extern.GetMsg("RANKING_INFO_MENT1");

		m_labelInfo_1 = transform.Find("BasePanel/Label_info_1").gameObject.GetComponent<UILabel>();
		m_labelInfo_1.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_1.text = Extern.GetMsg("RANKING_INFO_MENT2");

		m_labelInfo_2 = transform.Find("BasePanel/Label_info_2").gameObject.GetComponent<UILabel>();
		m_labelInfo_2.trueTypeFont = Config.Instance.FONT;
		// Message keys do not follow label order: label 2 shows MENT5, labels 3 and 4 show MENT3
		// and MENT4, and labels 5 and 6 show MENT6 and MENT7. To edit the text, match the key, not
		// the label number.
		m_labelInfo_2.text = Extern.GetMsg("RANKING_INFO_MENT5");

		m_labelInfo_3 = transform.Find("BasePanel/Label_info_3").gameObject.GetComponent<UILabel>();
		m_labelInfo_3.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_3.text = Extern.GetMsg("RANKING_INFO_MENT3");

		m_labelInfo_4 = transform.Find("BasePanel/Label_info_4").gameObject.GetComponent<UILabel>();
		m_labelInfo_4.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_4.text = Extern.GetMsg("RANKING_INFO_MENT4");

		m_labelInfo_5 = transform.Find("BasePanel/Label_info_5").gameObject.GetComponent<UILabel>();
		m_labelInfo_5.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_5.text = Extern.GetMsg("RANKING_INFO_MENT6");

		m_labelInfo_6 = transform.Find("BasePanel/Label_info_6").gameObject.GetComponent<UILabel>();
		m_labelInfo_6.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_6.text = Extern.GetMsg("RANKING_INFO_MENT7");

		m_btnExit = transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
		m_btnExit.onClick.Add(new EventDelegate(ClickClose));

		// 돋보기 팝업 열기 이펙트.
		PopupUIManager.Instance.StartOpenShow_GrowEdge(this.gameObject, this.gameObject, null);
	}

	public void ClickClose()
	{
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		// Destroy takes effect at the end of the frame, so the sound call after it still runs.
		Destroy (this.gameObject);
		Sound.Play (SND.SELECT_BT_SND, false, false);
	}

	void Release()
	{
		// Release only forwards to ClickClose, so it also plays the button sound.
		ClickClose ();
	}
}
