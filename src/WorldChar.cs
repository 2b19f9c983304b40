/*
 * Drives a wandering world character tied to a guest item. InitWorldChar places it on the start
 * tile given by WorldObjectManager, starts an idle motion and, when the guest has a quest, adds a
 * quest icon as a child. Each completed Spine motion rolls the next one: either a move to a
 * neighbouring tile, tweened by iTween, or a random idle motion. A tap on the character or its
 * icon opens the quest popup, with a one-second lockout against repeats.
 */
using System;
using Spine;
using Spine.Unity;
using UnityEngine;


public class WorldChar : MonoBehaviour
{
    /// <summary>
    /// Passed to iTween as "time", so this is the duration in seconds of one tile move, not a
    /// speed.
    /// </summary>
    const int MOVE_SPEED = 2;

    GuestItems m_ID;

    int m_TileID = 0;

    WORLD_CHAR_MOTION m_CurMotion;
    SkeletonAnimation m_Ani;

    GameObject m_IconObj = null;
    GuestQuestStatus m_Status = GuestQuestStatus.NoQuest;
    QUEST_ICON_MOTION m_CurIconMotion;
    SkeletonAnimation m_IconAni;

    Vector3 m_ClickPos = Vector3.zero;

    /// <summary>
    /// Set by a tap and cleared by EnableClickChar one second later; while set, further taps are
    /// ignored.
    /// </summary>
    bool m_bClickChar = false;

    /// <summary>
    /// Counts completed loops of the "move" animation during one tile move.
    /// </summary>
    int m_MoveCnt = 0;

    void Update()
    {
        if (UICamera.Raycast(Input.mousePosition))
            return;

        if (!WorldManager.Instance.m_bEnableClick)
            return;

        if (PopupUIManager.Instance.IsShowPopup())
            return;

        if (Input.GetMouseButtonDown(0))
        {
            m_ClickPos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            Vector3 clickEndPos = Input.mousePosition;

            Vector3 vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(vec, Vector2.zero);
            if (hit.collider != null)
            {
                if (gameObject == hit.collider.gameObject || m_IconObj == hit.collider.gameObject)
                {
                    float distance = Vector3.Distance(m_ClickPos, clickEndPos);
                    // A pointer that moved more than 20 px is treated as a drag, not a tap.
                    if (distance <= 20)
                    {
                        ClickWorldChar();
                    }
                }
            }
        }
    }

    public void DeleteChar()
    {
        GameObject.Destroy(m_IconObj);
        GameObject.Destroy(gameObject);
    }

    void ClickWorldChar()
    {
        if (m_bClickChar)
            return;

        // Without a quest struct nothing happens, and the lockout is not set.
        GuestQuestStruct quest = ModelManager.Instance.GetGuestQuestManager().GetQuestStruct(m_ID);
        if (quest == null)
            return;

        m_bClickChar = true;

        QuestPopupManager.Instance.InitQuestManager(quest);

        // Invoke finds the method by name, so renaming EnableClickChar silently breaks the unlock.
        Invoke("EnableClickChar", 1.0f);
    }

    void EnableClickChar()
    {
        m_bClickChar = false;
    }


    /// <summary>
    /// Must run before any tap or motion callback, because it creates m_Ani. A NoQuest status
    /// leaves m_IconObj null.
    /// </summary>
    public void InitWorldChar(GuestItems id, GuestQuestStatus status)
    {
        m_ID = id;
        m_Status = status;

        m_bClickChar = false;

        m_TileID = WorldObjectManager.Instance.GetStartTile();

        gameObject.transform.position = WorldObjectManager.Instance.GetWorldPos(m_TileID);

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndWorldCharMotion;

        SetWorldCharMotion(WORLD_CHAR_MOTION.WAIT_0);

        // 퀘스트 상태 아이콘 표시.
        if (m_Status != GuestQuestStatus.NoQuest)
        {
            CreateQuestIcon();
        }
    }

    void CreateQuestIcon()
    {
        GameObject obj = Resources.Load("Prefabs/WorldObject/QuestIcon") as GameObject;
        m_IconObj = Instantiate(obj) as GameObject;
        m_IconObj.transform.parent = gameObject.transform;
        m_IconObj.transform.localPosition = new Vector3(0, 535, -1);

        m_IconAni = m_IconObj.GetComponentInChildren<SkeletonAnimation>();
        m_IconAni.state.Complete += EndQuestIconMotion;

        // Any other status leaves the icon without an animation.
        if (m_Status == GuestQuestStatus.NotEnought)
        {
            SetQuestIconMotion(QUEST_ICON_MOTION.PROCEEDING);
        }
        else if (m_Status == GuestQuestStatus.Complete)
        {
            SetQuestIconMotion(QUEST_ICON_MOTION.COMPLETE);
        }
    }

    /// <summary>
    /// Requires the icon to exist, since m_IconAni is set only in CreateQuestIcon. Each motion
    /// plays once, and EndQuestIconMotion replays the same motion so it loops.
    /// </summary>
    public void SetQuestIconMotion(QUEST_ICON_MOTION motion)
    {
        m_IconAni.skeleton.SetToSetupPose();

        m_CurIconMotion = motion;

        switch (m_CurIconMotion)
        {
            case QUEST_ICON_MOTION.COMPLETE:
                m_IconAni.state.SetAnimation(0, "good", false);
                break;
            case QUEST_ICON_MOTION.PROCEEDING:
                m_IconAni.state.SetAnimation(0, "wait", false);
                break;
        }
    }

