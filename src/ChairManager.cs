/*
 * A singleton creates a fixed set of four chairs and lets callers use them by index. It hands out
 * a free seat index, and callers release it later. It also forwards tip and vitamin spawns to a
 * chair. Tip positions are first raised by an offset that depends on the current area.
 */
using UnityEngine;
using System.Collections.Generic;


public class ChairManager : MonoBehaviour
{
	const int MAX_CHAIR = 4;
	List<Chair> m_ChairList = new List<Chair>();

	
	//--------------------------------------------------
	// シングルトン
	//--------------------------------------------------
	private static ChairManager _instance = null;
	/// <summary>
	/// The instance is looked up lazily, and a new GameObject with this component is created if the
	/// scene has none.
	/// </summary>
	public static ChairManager Instance
	{
		get
		{
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(ChairManager)) as ChairManager;
				if(_instance == null) {
					var obj = new GameObject("ChairManager");
					_instance = obj.AddComponent(typeof(ChairManager)) as ChairManager;
				}
			}
			return _instance;
		}
	}

	
	//--------------------------------------------------
	// シングルトン解放
	//--------------------------------------------------
	void OnDestroy()
	{
		// Resetting the field lets the next access find or create a fresh manager.
		_instance = null;
	}


	//--------------------------------------------------
	// 初期化
	//--------------------------------------------------
	public void InitChairManager()
	{
		// Each chair id equals its list index, and the index-based methods below rely on that.
		for(int i=0; i<MAX_CHAIR; i++) {
			GameObject obj = new GameObject("Chair");
			Chair chair = obj.AddComponent<Chair>();
			chair.InitChair(i);
			m_ChairList.Add(chair);
		}
	}


	//--------------------------------------------------
	// チェアの空き状況
	//--------------------------------------------------
	public int GetEmptyChairIndex()
	{
		for(int i=0; i<m_ChairList.Count; i++) {
			if(m_ChairList[i].IsEmptyChair()) {
				// Setting Empty to false claims the seat before its index is returned. The method
				// returns -1 when every chair is busy.
				m_ChairList[i].Empty = false;
				return i;
			}
		}
		return  - 1;
	}


	//--------------------------------------------------
	// チェアーの空き状況
	//--------------------------------------------------
	public void SetEmptyChair(int id)
	{
		// The seat counts as free again only after its Money flag is also false.
		m_ChairList[id].Empty = true;
	}


	//--------------------------------------------------
	// チップを設定
	//--------------------------------------------------
	public void SetMoneyToChair(MONEY_EFFECT type, int id, int value, int tip, Vector3 pos)
	{
		// A zero value spawns nothing, so the chair's Money flag is left unchanged.
		if(value == 0) {
			return;
		}

		// The y offset depends on the area. For example, A_0014 raises pos.y by 90, and areas not
		// listed here get no offset.
		switch(GameExtern.Instance.AreaItem) {
			case AreaItems.A_0004:
			case AreaItems.A_0006:
			case AreaItems.A_0010:
			pos.y += 50;
			break;

			case AreaItems.A_0007:
			case AreaItems.A_0008:
			case AreaItems.A_0018:
			pos.y += 40;
			break;

			case AreaItems.A_0009:
			case AreaItems.A_0011:
			case AreaItems.A_0015:
			case AreaItems.A_0017:
			pos.y += 60;
			break;

			case AreaItems.A_0014:
			pos.y += 90;
			break;

			case AreaItems.A_0016:
			pos.y += 110;
			break;
		}
		
		m_ChairList[id].SetMoney(type, value, tip, pos);
	}


	//--------------------------------------------------
	// ビタミンを設定
	//--------------------------------------------------
	public void SetEnergyToChair(int id, Vector3 pos, int val)
	{
		// Unlike SetMoneyToChair, this method has no zero-value check and no position offset.
		m_ChairList[id].SetEnergy(pos, val);
	}


	//--------------------------------------------------
	// 自動回収（お金）
	//--------------------------------------------------
	public void AutoTipClick()
	{
		foreach(var chair in m_ChairList) {
			chair.AutoClick();
		}
	}
}
