/*
 * Keeps a Spine skeleton cycling an idle animation, plays a touch animation when the object is
 * tapped, and then returns to idle. Update detects the tap with a point raycast and a 20-pixel
 * drag limit. InitFoodTruck must run first to fetch the skeleton and hook EndFoodTruckMotion to
 * Complete. Unlike FacebookBench and LuckMan, a tap here does not lock world clicks or open
 * anything, and the touch is queued after the current idle rather than replacing it.
 */
using UnityEngine;

using Spine;
using Spine.Unity;

public class FoodTruck : MonoBehaviour
{
    enum FOOD_TRUCK_MOTION
    {
        NONE,
        WAIT,
        TOUCH
    }

    SkeletonAnimation m_Ani;

    FOOD_TRUCK_MOTION m_CurMotion;

    /// <summary>
    /// Mouse-down screen position, compared with the release point to reject drags.
    /// </summary>
    Vector3 m_ClickPos;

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
            Vector3 mousePosition = Input.mousePosition;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit_2d = Physics2D.Raycast(worldPos, Vector2.zero);
            if (hit_2d.collider != null && gameObject == hit_2d.collider.gameObject)
            {
                float distance = Vector3.Distance(m_ClickPos, mousePosition);
                if (distance <= 20f)
                {
                    ClickFoodTruck();
                }
            }
        }
    }
    public void InitFoodTruck()
    {
        // A fixed position, whatever the current world.
        gameObject.transform.position = new Vector3(-101, -531, -110f);

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndFoodTruckMotion;

        SetFoodTruckMotion(FOOD_TRUCK_MOTION.WAIT);
    }

    void SetFoodTruckMotion(FOOD_TRUCK_MOTION motion)
    {
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case FOOD_TRUCK_MOTION.WAIT:
                {
                    // Resetting to the setup pose before each idle clears any bones the touch
                    // animation left posed.
                    m_Ani.skeleton.SetToSetupPose();
                    m_Ani.state.SetAnimation(0, "foodtruck_wait", false);
                }
                break;
            case FOOD_TRUCK_MOTION.TOUCH:
                {
                    // AddAnimation queues the touch behind the current entry on track 0, so the
                    // idle finishes first; there is no state check in ClickFoodTruck, so each
                    // further tap queues another touch.
                    m_Ani.state.AddAnimation(0, "foodtruck_touch", false, 0f);
                }
                break;
        }
    }

    void EndFoodTruckMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case FOOD_TRUCK_MOTION.WAIT:
                {
                    SetFoodTruckMotion(FOOD_TRUCK_MOTION.WAIT);
                }
                break;
            case FOOD_TRUCK_MOTION.TOUCH:
                {
                    // Complete also fires for the idle still playing when a touch is queued; this
                    // name check waits for the queued touch itself to end before returning to
                    // idle.
                    if (state.GetCurrent(trackIndex).Animation.Name == "foodtruck_touch")
                        SetFoodTruckMotion(FOOD_TRUCK_MOTION.WAIT);
                }
                break;
        }
    }

    void ClickFoodTruck()
    {
        if (UITutorialManager.Instance.m_IsTutorial)
            return;

        SetFoodTruckMotion(FOOD_TRUCK_MOTION.TOUCH);
    }
}