    void EndQuestIconMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurIconMotion)
        {
            case QUEST_ICON_MOTION.COMPLETE:
                SetQuestIconMotion(QUEST_ICON_MOTION.COMPLETE);
                break;
            case QUEST_ICON_MOTION.PROCEEDING:
                SetQuestIconMotion(QUEST_ICON_MOTION.PROCEEDING);
                break;
        }
    }

    void DeleteQuestIcon()
    {
        GameObject.Destroy(m_IconObj);
    }

    void SetWorldCharMotion(WORLD_CHAR_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case WORLD_CHAR_MOTION.GOOD:
                m_Ani.state.SetAnimation(0, "good", false);
                break;
            case WORLD_CHAR_MOTION.HAPPY:
                m_Ani.state.SetAnimation(0, "happy", false);
                break;
            case WORLD_CHAR_MOTION.MOVE:
                // A result of -1 means no tile to move to, and the character falls back to WAIT_0.
                int nextId = WorldObjectManager.Instance.GetMoveTile(m_TileID, gameObject.transform.position);
                if (nextId != -1)
                {
                    m_TileID = nextId;

                    Vector3 pos = WorldObjectManager.Instance.GetWorldPos(m_TileID);
                    Move(gameObject.transform.position, pos);

                    // Looping "move" fires Complete on every loop, which EndWorldCharMotion
                    // counts.
                    m_Ani.state.SetAnimation(0, "move", true);
                }
                else
                {
                    SetWorldCharMotion(WORLD_CHAR_MOTION.WAIT_0);
                }
                break;
            case WORLD_CHAR_MOTION.WAIT_0:
                m_Ani.state.SetAnimation(0, "wait_0", false);
                break;
            case WORLD_CHAR_MOTION.WAIT_1:
                m_Ani.state.SetAnimation(0, "wait_1", false);
                break;
            case WORLD_CHAR_MOTION.WAIT_2:
                m_Ani.state.SetAnimation(0, "wait_2", false);
                break;
        }
    }

    void EndWorldCharMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // While moving, the third completed loop calls DoneMove. The tween's oncomplete also calls
        // DoneMove; either path resets m_MoveCnt.
        if (m_CurMotion == WORLD_CHAR_MOTION.MOVE)
        {
            m_MoveCnt++;
            if (m_MoveCnt >= 3)
            {
                DoneMove();
            }

            return;
        }

        // Values 0..29 out of 0..99 give a 30% chance of moving.
        int id = UnityEngine.Random.Range(0, 100);
        if (id < 30)
        {
            SetWorldCharMotion(WORLD_CHAR_MOTION.MOVE);
        }
        else
        {
            if (m_Status == GuestQuestStatus.Complete)
            {
                // Integer Random.Range excludes its upper end: a completed quest gives 1 or 2, and
                // otherwise the result is 3 to 6, which includes MOVE.
                id = UnityEngine.Random.Range(1, 3);
            }
            else
            {
                id = UnityEngine.Random.Range(3, 7);
            }
            SetWorldCharMotion((WORLD_CHAR_MOTION)id);
        }
    }

    /// <summary>
    /// Faces the character along the move with a Y rotation of 180 when moving right or staying
    /// put. The child icon gets the same local rotation, so the two 180° turns add to a full turn
    /// and the icon stays unmirrored.
    /// </summary>
    public void Move(Vector3 curPos, Vector3 nextPos)
    {
        if (curPos.x <= nextPos.x)
        {
            gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }
        else if (curPos.x > nextPos.x)
        {
            gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }

        if (m_IconObj != null)
        {
            m_IconObj.transform.localRotation = gameObject.transform.localRotation;
        }

        // Moves linearly over MOVE_SPEED seconds and then calls DoneMove on this object.
        iTween.MoveTo(gameObject, iTween.Hash("x", nextPos.x, "y", nextPos.y, "z", nextPos.z, "time", MOVE_SPEED, "easetype", "linear", "oncomplete", "DoneMove", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Picks the motion after a move: 1 or 2 for a completed quest, otherwise 4 to 6, so it never
    /// chooses MOVE directly.
    /// </summary>
    void DoneMove()
    {
        int id = 0;
        if (m_Status == GuestQuestStatus.Complete)
        {
            id = UnityEngine.Random.Range(1, 3);
        }
        else
        {
            id = UnityEngine.Random.Range(4, 7);
        }
        SetWorldCharMotion((WORLD_CHAR_MOTION)id);

        m_MoveCnt = 0;
    }
}

// EndWorldCharMotion and DoneMove pick a motion by number: 1-2 GOOD/HAPPY, 3 MOVE, 4-6 WAIT_0..2.
public enum WORLD_CHAR_MOTION
{
	GOOD = 1,
	HAPPY = 2,
	MOVE = 3,
	WAIT_0 = 4,
	WAIT_1 = 5,
	WAIT_2 = 6
}
