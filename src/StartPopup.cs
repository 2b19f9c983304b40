/*
 * Builds and runs the popup shown before a stage starts. Init registers the popup, loads the three
 * item definitions and builds the prefab through CreatePopup, then plays the open animation. That
 * animation calls CreateHelper, whose slide-in tween calls HelperAct, and only then do clicks take
 * effect. ClickItem toggles paid items against the user's coins; ClickStart checks energy, writes
 * the chosen and free item IDs into GameExtern strings and sends a normal- or master-stage start
 * request. On success the response handler calls StartGame, which sets isGoGame so that ClickClose
 * loads the game scene instead of playing the close animation that ends in Release.
 */
using System.Collections.Generic;
using System;
using SimpleJSON;
using UnityEngine;
using Spine.Unity;

public class StartPopup : MonoBehaviour
{
		#region Singleton
		/// <summary>
		/// Cached singleton; OnDestroy clears it so the next Instance access searches the scene
		/// again.
		/// </summary>
		private static StartPopup _instance = null;

		/// <summary>
		/// Returns the cached popup, else any StartPopup already in the scene, else a new
		/// GameObject named "StartPopup" with the component added.
		/// </summary>
		public static StartPopup Instance {
				get {

						if (!_instance) {
								_instance = FindObjectOfType (typeof(StartPopup)) as StartPopup;
				
								if (!_instance) {
										GameObject container = new GameObject ("StartPopup");
										_instance = container.AddComponent (typeof(StartPopup)) as StartPopup;
								}
						}

						return _instance;
				}
		}

		/// <summary>
		/// Dropping the static reference makes Instance find or create a fresh popup next time; the
		/// prefab instance itself is destroyed in Release.
		/// </summary>
		void OnDestroy ()
		{
				_instance = null;
				objPrefab = null;
		}
		#endregion



		/// <summary>
		/// Energy effect created by the start-response handlers at the start button; StartGame
		/// deletes it before leaving.
		/// </summary>
		private InGameMoney m_Effect;
		
		private GameObject objPrefab;
		private UILabel labelStageNumber;
		private UILabel labelMyScore;
		private UI2DSprite sprNomaPopup;
		private UILabel labelItemExplain, labelEnergyCount;
		private SkeletonAnimation skelaniNormalStar, skelaniMasterStar;
		private UIWidget widgetBg;
		private UIButton btnStart;
		/// <summary>
		/// Panel holding the three costume stat rows; hidden in CreatePopup, shown in HelperAct and
		/// hidden again in ClickClose.
		/// </summary>
		private UIPanel _UIPanelNomaStat;
		private TweenScale tsNormaMentBg;
		private TweenAlpha taNormaMentBg;
		private GameObject objNorma;

		/// <summary>
		/// Set only by HelperAct; ClickItem, ClickStart and ClickClose return at once while it is
		/// false.
		/// </summary>
		private bool isOpenCompleted;
		/// <summary>
		/// True from SendStartPacket until a response handler (or StartGame) clears it; ClickStart
		/// and ClickClose are ignored meanwhile.
		/// </summary>
		private bool isWaitServerResponse;
		/// <summary>
		/// Set by StartGame so ClickClose switches to the game scene rather than animating the
		/// popup shut.
		/// </summary>
		private bool isGoGame;

		private UISprite[] sprStat = new UISprite[3];
		private UILabel[] labelStat = new UILabel[3];
		private UILabel[] labelItemPrice = new UILabel[3];
		/// <summary>
		/// Slot i (0..2) is true while the paid item in that slot is selected; the same index is
		/// used for prices, labels and _InGameItemStruct.
		/// </summary>
		private bool[] isItemEnabled = new bool[3];

		/// <summary>
		/// Energy cost of the current stage, read while binding the start button and compared with
		/// the user's energy in ClickStart.
		/// </summary>
		private int requireEngrgy;

		/// <summary>
		/// Products of sold-out items that are shown as free; SetUseItemIDs sends them as free
		/// items and adds them to m_UseItemList.
		/// </summary>
		List<InGameItems> freeItemList = new List<InGameItems> ();
		/// <summary>
		/// Item definitions for the current area by slot index; slot N matches the button
		/// "ItemBtn_N" and the label "ItemPrice_N".
		/// </summary>
		private InGameItemsStruct[] _InGameItemStruct = new InGameItemsStruct[3];

		/// <summary>
		/// Flags and item state are reset before CreatePopup because CreatePopup reads
		/// _InGameItemStruct for prices and sprites. The open animation runs on the child widget
		/// named "Back" and calls CreateHelper on this object when done; without such a widget
		/// nothing opens and isOpenCompleted stays false.
		/// </summary>
		public void Init ()
		{
				isOpenCompleted = false;
				isWaitServerResponse = false;
				isGoGame = false;

				PopupUIManager.Instance.AddPopup (gameObject);


				// Emptied here; SetUseItemIDs and the start-response handlers append to it later.
				GameExtern.Instance.m_UseItemList.Clear ();
				for (int i = 0; i < isItemEnabled.Length; i++)
						isItemEnabled [i] = false;

				for (int i = 0; i < _InGameItemStruct.Length; i++)
						_InGameItemStruct [i] = JsonParse.Instance.GetGameItem (GameExtern.Instance.AreaItem, i);


				CreatePopup ();

				UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget> ();
				foreach (UIWidget widget in widgets) {
						if (widget.name.Equals ("Back")) {
								widgetBg = widget;
								PopupUIManager.Instance.StartOpenShow_GrowEdge (widgetBg.gameObject, this.gameObject, "CreateHelper");
								break;
						}
				}
		}

