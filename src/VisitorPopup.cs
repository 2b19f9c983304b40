/*
 * Shows a visitor gallery. SetVisitorData collects the JsonParse guest entries not flagged
 * IsScenario. CreatePopup instantiates the popup under "UI Root" and caches its panels, labels,
 * action buttons and speech-bubble tweens by name, and a coroutine then adds one clickable cell
 * per visitor, one per frame. Selecting a cell loads that visitor's prefab from the "customer"
 * asset bundle, fills the labels and places the model at the "VisitorPos" widget. Action buttons
 * play a one-shot Spine animation whose completion returns the skeletons to a looping idle; the
 * first cell is selected automatically once it exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class VisitorPopup : MonoBehaviour
{
    private static VisitorPopup _instance = null;
    public static VisitorPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(VisitorPopup)) as VisitorPopup;
                
                if (!_instance)
                {
                    GameObject obj = new GameObject("VisitorPopup");
                    _instance = obj.AddComponent(typeof(VisitorPopup)) as VisitorPopup;
                }
            }
            return _instance;
        }
    }
    
    private void OnDestroy()
    {
        // The visitor model is destroyed here as well as in Release, while objPrefab is only
        // dropped as a reference.
        if (this.objVisitor != null)
        {   
            Destroy(objVisitor);
        }
        
        _instance = null;
        objPrefab = null;
        objVisitor = null;
        objVisitorCell = null;
    }
    
    public static bool IsCreatedInstance()
    {
        if (_instance == null)
        {
            return false;
        }
        return true;
    }
    //---------------------------------------------------------
    GameObject objPrefab;
    GameObject objVisitor;
    
    /// <summary>
    /// Indexed by the number after "ActionBtn_" in each button's name, so only buttons numbered 0
    /// to 3 fit; a larger number throws when stored.
    /// </summary>
    UIButton[] btnActionArray = new UIButton[4];
    
    UISprite        sprMentBack;
    TweenAlpha      taMentBack;
    TweenScale      tsMentBack;
    
    UIPanel         _UIPanel;
    UIWidget        widgetBg;
    
    UIScrollView    _UIScrollView;
    UIGrid          _UIGrid;
    UIPanel         _ScrollViewUIPanel;

    //Label
    UILabel         labelVisitorName;
    UILabel         labelVisitorExplain;
    UILabel         labelVisitorMent;

    /// <summary>
    /// Taken from the "VisitorPos" widget's local position and reused as the local position of
    /// every loaded visitor model.
    /// </summary>
    Vector3         selectedVisitorPos;
    /// <summary>
    /// Holds the ID suffix of the shown cell; clicking that same cell again does nothing.
    /// </summary>
    string          curSelectID;

    int             curSelectedIndex = 0;
    
    float           showMentTime = 0;
    
    /// <summary>
    /// The cell prefab is loaded once in Init and instantiated per visitor. curCellCount is the
    /// next index CreateScroll builds, and maxCellCount is the number of visitors.
    /// </summary>
    GameObject              objVisitorCell;
    int                     curCellCount = 0;
    int                     maxCellCount = 0;
    
    List<GuestStruct>       cellVisitorList = new List<GuestStruct>();
    
    public GameObject Init(Transform ScenarioPanel)
    {
        // Visitor data must be gathered before maxCellCount is read below, and CreatePopup must
        // run before the coroutine, which needs the grid.
        this.SetVisitorData();

        this.CreatePopup();
        
        // Assigning transform.parent keeps the world position, so the local offset set in
        // CreatePopup under "UI Root" is converted relative to ScenarioPanel rather than kept;
        // only the scale is reset.
        this.objPrefab.transform.parent = ScenarioPanel;
        this.objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
 
        objVisitorCell = Resources.Load("Obnonex/StageUI/VisitorCell") as GameObject;  
        curCellCount = 0;
        maxCellCount = cellVisitorList.Count;
        
        // Cells are built one per frame, so the grid is still filling after Init returns.
        StartCoroutine("CreateScroll");

        return this.gameObject;
    }
    
    public void Show()
    {
        // Show and Hide toggle only the instantiated view; this component and its coroutine stay
        // active.
        this.objPrefab.SetActive(true);
    }
    
    public void Hide()
    {
        this.objPrefab.SetActive(false);
    }
    
    private void CreatePopup()
    {
        this.objPrefab = Instantiate(Resources.Load("Obnonex/StageUI/VisitorPopup")) as GameObject;
        GameObject objUIRoot = GameObject.Find("UI Root");

        this.objPrefab.transform.parent = objUIRoot.transform;
        this.objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        this.objPrefab.transform.localPosition = new Vector3(0f, -110f, 0f);
        
        this._UIPanel           = this.objPrefab.GetComponent<UIPanel>();
        this._UIScrollView      = this.objPrefab.GetComponentInChildren<UIScrollView>();
        this._UIGrid            = this._UIScrollView.GetComponentInChildren<UIGrid>();
        this._ScrollViewUIPanel = this._UIScrollView.GetComponent<UIPanel>();

        // Button
        UIButton[] objButton = objPrefab.GetComponentsInChildren<UIButton>();
        
        for (int i = 0; i < objButton.Length; i++)
        {
            if (objButton[i].name.Equals("VisitorBack"))
            {
                objButton[i].onClick.Add(new EventDelegate(this.ClickVisitorBack));                
            }
            else if (objButton[i].name.Contains("ActionBtn_"))
            {
                // For "ActionBtn_2" the index is 2; a suffix that is not a number throws
                // FormatException.
                int index = System.Convert.ToInt32(objButton[i].name.Replace("ActionBtn_", string.Empty));
                btnActionArray[index] = objButton[i];
                
                // The string-named delegate passes the button's own GameObject to ClickAction,
                // which parses the index again from its name.
                EventDelegate onClick = new EventDelegate(this, "ClickAction");
                onClick.parameters[0] = new EventDelegate.Parameter();
                onClick.parameters[0].obj = objButton[i].gameObject;
                onClick.parameters[0].expectedType = typeof(GameObject);
                EventDelegate.Add(objButton[i].onClick, onClick);
            }
        }
        
        UISprite[] objSprite = objPrefab.GetComponentsInChildren<UISprite>();
        
        for (int i = 0; i < objSprite.Length; i++)
        {
            if (objSprite[i].name.Equals("MentBack"))
            {
                this.sprMentBack    = objSprite[i];
                this.taMentBack     = this.sprMentBack.gameObject.GetComponent<TweenAlpha>();
                this.tsMentBack     = this.sprMentBack.gameObject.GetComponent<TweenScale>();
                
                // Both bubble tweens start forward as soon as the popup is built; ClickVisitorBack
                // restarts them from the beginning.
                this.tsMentBack.PlayForward();
                this.taMentBack.PlayForward();
            }
            else if (objSprite[i].name.Equals("VisitorTitle"))
            {
                objSprite[i].spriteName = "title_visitor_1_ko";
            }
        }
        
        //Label
        UILabel[] objLabel = objPrefab.GetComponentsInChildren<UILabel>();
        
        for (int i = 0; i < objLabel.Length; i++)
        {
            if( objLabel[i].name.Equals("Name") )
            {
                objLabel[i].trueTypeFont = Config.Instance.FONT;
                this.labelVisitorName = objLabel[i];
            }
            else if( objLabel[i].name.Equals("Explain"))
            {
                objLabel[i].trueTypeFont = Config.Instance.FONT;
                this.labelVisitorExplain = objLabel[i];
            }
            else if( objLabel[i].name.Equals("VisitorMent"))
            {
                objLabel[i].trueTypeFont = Config.Instance.FONT;
                this.labelVisitorMent = objLabel[i];
            }
        }
        
        UIWidget[] widget = this.objPrefab.GetComponentsInChildren<UIWidget>();

        for (int i = 0; i < widget.Length; i++)
        {
             if( widget[i].name.Equals("VisitorPos"))
             {
                 this.selectedVisitorPos = widget[i].transform.localPosition;
             }
        }
    }
    
    IEnumerator CreateScroll()
    {
        bool load;
        load = CreateCell(curCellCount);

        // Yielding a bool, which is not a yield instruction, makes Unity resume the coroutine on
        // the next frame, so each frame builds one cell.
        yield return load;
        
        // A new coroutine is started for each following index until index maxCellCount - 1 is
        // built. With 3 visitors, cells 0, 1 and 2 are made over three frames; with none,
        // CreateCell(0) returns at once and nothing follows.
        if (curCellCount < maxCellCount -1)
        {
            curCellCount++;
            StartCoroutine("CreateScroll");
        }
    }
    
    bool CreateCell(int Index)
    {
        // Guards the empty list, where CreateScroll still calls this once with index 0.
        if(Index >= cellVisitorList.Count)
            return true;

        GuestStruct charInfo = cellVisitorList[Index];
        
	    GameObject objCell = Instantiate( objVisitorCell ) as GameObject;
	    // The name carries the visitor ID; ClickVisitor strips "cell_" to recover it.
	    objCell.name = "cell_" + charInfo.ID;
	    objCell.transform.parent = this._UIGrid.gameObject.transform;
	    objCell.transform.localScale = new Vector3(1f, 1f, 1f);
        
        UISprite sprCharacter   = objCell.GetComponent<UISprite>();
        sprCharacter.spriteName = charInfo.ID.ToString();
        
        UIButton button = objCell.GetComponent<UIButton>();
        
        EventDelegate onClick = new EventDelegate(this, "ClickVisitor");
        onClick.parameters[0] = new EventDelegate.Parameter();
        onClick.parameters[0].obj = objCell;
        onClick.parameters[0].expectedType = typeof(GameObject);
        EventDelegate.Add(button.onClick, onClick);

	    // The grid is repositioned and the panel refreshed after every cell, so the list grows
	    // visibly frame by frame.
	    this._UIGrid.Reposition();
		this._ScrollViewUIPanel.Refresh();
        
        // The first cell selects itself, so the popup opens with a visitor, its labels and an idle
        // animation already shown.
        if(Index == 0)
            this.ClickVisitor(objCell);
            		
		return true;
    }
    
    private void SetVisitorData()
    {
        foreach(GuestItems Value in System.Enum.GetValues(typeof(GuestItems)))
        {
            // Enum members whose integer value is 0, or 31 and above, are skipped; entries flagged
            // IsScenario are then left out.
            if((int)Value == 0 || (int)Value >= 31)
                continue;
            
            GuestStruct guestStruct = JsonParse.Instance.GetItemInfo(Value);
            
            if(guestStruct.IsScenario == false)
            {
                cellVisitorList.Add(guestStruct);
            }
        }
    }

    private void ClickVisitor(GameObject cellObj)
    {        
        string selectedVisitorID = cellObj.name.Replace("cell_", string.Empty);
        
        if (selectedVisitorID.Equals(this.curSelectID) == true)
        {
            return;
        }
        
        // Enum.IsDefined with a string compares against member names, so the ID text must equal a
        // GuestItems name exactly; anything else is ignored before any state changes.
        if ( System.Enum.IsDefined(typeof(GuestItems), selectedVisitorID) == false)
        {
            return;
        }
        
        // Only one visitor model exists at a time; the previous one is destroyed before the new
        // one is loaded.
        if( this.objVisitor != null )
        {   
            Destroy(this.objVisitor);
            this.objVisitor = null;
        }

        this.curSelectID = selectedVisitorID;
        
        GuestItems GuestDataInfo = (GuestItems)System.Enum.Parse(typeof(GuestItems), selectedVisitorID);
        GuestStruct K_GuestItemInfoStruct = JsonParse.Instance.GetItemInfo(GuestDataInfo);
        
        this.labelVisitorName.text      = K_GuestItemInfoStruct.Name;
        this.labelVisitorExplain.text   = K_GuestItemInfoStruct.Description1;
        this.labelVisitorMent.text      = K_GuestItemInfoStruct.Description2;

        // The asset name is the visitor's ID with "_Prefab" appended.
        objVisitor = Instantiate(MyAssetBundle.LoadPrefab("customer", K_GuestItemInfoStruct.ID + "_Prefab"));
        MyAssetBundle.ChangeShader(objVisitor);

        objVisitor.transform.parent = this.objPrefab.transform;
        // Only the root object's layer is set here; ClickAction copies it to each skeleton's
        // object.
        objVisitor.gameObject.layer = this.objPrefab.layer;

        MeshRenderer[] mesh = objVisitor.GetComponentsInChildren<MeshRenderer>();
        
        for( int i = 0; i < mesh.Length; i++ )
        {
            // Each mesh gets the popup panel's sortingOrder plus 2, for example 12 for a panel at
            // 10, so the model sorts above that panel.
            mesh[i].sortingOrder = _UIPanel.sortingOrder + 2;
        }

        objVisitor.transform.localScale = new Vector3(1f, 1f, 1f);
        objVisitor.transform.localPosition = this.selectedVisitorPos;
        
        //액션 초기화
        this.ClickAction(null);
        
        // The ClickAction(null) call above plays the non-looping wait_0 as the starting action,
        // and the bubble tweens are then restarted for the new visitor.
        this.ClickVisitorBack();
                
        Sound.Play( SND.SELECT_BT_SND );      
    }
    
    private void ClickVisitorBack()
    {
        this.tsMentBack.ResetToBeginning();
        this.tsMentBack.PlayForward();
        
        this.taMentBack.ResetToBeginning();
        this.taMentBack.PlayForward();
    }
    
    /// <summary>
    /// A null button means index -1, which falls to the default wait_0 case, while indexes 0 to 3
    /// pick the four named animations. This depends on objVisitor having been loaded by
    /// ClickVisitor.
    /// </summary>
    private void ClickAction(GameObject objButton)
    {
        int actionIndex;
        if (objButton == null)
        {
            actionIndex = -1;
        }
        else
        {
            actionIndex = System.Convert.ToInt32(objButton.name.Replace("ActionBtn_", string.Empty));
        }
        
        int action_looplength = 0;

        SkeletonAnimation[] spine = objVisitor.GetComponentsInChildren<SkeletonAnimation>();
        for (int i = 0; i < spine.Length; i++)
        {
            spine[i].gameObject.layer = objVisitor.layer;
            // Each skeleton is reset to its setup pose and track 0 is cleared, so the new
            // animation starts from the setup pose with nothing left on that track.
            spine[i].skeleton.SetToSetupPose();
            spine[i].state.ClearTrack(0);

            switch (actionIndex)
            {
                case 0:
                    spine[i].state.SetAnimation(0, "wait_1", false);
                    break;
                case 1:
                    spine[i].state.SetAnimation(0, "good"  , false);
                    break;
                case 2:
                    spine[i].state.SetAnimation(0, "happy" , false);
                    break;
                case 3:
                    spine[i].state.SetAnimation(0, "angry" , false);
                    break;
                default:
                    spine[i].state.SetAnimation(0, "wait_0", false);
                    break;
            }

            // Only the first skeleton's Complete event is subscribed in each call, so one
            // completion drives EndAction for all skeletons.
            if (action_looplength == 0)
            {
                spine[i].state.Complete += this.EndAction;
            }

            action_looplength++;
        }
    }

    /// <summary>
    /// Runs when the subscribed one-shot animation completes. Every skeleton is reset and put on
    /// wait_0 with looping enabled, unlike the one-shot actions.
    /// </summary>
    private void EndAction(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        SkeletonAnimation[] spine = objVisitor.GetComponentsInChildren<SkeletonAnimation>();
        for (int i = 0; i < spine.Length; i++)
        {
            spine[i].gameObject.layer = objVisitor.layer;
            spine[i].skeleton.SetToSetupPose();
            spine[i].state.ClearTrack(0);
            spine[i].state.SetAnimation(0, "wait_0", true);
        }
    }

    public void Release()
    {
        // Destroys the model, the view and this object; OnDestroy then nulls the references and
        // the singleton.
        if (this.objVisitor != null)
        {   
            Destroy(this.objVisitor);
        }
        
        Destroy(this.objPrefab);
        Destroy(this.gameObject);
    }
}
