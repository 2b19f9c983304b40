/*
 * Moves a GameObject along a quadratic Bezier curve in local space, adding a fixed step to a
 * 0-to-1 parameter on every frame. InitBezier sets the points, the step and the options. Once t
 * reaches 1, the callback object receives DoneBezierCurve and, 0.1 s later, DestroyBezier; then
 * both the moved object and this one are destroyed unless auto-destroy is off.
 */
using UnityEngine;

public class Bezier : MonoBehaviour
{
	private const float	ACCELERATION = 0;	// 加速度

	private Vector2	m_Start;		// 開始位置
	private Vector2 m_Control;		// 制御点
	private Vector2 m_End;			// 終了位置
	private float m_Time; 			// 時間
	private float m_Gap;			// 時間の経過量(0~1)
	private GameObject m_Obj;		// 移動するオブジェクト
	private bool m_EndBezier;		// trueの時は移動しない
	private float m_Acceleration;	// 加速度
	private bool m_Scale;			// 縮尺
	private GameObject m_CallBackObj;
	private bool m_AutoDestroy;

	private void	Update()
	{
		if ( m_EndBezier ) return;

		// Progress counts frames, not seconds: a gap of 0.25 reaches 1 on the fourth frame.
		m_Time  += m_Gap + m_Acceleration;
		m_Acceleration = m_Acceleration;

		// On that last frame the object is not moved, so it stays at the point computed on the
		// frame before.
		if ( m_Time >= 1.0f ){
			m_Time	= 1.0f;
			DoneBezierCurve();
			return;
		}

		//  ベジェ曲線で求めた2次元座標を一時保存
		Vector2	XY = BezierCurve(m_Time);

		if ( m_Obj != null )
		{
			m_Obj.transform.localPosition = new Vector3(XY.x, XY.y, 0 );

			if ( m_Scale )
			{
				// Scale falls linearly from 1 at t = 0 toward 0.6 at t = 1; z scale is set to 0.
				float time  = m_Time / 1.0f;
				float scale = (1.0f - time/2.5f );
				m_Obj.transform.localScale = new Vector3(scale, scale, 0 );
			}
		}
	}

	//初期化
	public void InitBezier( GameObject callback , GameObject obj , Vector2 start , Vector2 control , Vector2 end , float gap , bool scale = true, bool auto_destroy = true)
	{
		m_CallBackObj	= callback;
		m_EndBezier = false;
		m_Start 	= start;
		m_Control 	= control;
		m_End 		= end;
		m_Gap 		= gap;
		m_Obj 		= obj;
		m_Acceleration = 0;
		m_Scale 	= scale;
		m_AutoDestroy = auto_destroy;
	}

	// ベジェ曲線の計算
	private Vector2 BezierCurve( float t )
	{
		// At t = 0.5 this gives 0.25·start + 0.5·control + 0.25·end.
		return ( 1.0f - t ) * ( 1.0f - t ) * m_Start + 2.0f * t * ( 1.0f - t ) * m_Control + t * t * m_End;
	}

	// ベジェ曲線終了
	private void	DoneBezierCurve()
	{
		// The flag makes the callback fire only once per InitBezier.
		if ( m_EndBezier ) return;
		m_EndBezier = true;

		// 元も子もないスクリプトだが、DoneBezierCurveが重複呼び出しをされないようにした
		try                {  m_CallBackObj.SendMessage("DoneBezierCurve" , m_Obj );	}
		catch{}

		Invoke( "DestroyBezier" , 0.1f );
	}

	private void	DestroyBezier()
	{
		try                { m_CallBackObj.SendMessage("DestroyBezier");					}
		catch{}
		if ( m_AutoDestroy ){
			Destroy( m_Obj );
			Destroy( gameObject );
		}

	}
}