		/// <summary>
		/// Instantiates the prefab under "UI Root", 70 units below centre at unit scale, then binds
		/// child components by name and fills them from stage, item and costume data.
		/// </summary>
		void CreatePopup ()
		{
				objPrefab = Instantiate (Resources.Load ("Over100/StageUI/StartPopup")) as GameObject;
				GameObject objUIRoot = GameObject.Find ("UI Root");
				objPrefab.transform.parent = objUIRoot.transform;
				objPrefab.transform.localScale = new Vector3 (1f, 1f, 1f);
				objPrefab.transform.localPosition = new Vector3 (0f, -70f, 0f);

				UIPanel[] panels = objPrefab.GetComponentsInChildren<UIPanel> ();
				foreach (UIPanel panel in panels) {
						if (panel.name.Equals ("NomaStat")) {
								_UIPanelNomaStat = panel;
								break;
						}
				}

			
				// The first UITexture found is the popup box, which master mode swaps for another
				// texture.
				UITexture image = objPrefab.GetComponentInChildren<UITexture> ();
				if (GameExtern.Instance.IsMasterMode)
						image.mainTexture = Resources.Load ("Over100/Texture/box_0") as Texture;

		


				// The star animation name is the stage's STAR value with "star" appended, so STAR
				// 2 plays "2star" looping on track 0; the spine belonging to the other mode is
				// hidden.
				SkeletonAnimation[] anis = objPrefab.GetComponentsInChildren<SkeletonAnimation> ();
				foreach (SkeletonAnimation ani in anis) {
						if (ani.name.Equals ("StarNormalSpine")) {
								skelaniNormalStar = ani;

								switch (GameExtern.Instance.m_GameMode) {
								case GameMode.NORMAL:
										{
												string szNormalMode = ModelManager.Instance.GetStageModel ().GetNormalStage (GameExtern.Instance.NormalStage).STAR + "star";
												skelaniNormalStar.state.SetAnimation (0, szNormalMode, true);
										}
										break;
								case GameMode.MASTER:
										skelaniNormalStar.gameObject.SetActive (false);
										break;
								default:
										break;
								}
						} else if (ani.name.Equals ("StarMasterSpine")) {
								skelaniMasterStar = ani;

								switch (GameExtern.Instance.m_GameMode) {
								case GameMode.NORMAL:
										skelaniMasterStar.gameObject.SetActive (false);
										break;
								case GameMode.MASTER:
										{
												string szMasterMode = ModelManager.Instance.GetStageModel ().GetMasterStage (GameExtern.Instance.MasterStage).STAR + "star";
												skelaniMasterStar.state.SetAnimation (0, szMasterMode, true);
										}
										break;
								default:
										break;
								}
						}
				}

				if (GameExtern.Instance.IsMasterMode)
						image.mainTexture = Resources.Load ("Over100/Texture/box_0") as Texture;






				// Price labels are filled as soon as they are found, using
				// Extern.GetByTheThousands on each slot's Price.
				UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel> ();
				foreach (UILabel label in labels) {
						if (label.name.Equals ("StageNumber")) {
								labelStageNumber = label;
						} else if (label.name.Equals ("MyScore")) {
								labelMyScore = label;
						} else if (label.name.Equals ("ItemPrice_0")) {
								labelItemPrice [0] = label;
								labelItemPrice [0].text = Extern.GetByTheThousands (_InGameItemStruct [0].Price);
						} else if (label.name.Equals ("ItemPrice_1")) {
								labelItemPrice [1] = label;
								labelItemPrice [1].text = Extern.GetByTheThousands (_InGameItemStruct [1].Price);
						} else if (label.name.Equals ("ItemPrice_2")) {
								labelItemPrice [2] = label;
								labelItemPrice [2].text = Extern.GetByTheThousands (_InGameItemStruct [2].Price);
						} else if (label.name.Equals ("ItemExplain")) {
								label.trueTypeFont = Config.Instance.FONT;
								labelItemExplain = label;
								labelItemExplain.text = string.Empty;
						} else if (label.name.Equals ("StatValue_0")) {
								labelStat [0] = label;
						} else if (label.name.Equals ("StatValue_1")) {
								labelStat [1] = label;
						} else if (label.name.Equals ("StatValue_2")) {
								labelStat [2] = label;
						}
				}



				// The score comes from the stage record of the current mode; any other mode leaves
				// the label as the prefab has it.
				labelStageNumber.text = GameExtern.Instance.GetStage ().ToString ();

				switch (GameExtern.Instance.m_GameMode) {
				case GameMode.NORMAL:
						labelMyScore.text = Extern.GetByTheThousands (ModelManager.Instance.GetStageModel ().GetNormalStage (GameExtern.Instance.NormalStage).SCORE);
						break;
				case GameMode.MASTER:
						labelMyScore.text = Extern.GetByTheThousands (ModelManager.Instance.GetStageModel ().GetMasterStage (GameExtern.Instance.MasterStage).SCORE);
						break;
				default:
						break;
				}




				// "MentBack" is the item explanation bubble; its scale and alpha tweens drive
				// ShowItemExplain and it starts hidden.
				UI2DSprite[] sprites = objPrefab.GetComponentsInChildren<UI2DSprite> ();
				foreach (UI2DSprite sprite in sprites) {
						if (sprite.name.Equals ("MentBack")) {
								sprNomaPopup = sprite;
								tsNormaMentBg = sprNomaPopup.GetComponent<TweenScale> ();
								taNormaMentBg = sprNomaPopup.GetComponent<TweenAlpha> ();
								sprNomaPopup.gameObject.SetActive (false);
						}
				}



				// Contains is used here, so any sprite whose name includes "StatBack_N" binds to
				// stat slot N.
				UISprite[] uisprites = objPrefab.GetComponentsInChildren<UISprite> ();
				foreach (UISprite uisprite in uisprites) {
						if (uisprite.name.Contains ("StatBack_0"))
								sprStat [0] = uisprite;
						else if (uisprite.name.Contains ("StatBack_1"))
								sprStat [1] = uisprite;
						else if (uisprite.name.Contains ("StatBack_2"))
								sprStat [2] = uisprite;
				}





				UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton> ();
				foreach (UIButton button in buttons) {
						if (button.name.Equals ("CloseBtn")) {
								if (GameExtern.Instance.IsMasterMode)
										button.normalSprite = "btn_0";

								button.onClick.Add (new EventDelegate (ClickClose));

						} else if (button.name.Equals ("StartBtn")) {

								// The stage setting of the current mode supplies the energy cost
								// shown on the button and checked in ClickStart.
								StageStruct stageSetting = null;
								switch (GameExtern.Instance.m_GameMode) {
								case GameMode.NORMAL:
										stageSetting = JsonParse.Instance.GetNormalStageSetting (GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage);
										break;
								case GameMode.MASTER:
										stageSetting = JsonParse.Instance.GetMasterStageSetting (GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage);
										break;
								default:
										break;
								}

								requireEngrgy = stageSetting.RequireEnergy;


								btnStart = button;
								button.onClick.Add (new EventDelegate (ClickStart));
								labelEnergyCount = button.GetComponentInChildren<UILabel> ();
								// In free time the cost label is blank, and the "btn_free" sprite
								// set below overrides the master-mode sprite because it is
								// assigned later.
								if (ModelManager.Instance.GetUserData ().IsFreeTime)
										labelEnergyCount.text = string.Empty;
								else
										labelEnergyCount.text = requireEngrgy.ToString ();

								if (GameExtern.Instance.IsMasterMode)
										button.normalSprite = "btn_1";

								if (ModelManager.Instance.GetUserData ().IsFreeTime)
										button.normalSprite = "btn_free";

						} else if (button.name.Contains ("ItemBtn_")) {
								// The slot comes from the name suffix, so "ItemBtn_1" gives 1; it
								// indexes the three-element arrays and must therefore be 0, 1 or
								// 2.
								int id = Convert.ToInt32 (button.name.Replace ("ItemBtn_", string.Empty));

								// Slot 2 always uses the fixed sprite base "IT_0003"; the other
								// slots build the sprite name from their ItemID.
								if (id == 2) {
										button.normalSprite = "IT_0003_off";
								} else {
										button.normalSprite = _InGameItemStruct [id].ItemID + "_off";
								}

								// The shop display entry, looked up by the item's SpcialItemId,
								// tells whether the item is sold out and what product it maps to.
								var model = JsonParse.Instance.GetInGameItemShopDisplay (GameExtern.Instance.AreaItem, _InGameItemStruct [id].SpcialItemId);

								// In normal mode an item whose Stage is above the current stage is
								// locked and gets no click handler; master mode never locks. A
								// locked sold-out item shows the free icon but is not added to
								// freeItemList.
								if (_InGameItemStruct [id].Stage > GameExtern.Instance.NormalStage && GameExtern.Instance.IsNormalMode) {
										// 노말모드에서 스테이지 데이터에 설정된 아이템 오픈 조건을 만족 못함.
										button.normalSprite = "lock";



										// 아이템의 상태가 SoldOut 이면 잠금표시보다, 무료로 표시해준다
										UISprite[] buttonSprites = button.GetComponentsInChildren<UISprite> ();
										foreach (UISprite buttonSprite in buttonSprites) {
												if (buttonSprite.name.Equals ("Icon")) {
														if (model.IsSale == SaleState.SoldOut) {
																buttonSprite.spriteName = "item_free";

																labelItemPrice [id].enabled = false;
																button.GetComponent<UIButtonScale> ().enabled = false;
														}

														break;
												}
										}


								} else {
										// Unlocked sold-out items are shown as on and free, with
										// price and press scaling disabled, and are sent as free
										// items; other unlocked items get ClickItem.
										UISprite[] buttonSprites = button.GetComponentsInChildren<UISprite> ();
										foreach (UISprite buttonSprite in buttonSprites) {
												if (buttonSprite.name.Equals ("Icon")) {

														if (model.IsSale == SaleState.SoldOut) {
																if (id == 2) {
																		button.normalSprite = "IT_0003_on";
																} else {
																		button.normalSprite = _InGameItemStruct [id].ItemID + "_on";
																}
																buttonSprite.spriteName = "item_free";

																int num = Convert.ToInt32 (button.gameObject.name.Replace ("ItemBtn_", string.Empty));

																labelItemPrice [num].enabled = false;
																button.GetComponent<UIButtonScale> ().enabled = false;

																freeItemList.Add (model.ProductId);

														} else {
																// The delegate is bound by method name with the
																// button's GameObject as its single argument, which
																// ClickItem receives as btnObj.
																EventDelegate ev = new EventDelegate (this, "ClickItem");
																ev.parameters [0] = new EventDelegate.Parameter ();
																ev.parameters [0].obj = button.gameObject;
																ev.parameters [0].expectedType = typeof(GameObject);
																EventDelegate.Add (button.onClick, ev);
														}
												}
										}
								}



						}
				}


				// STAT_HAIR,STAT_BODY,STAT_SHOULDER을 각각 순서대로 넣기
				int[] costumeStat = new int[3];
				// Sums costume stats into three slots, where FunctionId 3, 4 and 5 map to slots 0,
				// 1 and 2 and other IDs are ignored. The extra part counts only when the item's
				// first BonusArea is the current area.
				int[] costumeStatExtra = new int[3];

				foreach (CostumeParts parts in Enum.GetValues(typeof(CostumeParts))) {
						string szWear = ModelManager.Instance.GetCostumeData ().GetWear (parts).ID;
						CostumeStructV2 setting = JsonParse.Instance.GetCostumeV2 (parts, szWear);

						switch (setting.FunctionId) {
						case 3:
								costumeStat [0] += setting.Value;

								if (setting.BonusArea [0] == GameExtern.Instance.AreaItem)
										costumeStatExtra [0] += setting.BonusValue (setting.BonusArea [0]);

								break;
						case 4:
								costumeStat [1] += setting.Value;

								if (setting.BonusArea [0] == GameExtern.Instance.AreaItem)
										costumeStatExtra [1] += setting.BonusValue (setting.BonusArea [0]);
								break;
						case 5:
								costumeStat [2] += setting.Value;

								if (setting.BonusArea [0] == GameExtern.Instance.AreaItem)
										costumeStatExtra [2] += setting.BonusValue (setting.BonusArea [0]);
								break;
						}
				}

				// A slot with no stat and no bonus is dimmed to half alpha and shows "-".
				// Otherwise, stat 5 with bonus 2 shows "5[88FF00]+2[-]", the bracket codes being
				// NGUI colour markup; slot 2 adds percent signs: "5%[88FF00]+2%[-]".
				for (int i = 0; i < 3; i++) {
						if (costumeStat [i] == 0 && costumeStatExtra [i] == 0) {
								sprStat [i].alpha = 0.5f;
								labelStat [i].text = "-";

						} else {
								if (i == 2) {
										labelStat[i].text = string.Format("{0}%[88FF00]+{1}%[-]", costumeStat[i], costumeStatExtra[i]);
								} else {
										labelStat[i].text = string.Format("{0}[88FF00]+{1}[-]", costumeStat[i], costumeStatExtra[i]);
								}
						}
				}


				// Kept hidden until HelperAct so the stats appear only once the helper has slid
				// in.
				_UIPanelNomaStat.gameObject.SetActive (false);
		}

