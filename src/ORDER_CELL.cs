/*
 * Plain data holder that pairs a GameObject with a scale vector. It only stores the two values
 * given to its constructor.
 */
using UnityEngine;


//--------------------------------------------------
// データ保持用
//--------------------------------------------------
public class ORDER_CELL
{
	public GameObject	m_Obj;
	public Vector3		m_Scale = Vector3.zero;

	//--------------------------------------------------
	// コンストラクタ
	//--------------------------------------------------
	public ORDER_CELL(GameObject obj, Vector3 scale)
	{
		m_Obj	  = obj;
		m_Scale   = scale;
	} 
}
