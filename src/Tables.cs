/*
 * Stores a table's placement and an Empty flag: InitTables names the object after the item, sets
 * its world position and scale and marks it empty, and the getters read the transform back.
 */
using UnityEngine;

public class Tables : MonoBehaviour
{
    public int     m_UseCnt;

    public Tables()
    {
    }

    /// <summary>
    /// Empty
    /// </summary>
    /// <value><c>true</c> if empty; otherwise, <c>false</c>.</value>
    public bool Empty
    {
        get;
        set;
    }

    public void InitTables(TableItems item, Vector3 pos,Vector3 scale)
    {
        Empty = true;
        name = item.ToString ();
        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;
    }

    public Vector3 GetObjPos()
    {
        return gameObject.transform.position;
    }

    public Vector3 GetObjScale()
    {
        return gameObject.transform.localScale;
    }
}
