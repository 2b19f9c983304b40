/*
 * Puts a character through every gathered costume combination, one combination every 0.1 seconds,
 * and shows a message when all are done. Init must run first: it fills one deduplicated ID list
 * per costume part, records each list's size and starts the CheckUpdate coroutine. AutoWear then
 * applies the current index of every part and advances the indices like an odometer, with bag
 * fastest, carrying into hair, then clothes, then accessory.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;


public class NormaAutoWear : MonoBehaviour {

    private static NormaAutoWear _Instance = null;
    public static NormaAutoWear Instance
    {
        get
        {
            if (!_Instance)
            {
                _Instance = FindObjectOfType(typeof(NormaAutoWear)) as NormaAutoWear;

                if (!_Instance)
                {
                    var obj = new GameObject();
                    obj.name = "NormaAutoWear";

                    _Instance = obj.AddComponent(typeof(NormaAutoWear)) as NormaAutoWear;
                }
            }

            return _Instance;
        }
    }

    // list header type
    List<string>[] m_Skin = new List<string>[4];
    /// <summary>
    /// Current index into each part's list. The part value cast to int picks the slot, so every
    /// CostumeParts value must fall between 0 and 3.
    /// </summary>
    int[] m_CurCnt = new int[4];
    /// <summary>
    /// Size of each list as Init found it, used as the wrap point for that part's counter.
    /// </summary>
    int[] m_MaxCnt = new int[4];

    IEnumerator CheckUpdate()
    {
        while (true)
        {
            AutoWear();
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void Init()
    {

        for (int i = 0; i < 4; ++i)
        {
            m_Skin[i] = new List<string>();
            m_CurCnt[i] = 0;
        }

        // The accessory counter starts at index 7, so the run begins from the eighth accessory
        // entry.
        m_CurCnt[(int)CostumeParts.NEW_ACCESSORY] = 7;
        

        // 이벤트의상 , 아이템방폭의상
        foreach (CostumeParts part in Enum.GetValues(typeof(CostumeParts)))
        {

            List<CostumeDisplayV2> displayList = JsonParse.Instance.GetCostumeDisplayV2(part);
            for (int i = 0; i < displayList.Count; ++i)
            {
                // Display products, owned costumes and event costumes are merged. Contains keeps
                // an ID that appears in more than one source only once, in first-seen order.
                if (!m_Skin[(int)part].Contains(displayList[i].Product))
                    m_Skin[(int)part].Add(displayList[i].Product);
            }

            List<CostumeStructV2> model = ModelManager.Instance.GetCostumeData().GetPossess(part);
            for (int i = 0; i < model.Count; ++i)
            {
                if (!m_Skin[(int)part].Contains(model[i].ID))
                    m_Skin[(int)part].Add(model[i].ID);
            }

            List<EventCostumeData> eventModel = EventCostume.Instance.GetEventCostumeData(part);
            for (int i = 0; i < eventModel.Count; ++i)
            {
                if (!m_Skin[(int)part].Contains(eventModel[i].CostumeID))
                    m_Skin[(int)part].Add(eventModel[i].CostumeID);
            }
        }

        for (int i = 0; i < 4; ++i)
            m_MaxCnt[i] = m_Skin[i].Count;

        StartCoroutine(CheckUpdate());
    }

    public void AutoWear()
    {
        // The accessory counter is the outermost digit, so reaching its size means the last
        // combination has been applied. StopAllCoroutines ends the CheckUpdate loop.
        if (m_CurCnt[(int)CostumeParts.NEW_ACCESSORY] >= m_MaxCnt[(int)CostumeParts.NEW_ACCESSORY])
        {
            StopAllCoroutines();
            GameExtern.OkBox("Success AutoWear ");
            return;
        }

        for (int part = 0; part < 4; part++)
        {
            string id = m_Skin[part][m_CurCnt[part]];

            string CostumeId = string.Empty;
            // Event IDs are split on dots and the third segment is the costume ID. Other IDs are
            // passed to ChangeSkin unchanged.
            if (id.Contains("Event"))
            {
                string[] split = id.Split('.');
                CostumeId = split[2];
            }
            else
            {
                CostumeId = id;
            }

            GameExtern.Instance.m_Norma.ChangeSkin((CostumeParts)part, CostumeId);
        }

        // Example with bag size 2 and hair size 3: bag goes 0→1, then 1→2 wraps to 0 and hair goes
        // 0→1. A hair wrap advances clothes, and a clothes wrap advances accessory.
        m_CurCnt[(int)CostumeParts.NEW_BAG]++;
        if (m_CurCnt[(int)CostumeParts.NEW_BAG] >= m_MaxCnt[(int)CostumeParts.NEW_BAG])
        {
            m_CurCnt[(int)CostumeParts.NEW_HAIR]++;
            m_CurCnt[(int)CostumeParts.NEW_BAG] = 0;
        }

        if (m_CurCnt[(int)CostumeParts.NEW_HAIR] >= m_MaxCnt[(int)CostumeParts.NEW_HAIR])
        {
            m_CurCnt[(int)CostumeParts.NEW_CLOTHES]++;
            m_CurCnt[(int)CostumeParts.NEW_HAIR] = 0;
        }

        if (m_CurCnt[(int)CostumeParts.NEW_CLOTHES] >= m_MaxCnt[(int)CostumeParts.NEW_CLOTHES])
        {
            m_CurCnt[(int)CostumeParts.NEW_ACCESSORY]++;
            m_CurCnt[(int)CostumeParts.NEW_CLOTHES] = 0;
        }
        
        

    }

}
