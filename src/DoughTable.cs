/*
 * Tracks whether a table slot is free and turns physics trigger contacts from dough bowls into
 * enter and exit reports for GameManager. InitTables places, scales and names the object and
 * caches its BoxCollider2D, which SetEmpty later switches together with the Empty flag. The
 * trigger callbacks pass a contact on only when the other object's name contains B_17001 and its
 * child DoughBowl is in DANGER motion, and they do nothing while GameManager holds this table as
 * its selected object.
 */
using UnityEngine;

public class DoughTable : MonoBehaviour
{
    /// <summary>
    /// Starts true; SetEmpty keeps it equal to the collider's enabled state, while InitTables
    /// resets it without touching the collider.
    /// </summary>
    private bool Empty = true;
    public int     m_TableID;
    private BoxCollider2D m_Collider;

    public DoughTable()
    {
    }

    /// <summary>
    /// テーブルを初期化する
    /// </summary>
    /// <param name="item"></param>
    /// <param name="pos"></param>
    public void InitTables(TableItems item,int table_id, Vector3 pos,Vector3 scale)
    {
        Empty = true;
        m_TableID = table_id;
        name = item + "_" +m_TableID;
        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;
        // The collider is cached only here, so InitTables must run before SetEmpty, which
        // dereferences it.
        m_Collider = gameObject.GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// çÇìxÇï‘ÇµÇ‹Ç∑
    /// </summary>
    /// <returns>çÇìxÇï‘ÇµÇ‹Ç∑</returns>
    public Vector3 GetObjPos()
    {
        return gameObject.transform.position;
    }

    /// <summary>
    /// ëÂÇ´Ç≥Çï‘ÇµÇ‹Ç∑
    /// </summary>
    /// <returns>ëÂÇ´Ç≥Çï‘ÇµÇ‹Ç∑</returns>
    public Vector3 GetObjScale()
    {
        return gameObject.transform.localScale;
    }
	
	/// <summary>
	/// EmptyÇï‘ÇµÇ‹Ç∑
	/// </summary>
	/// <returns><c>true</c>, if empty was gotten, <c>false</c> otherwise.</returns>
    public bool GetEmpty()
    {
        return this.Empty;
    }

	/// <summary>
	/// Empty flagÇê›íËÇµÇ‹Ç∑
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
    public void SetEmpty(bool flag)
    {
        this.Empty = flag;
        // Marking the table occupied disables its collider, so Unity stops sending it trigger
        // callbacks until it is freed again.
        m_Collider.enabled = flag;
    }

    /// <summary>
    /// è's«ÇÃî≠åªè¥∏ﬁ¨èÍèäÈÈçÇë≥
    /// </summary>
    /// <returns></returns>
    public bool Collision(DoughBowl bowl,int table_id)
    {
        // Only the bowl's motion decides the result; table_id is not read.
        if(bowl.m_CurMotion != DOUGH_BOWL_MOTION.DANGER)   // è's«
        {
            return false;
        }

        return true;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (GameManager.Instance.m_SelectObj == gameObject)                 // nnłÇùÇ¶ÇΩóÃàÊÇ©ÇÁÇÃÉRÉäÉWÉáÉìîªíËÇ…ìoò^ÇµÇ»Ç¢
        {
            return;
        }

        // Contains is case-sensitive, so any name holding a capital S is ignored here.
        if (col.name.Contains ("UI")                                        // πﬁ◊ﬁ≥›î≤ÇÈÃﬂÃ®Ω«èÍçáÇÕîªíËÇ≥ÇÍÇ»Ç¢
		    || col.name.Contains ("S") || col.name.Contains ("Corver")) {
			return;
		}

        if (col.gameObject.name.Contains("B_17001"))             // À◊⁄ÈÓﬁ›ÇÃÉGÉäÉAÇﬂÇ™éÊÇÈéûÇæÇØäOÇ≥Ç»Ç¢
        {
            DoughBowl bowl = col.gameObject.GetComponentInChildren<DoughBowl>();

            if (bowl == null)           // ÇPílÇ™îiíÍÇ≈ÇÕÉmÉbÉuÂä
            { 
                return;
            }

            if (bowl.m_CurMotion != DOUGH_BOWL_MOTION.DANGER)   // è's«
            {
                return;
            }

            GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
        }
    }

	void OnTriggerStay2D(Collider2D col)
	{
        if (GameManager.Instance.m_CollisionObj == gameObject)                 // nnłÇùÇ¶ÇΩóÃàÊÇ©ÇÁÇÃÉRÉäÉWÉáÉìîªíËÇ…ìoò^ÇµÇ»Ç¢
        {
            return;
        }

        // Re-running the Enter checks on every physics step reports a bowl that turns DANGER while
        // already overlapping; this is skipped while GameManager already records this table as its
        // collision object.
        OnTriggerEnter2D(col);
	}

    void OnTriggerExit2D(Collider2D col)
    {
        if (GameManager.Instance.m_SelectObj == gameObject)                 // nnłÇùÇ¶ÇΩóÃàÊÇ©ÇÁÇÃÉRÉäÉWÉáÉìîªíËÇ…ìoò^ÇµÇ»Ç¢
        {
            return;
        }

        // Unlike Enter, exit applies no name or bowl filter.
        GameManager.Instance.TriggerExit(gameObject);
    }

    void Selected()
    {
    }

    void UnSelected()
    {
    }
}
