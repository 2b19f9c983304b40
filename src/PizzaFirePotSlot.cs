/*
 * Lets a fire pot take dough bowls onto two placement positions and frees a position when a bowl
 * leaves it. The trigger callbacks report a candidate bowl to GameManager, and Collision then
 * moves an accepted bowl to a free position. Collision also attaches a MyCallBack whose result is
 * handled by Moving. m_Empty is the state shared by Collision, Moving and GetEmptyIndex: Collision
 * marks a position taken, and a "success" result in Moving frees it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PizzaFirePotSlot : MonoBehaviour
{    
    /// <summary>
    /// Local positions for placed bowls, indexed by the same position index as m_Empty.
    /// </summary>
    List<Vector3> m_Pos;
    int m_FloorID;
    /// <summary>
    /// True means the position is free; the array length of 2 fixes how many bowls the pot can
    /// hold.
    /// </summary>
    bool[] m_Empty = new bool[2];

    byte[] _maketime;
    int m_MakeTime { get { return (MemEnc.GetInt(_maketime)); } set { _maketime = MemEnc.SetInt(value); } }

    public void InitFirePotSlot(int slot, int maketime, List<Vector3> pos, bool show)
    {
        for (int i = 0; i < m_Empty.Length; i++)
        {
            m_Empty[i] = true;
        }

        m_Pos = pos;
        m_FloorID = slot;
        // With show false the mesh is hidden and local z is forced to 0. Otherwise the
        // BoxCollider2D is disabled, so this object gets no trigger callbacks from that collider.
        if (show == false)
        {
            gameObject.GetComponent<MeshRenderer>().enabled = false;
            Vector3 pos_temp = gameObject.transform.localPosition;
            pos_temp.z = 0;
            gameObject.transform.localPosition = pos_temp;
        }
        else
        {
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
        }
    }
    public bool Collision(GameObject obj)
    {
        DoughBowl bowl = obj.GetComponent<DoughBowl>();
        if (bowl == null)
        {
            return false;
        }
        if (bowl.m_CompleteGoods == DOUGH_BOWL_GOODS.NONE)
        {
            return false;
        }
        // A bowl that already records a floor slot is refused, so one bowl is never placed twice.
        if (bowl.m_FloorID != -1)
        {
            return false;
        }
        int emptyIndex = -1;
        // A bowl that still carries a position index reuses it without checking m_Empty. Otherwise
        // the lowest free index is used; for example, with m_Empty {false, true} the bowl goes to
        // index 1.
        if (bowl.m_PosID != -1)
        {
            emptyIndex = bowl.m_PosID;
        }
        else
        {
            emptyIndex = GetEmptyIndex();
        }
        if (emptyIndex == -1)
        {
            return false;
        }
        // Only names containing "B_17001" are placed; any other bowl returns false even when a
        // free index was found.
        if (obj.name.Contains("B_17001"))
        {
            obj.transform.localPosition = m_Pos[emptyIndex];
            obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            m_Empty[emptyIndex] = false;
            // This records the floor and index on the bowl, so later Collision calls refuse it and
            // Moving can free m_Empty at the bowl's m_PosID.
            bowl.SetDataWithFirePot(m_FloorID, emptyIndex);
            MyCallBack call = bowl.gameObject.AddComponent<MyCallBack>();
            call.SetCallBackWithGameobject(Moving, obj);
            Sound.Play(SND.PIZZA_MOVE_1_SND);
            return true;
        }
        return false;
    }

    private void Moving(string str, GameObject obj)
    {
        // "catch" sets the bowl's catch flag and any other string clears it; "success" also frees
        // the bowl's recorded position.
        DoughBowl bowl = obj.GetComponentInChildren<DoughBowl>();
        if (bowl == null)
        {
            return;
        }
        if (str.Equals("catch"))
        {
            bowl.SetCatch(true);
        }
        else
        {
            bowl.SetCatch(false);
        }
        if (str.Equals("success"))
        {
            m_Empty[bowl.m_PosID] = true;
        }
    }
    /// <summary>
    /// Returns the lowest free index, or -1 when both positions are taken.
    /// </summary>
    private int GetEmptyIndex()
    {
        for (int i = 0; i < m_Empty.Length; i++)
        {
            if (m_Empty[i] == true)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Reports the contact to GameManager only when a position is free, this pot is not the
    /// selected object, and the collider's name has no "S_" or "Corver". The object must also be a
    /// "B_" bowl in WAIT with completed goods.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (GetEmptyIndex() == -1)
        {
            return;
        }
        if (ReferenceEquals(GameManager.Instance.m_SelectObj, gameObject))
        {
            return;
        }
        if (col.name.Contains("S_") || col.name.Contains("Corver"))
        {
            return;
        }
        if (col.gameObject.name.Contains("B_"))
        {
            DoughBowl bowl = col.GetComponentInChildren<DoughBowl>();
            if (bowl == null)
            {
                return;
            }
            if (bowl.m_CurMotion != DOUGH_BOWL_MOTION.WAIT)
            {
                return;
            }
            if (bowl.m_CompleteGoods != DOUGH_BOWL_GOODS.NONE)
            {
                GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
            }
        }
    }
    /// <summary>
    /// Re-runs the enter checks on every stay callback until GameManager has taken this pot as its
    /// collision object.
    /// </summary>
    private void OnTriggerStay2D(Collider2D col)
    {
        if (ReferenceEquals(GameManager.Instance.m_CollisionObj, gameObject))
        {
            return;
        }
        OnTriggerEnter2D(col);
    }
    private void OnTriggerExit2D(Collider2D col)
    {
        if (ReferenceEquals(GameManager.Instance.m_SelectObj, gameObject))
        {
            return;
        }
        GameManager.Instance.TriggerExit(gameObject);
    }
    private void Selected()
    {
    }
    private void UnSelected()
    {
    }

}
