/*
 * A persistent singleton in which each GA method passes a category name and its arguments to
 * Record. Record joins them with ":" into one string and appends it to m_Events, so the list's
 * order is the order of the calls. Events hands out that same list. Nothing in the class removes
 * entries, so it grows with every event for as long as the object lives.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's analytics events (money in and out, popups, purchases, stages). There is no
/// analytics service here: each event is recorded as one line in order, nothing is sent.
/// </summary>
public class GameAnalyticsManager : MonoBehaviour
{
	private static GameAnalyticsManager _instance = null;
	/// <summary>
	/// Only an object this getter creates is marked DontDestroyOnLoad; one already in the scene is
	/// used as it is.
	/// </summary>
	public static GameAnalyticsManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(GameAnalyticsManager)) as GameAnalyticsManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("GameAnalyticsManager");
					_instance = obj.AddComponent(typeof(GameAnalyticsManager)) as GameAnalyticsManager;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Filled only by Record.
	/// </summary>
	private List<string> m_Events = new List<string>();

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	// The events recorded so far, oldest first.
	public List<string> Events
	{
		// The live list, not a copy: a caller that changes it changes the record.
		get { return m_Events; }
	}

	private void Record(string category, params object[] values)
	{
		// Each value is written with its ToString, so enums appear by name, bools as True/False,
		// and numbers in the current culture's format. For example, GAMoenyGetLog("Shop", "Gem",
		// "GEM", 50) records "MoneyGet:Shop:Gem:GEM:50".
		m_Events.Add(category + ":" + string.Join(":", values));
	}

	//-----------------------------------------------
	// 재화 (money got / used: where, what, which currency, how much)
	//-----------------------------------------------
	public void GAMoenyGetLog(string where, string item, string currency, int amount)
	{
		Record("MoneyGet", where, item, currency, amount);
	}

	public void GAMoenyUseLog(string where, string item, string currency, int amount)
	{
		Record("MoneyUse", where, item, currency, amount);
	}

	/// <summary>
	/// The overloads differ only in the type of amount; all three record under "MoneyUse".
	/// </summary>
	public void GAMoenyUseLog(string where, string item, string currency, float amount)
	{
		Record("MoneyUse", where, item, currency, amount);
	}

	public void GAMoenyUseLog(string where, string item, string currency, decimal amount)
	{
		Record("MoneyUse", where, item, currency, amount);
	}

	//-----------------------------------------------
	// 팝업, 구매
	//-----------------------------------------------
	public void GAPopupLog(string popup)
	{
		Record("Popup", popup);
	}

	public void GAPurchaseNormalLog(string step)
	{
		Record("PurchaseNormal", step);
	}

	public void GAPurchaseNormalSuccess(StoreTapKind kind, string product_id)
	{
		Record("PurchaseNormalSuccess", kind, product_id);
	}

	public void GAPurchaseSpecialLog(string step)
	{
		Record("PurchaseSpecial", step);
	}

	public void GAPurchaseSpecialSuccess(string currency, int item_type, string product_id, AreaItems area, int stage)
	{
		Record("PurchaseSpecialSuccess", currency, item_type, product_id, area, stage);
	}

	//-----------------------------------------------
	// 스테이지
	//-----------------------------------------------
	public void GAStageStartLog(string mode, AreaItems area, int stage)
	{
		Record("StageStart", mode, area, stage);
	}

	public void GAStageFinishLog(string mode, AreaItems area, int stage, int add_gem, int score, bool pass)
	{
		// Example: a passed stage 3 of A_0003 with 2 gems and score 1200 records
		// "StageFinish:mode:A_0003:3:2:1200:True".
		Record("StageFinish", mode, area, stage, add_gem, score, pass);
	}
}
