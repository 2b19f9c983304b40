/*
 * Each chair keeps the cash and vitamin pickups spawned for its seat and collects them when the
 * player clicks them, or all at once through AutoClick. The Money flag stays true while pickups
 * may be uncollected. IsEmptyChair needs both Empty true and Money false, so a seat with leftover
 * pickups is not offered again.
 */
using UnityEngine;
using System.Collections.Generic;


public class Chair : MonoBehaviour
{
	/// <summary>
	/// This id is passed into every Cash and Vitamin the chair creates.
	/// </summary>
	int m_ID;
	List<Cash> m_CashList = new List<Cash>();
	List<Vitamin> m_VitaminList = new List<Vitamin>();


	//--------------------------------------------------
	// 初期化
	//--------------------------------------------------
	public void InitChair(int id)
	{
		m_ID        = id;
		// With Empty true and Money false, IsEmptyChair returns true right after initialization.
		Empty       = true;
		Money       = false;
	}

	public bool Money
	{
		get;
		set;
	}
	
	public bool Empty
	{
		get;
		set;
	}

	
	//--------------------------------------------------
	// 更新
	//--------------------------------------------------
	void Update ()
	{
		if(GameManager.Instance.m_bGameOver || GameManager.Instance.m_bPause) {
			return;
		}

		if(Input.GetMouseButtonDown(0)) {
			// The raycast is skipped while this chair has nothing pending.
			if (m_CashList.Count > 0 || m_VitaminList.Count > 0)
			{
				Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// A zero direction makes the ray hit only the collider under the clicked world
				// point.
				RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
				if (hit.collider != null)
				{
					// Both checks run for the same object, and each removes at most one matching
					// item.
					CheckCollisionCash(hit.collider.gameObject);
					CheckCollisionVitamin(hit.collider.gameObject);

					// Money clears only when both lists are empty. For example, with one cash and
					// one vitamin pending, clicking the cash leaves Money true.
					if (m_CashList.Count <= 0 && m_VitaminList.Count <= 0) {
						Money = false;
					}			
				}		
			}		
		}
	}


	//--------------------------------------------------
	// 当たり判定（お金）
	//--------------------------------------------------
	bool CheckCollisionCash(GameObject obj)
	{		
		for(int i=0; i<m_CashList.Count; i++) {
			if(m_CashList[i].CheckCollisionCash(obj)) {
				// Returning right after the removal means the index shift from removing an item
				// cannot skip an element.
				m_CashList.Remove(m_CashList[i]);
				return true;
			}
		}
		return false;
	}


	//--------------------------------------------------
	// 当たり判定（ビタミン）
	//--------------------------------------------------
	bool CheckCollisionVitamin(GameObject obj)
	{		
		for(int i=0; i<m_VitaminList.Count; i++) {
			if(m_VitaminList[i].CheckCollisionVitamin(obj)) {
				m_VitaminList.Remove(m_VitaminList[i]);
				return true;
			}
		}
		return false;
	}


	//--------------------------------------------------
	// 自動回収（お金）
	//--------------------------------------------------
	public void AutoClick()
	{
		for(int i=0; i<m_CashList.Count; i++) {
			m_CashList[i].CollisionCash();
		}
		// The list is cleared after the loop, so each pending cash is collected once and then
		// dropped.
		m_CashList.Clear();

		for(int i=0; i<m_VitaminList.Count; i++) {
			m_VitaminList[i].CollisionVitamin();
		}
		m_VitaminList.Clear();
		Money = false;
	}


	//--------------------------------------------------
	// 空いているかどうか
	//--------------------------------------------------
	public bool IsEmptyChair()
	{
		// A seat claimed by GetEmptyChairIndex, or one still holding pickups, is reported as
		// occupied.
		if(Empty && !Money) {
			return true;
		}
		return false;
	}
	

	//--------------------------------------------------
	// チップを設定
	//--------------------------------------------------
	public void SetMoney(MONEY_EFFECT type, int value, int tip, Vector3 pos)
	{
		// The prefab is loaded by path, and the Cash component is added at runtime rather than
		// taken from the prefab.
		GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/Effect/Money")) as GameObject;
		Cash cash = obj.AddComponent<Cash>();
		cash.InitCash(m_ID, type, value, tip, pos);
		m_CashList.Add(cash);
		// The seat stays unavailable until its pickups are collected.
		Money = true;
	}


	//--------------------------------------------------
	// ビタミンを設定
	//--------------------------------------------------
	public void SetEnergy(Vector3 pos, int val)
	{
		GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/Effect/Vitamin")) as GameObject;
		Vitamin vitamin = obj.AddComponent<Vitamin>();
		vitamin.InitVitamin(m_ID, pos, val);
		m_VitaminList.Add(vitamin);
		Money = true;
	}
}
