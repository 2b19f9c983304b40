/*
 * Builds and drives a stage screen's menu overlay out of three prefabs (center, left and right)
 * that are loaded from Resources and parented under "UI Root". Init must be called once, and it
 * wires each named child button to a click handler and caches the labels, sprites and Spine
 * animations that later calls update. Each frame, Update moves the kitchen and interior buttons
 * along small ellipses and stretches a line sprite from a fixed pivot to each one. The center
 * labels show how far the area's upgrades have progressed, and the left and right handlers open
 * popups, switch between normal and master mode, pay for a master-mode reset through a server
 * request, or leave the scene. Most clicks return early while another popup blocks input.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Spine;
using Spine.Unity;

public class StageMenuUI : MonoBehaviour
{
    /// <summary>
    /// Lazily resolved singleton, set back to null in OnDestroy so the next Instance access
    /// searches the scene again.
    /// </summary>
    private static StageMenuUI _instance = null;
    private GameObject objLeftPrefab = null;
    private GameObject objRightPrefab = null;
    private GameObject objCenterPrefab = null;

    /// <summary>
    /// Never read or written in the code below.
    /// </summary>
    private List<InGameItemShop> listInGameItemShop;

    private UIButton btnKitchen = null;
    private UIButton btnInterior = null;
    private UIButton btnSpecialStore = null;
    private UIButton btnMode = null;
    private UIButton btnReset = null;
    private UILabel labelResetCount = null;

    private UILabel labelKitchenPer = null;
    private UILabel labelInteriorPer = null;

    private UISprite sprKitchenNewIcon = null;

    private UISprite sprKitchenLine = null;
    private UISprite sprInteriorLine = null;

    private UISprite sprInfoName = null;


    private SkeletonAnimation skaniModeBtn = null;
    private SkeletonAnimation skaniSpecialStoreBtn = null;

    /// <summary>
    /// Current phase in degrees on each button's ellipse, advanced every frame by GetKitchenMovePos
    /// and GetInteriorMovePos; InitCenterUI starts interior at 180 so the two buttons begin on
    /// opposite sides of their paths.
    /// </summary>
    private float kitchenMoveAngle = 0f;
    private float interiorMoveAngle = 0f;

    /// <summary>
    /// Rest positions captured from the prefab; each frame's offset is added to these, so the orbit
    /// never drifts from them.
    /// </summary>
    private Vector3 originInteriorPos = Vector3.zero;
    private Vector3 originKitchenPos = Vector3.zero;

    /// <summary>
    /// Sprite height of the kitchen button only, read in InitCenterUI; Update subtracts half of it
    /// from both connecting lines.
    /// </summary>
    private int upgradeButtonHeight;

    private UISprite m_sprVisitorNewMark;

    /// <summary>
    /// Set once the exit click starts a scene change; nothing here clears it, so further exit
    /// clicks are ignored for the rest of this object's life.
    /// </summary>
    private bool m_bRunDestory;

    public static StageMenuUI Instance
    {
        get
        {
            if (!_instance)
            {
                // Prefers an instance already in the scene; if none exists, a bare GameObject is
                // created with this component, and its UI stays empty until Init runs.
                _instance = FindObjectOfType(typeof(StageMenuUI)) as StageMenuUI;

                if (!_instance)
                {
                    var obj = new GameObject("StageMenuUI");
                    _instance = obj.AddComponent(typeof(StageMenuUI)) as StageMenuUI;
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Unlike Instance, this never searches the scene or creates an object, so other code can check
    /// for the menu without spawning it.
    /// </summary>
    public static bool IsCreatedInstance()
    {
        if (_instance == null)
        {
            return false;
        }

        return true;
    }

    void OnDestroy()
    {
        // Clearing the static reference lets a later Instance call find or build a fresh menu
        // instead of holding a destroyed object.
        _instance = null;

        objLeftPrefab = null;
        objRightPrefab = null;
        objCenterPrefab = null;
    }

    /// <summary>
    /// Both branches assume the matching line sprite was found in InitCenterUI whenever the button
    /// was; the button is checked for null, the line is not.
    /// </summary>
    void Update()
    {
        if (btnKitchen != null)
        {
            // GetKitchenMovePos also advances the phase angle, so it must run exactly once per
            // frame to keep the orbit speed tied to time.
            Vector3 movePos = GetKitchenMovePos(originKitchenPos);
            btnKitchen.gameObject.transform.localPosition = movePos;

            float angle = GetAngle(sprKitchenLine.transform.localPosition.x,
            sprKitchenLine.transform.localPosition.y,
            movePos.x,
            movePos.y);

            // The line sprite's local position is its fixed anchor; rotating it toward the
            // button's new position turns the sprite to point at the button.
            sprKitchenLine.transform.rotation = Quaternion.Euler(0, 0, angle);

            float dis = GetDistance(sprKitchenLine.transform.localPosition.x,
            sprKitchenLine.transform.localPosition.y,
            movePos.x,
            movePos.y);

            // The line stops short of the button's center by half the button height, e.g. a
            // distance of 120.7 and a height of 40 give (int)120.7 - 20 = 100.
            sprKitchenLine.width = (int)dis - this.upgradeButtonHeight / 2;
        }

        if (btnInterior != null)
        {
            Vector3 movePos = GetInteriorMovePos(originInteriorPos);
            btnInterior.gameObject.transform.localPosition = movePos;

            float angle = GetAngle(sprInteriorLine.transform.localPosition.x,
            sprInteriorLine.transform.localPosition.y,
            movePos.x,
            movePos.y);

            sprInteriorLine.transform.rotation = Quaternion.Euler(0, 0, angle);

            float dis = GetDistance(sprInteriorLine.transform.localPosition.x,
            sprInteriorLine.transform.localPosition.y,
            movePos.x,
            movePos.y);

            sprInteriorLine.width = (int)dis - this.upgradeButtonHeight / 2;
        }
    }

    /// <summary>
    /// Returns the direction from point 1 to point 2 in degrees, from -180 to 180 as Atan2 gives
    /// it; for example dx 0 and dy 10 give 90, and dx -10 and dy 0 give 180.
    /// </summary>
    public float GetAngle(float x1, float y1, float x2, float y2)
    {
        float x = x2 - x1;
        float y = y2 - y1;

        float angle = Mathf.Rad2Deg * Mathf.Atan2(y, x);

        return angle;
    }

    /// <summary>
    /// Plain Euclidean distance, e.g. from (0,0) to (3,4) it returns 5.
    /// </summary>
    public float GetDistance(float x1, float y1, float x2, float y2)
    {
        float x = x2 - x1;
        float y = y2 - y1;

        return Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(y, 2));
    }

    public void Init()
    {
        // Order matters here: the center step fills the percent labels, and the left step ends
        // with UpdateResetButton, which needs btnReset from that same step.
        InitCenterUI();
        InitLeftUI();
        InitRightUI();
    }

    private void InitCenterUI()
    {	
		// Each prefab is instantiated and then reparented under the scene object named "UI Root",
		// and its scale is forced back to 1 so it keeps its own size inside that root.
		objCenterPrefab = Instantiate(Resources.Load("Over100/StageUI/StageMenuCenter")) as GameObject;
        GameObject uiRoot = GameObject.Find("UI Root");
        objCenterPrefab.transform.parent = uiRoot.transform;
        objCenterPrefab.transform.localScale = new Vector3(1, 1, 1);

        UIButton[] uiButtonArray = objCenterPrefab.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < uiButtonArray.Length; ++i)
        {
            if (uiButtonArray[i].name.Equals("KitchenBtn"))
            {
                uiButtonArray[i].onClick.Add(new EventDelegate(ClickKitchen));
                btnKitchen = uiButtonArray[i];
                originKitchenPos = btnKitchen.gameObject.transform.localPosition;
                btnKitchen.normalSprite = "kitchen_kor_0";
                btnKitchen.pressedSprite = "kitchen_kor_1";
                // Only the kitchen button's sprite height is recorded, and Update uses it for the
                // interior line as well.
                upgradeButtonHeight = uiButtonArray[i].GetComponent<UISprite>().height;
            }
            else if (uiButtonArray[i].name.Equals("InteriorBtn"))
            {
                uiButtonArray[i].onClick.Add(new EventDelegate(ClickInterior));
                btnInterior = uiButtonArray[i];
                originInteriorPos = btnInterior.gameObject.transform.localPosition;
                btnInterior.normalSprite = "interior_kor_0";
                btnInterior.pressedSprite = "interior_kor_1";
            }
        }

        UILabel[] uiLabelArray = objCenterPrefab.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < uiLabelArray.Length; ++i)
        {
            if (uiLabelArray[i].name.Equals("KitchenPer"))
            {
                uiLabelArray[i].text = string.Empty;
                labelKitchenPer = uiLabelArray[i];
            }
            else if (uiLabelArray[i].name.Equals("InteriorPer"))
            {
                uiLabelArray[i].text = string.Empty;
                labelInteriorPer = uiLabelArray[i];
            }
        }

        UISprite[] uiSpriteArray = objCenterPrefab.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < uiSpriteArray.Length; ++i)
        {
            if (uiSpriteArray[i].name.Equals("KitchenNewIcon"))
            {
                sprKitchenNewIcon = uiSpriteArray[i];
                sprKitchenNewIcon.gameObject.SetActive(false);

                // The last stage at which the player looked at upgrades is stored per area, keyed
                // by the area's string form; the badge shows only if something unlocked after that
                // stage and by the current normal stage.
                int lastLookStage = Config.Instance.m_UpgradeLookStage[GameExtern.Instance.AreaItem.ToString()].AsInt;

                if (this.IsNewMark_Kitchen(lastLookStage) == true)
                {
                    sprKitchenNewIcon.gameObject.SetActive(true);
                }
            }
            else if (uiSpriteArray[i].name.Equals("KitchenLine"))
            {
                sprKitchenLine = uiSpriteArray[i];
            }
            else if (uiSpriteArray[i].name.Equals("InteriorLine"))
            {
                sprInteriorLine = uiSpriteArray[i];
            }
        }

        // Both percent labels are computed once here; they change later only when
        // SetKitchenPercent or SetInteriorPercent is called again from outside.
        SetKitchenPercent();
        SetInteriorPercent();
        kitchenMoveAngle = 0f;
        interiorMoveAngle = 180f;
    }

    /// <summary>
    /// Traces an ellipse 50 units wide and 30 high around Pos; for example, at angle 90 the offset
    /// is (0, 30).
    /// </summary>
    private Vector3 GetKitchenMovePos(Vector3 Pos)
    {
        Vector3 retPos = Pos;
        float moveX = 50f;
        float moveY = 30f;

        retPos.x += Mathf.Cos(Mathf.Deg2Rad * kitchenMoveAngle) * moveX;
        retPos.y += Mathf.Sin(Mathf.Deg2Rad * kitchenMoveAngle) * moveY;

        // Adds 360 degrees per 13 seconds, so one lap takes 13 seconds no matter the frame rate;
        // the interior version uses 15 seconds on a 60 by 10 ellipse.
        float plusAngle = 360f * Time.deltaTime / 13f;
        kitchenMoveAngle += plusAngle;

        // Once past 360 the angle goes back to exactly 0 rather than keeping the overshoot, which
        // keeps the value small over long sessions.
        if (kitchenMoveAngle > 360f)
        {
            kitchenMoveAngle = 0f;
        }

        return retPos;
    }

    private Vector3 GetInteriorMovePos(Vector3 Pos)
    {
        Vector3 retPos = Pos;
        float moveX = 60f;
        float moveY = 10f;

        retPos.x += Mathf.Cos(Mathf.Deg2Rad * interiorMoveAngle) * moveX;
        retPos.y += Mathf.Sin(Mathf.Deg2Rad * interiorMoveAngle) * moveY;

        float plusAngle = 360f * Time.deltaTime / 15f;
        interiorMoveAngle += plusAngle;

        if (interiorMoveAngle > 360f)
        {
            interiorMoveAngle = 0f;
        }

        return retPos;
    }


    /// <summary>
    /// Returns true as soon as any upgradable item unlocks in the window (lastLookStage,
    /// normalTryStageID]. For example, with a last look at 10 and a try stage of 14, an item
    /// opening at 12 triggers the badge, while one opening at 10 or 15 does not. Items whose
    /// maximum level is 1 or less are skipped, because they have nothing to upgrade.
    /// </summary>
    private bool IsNewMark_Kitchen(int lastLookStage)
    {
        int normalTryStageID = ModelManager.Instance.GetStageModel().GetNormalTryStage();


        // Machines ("M") are checked on both slot and operation levels, chairs ("T") on slot
        // level, and buy ("B") and sell ("S") items on price level, the same groups that
        // SetKitchenPercent counts.
        List<ItemStruct> machineItem = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "M");
        foreach (ItemStruct itemStruct in machineItem)
        {
            if (itemStruct.MaxSlotLevel > 1)
            {
                int openStageID = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, itemStruct.ID);

                if (openStageID > lastLookStage && openStageID <= normalTryStageID)
                {
                    return true;
                }
            }

            if (itemStruct.MaxOperationLevel > 1)
            {
                int openStageID = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, itemStruct.ID);

                if (openStageID > lastLookStage && openStageID <= normalTryStageID)
                {
                    return true;
                }
            }
        }

        List<ItemStruct> chairItem = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "T");
        foreach (ItemStruct itemStruct in chairItem)
        {
            if (itemStruct.MaxSlotLevel <= 1)
            {
                continue;
            }

            int openStageID = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, itemStruct.ID);

            if (openStageID > lastLookStage && openStageID <= normalTryStageID)
            {
                return true;
            }
        }

        List<ItemStruct> buyItem = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "B");
        foreach (ItemStruct itemStruct in buyItem)
        {
            if (itemStruct.MaxPriceLevel <= 1)
            {
                continue;
            }

            int openStageID = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, itemStruct.ID);

            if (openStageID > lastLookStage && openStageID <= normalTryStageID)
            {
                return true;
            }
        }

        List<ItemStruct> sellItem = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "S");
        foreach (ItemStruct itemStruct in sellItem)
        {
            if (itemStruct.MaxPriceLevel <= 1)
            {
                continue;
            }

            int openStageID = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, itemStruct.ID);

            if (openStageID > lastLookStage && openStageID <= normalTryStageID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Works out the percent of kitchen upgrade steps bought, counting each upgradable level track
    /// as max minus 1 steps and the current level minus 1 as steps done. For example, a machine
    /// with max slot level 5 at level 3 adds 4 and 2, and an operation max of 3 at level 1 adds 2
    /// and 0, which gives 2*100/6 = 33.3, truncated to 33, in the yellow band.
    /// </summary>
    public void SetKitchenPercent()
    {
        int allLevelCount = 0;
        int totalCount = 0;

        List<ItemStruct> machineItem = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "M");
        foreach (ItemStruct itemStruct in machineItem)
        {
            int iCurLevel = ModelManager.Instance.GetItemData().GetSlotLv(itemStruct.ID);

            if (itemStruct.MaxSlotLevel > 1)
            {
                allLevelCount += itemStruct.MaxSlotLevel - 1;

                // A current level below 1 adds no done steps, but the track's steps still count
                // toward the total.
                if (iCurLevel >= 1)
                {
                    totalCount += iCurLevel - 1;
                }
            }

            iCurLevel = ModelManager.Instance.GetItemData().GetOperationLv(itemStruct.ID);

            if (itemStruct.MaxOperationLevel > 1)
            {
                allLevelCount += itemStruct.MaxOperationLevel - 1;

                if (iCurLevel >= 1)
                {
                    totalCount += iCurLevel - 1;
                }
            }
        }

        List<ItemStruct> chairItem = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "T");
        foreach (ItemStruct itemStruct in chairItem)
        {
            int iCurLevel = ModelManager.Instance.GetItemData().GetSlotLv(itemStruct.ID);

            if (itemStruct.MaxSlotLevel > 1)
            {
                allLevelCount += itemStruct.MaxSlotLevel - 1;

                if (iCurLevel >= 1)
                {
                    totalCount += iCurLevel - 1;
                }
            }
        }

        List<ItemStruct> buyItem = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "B");
        foreach (ItemStruct itemStruct in buyItem)
        {
            int iCurLevel = ModelManager.Instance.GetItemData().GetPriceLv(itemStruct.ID);

            if (itemStruct.MaxPriceLevel > 1)
            {
                allLevelCount += itemStruct.MaxPriceLevel - 1;

                if (iCurLevel >= 1)
                {
                    totalCount += iCurLevel - 1;
                }
            }
        }

        List<ItemStruct> sellItem = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "S");
        foreach (ItemStruct itemStruct in sellItem)
        {
            int iCurLevel = ModelManager.Instance.GetItemData().GetPriceLv(itemStruct.ID);

            if (itemStruct.MaxPriceLevel > 1)
            {
                allLevelCount += itemStruct.MaxPriceLevel - 1;

                if (iCurLevel >= 1)
                {
                    totalCount += iCurLevel - 1;
                }
            }
        }

        // The multiply by 100f is done in float before dividing, so integer division cannot round
        // small ratios down to 0 before scaling; the cast then truncates toward zero.
        int percentValue = (int)((totalCount * 100f) / allLevelCount);

        labelKitchenPer.text = percentValue.ToString();
        labelKitchenPer.color = GetLabelColor(percentValue);
    }

    /// <summary>
    /// Same step counting as the kitchen, over interior items ("I") and their play time, wait time
    /// and bonus tracks; here the current level is subtracted without checking that it is at least
    /// 1.
    /// </summary>
    public void SetInteriorPercent()
    {
        int allLevelCount = 0;
        int totalCount = 0;

        List<ItemStruct> interiorItem = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "I");
        foreach (ItemStruct itemStruct in interiorItem)
        {
            int iCurLevel = ModelManager.Instance.GetItemData().GetPlaytimeLv(itemStruct.ID);

            if (itemStruct.MaxPlaytimeLevel > 1)
            {
                allLevelCount += itemStruct.MaxPlaytimeLevel - 1;
                totalCount += iCurLevel - 1;
            }

            iCurLevel = ModelManager.Instance.GetItemData().GetWaittimeLv(itemStruct.ID);

            if (itemStruct.MaxWaittimeLevel > 1)
            {
                allLevelCount += itemStruct.MaxWaittimeLevel - 1;
                totalCount += iCurLevel - 1;
            }

            iCurLevel = ModelManager.Instance.GetItemData().GetBonusLv(itemStruct.ID);

            if (itemStruct.MaxBonusLevel > 1)
            {
                allLevelCount += itemStruct.MaxBonusLevel - 1;
                totalCount += iCurLevel - 1;
            }
        }

        int percentValue = (int)((totalCount * 100f) / allLevelCount);

        labelInteriorPer.text = percentValue.ToString();
        labelInteriorPer.color = GetLabelColor(percentValue);
    }

    /// <summary>
    /// Three bands: below 30 is a red tone, 30 up to 69 is yellow, and 70 or more is green, given
    /// as 0 to 1 RGB components.
    /// </summary>
    private Color GetLabelColor(int Percent)
    {
        Color retColor;
        if(Percent < 30)
        {
            retColor = new Color(255f / 255f, 97f / 255f, 97f / 255f, 1f);
        }
        else if(Percent >= 30 && Percent < 70)
        {
            retColor = new Color(1f, 232f / 255f, 0f, 1f);
        }
        else
        {
            retColor = new Color(0f, 1f, 36f / 255f, 1f);
        }

        return retColor;
    }

    private void InitLeftUI()
    {
        objLeftPrefab = Instantiate(Resources.Load("Over100/StageUI/StageMenuLeft")) as GameObject;
        GameObject uiRoot = GameObject.Find("UI Root");
        objLeftPrefab.transform.parent = uiRoot.transform;
        objLeftPrefab.transform.localScale = new Vector3(1, 1, 1);

        // Takes the first Spine animation under the left prefab as the mode button's animation;
        // its skin is set and the pose reset before the looping idle for the current mode starts.
        skaniModeBtn  = objLeftPrefab.GetComponentInChildren<SkeletonAnimation>();
        skaniModeBtn.skeleton.SetSkin("ko");
        skaniModeBtn.skeleton.SetToSetupPose();
        // Any other game mode value leaves the track without an animation.
        switch (GameExtern.Instance.m_GameMode)
        {
            case GameMode.NORMAL:
                {
                    skaniModeBtn.state.SetAnimation(0, "nomal_on", true);
                }
                break;
            case GameMode.MASTER:
                {
                    skaniModeBtn.state.SetAnimation(0, "master_on", true);
                }
                break;
        }

        // Takes the first label found under the left prefab as the reset price label, so that
        // prefab's child order decides which label this is.
        labelResetCount = objLeftPrefab.GetComponentInChildren<UILabel>();
        labelResetCount.text = string.Empty;

        UIButton[] uiButtonArray = objLeftPrefab.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < uiButtonArray.Length; ++i)
        {
            if (uiButtonArray[i].name.Equals("InfoBtn"))
            {
                uiButtonArray[i].onClick.Add(new EventDelegate(ClickInfo));

                UISprite[] uiSprites = uiButtonArray[i].gameObject.GetComponentsInChildren<UISprite>();
                foreach (UISprite sprite in uiSprites)
                {
                    if (sprite.name.Equals("InfoBtn"))
                    {
                        // The info button's background sprite is chosen by area string, and its
                        // child "Icon" sprite by game mode through ChangeInfoName.
                        sprite.spriteName = "thema_" + GameExtern.Instance.GetAreaString();
                    }
                    else if (sprite.name.Equals("Icon"))
                    {
                        sprInfoName = sprite;
                        ChangeInfoName();
                    }                   
                }
            }
            else if (uiButtonArray[i].name.Equals("RecipeBtn"))
            {
                uiButtonArray[i].onClick.Add(new EventDelegate(ClickRecipe));
				uiButtonArray[i].normalSprite = "recipes_ko";
            }
            else if (uiButtonArray[i].name.Equals("VisitorBtn"))
            {
                uiButtonArray[i].onClick.Add(new EventDelegate(ClickVisitor));
                // Expects a direct child named "Sprite_new" under the visitor button;
                // RefreshVisitorNewMark later toggles that child.
                m_sprVisitorNewMark = uiButtonArray[i].transform.Find("Sprite_new").gameObject.GetComponent<UISprite>();
                this.RefreshVisitorNewMark();
				uiButtonArray[i].normalSprite = "visitor_ko";
            }
            else if (uiButtonArray[i].name.Equals("ModeBtn"))
            {
                btnMode = uiButtonArray[i];
                uiButtonArray[i].onClick.Add(new EventDelegate(ClickMode));
            }
            else if (uiButtonArray[i].name.Equals("ResetBtn"))
            {
                btnReset = uiButtonArray[i];
                uiButtonArray[i].onClick.Add(new EventDelegate(ClickReset));
                uiButtonArray[i].normalSprite = "reset_ko";
                // The reset button starts hidden, and only UpdateResetButton shows it, when its
                // conditions are met and the game is in master mode.
                btnReset.gameObject.SetActive(false);
            }
        }
        UpdateResetButton();
    }

    private void ChangeInfoName()
    {
        switch (GameExtern.Instance.m_GameMode)
        {
            case GameMode.NORMAL:
                {
                    sprInfoName.spriteName = "info_ko";
                }
                break;
            case GameMode.MASTER:
                {
                    sprInfoName.spriteName = "master_ko";
                }
                break;
        }
    }

    /// <summary>
    /// Despite the parameter name, the value shown is the gem price worked out from the stored
    /// reset count.
    /// </summary>
    private void SetResetPrice(int Count)
    {
        labelResetCount.text = Count.ToString();
    }

    private void InitRightUI()
    {
        objRightPrefab = Instantiate(Resources.Load("Over100/StageUI/StageMenuRight")) as GameObject;
        GameObject uiRoot = GameObject.Find("UI Root");
        objRightPrefab.transform.parent = uiRoot.transform;
        objRightPrefab.transform.localScale = new Vector3(1, 1, 1);

        UIButton[] uiButtonArray = objRightPrefab.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < uiButtonArray.Length; ++i)
        {
            if (uiButtonArray[i].name.Equals("ExitBtn"))
            {
                uiButtonArray[i].onClick.Add(new EventDelegate(ClickExit));
				uiButtonArray[i].normalSprite = "exit_ko";
            }
            else if(uiButtonArray[i].name.Equals("SpecialBtn"))
            {
                btnSpecialStore = uiButtonArray[i];
                uiButtonArray[i].onClick.Add(new EventDelegate(ClickSpecial));

                // Takes the first Spine animation under the right prefab as the special store icon
                // and starts it in the one-shot "wait" state; EndAnimation then switches it to the
                // looping idle.
                skaniSpecialStoreBtn  = objRightPrefab.GetComponentInChildren<SkeletonAnimation>();
                SetSpecialStoreIconAnimation("wait");
            }
        }
    }

    /// <summary>
    /// Plays Action plus "_ko" once from the setup pose and subscribes EndAnimation to the
    /// completion event, so the icon goes back to a looping "wait_ko" afterward.
    /// </summary>
    private void SetSpecialStoreIconAnimation(string Action)
    {
        skaniSpecialStoreBtn.skeleton.SetToSetupPose();
        skaniSpecialStoreBtn.state.ClearTrack(0);
        skaniSpecialStoreBtn.state.SetAnimation(0, Action + "_ko", false);
        skaniSpecialStoreBtn.state.Complete += EndAnimation;
    }

    private void EndAnimation(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        skaniSpecialStoreBtn.skeleton.SetToSetupPose();
        skaniSpecialStoreBtn.state.ClearTrack(0);
        skaniSpecialStoreBtn.state.SetAnimation(0, "wait_ko", true);
        // Unsubscribing after the first completion keeps the looping idle from re-triggering this
        // handler on every loop.
        skaniSpecialStoreBtn.state.Complete -= EndAnimation;
    }

    /// <summary>
    /// Kitchen uses the tutorial manager's button check rather than the popup blocking check, so
    /// during a tutorial only the expected button gets through.
    /// </summary>
    private void ClickKitchen()
    {   
        if (UITutorialManager.Instance.IsButtonDown("KitchenBtn") == false)
        {
            return;
        }
        
        // Opening the kitchen tab hides the new-upgrade badge right away; InitCenterUI works out
        // again whether it shows.
        this.sprKitchenNewIcon.gameObject.SetActive(false);

        int normalTryStageID = ModelManager.Instance.GetStageModel().GetNormalTryStage();

        UpgradePopup.Instance.Init((int)UPGRADE_TAP_KIND.KITCHEN, UITutorialManager.Instance.m_IsTutorial, normalTryStageID);
    }

    private void ClickInterior()
    {
        if (PopupUIManager.Instance.CanNotClickButton() == true)
        {
            return;
        }

        int normalTryStageID = ModelManager.Instance.GetStageModel().GetNormalTryStage();

        UpgradePopup.Instance.Init((int)UPGRADE_TAP_KIND.INTERIOR, UITutorialManager.Instance.m_IsTutorial, normalTryStageID);
    }

    private void ClickRecipe()
    {
        if (PopupUIManager.Instance.CanNotClickButton() == true)
        {
            return;
        }

        RecipesPopup.Instance.Init();
    }

    private void ClickVisitor()
    {
        if (PopupUIManager.Instance.CanNotClickButton() == true)
        {
            return;
        }

        if (ScenarioPopup.IsCreatedInstance() == false)
        {
            ScenarioPopup.Instance.Init(ScenarioTapKind.Visitor);
        }
    }

    /// <summary>
    /// The mode switch is refused while popups block input or while a mode change is already
    /// running.
    /// </summary>
    private void ClickMode()
    {
        if (PopupUIManager.Instance.CanNotClickButton() == true)
        {
            return;
        }
        if (CycleStageManager.Instance.m_ModeChanging == true)
        {
            return;
        }

        // Leaving normal mode needs the player to have reached the area's last normal stage and,
        // if it is the current try stage, to have a star on it. For example, with 30 normal
        // stages, a try stage of 29 shows the notice, and a try stage of 30 with 0 stars also
        // shows it.
        if (GameExtern.Instance.m_GameMode == GameMode.NORMAL)
        {
            int normalTryStageID = ModelManager.Instance.GetStageModel().GetNormalTryStage();
            int openConditionStager = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
            int clearState = ModelManager.Instance.GetStageModel().GetNoramlStage(GameExtern.Instance.NormalStage, GameExtern.Instance.AreaItem).STAR;

            if (openConditionStager > normalTryStageID)
            {
                MasterModeNotice.Instance.Init();
                return;
            }
            else if(openConditionStager == normalTryStageID)
            {
                if(clearState == 0)
                {
                    MasterModeNotice.Instance.Init();
                    return;
                }
            }
        }	

        Sound.Play(SND.SELECT_BT_SND);

        // The push animation plays once, then the other mode's looping idle is queued after it, so
        // the button already shows the target mode before the stage manager finishes switching.
        this.skaniModeBtn.skeleton.SetToSetupPose();
        switch (GameExtern.Instance.m_GameMode)
        {
            case GameMode.NORMAL:
                {                
                    this.skaniModeBtn.state.SetAnimation(0, "nomal_push", false);
                    this.skaniModeBtn.state.AddAnimation(0, "master_on", true, 0f);
                }
                break;
            case GameMode.MASTER:
                {                
                    this.skaniModeBtn.state.SetAnimation(0, "master_push", false);
                    this.skaniModeBtn.state.AddAnimation(0, "nomal_on", true, 0f);
                }
                break;
        }

        CycleStageManager.Instance.ClickChangeModeButton();
    }

    /// <summary>
    /// Called after a mode change completes, to swap the info icon and work out again whether the
    /// reset button shows.
    /// </summary>
    public void UpdateChangeMode()
    {
        ChangeInfoName();
        UpdateResetButton();
    }

    /// <summary>
    /// Both early returns leave the reset button's current visibility alone; it is shown or hidden
    /// only when the area's master mode is cleared and IsClearStage passes.
    /// </summary>
    public void UpdateResetButton()
    {
        if (ModelManager.Instance.GetStageModel().GetMasterClear(GameExtern.Instance.AreaItem) == false)
        {
            return;
        }

        if (IsClearStage() == false)
        {
            return;
        }

        switch (GameExtern.Instance.m_GameMode)
        {
            case GameMode.NORMAL:
                {
                    btnReset.gameObject.SetActive(false);
                }
                break;
            case GameMode.MASTER:
                {
                    btnReset.gameObject.SetActive(true);

                    // The stored reset count is passed to ResetPrice, which turns it into the gem
                    // cost shown on the label.
                    int price = ModelManager.Instance.GetStageModel().ResetCount;

                    int count = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).ResetPrice(price);
                    SetResetPrice(count);
                }
                break;
        }
    }


    // 매장 스테이지 클리어 여부
    private bool IsClearStage()
    {
        // Returns false when today's master area is not the current area; otherwise it returns
        // true if any master try stage entry is false, and false for an empty dictionary.
        AreaItems mCurArea = ModelManager.Instance.GetDailyData().GetMasterArea();
        if (mCurArea != GameExtern.Instance.AreaItem)
        {
            return false;
        }

        Dictionary<int, bool> masterTryStage = ModelManager.Instance.GetStageModel().GetMasterTryStage();

        foreach (KeyValuePair<int, bool> item in masterTryStage)
        {
            if (item.Value == false)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The gem balance is checked on the client before confirming, and the server reply can still
    /// report too few gems, which RecvStageChallengeResetPacket handles.
    /// </summary>
    private void ClickReset()
    {
        if (CycleStageManager.Instance.m_ModeChanging == true)
        {
            return;
        }

        int price = ModelManager.Instance.GetStageModel().ResetCount;

        int count = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).ResetPrice(price);
        if (ModelManager.Instance.GetUserData().Gem < count)
        {
            GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null);
            return;
        }

        // The request is sent only if the player accepts the confirm box, with
        // SendStageChallengeResetPacket as its callback.
        GameExtern.ConfirmBox(Extern.GetMsg("MASTER_MODE_RESET"), SendStageChallengeResetPacket);
    }

    private void ClickExit()
    {
        if (PopupUIManager.Instance.CanNotClickButton() == true)
        {
            return;
        }

        if (m_bRunDestory == true)
        {
            return;
        }
        // The flag is set before the sound and the scene load, so a second tap while loading
        // returns at the check above.
        m_bRunDestory = true;

        Sound.Play(SND.SELECT_BT_SND);

        // Only the two listed worlds map to a scene; with any other value no scene is loaded.
        if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
        {
            Extern.GoScene(SCENE.FIRST_WORLD);
        }
        else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
        {
            Extern.GoScene(SCENE.SECOND_WORLD);
        }
    }

    private void ClickInfo()
    {
        if (PopupUIManager.Instance.CanNotClickButton() == true)
        {
            return;
        }

        // The same button opens a different popup per mode, matching the icon that ChangeInfoName
        // shows.
        switch (GameExtern.Instance.m_GameMode)
        {
            case GameMode.NORMAL:
                {
                    LevelUpPopup.Instance.Init(true);
                }
                break;
            case GameMode.MASTER:
                {
                    MasterModeInfoPopup.Instance.Init();
                }
                break;
        }
    }
    private void ClickSpecial()
    {
        if (PopupUIManager.Instance.CanNotClickButton() == true)
        {
            return;
        }

        // Plays the one-shot push animation before opening the store; EndAnimation puts the icon
        // back to its idle loop.
        SetSpecialStoreIconAnimation("push");

        SpecialStorePopup.Instance.Init();
    }

    private void SendStageChallengeResetPacket()
    {
        // Each request lives on its own new GameObject; the session key and area id go in the JSON
        // body, and RecvStageChallengeResetPacket is registered as the completion callback before
        // the request is queued.
        Request req = new UnityEngine.GameObject("Request").AddComponent<Request>();
        req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        req.JsonInsertString(GameExtern.Instance.GetAreaString(), "area_id");
        req.DoneFun = RecvStageChallengeResetPacket;
        req.m_nCmd = Cmds.STAGE_CHALLENGE_RESET;

        VirtualServer.Instance.PushPacket(req);
    }

    /// <summary>
    /// Only the success and not-enough-gems results are handled; any other error code falls through
    /// with no feedback.
    /// </summary>
    private void RecvStageChallengeResetPacket(JSONNode node, Errors error)
    {
        switch (error)
        {
            case Errors.NO_ERROR:
                {
                    // Every master stage object on the circle is reset locally, so the stage
                    // markers match the server without reloading the scene.
                    foreach (MasterStageObj masterStageObj in CircleManager.Instance.m_MasterStageObjList)
                    {
                        masterStageObj.ChallengeStageReset();
                    }

                    // The reset count is read again after the server reply, so the label shows the
                    // next reset's price, and the hidden button keeps that value for when it shows
                    // again.
                    int price = ModelManager.Instance.GetStageModel().ResetCount;

                    int count = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).ResetPrice(price);
                    SetResetPrice(count);

                    btnReset.gameObject.SetActive(false);

                    UserMoneyUI.Instance.UpdateUserMoney(true);
                    DefaultToast.Instance.Init(Extern.GetMsg("MASTER_MODE_RESET_FINISH"), 2f);

                    // Builds the fixed-key analytics payload for this event, where only Content
                    // (the area's content name) and ETC (the reset count as text) vary.
                    Dictionary<string, object> eventParameters = new Dictionary<string, object>();
                    eventParameters.Clear();

                    eventParameters.Add("LogNo", "30114");
                    eventParameters.Add("UseCoin", 0);
                    eventParameters.Add("GainCoin", 0);
                    eventParameters.Add("GainpCoin", 0);
                    eventParameters.Add("UseGem", 0);
                    eventParameters.Add("GainGem", 0);
                    eventParameters.Add("GainpGem", 0);
                    eventParameters.Add("UseVitamin", "0");
                    eventParameters.Add("GainVitamin", 0);
                    eventParameters.Add("GainpVitamin", 0);
                    eventParameters.Add("GainTiara", 0);
                    eventParameters.Add("GainpTiara", 0);
                    eventParameters.Add("UseTiara", 0);
                    eventParameters.Add("GainTicket", 0);
                    eventParameters.Add("UseTicket", 0);
                    eventParameters.Add("BeforeHair", string.Empty);
                    eventParameters.Add("BeforeEye", string.Empty);
                    eventParameters.Add("BeforeBody", string.Empty);
                    eventParameters.Add("BeforeShoulder", string.Empty);
                    eventParameters.Add("MailSender", string.Empty);
                    eventParameters.Add("MailMessage", string.Empty);
                    eventParameters.Add("Content", KochavaManager.Instance.GetContentName(GameExtern.Instance.AreaItem));
                    eventParameters.Add("Product_ID", string.Empty);
                    eventParameters.Add("Result", 0);
                    eventParameters.Add("ETC", price.ToString());

                    KochavaManager.Instance.SendEvent("MasterMode Reset", eventParameters);
                }
                break;
            case Errors.NOT_ENOUGHT_GEM:
                {   
                    Sound.Play(SND.LACK_SND);
                    GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null);
                }
                break;
        }

    }

    /// <summary>
    /// Mirrors the scenario data's total new-story check onto the visitor badge; it can be called
    /// from outside after story state changes, but only once InitLeftUI has cached the badge.
    /// </summary>
    public void RefreshVisitorNewMark()
    {
        if (ModelManager.Instance.GetScenarioData().CheckNewStoryForTotal() == true)
        {
            this.m_sprVisitorNewMark.gameObject.SetActive(true);
        }
        else
        {
            this.m_sprVisitorNewMark.gameObject.SetActive(false);
        }
    }
}

// UpgradePopup.Init's tab index.
public enum UPGRADE_TAP_KIND
{
	/// <summary>
	/// ClickKitchen and ClickInterior pass these values cast to int as UpgradePopup.Init's first
	/// argument.
	/// </summary>
	KITCHEN = 0,
	INTERIOR = 1
}
