/*
 * Shows the result popup after a ranking stage: a success or fail background, the receipts and tip
 * scores, a total score that counts up from zero, and a medal animation. GetClass creates the
 * single instance from the asset bundle, and InitData must then be called to fill it, slide the
 * Norma character in, play the result sounds and send three analytics events. When the slide
 * finishes, CompleteMoveNorma starts the count-up that Update drives, picks the Norma motion,
 * plays the medal animation and unlocks Release. Closing then picks the next screen from the
 * ranking stage, the medal count and any pending medal missions, and destroys the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// 
/// 랭킹 이벤트_결과 화면
/// 
/// </summary>
public class RankingResultPopup : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so GetClass builds a new popup only after the
	/// previous one has been destroyed.
	/// </summary>
	private static RankingResultPopup _instance = null;						// Singleton

	/// <summary>
	/// Stays false until CompleteMoveNorma runs. Release returns early while it is false, so the OK
	/// button does nothing during the Norma slide.
	/// </summary>
	private bool m_bCompleteMoveNorma  = false;
	private bool m_bSuccess			   = false;
	/// <summary>
	/// While true, Update advances m_fCountingScoreStep from 0 toward 1 and rewrites the total
	/// score label. CompleteMoveNorma turns it on, and Update turns it off once the step reaches 1.
	/// </summary>
	private bool m_bCountingScore      = false;
	private float m_fCountingScoreStep = 0.0f;

	/// <summary>
	/// Copied from InitData's arguments. m_nMedalCount also drives the Norma motion, the medal
	/// animation, the log fields and the choice of next screen in Release.
	/// </summary>
	private int m_nTotalScore    = 0;
	private int m_nReceiptsScore = 0;
	private int m_nTipScore      = 0;
	private int m_nMedalCount    = 0;


	// Norma
	private GameObject m_objNorma = null;
	
	// UI
	private UITexture  m_textureBg			= null;
	private UILabel	   m_labelTotlaScore    = null;
	private UILabel    m_labelTotlaScoreText1 = null;
	private UILabel    m_labelTotlaScoreText2 = null;

	private UILabel    m_labelReceiptsScore = null;
	private UILabel    m_labelReceiptsScoreText1 = null;
	private UILabel    m_labelReceiptsScoreText2 = null;

	private UILabel    m_labelTipScore      = null;
	private UILabel    m_labelTipScoreText1 = null;
	private UILabel    m_labelTipScoreText2 = null;

	private UIButton   m_btnOk              = null;

	// Medal
	private SkeletonAnimation m_skelAniMedal = null;

	/// <summary>
	/// Server response kept for the reward log fields, and for handing to RankingChangeKingPopup
	/// when medals were won on stage 5.
	/// </summary>
	private SimpleJSON.JSONNode m_response = null;

	/// <summary>
	/// Set once Release starts tearing down, so a second click cannot hide Norma again, open a
	/// second next screen or destroy twice.
	/// </summary>
	private bool m_bDestory = false;



	/// <summary>
	/// 싱글톤 생성 함수
	/// </summary>
	/// <returns></returns>
	public static RankingResultPopup GetClass() {

		if( _instance == null ) {
			GameObject Prefab = MyAssetBundle.LoadPrefab( "ranking", "RankingResultPopup" );
			GameObject obj    = GameObject.Instantiate( Prefab ) as GameObject;

			_instance = obj.GetComponent<RankingResultPopup> ();

			// Needs an object named "UI Root" in the scene. GameObject.Find returns null
			// otherwise, and the next line throws.
			GameObject UIRoot = GameObject.Find( "UI Root" );
			obj.transform.parent = UIRoot.transform;

			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale    = new Vector3( 1.0f, 1.0f, 1.0f );
		}
		return _instance;
	}


	
	/// <summary>
	/// Destroy
	/// </summary>
	void OnDestroy() {
		_instance = null;
	}


	
	/// <summary>
	/// 컴포넌트가 붙으면 자동으로 호출됨
	/// </summary>
	void Awake() {

		_instance = this;
	}
	

	/// <summary>
	/// 퀘스트에 진입했을 때 초기화 함수
	/// </summary>
	public void InitData( SimpleJSON.JSONNode response, bool bSuccess,int nTotalScore,int nReceiptsScore,int nTipScore,int nMedalCount ) {

		RankingEvent.Instance.m_fLeaderBoardRefreshTime = 0.0f;
		m_response = response;

		m_bSuccess       = bSuccess;
		m_nTotalScore    = nTotalScore;
		m_nReceiptsScore = nReceiptsScore;
		m_nTipScore		 = nTipScore;
		m_nMedalCount    = nMedalCount;

		// Registers the popup with PopupUIManager. Release unregisters it with RemoveObject before
		// destroying it.
		PopupUIManager.Instance.AddPopup( gameObject );
		
		GameObject objUIRoot = GameObject.Find( "UI Root" );
		
		// Norma
		UIPanel normaUIPanel = this.gameObject.GetComponent<UIPanel>();
		// Norma is parented under UI Root rather than this popup, with a sorting order two above
		// this popup's panel, so it draws in front of the popup.
		m_objNorma = GameExtern.Instance.m_Norma.ShowNorma( new Vector3( -677.0f, -480.0f, 0 ), DIR.LEFT, normaUIPanel.sortingOrder + 2, objUIRoot.transform );
		
		// The slide is set up only when ShowNorma returned an object. pos2 is 500 units left of
		// the shown position and pos3 is the shown position. Both go to HelperOpen_Move with a
		// 0.15 second EaseInOut, naming CompleteMoveNorma as the method to call on this object.
		if( m_objNorma != null ) {
			Vector3 pos1 = m_objNorma.transform.localPosition;
			Vector3 pos2 = m_objNorma.transform.localPosition;
			pos2.x       = pos2.x - 500.0f;
			Vector3 pos3 = pos1;
			
			PopupUIManager.Instance.HelperOpen_Move( m_objNorma, pos2, pos3, this.gameObject, "CompleteMoveNorma", UITweener.Method.EaseInOut, 0.15f );
			GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.IDLE, true );
		}

		// These lookups by path depend on the prefab layout. A missing child makes Find return
		// null, and the .gameObject access then throws.
		m_textureBg             = this.transform.Find("BasePanel/Texture_bg").gameObject.GetComponent<UITexture>();
		m_labelTotlaScore       = this.transform.Find("BasePanel/TotalScore").gameObject.GetComponent<UILabel>(); 
		m_labelTotlaScoreText1  = this.transform.Find("BasePanel/TotalScore_Title_Front").gameObject.GetComponent<UILabel>();
		m_labelTotlaScoreText2  = this.transform.Find("BasePanel/TotalScore_Title_Back").gameObject.GetComponent<UILabel>();

		m_labelReceiptsScore    = this.transform.Find("BasePanel/ReceiptsScore").gameObject.GetComponent<UILabel>();
		m_labelReceiptsScoreText1  = this.transform.Find("BasePanel/ReceiptsScore_Title_Front").gameObject.GetComponent<UILabel>();
		m_labelReceiptsScoreText2  = this.transform.Find("BasePanel/ReceiptsScore_Title_Back").gameObject.GetComponent<UILabel>();

		m_labelTipScore         = this.transform.Find("BasePanel/TipScore").gameObject.GetComponent<UILabel>();
		m_labelTipScoreText1    = this.transform.Find("BasePanel/TipScore_Title_Front").gameObject.GetComponent<UILabel>();
		m_labelTipScoreText2    = this.transform.Find("BasePanel/TipScore_Title_Back").gameObject.GetComponent<UILabel>();

		m_btnOk                 = this.transform.Find("BasePanel/btn_ok").gameObject.GetComponent<UIButton>();
		// The OK button goes to ClickClose, so every close passes through Release's two guards.
		m_btnOk.onClick.Add( new EventDelegate( ClickClose ) );

		m_skelAniMedal          = this.transform.Find("BasePanel/RankingSpineMedal").gameObject.GetComponent<SkeletonAnimation>();
		MyAssetBundle.ChangeShader( m_skelAniMedal.gameObject );

		// The background texture comes from the "ranking" bundle. The fail branch also plays a
		// result sound here, separate from the stage fail sound played after the open animation
		// starts.
		if( m_bSuccess ) {
			m_textureBg.mainTexture = MyAssetBundle.LoadTexture( "ranking", "box_succees" );
		}
		else {
			m_textureBg.mainTexture = MyAssetBundle.LoadTexture( "ranking", "box_fail" );
			Sound.Play( SND.RESULT_FALE_SND, false, false );
		}

		// The total starts at "0" and is counted up by Update after the Norma slide. Receipts and
		// tip scores show their final values at once.
		m_labelTotlaScore.text = "0";
		m_labelTotlaScoreText1.trueTypeFont = Config.Instance.FONT;
		m_labelTotlaScoreText2.trueTypeFont = Config.Instance.FONT;
		m_labelTotlaScoreText1.text = Extern.GetMsg( "RANKING_RESULTPOPUP_MENT1" );
		// Each title has a front and a back label, and both get the same message text and font.
		m_labelTotlaScoreText2.text = m_labelTotlaScoreText1.text;

		m_labelReceiptsScore.text   = Extern.GetByTheThousands( m_nReceiptsScore );
		m_labelReceiptsScoreText1.text = Extern.GetMsg( "RANKING_RESULTPOPUP_MENT2" );
		m_labelReceiptsScoreText2.text = m_labelReceiptsScoreText1.text;
		m_labelReceiptsScoreText1.trueTypeFont = Config.Instance.FONT;
		m_labelReceiptsScoreText2.trueTypeFont = Config.Instance.FONT;
		 
		m_labelTipScore.text   = Extern.GetByTheThousands( m_nTipScore );
		m_labelTipScoreText1.text = Extern.GetMsg( "RANKING_RESULTPOPUP_MENT3" );
		m_labelTipScoreText2.text = m_labelTipScoreText1.text;
		m_labelTipScoreText1.trueTypeFont = Config.Instance.FONT;
		m_labelTipScoreText2.trueTypeFont = Config.Instance.FONT;
		
		PopupUIManager.Instance.StartOpenShow_GrowEdge( this.gameObject, this.gameObject, null );

		if( bSuccess == true ) {
			Sound.Play( SND.RANKING_STAGE_PASS_SND, false, true );
		}
		else {
			Sound.Play( SND.RANKING_STAGE_FAIL_SND, false, true );
		}
		// The three analytics events read the fields assigned above, so they must stay after those
		// assignments.
		SendLogForEndRankingGame();
		SendLogForMedalInfo();
		SendLogForGetMedal();
	}

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () {

	}
	
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update () {

		if( m_bCountingScore == true ) {
			// The step grows by half the frame time, so the count-up lasts two seconds. For
			// example, one second in, the step is 0.5 and the label shows a value interpolated
			// halfway toward m_nTotalScore.
			m_fCountingScoreStep += Time.deltaTime * 0.5f;
			
			// The step is clamped to 1 before the label write, so the final frame writes the value
			// for step 1 and counting stops.
			if( m_fCountingScoreStep >= 1.0f ) {
				m_fCountingScoreStep = 1.0f;
				m_bCountingScore = false;
			}
			
			long nCountScore = UtilityEx.Lerp( 0L, m_nTotalScore, m_fCountingScoreStep );
			m_labelTotlaScore.text = Extern.GetByTheThousands( (int)nCountScore );
		}
	}

	/// <summary>
	/// 닫기 버튼 클릭 했을 때
	/// </summary>
	public void ClickClose() {

		Release();
	}

	/// <summary>
	/// 해제
	/// </summary>
	void Release() {

		if( m_bCompleteMoveNorma == false ) {
			return;
		}
		
		if( m_bDestory == true ) {
			return;
		}

		m_bDestory = true;
		GameExtern.Instance.m_Norma.HideNorma();

		Sound.Play( SND.SELECT_BT_SND, false, false );

		// On ranking stage 5, winning medals leads to RankingChangeKingPopup. With no medals, or
		// on any other stage, the next screen is the medal mission popup when RankingEvent has
		// pending mission steps, and the ranking lobby scene otherwise.
		if( GameExtern.Instance.RankingStage == 5 ) {
			
			if( m_nMedalCount <= 0 ) {
				// 메달 케이크 인터페이스
				
				if( RankingEvent.Instance.m_listNowMedalMissionStepInfo.Count > 0 ) {
					RankingMedalMissionPopup.GetClass();
				}
				else {
					Extern.GoScene( SCENE.RANKING_LOBBY, SCENE.GAME );
				}
			}
			else {
				// 다음 킹 교체 인터페이스
				this.gameObject.SetActive( false );
				// The popup is hidden before the king popup is initialised with the kept response
				// and medal count. It is still removed and destroyed below, like the other
				// branches.
				RankingChangeKingPopup.GetClass().InitData( m_response, m_nMedalCount );
			}
		}
		else {
			
			// 메달 케이크 인터페이스
			if( RankingEvent.Instance.m_listNowMedalMissionStepInfo.Count > 0 ) {
				RankingMedalMissionPopup.GetClass();
			}
			else {
				Extern.GoScene( SCENE.RANKING_LOBBY, SCENE.GAME );
			}
		}

		// Every path that gets past the guards ends here, after the next screen has been
		// requested.
		PopupUIManager.Instance.RemoveObject( this.gameObject );
		Destroy( this.gameObject );
	}

	/// <summary>
	/// 노르마 이동 완료시 호출되는 함수
	/// </summary>
	public void CompleteMoveNorma() {

		m_bCountingScore = true;
		m_bCompleteMoveNorma = true;
		
		Sound.Play( SND.RESULT_COUNT_SND, false, false );
		
		// Counts 1 to 3 pick STAR_1 to STAR_3, and 4 and 5 reuse STAR_3. A count of 0, a negative
		// count or a count above 5 falls to FAIL.
		switch( m_nMedalCount ) {
			case 1:   GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.STAR_1, true ); break;	
			case 2:   GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.STAR_2, true ); break;
			case 3:   GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.STAR_3, true ); break;
			
			case 4:   GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.STAR_3, true ); break;
			case 5:   GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.STAR_3, true ); break;
			default:  GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.FAIL, true ); break;	
		}
		
		// The animation name is built from the count: for example, 2 medals plays "3_medal_2" once
		// on track 0 without looping. No animation is set for zero medals.
		if( m_nMedalCount > 0 ) {
			string strSpineName = "3_medal_" + m_nMedalCount.ToString ();
			m_skelAniMedal.state.SetAnimation( 0, strSpineName, false );
		}
	}

	/// <summary>
	/// 게임 종료시 로그 전송
	/// </summary>
	private void SendLogForEndRankingGame() {

		// Reward amounts are read from the response's "user" object. Only gem, coin and tiara are
		// written into the event below.
		int nAddGem     = m_response["user"]["add_gem"].AsInt;
		int nAddCoin    = m_response["user"]["add_coin"].AsInt; 
		int nAddTiara   = m_response["user"]["add_tiara"].AsInt; 
		int nAddTicket  = m_response["user"]["add_ticket"].AsInt; 
		int nAddEnergy  = m_response["user"]["add_energy"].AsInt; 
		int nFreeEnergy = m_response["user"]["add_energy_free"].AsInt;

		Dictionary<string,object> data = new Dictionary<string, object>();
		
		data.Clear();
		
		data.Add( "LogNo", "20401" );
		data.Add( "UseCoin", 0 );
		data.Add( "GainCoin", nAddCoin );
		data.Add( "GainGem", nAddGem );
		data.Add( "UseVitamin", 0 );
		data.Add( "GainVitamin", 0 );
		data.Add( "GainTiara", nAddTiara );
		data.Add( "GainScore", 0 );
		data.Add( "BeforeScore", 0 ); // Rank_Before
		data.Add( "Score", m_nTotalScore );
		data.Add( "Content", KochavaManager.Instance.GetContentName( GameExtern.Instance.AreaItem ) ); // Area
		data.Add( "Stage", GameExtern.Instance.RankingStage ); // Stag
		data.Add( "GainStarScore", m_nMedalCount );
		data.Add( "BeforeStarScore", 0 ); // Star_Before
		data.Add( "StarScore", m_nMedalCount );
		
		// 사용한 아이템들
		string etcValue = string.Empty;
		if( GameExtern.Instance.m_UseItemList.Count > 0 ) {
			foreach( InGameItems item in GameExtern.Instance.m_UseItemList ) {
				string strItemValue = item.ToString();
				
				// The item's enum text is split on '_', and its second part must parse as an
				// integer or Convert.ToInt32 throws. That number is looked up as a special store
				// item when the text contains "ITI_", and as a start item otherwise.
				if( strItemValue.Contains( "ITI_" ) == true ) {
					string[] ary = strItemValue.Split( '_' );
					string itemName = KochavaManager.Instance.GetSpecialStoreItemName( System.Convert.ToInt32( ary[1] ) );
					etcValue += itemName + ",";
				}
				else {
					string[] ary = strItemValue.Split( '_' );
					string itemName = KochavaManager.Instance.GetStartItemName( System.Convert.ToInt32( ary[1] ) );
					etcValue += itemName + ",";
				}
			}
		}
		
		data.Add( "ETC", etcValue ); // use_items
		
		KochavaManager.Instance.SendEvent( "Ranking Game Start", data );
	}
	
	/// <summary>
	/// 메달 정보 로그 전송
	/// </summary>
	private void SendLogForMedalInfo() {
		
		Dictionary<string,object> data = new Dictionary<string, object>();		
		data.Clear();
		
		data.Add( "LogNo", "30112" );
		data.Add( "UseCoin", 0 );
		data.Add( "GainCoin", 0 );
		data.Add( "GainpCoin", 0 );
		data.Add( "UseGem", 0 );
		data.Add( "GainGem", 0 );
		data.Add( "GainpGem", 0 );
		data.Add( "UseVitamin", "0" );
		data.Add( "GainVitamin", 0 );
		data.Add( "GainpVitamin", 0 );
		data.Add( "GainTiara", 0 );
		data.Add( "GainpTiara", 0 );
		data.Add( "UseTiara", 0 );
		data.Add( "GainTicket", 0 );
		data.Add( "UseTicket", 0 );
		data.Add( "BeforeHair", string.Empty );
		data.Add( "BeforeEye", string.Empty );
		data.Add( "BeforeBody", string.Empty );
		data.Add( "BeforeShoulder", string.Empty );
		data.Add( "MailSender", string.Empty );
		data.Add( "MailMessage", string.Empty );
		// Content packs the medal count and the current rank. For example, 2 medals at rank 15
		// gives "CHEFmedal,2,15".
		data.Add( "Content", "CHEFmedal," + m_nMedalCount.ToString() + "," + RankingEvent.Instance.m_myLeaderBoardInfo.m_nRankNum.ToString() );
		data.Add( "Product_ID", string.Empty );
		data.Add( "Result", 0 );
		data.Add( "ETC", string.Empty );
		data.Add( "GainMedal", m_nMedalCount );
		data.Add( "Medal", RankingEvent.Instance.m_myLeaderBoardInfo.m_nMedalCount );
		data.Add( "UseChefTicket", 0 );
		data.Add( "GainChefTicket", 0 );
		data.Add( "ChefTicket", ModelManager.Instance.GetUserData().RankingTicket );
		
		KochavaManager.Instance.SendEvent( "CHEF Medal Reward", data );
	}

	/// <summary>
	/// 메달 획득 로그 전송
	/// </summary>
	private void SendLogForGetMedal() {
		
		// Uses the same key set as SendLogForMedalInfo, but with an empty Content and its own log
		// number and event name.
		Dictionary<string,object> data = new Dictionary<string, object>();		
		data.Clear();
		
		data.Add( "LogNo", "30120" );
		data.Add( "UseCoin", 0 );
		data.Add( "GainCoin", 0 );
		data.Add( "GainpCoin", 0 );
		data.Add( "UseGem", 0 );
		data.Add( "GainGem", 0 );
		data.Add( "GainpGem", 0 );
		data.Add( "UseVitamin", "0" );
		data.Add( "GainVitamin", 0 );
		data.Add( "GainpVitamin", 0 );
		data.Add( "GainTiara", 0 );
		data.Add( "GainpTiara", 0 );
		data.Add( "UseTiara", 0 );
		data.Add( "GainTicket", 0 );
		data.Add( "UseTicket", 0 );
		data.Add( "BeforeHair", string.Empty );
		data.Add( "BeforeEye", string.Empty );
		data.Add( "BeforeBody", string.Empty );
		data.Add( "BeforeShoulder", string.Empty );
		data.Add( "MailSender", string.Empty );
		data.Add( "MailMessage", string.Empty );
		data.Add( "Content", string.Empty );
		data.Add( "Product_ID", string.Empty );
		data.Add( "Result", 0 );
		data.Add( "ETC", string.Empty );
		data.Add( "GainMedal", m_nMedalCount );
		data.Add( "Medal", RankingEvent.Instance.m_myLeaderBoardInfo.m_nMedalCount );
		data.Add( "UseChefTicket", 0 );
		data.Add( "GainChefTicket", 0 );
		data.Add( "ChefTicket", ModelManager.Instance.GetUserData().RankingTicket );

		KochavaManager.Instance.SendEvent( "GET CHEF Medal", data );
	}
}
