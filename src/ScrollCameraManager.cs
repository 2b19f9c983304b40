/*
 * Scrolls the camera object it sits on across a horizontal map by drag, lets it coast after
 * release, and springs it back inside the bounds. Update skips all work while UICamera reports a
 * hit under the pointer, a popup is open or a tutorial runs. Otherwise ScrollMap follows the drag
 * and MoveToPower applies coasting. A release turns the last two drag samples into m_Power and
 * m_Dir, MoveToPower spends that power frame by frame, and DoneScroll ends the scroll, tweens back
 * any overshoot and clears m_StartPos. InitScrollMap must set the map width first, because the
 * right bound is derived from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 드래그 이동.
// Top, Left, Right, Bottom 을 체크하여 설정된 마지막 좌표를 넘기지 않게 처리.
public class ScrollCameraManager : MonoBehaviour
{
    static ScrollCameraManager _instance = null;

    /// <summary>
    /// DUMMY_X sets the horizontal bounds, with x running from DUMMY_X to map size minus DUMMY_X.
    /// Half of it, 100, is how far a drag or coast may overshoot those bounds. DUMMY_Y is the
    /// vertical overshoot allowed beyond the fixed ±200 bounds.
    /// </summary>
    const int DUMMY_X = 200;
    const int DUMMY_Y = 100;
    const int MOVE_YPOS = 600;
    const int MAX_POWER = 4000;

    int m_MapSize = 0;

    /// <summary>
    /// Pointer position at press. Zero means no drag is active: ScrollMap then does nothing, and
    /// DoneScroll resets it to zero.
    /// </summary>
    Vector3 m_StartPos = Vector3.zero;
    /// <summary>
    /// Camera position captured at press; the drag offset is subtracted from it.
    /// </summary>
    Vector3 m_CameraPos = Vector3.zero;
    Vector3 m_MovePos = Vector3.zero;

    /// <summary>
    /// Coasting strength, capped at MAX_POWER; m_PowerMove gates MoveToPower.
    /// </summary>
    float m_Power = 0;
    bool m_PowerMove = false;

    CAMERA_DIR m_Dir;

    /// <summary>
    /// Pointer positions sampled on each held frame; only the last two are read on release.
    /// </summary>
    List<Vector3> m_MoveList = new List<Vector3>();

    /// <summary>
    /// Returns the scene's instance, searching for one on first use and creating a new GameObject
    /// with this component if none exists. OnDestroy clears the cache, so a later access repeats
    /// the search.
    /// </summary>
    public static ScrollCameraManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ScrollCameraManager)) as ScrollCameraManager;
                if (_instance == null)
                {
                    GameObject obj = new GameObject("ScrollCameraManager");
                    _instance = obj.AddComponent(typeof(ScrollCameraManager)) as ScrollCameraManager;
                }
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void Update()
    {
        if (UICamera.Raycast(Input.mousePosition))
            return;

        if (PopupUIManager.Instance.IsShowPopup())
            return;

        if (UITutorialManager.Instance.m_IsTutorial)
            return;

        ScrollMap();
        MoveToPower();
    }

    public void InitScrollMap(int size)
    {
        m_MapSize = size;
    }

    public int GetMapSize()
    {
        return m_MapSize;
    }

    void ScrollMap()
    {
        // 시작 위치 저정.
        if (Input.GetMouseButtonDown(0))
        {
            // A new press cancels any coasting and clears old samples, so the previous gesture
            // cannot leak into this one.
            m_Power = 0;
            m_PowerMove = false;

            m_StartPos = Input.mousePosition;
            m_MovePos = Vector3.zero;

            m_Dir = CAMERA_DIR.STOP;
            m_MoveList.Clear();

            m_CameraPos = gameObject.transform.position;

            // Stops running iTween tweens, such as a spring-back, so the drag starts from the
            // position captured above; any exception from the call is ignored.
            try
            {
                iTween.Stop();
            }
            catch
            {
            }
        }

        // 드래그로 이동.
        if (Input.GetMouseButtonUp(0))
        {
            SetPower();
        }
        else
        {
            // Without a recorded press there is nothing to follow.
            if(m_StartPos.x == 0 && m_StartPos.y == 0)
                return;

            float xpos = 0;
            float ypos = 0;

            if (Input.GetMouseButton(0))
            {
                m_MovePos = Input.mousePosition;
                m_MoveList.Add(m_MovePos);

                // The camera moves opposite to the pointer: dragging 50 px right from the press
                // lowers x by 50, so the map appears to follow the finger.
                xpos = m_CameraPos.x - (m_MovePos.x - m_StartPos.x);
                ypos = m_CameraPos.y - (m_MovePos.y - m_StartPos.y);

                // Bounds are loosened while dragging. With a map size of 2000, x stays within
                // 100..1900 and y within -300..300; DoneScroll later pulls the camera back into
                // 200..1800 and -200..200.
                if (xpos < GetLeft() - DUMMY_X / 2)
                {
                    xpos = GetLeft() - DUMMY_X / 2;
                }

                if (xpos > GetRight() + DUMMY_X / 2)
                {
                    xpos = GetRight() + DUMMY_X / 2;
                }

                if (ypos < GetDown() - DUMMY_Y)
                {
                    ypos = GetDown() - DUMMY_Y;
                }

                if (ypos > GetUp() + DUMMY_Y)
                {
                    ypos = GetUp() + DUMMY_Y;
                }

                gameObject.transform.position = new Vector3(xpos, ypos, m_CameraPos.z);
            }

            WorldMenuUI.Instance.EnableArrow(true);
        }
    }

    /// <summary>
    /// Ends a scroll by stopping the coast and clamping the current position to the strict bounds.
    /// Only if clamping changed the position does it spring the camera there over 0.8 seconds.
    /// </summary>
    void DoneScroll()
    {
        m_Dir = CAMERA_DIR.STOP;
        m_PowerMove = false;

        WorldMenuUI.Instance.EnableArrow(true);

        m_CameraPos = gameObject.transform.position;

        // 제한된 길이 체크.
        bool check = false;
        if (m_CameraPos.x < GetLeft())
        {
            m_CameraPos.x = GetLeft();
            check = true;
        }
        if (m_CameraPos.x > GetRight())
        {
            m_CameraPos.x = GetRight();
            check = true;
        }
        if (m_CameraPos.y > GetUp())
        {
            m_CameraPos.y = GetUp();
            check = true;
        }
        if (m_CameraPos.y < GetDown())
        {
            m_CameraPos.y = GetDown();
            check = true;
        }

        if (check)
        {
            Hashtable movetween = new Hashtable();
            movetween.Add("x", m_CameraPos.x);
            movetween.Add("y", m_CameraPos.y);
            movetween.Add("time", 0.8f);
            movetween.Add("easetype", iTween.EaseType.spring);
            iTween.MoveTo(gameObject, movetween);
        }

        // 위치 초기화.
        m_StartPos = Vector3.zero;
    }

    /// <summary>
    /// Turns the gap between the last two samples into a coast: the horizontal gap times 20, capped
    /// at 4000, so samples 30 px apart give 600. With one sample or none there is no coast.
    /// </summary>
    void SetPower()
    {
        if (m_MoveList.Count <= 1)
        {
            m_Dir = CAMERA_DIR.STOP;
            m_Power = 0;
        }
        else
        {
            Vector3 BackPos = m_MoveList[m_MoveList.Count - 1];
            Vector3 FrontPos = m_MoveList[m_MoveList.Count - 2];

            int val = (int)Mathf.Abs(BackPos.x - FrontPos.x);
            m_Power = (val) * 20;
            if (m_Power >= MAX_POWER)
            {
                m_Power = MAX_POWER;
            }

            m_PowerMove = true;

            // A pointer moving left (front x greater than back x) coasts the camera right,
            // matching the inverted drag; equal x gives STOP.
            if (FrontPos.x - BackPos.x > 0)
            {
                m_Dir = CAMERA_DIR.RIGHT;
            }
            else if (FrontPos.x - BackPos.x < 0)
            {
                m_Dir = CAMERA_DIR.LEFT;
            }
            else
            {
                m_Dir = CAMERA_DIR.STOP;
            }
        }

        m_MoveList.Clear();
    }

    /// <summary>
    /// Starts a full-power coast in dir unless the camera already sits at or past that side's
    /// bound. In that case it returns true and changes nothing.
    /// </summary>
    public bool SetPower(CAMERA_DIR dir)
    {
        if (dir == CAMERA_DIR.LEFT)
        {
            if (gameObject.transform.position.x <= DUMMY_X)
            {
                return true;
            }
        }

        if (dir == CAMERA_DIR.RIGHT)
        {
            if (gameObject.transform.position.x >= m_MapSize - DUMMY_X)
            {
                return true;
            }
        }

        m_Power = MAX_POWER;
        m_PowerMove = true;

        m_Dir = dir;

        return false;
    }

    /// <summary>
    /// Each frame moves x by power/30, truncated, and subtracts that step from the power, so a
    /// coast of 600 steps 20, then 19, and so on. Once the step drops to 3 or less (power under
    /// 120), DoneScroll ends the coast.
    /// </summary>
    void MoveToPower()
    {
        if (m_PowerMove == false)
            return;

        Vector3 pos = gameObject.transform.position;

        // 좌표 보정.
        int power = (int)(m_Power / 30);
        if (power <= 3)
        {
            DoneScroll();
            return;
        }

        if (m_Dir == CAMERA_DIR.RIGHT)
        {
            pos.x += power;
        }
        else if (m_Dir == CAMERA_DIR.LEFT)
        {
            pos.x -= power;
        }

        m_Power -= power;

        // 좌표 보정.
        if (pos.x <= GetLeft() - DUMMY_X / 2)
        {
            pos.x = GetLeft() - DUMMY_X / 2;
            gameObject.transform.position = pos;
            DoneScroll();
        }
        if (pos.x >= GetRight() + DUMMY_X / 2)
        {
            pos.x = GetRight() + DUMMY_X / 2;
            gameObject.transform.position = pos;
            DoneScroll();
        }

        gameObject.transform.position = pos;
    }


    // ==========================================================
    float GetLeft()
    {
        return DUMMY_X;
    }

    float GetRight()
    {
        return m_MapSize - DUMMY_X;
    }

    /// <summary>
    /// The vertical bounds are fixed and do not depend on the map size.
    /// </summary>
    float GetUp()
    {
        return 200;
    }

    float GetDown()
    {
        return -200;
    }


    /// <summary>
    /// Jumps the camera to x_pos, keeping y and z, and refreshes m_CameraPos to match.
    /// </summary>
    public void SetDirectPos(int x_pos, int width)
    {
        Vector3 pos = gameObject.transform.position;
        gameObject.transform.position = new Vector3(x_pos, pos.y, pos.z);
        m_CameraPos = gameObject.transform.position;
    }
}

public enum CAMERA_DIR
{
	STOP,
	LEFT,
	RIGHT
}