		/// <summary>
		/// Runs as the open animation's callback. It shows the new-visitor intro in normal mode
		/// when the stage is above 1 and lists an OpenGuest (using the first one), and always in
		/// master mode. It then shows the helper and slides it in, and HelperAct is reached only
		/// through that tween's callback. Any exception is caught and dropped by the empty catch.
		/// </summary>
		void CreateHelper ()
		{

				try {
						
						#region Create Intro
						if (GameExtern.Instance.m_GameMode == GameMode.NORMAL) {
								if (GameExtern.Instance.NormalStage > 1 && JsonParse.Instance.GetNormalStageSetting (GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).OpenGuest.Count > 0) {
										var startVisitorType = JsonParse.Instance.GetNormalStageSetting (GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).OpenGuest [0];

										StartVisitorInfoUI.Instance.Init (startVisitorType);     // 손님 새로 등장하는 경우 팝업 생성
								}

						} else if (GameExtern.Instance.m_GameMode == GameMode.MASTER) {
								StartVisitorInfoUI.Instance.Init (GuestItems.C_0008);
						}
						#endregion




						objNorma = GameExtern.Instance.m_Norma.ShowNorma (new Vector3 (-677f, -480f, 0f), DIR.LEFT, 3, objPrefab.transform);

						if (objNorma != null) {
								Vector3 _vec_Current = objNorma.transform.localPosition;

								// The slide starts 500 units left of where ShowNorma placed the
								// helper; a helper at x = -677 moves from -1177 to -677 in 0.15
								// seconds.
								Vector3 _vec_Start = _vec_Current;
								_vec_Start.x -= 500f;

								Vector3 _vec_End = _vec_Current;

								PopupUIManager.Instance.HelperOpen_Move (objNorma, _vec_Start, _vec_End, this.gameObject, "HelperAct", UITweener.Method.EaseInOut, 0.15f);
						}




				} catch {
						
				}

		}

