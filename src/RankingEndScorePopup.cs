/*
 * Shows the end-of-ranking score popup. Creating it through GetClass runs Awake, which calls
 * InitData to register the popup and fill each stage's score label, the current total and the best
 * total. InitData also schedules the new-record effect when the current and best totals are equal.
 * ClickClose destroys the popup and then opens RankingMedalMissionPopup when medal mission steps
 * are pending, or otherwise leaves through Extern.GoScene.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class RankingEndScorePopup : MonoBehaviour
{
	private static RankingEndScorePopup _instance = null;

	private UILabel m_labelNowTotalScore = null;
	private UILabel m_labelBestTotalScore = null;
	private UILabel m_labelInfo = null;
	/// <summary>
	/// Five score labels, one per ranking slot; stage keys 1 to 5 map to indices 0 to 4.
	/// </summary>
	private UILabel[] m_labelScores = new UILabel[5];
	private UIButton m_btnExit = null;

	private SkeletonAnimation m_newRecordEffect = null;

	// getter
	public static RankingEndScorePopup GetClass()
	{
		if (_instance == null)
		{
			GameObject prefab = MyAssetBundle.LoadPrefab("ranking", "RankingEndScorePopup");
			GameObject obj = (GameObject)Instantiate(prefab);
			
			_instance = obj.GetComponent<RankingEndScorePopup>();
			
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
		m_labelInfo = transform.Find("BasePanel/Label_info").gameObject.GetComponent<UILabel>();
		m_labelInfo.trueTypeFont = Config.Instance.FONT;
		m_labelInfo.text = Extern.GetMsg("SCORE_RANKING_INFO_MENT1");

		for (int i = 0; i < m_labelScores.Length; ++i)
		{
			string strName = "BasePanel/RankingSlot_" + (i+1).ToString() + "/Sprite_icon_2/Label_score";
			m_labelScores[i] = transform.Find(strName).gameObject.GetComponent<UILabel>();
		}

		m_labelNowTotalScore = transform.Find("BasePanel/Label_now_total_t/Label_now_total_n").gameObject.GetComponent<UILabel>();
		m_labelBestTotalScore = transform.Find("BasePanel/Label_best_total_t/Label_best_total_n").gameObject.GetComponent<UILabel>();
		m_btnExit = transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
		m_btnExit.onClick.Add(new EventDelegate(ClickClose));

		// 돋보기 팝업 열기 이펙트.
		PopupUIManager.Instance.StartOpenShow_GrowEdge(this.gameObject, this.gameObject, null);

		// 스테이지별 점수 세팅하기.
		int nScoreTotal = 0;

		RankingUserInfoArea info = RankingEvent.Instance.GeRankingUserInfoArea(RankingEvent.Instance.m_nowSelectAreaItem);

		// Each stage entry's key is its stage number counted from 1, so keys must be 1 to 5, and
		// stage 3 writes m_labelScores[2]. The total includes only the stages present in the
		// dictionary; for example, scores of 1200 and 800 give a total of 2000.
		foreach (KeyValuePair<int, RankingUserInfoStage> info2 in info.m_dicRankingIserInfoStage)
		{
			m_labelScores[info2.Key-1].text = Extern.GetByTheThousands(info2.Value.m_nScore);

			nScoreTotal += info2.Value.m_nScore;
		}

		m_labelNowTotalScore.text = Extern.GetByTheThousands(nScoreTotal);

		// 고금 최고점이랑 현재 점수랑 비교하기.
		m_labelBestTotalScore.text = Extern.GetByTheThousands(RankingEvent.Instance.GetBestTotalScore(RankingEvent.Instance.m_nowSelectAreaItem));

		m_newRecordEffect = transform.Find("NewRecordEffect").gameObject.GetComponent<SkeletonAnimation>();
		// The effect starts hidden and appears only if RunNewRecordFx runs.
		m_newRecordEffect.gameObject.SetActive(false);
		MyAssetBundle.ChangeShader (m_newRecordEffect.gameObject);

		// A total equal to the stored best total counts as a new record, and the effect is shown
		// 0.5 s later.
		if (nScoreTotal == RankingEvent.Instance.GetBestTotalScore(RankingEvent.Instance.m_nowSelectAreaItem))
		{
			Invoke("RunNewRecordFx", 0.5f);
		}
	}

	void RunNewRecordFx()
	{
		m_newRecordEffect.gameObject.SetActive(true);
		m_newRecordEffect.skeleton.SetToSetupPose();
		// Plays the one-shot start animation, then queues the looping wait animation on the same
		// track with no delay.
		m_newRecordEffect.state.SetAnimation(0, "start", false);
		m_newRecordEffect.state.AddAnimation(0, "wait", true, 0.0f);
	}

	public void ClickClose()
	{
		Sound.Play (SND.SELECT_BT_SND, false, false);
		// Destroy takes effect at the end of the frame, so the branching below still runs after
		// Release.
		Release ();
		// 미션 리스트 보상이 있으면 떠라.

		if (RankingEvent.Instance.m_listNowMedalMissionStepInfo.Count > 0)
		{
			RankingMedalMissionPopup.GetClass();
		}
		else
		{
			Extern.GoScene (SCENE.RANKING_LOBBY, SCENE.GAME);
	
		}



	}

	void Release()
	{
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		Destroy (this.gameObject);
	}
}
