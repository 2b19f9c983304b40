/*
 * Builds and maintains the taco station: gas stoves for unlocked slots, covers for locked ones,
 * and one TacoPan per unlocked slot. InitTacoPanManager reads the machine's operation and slot
 * levels to size the station. When a pan is served, DeleteTacoPan turns its stove off and
 * NewTacoPan fills the same slot with a fresh pan built from the current levels.
 * CheckCollisionTacoPan sends GameManager's current drop to the pan it landed on.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using ZalsaTo;

public class TacoPanManager : MonoBehaviour
{
    /// <summary>
    /// Six slots, matching the length of each position and scale table below; all three tables are
    /// indexed by slot ID.
    /// </summary>
    const int MAX_TACO_PAN = 6;
    /// <summary>
    /// The z value grows from -150 to -140 along the rows, which controls draw depth across them.
    /// </summary>
    Vector3[] m_StovePos = { new Vector3(76f, -162.2f, -150), new Vector3(200.1f, -166.8f, -150), new Vector3(66.0f, -62.0f, -145), new Vector3(178.0f, -65.0f, -145), new Vector3(60.1f, 21.7f, -140), new Vector3(160.0f, 20.0f, -140) };
    Vector3[] m_TacoPanPos = { new Vector3(93.1f, -172.5f, -150), new Vector3(226.9f, -178.3f, -150), new Vector3(84.0f, -77.2f, -145), new Vector3(208.1f, -81.4f, -145), new Vector3(71.0f, 10.8f, -140), new Vector3(189.7f, 4.9f, -140) };
    Vector3[] m_Scale = { new Vector3(1.0f, 1.0f, 1.0f), new Vector3(1.0f, 1.0f, 1.0f), new Vector3(0.9f, 0.9f, 1.0f), new Vector3(0.9f, 0.9f, 1.0f), new Vector3(0.8f, 0.8f, 1.0f), new Vector3(0.8f, 0.8f, 1.0f) };
    public List<TacoGasStove> m_TacoStoveList = new List<TacoGasStove>();
    public List<TacoPan> m_TacoPanList = new List<TacoPan>();

    static TacoPanManager _instance = null;
    public static TacoPanManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (TacoPanManager)FindObjectOfType(typeof(TacoPanManager));

                if (_instance == null)
                {
                    GameObject container = new GameObject("TacoPanManager");
                    _instance = (TacoPanManager)container.AddComponent(typeof(TacoPanManager));
                }
            }

            return _instance;
        }
    }
    void OnDestroy()
    {
        _instance = null;
    }

    public void PauseSound()
    {
        
    }

    public void ResumeSound()
    {

    }

    public void InitTacoPanManager()
    {
        int operationLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_8001.ToString());
        int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_8001.ToString());
        MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_8001, operationLv, slotLv);
        GameObject bundle = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "TacoPan_" + operationLv);
        // SlotCount must not exceed MAX_TACO_PAN, since the tables only have six entries.
        CreateGasStove(machine.SlotCount);
        CreateGasStoveCover(machine.SlotCount);
        for (int i = 0; i < machine.SlotCount; i++)
        {
            CreateTacoPan(i, machine, bundle);
        }
    }

    private void CreateGasStove(int cnt)
    {
        GameObject bundle = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "MexicanRange");
        for (int i = 0; i < cnt; i++)
        {
            GameObject stove = (GameObject)Instantiate(bundle);
            TacoGasStove stoveScript = stove.AddComponent<TacoGasStove>();
            stoveScript.InitTacoGasStove(m_StovePos[i], m_Scale[i]);

            m_TacoStoveList.Add(stoveScript);
        }
    }

    /// <summary>
    /// Covers only the locked slots. For example, SlotCount 4 loads RangeSlot_5 and RangeSlot_6.
    /// </summary>
    private void CreateGasStoveCover(int cnt)
    {
        for (int i = 0; i < MAX_TACO_PAN; i++)
        {
            if (i < cnt)
                continue;

            GameObject bundle = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "RangeSlot_" + (i + 1));
            GameObject stove = (GameObject)Instantiate(bundle);
            Vector3 v = stove.transform.localPosition;
            // The z value is moved one unit further back, and the prefab's local position is
            // written as a world position.
            v.z += 1;
            stove.transform.position = v;
        }
    }

    private void CreateTacoPan(int idx, MachineStruct machine, GameObject prefab)
    {
        GameObject pan = (GameObject)Instantiate(prefab);
        // Each pan gets its own MachineInfo, so ingredients and timers are not shared between
        // slots.
        MachineInfo info = new MachineInfo(machine);
        TacoPan script = pan.AddComponent<TacoPan>();
        script.InitTacoPan(info, idx, m_TacoPanPos[idx], m_Scale[idx]);

        m_TacoPanList.Add(script);
    }

    /// <summary>
    /// The slot ID is read before the pan leaves the list, and the same ID is then used to rebuild
    /// the pan.
    /// </summary>
    public void DeleteTacoPan(TacoPan pan)
    {
        m_TacoStoveList[pan.m_SlotID].SetTacoGasStoveMotion(TACO_GASSTOVE_MOTION.OFF);
        int slotID = pan.m_SlotID;

        m_TacoPanList.Remove(pan);
        NewTacoPan(slotID);
    }

    /// <summary>
    /// Levels are read again on each call, so a replacement pan reflects any level changes since
    /// the station was built.
    /// </summary>
    private void NewTacoPan(int id)
    {
        ModelManager model = ModelManager.Instance;
        int operationLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_8001.ToString());
        int slotLv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_8001.ToString());
        MachineStruct machine = JsonParse.Instance.GetItemInfo(MachineItems.M_8001, operationLv, slotLv);
        GameObject bundle = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "TacoPan_" + operationLv);

        CreateTacoPan(id, machine, bundle);
    }

    /// <summary>
    /// Stops at the first pan matching the collision target. On acceptance, the dragged object is
    /// removed with a "success" result.
    /// </summary>
    public void CheckCollisionTacoPan()
    {
        for (int i = 0; i < m_TacoPanList.Count; ++i)
        {
            if (m_TacoPanList[i].gameObject == GameManager.Instance.m_CollisionObj)
            {
                if (m_TacoPanList[i].Collision(GameManager.Instance.m_SelectObj))
                {
                    GameManager.Instance.DeleteSelectObj("success");
                }
                break;
            }
        }
    }
}