		/// <summary>
		/// Marks the popup ready for clicks, then attaches the rank list (normal) or the master
		/// reward info under the background, 170 or 220 units below the start button.
		/// </summary>
		void HelperAct ()
		{
				isOpenCompleted = true;


				#region Create Intro
				switch (GameExtern.Instance.m_GameMode) {
				case GameMode.NORMAL:					
						UserRankScrollView.Instance.Init (this.widgetBg.transform, btnStart.transform.localPosition + new Vector3 (0f, -170f, 0f));
						break;
				case GameMode.MASTER:
						MasterModeRewardInfo.Instance.Init (this.widgetBg.transform, btnStart.transform.localPosition + new Vector3 (0f, -220f, 0f));
						break;
				default:
						break;
				}
				#endregion




				GameExtern.Instance.m_Norma.SetNormaMotion (NORMA_MOTION.IDLE, true);

				_UIPanelNomaStat.gameObject.SetActive (true);
		}

		/// <summary>
		/// Toggles a paid item slot. Deselecting returns the price to the coin display. Selecting
		/// sums the prices of slots already on plus this one and compares the total with the user's
		/// Coin. For example, with prices 100, 200 and 300 and slot 0 on, choosing slot 1 needs 300
		/// and fails with 250 coins. This method changes only the display animation, not the user
		/// data Coin.
		/// </summary>
		void ClickItem (GameObject btnObj)
		{
				if (!isOpenCompleted)
						return;

				int id = Convert.ToInt32 (btnObj.name.Replace ("ItemBtn_", string.Empty));
				// GetComponentInChildren checks the object itself first, so this is the clicked
				// button's own UIButton.
				UIButton netBtn = btnObj.GetComponentInChildren<UIButton> ();

				int nItemPrice = JsonParse.Instance.GetGameItem(GameExtern.Instance.AreaItem, id).Price;


				// 고른 아이템을 이미 고른 경우 -> 선택 해제
				if (isItemEnabled [id]) {
						UserMoneyUI.Instance.SetCoinNumberAni (nItemPrice);		// 돈을 줬으니 플러스값으로 보내주기

						isItemEnabled [id] = false;

						if (id == 2) {
								netBtn.normalSprite = "IT_0003_off";
						} else {
								netBtn.normalSprite = _InGameItemStruct [id].ItemID + "_off";
						}

				} else {

						#region Calc Cony

						int nUseCony = 0;

						for (int i = 0; i < 3; i++) {
								// 이미 켜있는 아이템의 가격을 모두 더함.
								if (isItemEnabled[i]) {
										nUseCony += _InGameItemStruct[i].Price;
								}
						}

						// 선택한 아이템의 가격을 더함.
						nUseCony += nItemPrice;

						#endregion

						if (ModelManager.Instance.GetUserData ().Coin >= nUseCony) {
								// Records the total price of the selected items; StartGame logs
								// this value as UseCoin.
								KochavaManager.Instance.UseCoin = nUseCony;

								// 고른 아이템을 처음 고른 경우 -> 선택
								UserMoneyUI.Instance.SetCoinNumberAni (-nItemPrice);		// 돈이 나갔으니 마이너스값으로 보내주기

								isItemEnabled [id] = true;

								if (id == 2) {
										netBtn.normalSprite = "IT_0003_on";
								} else {
										netBtn.normalSprite = _InGameItemStruct [id].ItemID + "_on";
								}

								ShowItemExplain (_InGameItemStruct [id].Description1);
								Sound.Play (SND.ITEM_ON_OFF_SND, false, false);

						} else {
								DefaultPopup popup = new GameObject().AddComponent<DefaultPopup>();
								popup.ShowOkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null, false);
								Sound.Play(SND.LACK_SND, false, false);
						}
				}
		}

		/// <summary>
		/// Shows the bubble text and restarts both tweens from the start. SetOnFinished replaces
		/// earlier callbacks, so each scale tween end triggers a single hide; the helper plays
		/// REFER_0 until HideItemExplain returns it to idle.
		/// </summary>
		void ShowItemExplain (string Explain)
		{
				labelItemExplain.text = Explain;

				sprNomaPopup.gameObject.SetActive (true);
				tsNormaMentBg.ResetToBeginning ();
				tsNormaMentBg.PlayForward ();
				tsNormaMentBg.SetOnFinished (() => HideItemExplain ());

				taNormaMentBg.ResetToBeginning ();
				taNormaMentBg.PlayForward ();

				GameExtern.Instance.m_Norma.SetNormaMotion (NORMA_MOTION.REFER_0, true);
		}

		void HideItemExplain ()
		{
				sprNomaPopup.gameObject.SetActive (false);
				GameExtern.Instance.m_Norma.SetNormaMotion (NORMA_MOTION.IDLE, true);
		}


		/// <summary>
		/// Must run before the start packet is sent, which reads both strings. Free products are
		/// joined with "|" and the trailing bar is removed, so products A and B become "A|B"; they
		/// are also added to m_UseItemList. Paid slots that are on give their BuyID in the same
		/// format, and an empty selection gives an empty string.
		/// </summary>
		void SetUseItemIDs ()
		{


				// 먼저 무료 아이템들을 돌면서 ID를 넣어주자
				GameExtern.Instance.m_szUseFreeItem = string.Empty;
				for (int i = 0; i < freeItemList.Count; i++) {
						GameExtern.Instance.m_szUseFreeItem += freeItemList [i] + "|";

						GameExtern.Instance.m_UseItemList.Add (freeItemList [i]);
				}

				if (GameExtern.Instance.m_szUseFreeItem.Length > 0)
						GameExtern.Instance.m_szUseFreeItem = GameExtern.Instance.m_szUseFreeItem.Substring (0, GameExtern.Instance.m_szUseFreeItem.Length - 1);



				// 다음 유료 아이템들을 돌면서 ID를 넣어주자
				GameExtern.Instance.m_szUseOnceItem = string.Empty;

				for (int i = 0; i < isItemEnabled.Length; i++) {
						if (isItemEnabled [i]) {
								GameExtern.Instance.m_szUseOnceItem += _InGameItemStruct [i].BuyID + "|";
						}
				}

				if (GameExtern.Instance.m_szUseOnceItem.Length > 0)
						GameExtern.Instance.m_szUseOnceItem = GameExtern.Instance.m_szUseOnceItem.Substring (0, GameExtern.Instance.m_szUseOnceItem.Length - 1);
		}

		/// <summary>
		/// The request lives on its own GameObject and is pushed to VirtualServer; DoneFun routes
		/// the reply to RecvNormalStageStartPackect.
		/// </summary>
		void SendNormalStageStartPackect ()
		{
				Request request = new GameObject ("Request").AddComponent<Request> ();
				request.JsonInsertString (ModelManager.Instance.GetSessionKey (), "session_key");
				request.JsonInsertString (GameExtern.Instance.AreaItem.ToString (), "area_id");
				request.JsonInsertInt (GameExtern.Instance.NormalStage, "stage");
				request.JsonInsertString (GameExtern.Instance.m_szUseOnceItem, "item_id");
				request.JsonInsertString (GameExtern.Instance.m_szUseFreeItem, "spcial_id");
				request.DoneFun = (response, error) => RecvNormalStageStartPackect (response, error);
				request.m_nCmd = Cmds.NORMAL_STAGE_START;
				VirtualServer.Instance.PushPacket (request);
		}

		/// <summary>
		/// On success, use_item names that are not InGameItems values are skipped and the others
		/// are added. If add_energy is non-zero, StartGame is delayed 1 second so the energy effect
		/// can show. Analytics log negative amounts as spending, so add_energy -5 logs 5. On
		/// failure only the waiting flag is cleared, so the user can retry or close.
		/// </summary>
		void RecvNormalStageStartPackect (JSONNode response, Errors error)
		{
				switch (error) {
				case Errors.NO_ERROR:
						{
								for (int i = 0; i < response ["use_item"].Count; i++) {
										if (!Enum.IsDefined (typeof(InGameItems), response ["use_item"] [i].Value))
												continue;

										InGameItems item = (InGameItems)Enum.Parse (typeof(InGameItems), response ["use_item"] [i].Value);
										GameExtern.Instance.m_UseItemList.Add (item);
								}

								UserMoneyUI.Instance.UpdateUserMoney (true);

								int energy = response ["user"] ["add_energy"].AsInt;
								int cony = response ["user"] ["add_coin"].AsInt;

								if (ModelManager.Instance.GetUserData ().IsFreeTime)
										KochavaManager.Instance.UseVitamin = "free";
								else		
										KochavaManager.Instance.UseVitamin = energy.ToString ();


								m_Effect = GameExtern.Instance.CreateInGameMoneyEffect (MoneyTypes.Energy, energy, btnStart.transform.localPosition, null);

								if (energy != 0) {
										Invoke ("StartGame", 1f);
								} else {
										StartGame ();		
								}


								GameAnalyticsManager.Instance.GAStageStartLog ("normal", GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage);
								if (energy < 0)
										GameAnalyticsManager.Instance.GAMoenyUseLog ("start level", "NormalGame", "Vitamins", Math.Abs (energy));
								if (cony < 0)
										GameAnalyticsManager.Instance.GAMoenyUseLog ("boosts before level start", "Normal Booster", "Conys", Math.Abs (cony));

						}
						break;
				case Errors.NOT_ENOUGHT_ENERGY:
						isWaitServerResponse = false;

						GameExtern.OkBox (Extern.GetMsg ("NOT_ENOUGH_ENERGY"), null);
						break;
				default:

						isWaitServerResponse = false;
						break;
				}
		}

		/// <summary>
		/// Same request as the normal-stage version, with MasterStage as the stage and
		/// MASTER_STAGE_START as the command.
		/// </summary>
		void SendMasterStageStartPackect ()
		{
				Request request = new GameObject ("Request").AddComponent<Request> ();
				request.JsonInsertString (ModelManager.Instance.GetSessionKey (), "session_key");
				request.JsonInsertString (GameExtern.Instance.AreaItem.ToString (), "area_id");
				request.JsonInsertInt (GameExtern.Instance.MasterStage, "stage");
				request.JsonInsertString (GameExtern.Instance.m_szUseOnceItem, "item_id");
				request.JsonInsertString (GameExtern.Instance.m_szUseFreeItem, "spcial_id");
				request.DoneFun = (response, error) => RecvMasterStageStartPackect (response, error);
				request.m_nCmd = Cmds.MASTER_STAGE_START;
				VirtualServer.Instance.PushPacket (request);
		}

		/// <summary>
		/// Mirrors the normal-stage handler, except that it records no UseVitamin value and uses
		/// master labels for analytics.
		/// </summary>
		void RecvMasterStageStartPackect (JSONNode response, Errors error)
		{
				switch (error) {
				case Errors.NO_ERROR:
						{								
								for (int i = 0; i < response ["use_item"].Count; i++) {
										if (!Enum.IsDefined (typeof(InGameItems), response ["use_item"] [i].Value))
												continue;

										InGameItems item = (InGameItems)Enum.Parse (typeof(InGameItems), response ["use_item"] [i].Value);
										GameExtern.Instance.m_UseItemList.Add (item);
								}

								UserMoneyUI.Instance.UpdateUserMoney (true);
								int energy = response ["user"] ["add_energy"].AsInt;
								int cony = response ["user"] ["add_coin"].AsInt;
								m_Effect = GameExtern.Instance.CreateInGameMoneyEffect (MoneyTypes.Energy, energy, btnStart.transform.localPosition, null);

								if (energy != 0) {
										Invoke ("StartGame", 1f);
								} else {
										StartGame ();		
								}

								GameAnalyticsManager.Instance.GAStageStartLog ("master", GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage);
								if (energy < 0)
										GameAnalyticsManager.Instance.GAMoenyUseLog ("start level", "MasterGame", "Vitamins", Math.Abs (energy));
								if (cony < 0)
										GameAnalyticsManager.Instance.GAMoenyUseLog ("boosts before level start", "Master Booster", "Conys", Math.Abs (cony));

						}
						break;
				case Errors.NOT_ENOUGHT_ENERGY:
						isWaitServerResponse = false;

						GameExtern.OkBox (Extern.GetMsg ("NOT_ENOUGH_ENERGY"), null);
						break;
				default:

						isWaitServerResponse = false;
						break;
				}
		}







		/// <summary>
		/// The waiting flag must be cleared and isGoGame set before ClickClose, which returns early
		/// while waiting and only switches scenes when isGoGame is true. ETC concatenates the
		/// start-item names of the selected slots with no separator.
		/// </summary>
		void StartGame ()
		{
				if (m_Effect != null)
						m_Effect.DeleteInGameMoney ();

				isWaitServerResponse = false;
				isGoGame = true;


				ClickClose ();


				// 시작 로그 보냄

				Dictionary<string, object> _Dic_Param = new Dictionary<string, object> ();
				_Dic_Param.Clear ();
				_Dic_Param.Add ("LogNo", "30107");
				_Dic_Param.Add ("UseCoin", KochavaManager.Instance.UseCoin);
				_Dic_Param.Add ("GainCoin", 0);
				_Dic_Param.Add ("GainpCoin", 0);
				_Dic_Param.Add ("UseGem", 0);
				_Dic_Param.Add ("GainGem", 0);
				_Dic_Param.Add ("GainpGem", 0);
				_Dic_Param.Add ("UseVitamin", "0");
				_Dic_Param.Add ("GainVitamin", 0);
				_Dic_Param.Add ("GainpVitamin", 0);
				_Dic_Param.Add ("GainTiara", 0);
				_Dic_Param.Add ("GainpTiara", 0);
				_Dic_Param.Add ("UseTiara", 0);
				_Dic_Param.Add ("GainTicket", 0);
				_Dic_Param.Add ("UseTicket", 0);
				_Dic_Param.Add ("BeforeHair", string.Empty);
				_Dic_Param.Add ("BeforeEye", string.Empty);
				_Dic_Param.Add ("BeforeBody", string.Empty);
				_Dic_Param.Add ("BeforeShoulder", string.Empty);
				_Dic_Param.Add ("MailSender", string.Empty);
				_Dic_Param.Add ("MailMessage", string.Empty);
				_Dic_Param.Add ("Content", KochavaManager.Instance.GetContentName (GameExtern.Instance.AreaItem));
				_Dic_Param.Add ("Product_ID", string.Empty);
				_Dic_Param.Add ("Result", 0);


				string result = string.Empty;

				// 선택한 아이템 넣어줌.
				for (int i = 0; i < 3; i++) {
						if (isItemEnabled [i]) {
								result += KochavaManager.Instance.GetStartItemName (_InGameItemStruct [i].ID);
						}
				}

				_Dic_Param.Add ("ETC", result);
				KochavaManager.Instance.SendEvent ("Purchase for Starter Item(Cony)", _Dic_Param);



		}

		/// <summary>
		/// Energy is checked here only outside free time; for example, a cost of 5 with 3 energy
		/// shows a 2-second toast and sends nothing. The server can still reply NOT_ENOUGHT_ENERGY.
		/// </summary>
		void ClickStart ()
		{
				if (!isOpenCompleted)
						return;

				if (isWaitServerResponse)
						return;

				// 프리타임이 아니거나 원래 요구 에너지보다 유저 에너지가 작으면 못 넘어감.
				if ((!ModelManager.Instance.GetUserData ().IsFreeTime) &&
						requireEngrgy > ModelManager.Instance.GetUserData ().Energy) {			
						DefaultToast.Instance.Init (Extern.GetMsg ("NOT_ENOUGH_ENERGY"), 2f, 0, 0);
						return;
				}

				SetUseItemIDs ();
				SendStartPacket ();

				Sound.Play (SND.SELECT_BT_SND, false, false);
		}






		/// <summary>
		/// Sets the waiting flag before dispatching, so repeat start and close clicks are ignored
		/// until a response handler clears it.
		/// </summary>
		void SendStartPacket ()
		{
				isWaitServerResponse = true;

				switch (GameExtern.Instance.m_GameMode) {
				case GameMode.NORMAL:
						SendNormalStageStartPackect ();
						break;
				case GameMode.MASTER:
						SendMasterStageStartPackect ();
						break;
				default:
						break;
				}
		}

		/// <summary>
		/// True when at least one paid item slot is selected.
		/// </summary>
		bool UseItem ()
		{
				for (int i = 0; i < isItemEnabled.Length; i++) {
						if (isItemEnabled [i])
								return true;
				}

				return false;
		}

		/// <summary>
		/// Tears down the popup's extra UI and releases whichever intro views exist. When the game
		/// is starting, it hides the helper and loads the game scene directly. Otherwise it slides
		/// the helper 500 units left (x -677 to -1177, for example) and plays the close animation,
		/// whose callback is Release.
		/// </summary>
		void ClickClose ()
		{
				if (!isOpenCompleted)
						return;

				if (isWaitServerResponse)
						return;



				_UIPanelNomaStat.gameObject.SetActive (false);

				PopupUIManager.Instance.RemoveObject (this.gameObject);


				UserMoneyUI.Instance.UpdateUserMoney (false);
				UserMoneyUI.Instance.InitCoinNumberAni ();


				#region Close Intro
				if (StartVisitorInfoUI.IsCreatedInstance ())
						StartVisitorInfoUI.Instance.Release ();

				if (UserRankScrollView.IsCreatedInstance ())
						UserRankScrollView.Instance.Release ();

				if (MasterModeRewardInfo.IsCreatedInstance ())
						MasterModeRewardInfo.Instance.Release ();
				#endregion


				Sound.Play (SND.SELECT_BT_SND, false, false);

				if (isGoGame) {
						GameExtern.Instance.m_Norma.HideNorma ();
						Extern.GoScene (SCENE.GAME, SCENE.NONE);
				} else {
						if (objNorma != null) {
								Vector3 _vec_CurrentPos = objNorma.transform.localPosition;
								Vector3 _vec_EndPos = objNorma.transform.localPosition + new Vector3 (-500f, 0f, 0f);

								PopupUIManager.Instance.HelperOpen_Move (objNorma, _vec_CurrentPos, _vec_EndPos, this.gameObject, string.Empty, UITweener.Method.EaseInOut, 0.15f);
						}
						
						PopupUIManager.Instance.StartCloseShow_GrowEdge (widgetBg.gameObject, this.gameObject, "Release");
				}
		}

		/// <summary>
		/// Final cleanup, reached only through the close animation: destroys the prefab instance
		/// and this object, which triggers OnDestroy to clear the singleton.
		/// </summary>
		void Release ()
		{
				GameExtern.Instance.m_Norma.HideNorma ();
				Destroy (this.objPrefab);
				Destroy (this.gameObject);
		}
		




}
