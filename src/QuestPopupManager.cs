/*
 * Queues guest quests and shows them one at a time through QuestPopup. InitQuestManager appends
 * quests to m_QuestList and shows the head of the queue. When an unfinished quest's popup closes,
 * QuestPopup calls CheckNextQuest, which shows the next one 0.1 seconds later, until the empty
 * queue hands off to CircleManager's cheer-up check. The single-quest overload shows a popup
 * directly without touching the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestPopupManager : MonoBehaviour
{
    private static QuestPopupManager _instance = null;

    GuestQuestStatus m_Status;
    List<GuestQuestStruct> m_QuestList = new List<GuestQuestStruct>();

    Dictionary<string, object> logParams = new Dictionary<string, object>();
    public static QuestPopupManager Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(QuestPopupManager)) as QuestPopupManager;

                if (!_instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "QuestPopupManager";
                    _instance = obj.AddComponent(typeof(QuestPopupManager)) as QuestPopupManager;
                }
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void InitQuestManager(List<GuestQuestItems> new_quest, GuestQuestStatus status, bool create = false)
    {
        // With create set, each quest's guest is first spawned in the world with status
        // NotEnought.
        if (create == true)
        {
            for (int i = 0; i < new_quest.Count; ++i)
            {
                GuestItems guest = JsonParse.Instance.GetGuestByQuestID(new_quest[i]);

                WorldObjectManager.Instance.AddWorldChar(guest, GuestQuestStatus.NotEnought);
            }
        }

        m_Status = status;

        for (int i = 0; i < new_quest.Count; ++i)
        {
            // Appended without clearing, so quests from earlier calls stay ahead in the queue.
            m_QuestList.Add(ModelManager.Instance.GetGuestQuestManager().GetQuest(new_quest[i]));
        }

        NextQuest();

        //게스트 퀘스트 로그
        for (int i = 0; i < m_QuestList.Count; ++i)
        {
            // This runs after NextQuest has removed the shown quest, so it logs only the quests
            // still queued; the shared dictionary is cleared for each event.
            logParams.Clear();
            logParams.Add("Quest ID", m_QuestList[i].ID.ToString());
            GameLog.Instance.LogEvent("Quest Start", logParams);
        }
    }

    public void NextQuest()
    {
        // An empty queue ends the chain and lets CircleManager, if it exists, check its cheer-up
        // popup.
        if (m_QuestList.Count <= 0)
        {
            if (CircleManager.IsCreatedInstance() == true)
                CircleManager.Instance.CheckCheerUpPopup();
            return;
        }
        GuestQuestStruct quest = m_QuestList[0];
        m_QuestList.RemoveAt(0);
        QuestPopup.Instance.Init(quest);
    }

    public void CheckNextQuest()
    {
        // Delayed 0.1 seconds via Invoke by name. Destroy takes effect only at frame end, so
        // calling NextQuest directly from Release would reach the popup that is being destroyed.
        Invoke("NextQuest", 0.1f);
    }

    /// <summary>
    /// Shows one quest straight away, bypassing the queue, after the world menu, if present, runs
    /// CheckCloseQuestIcon.
    /// </summary>
    public void InitQuestManager(GuestQuestStruct quest)
    {
        if (WorldMenuUI.IsCreatedInstance() == true)
            WorldMenuUI.Instance.CheckCloseQuestIcon();

        QuestPopup.Instance.Init(quest);
    }
}
