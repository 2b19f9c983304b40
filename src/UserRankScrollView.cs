/*
 * Builds a friends ranking view inside a caller-supplied parent. Init stores the parent and local
 * position, and CreatePopup instantiates the view from Resources and captures the explanation
 * label and both arrow sprites by name. Depending on the SDK manager's Login flag, Init then
 * either shows a log-in message or fills a grid with one cell per friend score. After each drag,
 * arrow visibility is recomputed from the scroll panel's constrain offset.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton popup showing up to 20 friends' stage scores, or a login prompt when not logged in to
/// Obnenix. Call Init once, then Release to tear down both the prefab and this object.
/// </summary>
public class UserRankScrollView : MonoBehaviour
{
    private static UserRankScrollView _instance = null;
    /// <summary>
    /// Falls back to creating a new GameObject with this component when the scene has none.
    /// </summary>
    public static UserRankScrollView Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(UserRankScrollView)) as UserRankScrollView;
                
                if (!_instance)
                {
                    GameObject obj = new GameObject("UserRankScrollView");
                    _instance = obj.AddComponent(typeof(UserRankScrollView)) as UserRankScrollView;
                }
            }
            return _instance;
        }
    }
    
    /// <summary>
    /// Unlike Instance, this never creates anything; it only reports whether a component is
    /// registered, and OnDestroy clears that registration.
    /// </summary>
    public static bool IsCreatedInstance()
    {
        if (_instance == null)
        {
            return false;
        }
        return true;
    }

    private void OnDestroy()
    {
        _instance = null;
        objPrefab = null;
    }
    
    //---------------------------------------------------------
    GameObject objPrefab;
    UISprite sprLeftArrow;
    UISprite sprRightArrow;
    UILabel labelExplain;
    
    Transform _ParentTranform;
    UIScrollView    _UIScrollView;
    UIGrid          _UIGrid;
    UIPanel         _UIPanel;
    Vector3         vecLocalPosition;
    
    /// <summary>
    /// Parent and LocalPosition must be stored before CreatePopup, which reads both when placing
    /// the instantiated view.
    /// </summary>
    public void Init(Transform Parent, Vector3 LocalPosition)
    {
        _ParentTranform = Parent;
        vecLocalPosition = LocalPosition;

        CreatePopup();
        
        //로그인 상태가 아닐 시,
        if ( ObnenixSDKManager.Instance.Login == false )             
        {
            this.sprLeftArrow.enabled = false;
            this.sprRightArrow.enabled = false;
            this.labelExplain.text = Extern.GetMsg("LET_IS_LOGIN_OBNENIX");  
        }
        else
        {
            //카카오에 로그인 되어 있을 경우,
            CreateRankScroll();
        }
    }

    private void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Obnonex/StageUI/UserRankScrollView")) as GameObject;
        GameObject objUIRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = _ParentTranform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f); 
        
        // Applied after parenting, so the position is relative to the caller's parent.
        objPrefab.transform.localPosition = vecLocalPosition;
        
        //Label
        UILabel[] objLabel = objPrefab.GetComponentsInChildren<UILabel>();

        // labelExplain is only assigned here, and the logged-out branch of Init writes to it, so
        // the prefab needs a label named exactly "Explain".
        for (int i = 0; i < objLabel.Length; i++)
        {
            if (objLabel[i].name.Equals("Explain"))
            {
                objLabel[i].trueTypeFont = Config.Instance.FONT;
                this.labelExplain = objLabel[i];
                this.labelExplain.text = string.Empty;
            }
        }
        
        UISprite[] objSprite = objPrefab.GetComponentsInChildren<UISprite>();

        for (int i = 0; i < objSprite.Length; i++)
        {
            if (objSprite[i].name.Equals("LeftArrow"))
            {
                this.sprLeftArrow = objSprite[i];
            }
            else if (objSprite[i].name.Equals("RightArrow"))
            {
                this.sprRightArrow = objSprite[i];
            }
        }
    }

    private void CreateRankScroll()
    {
        // The list is requested with NormalStage regardless of game mode; only the score text
        // below switches to MasterStage in master mode.
        List<ObnenixFriend> arrObnenixFriend = GameExtern.Instance.m_ObnenixFriend.GetFriendScore(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage);
		_UIScrollView 	= this.objPrefab.GetComponentInChildren<UIScrollView>();
		_UIGrid 		= this.objPrefab.GetComponentInChildren<UIGrid>();
		_UIPanel		= this._UIScrollView.gameObject.GetComponent<UIPanel>();
		
		ObnenixFriend obnenixFriend;
		
        // At most 20 cells are built; with 35 friends, only the first 20 in list order appear,
        // ranked 1 to 20.
        int nMax = arrObnenixFriend.Count;
        
        if( nMax > 20 )
            nMax = 20;
        
		for (int i = 0; i < nMax; i++) 
        {   
			obnenixFriend = arrObnenixFriend[i];
			
			GameObject objCell = Instantiate(Resources.Load("Obnonex/StageUI/UserRankCell")) as GameObject;
			objCell.name = "cell_" + i;
			objCell.transform.parent = this._UIGrid.gameObject.transform;
			objCell.transform.localScale = new Vector3(1f, 1f, 1f);
            
            // GetComponentInChildren checks the cell itself first, so the cell's own sprite, if it
            // has one, is the one switched to "profile_user" for the current user's row.
            if( obnenixFriend.ME == true )
            {
                UISprite sprBack = objCell.GetComponentInChildren<UISprite>();
                sprBack.spriteName = "profile_user";
            }
            
            UILabel[] labels = objCell.GetComponentsInChildren<UILabel>();
            
            for( int h = 0; h < labels.Length; h++ )
            {
                if( labels[h].name.Equals("ranking") == true )
                {
                    // The rank is the list position plus one, so the returned order is taken as
                    // the ranking order.
                    labels[h].text = (i+1).ToString();
                }
                else if( labels[h].name.Equals("name") == true )
                {
                    labels[h].trueTypeFont = Config.Instance.FONT;
                    labels[h].text = obnenixFriend.UserName;
                }
                else if( labels[h].name.Equals("score") == true )
                {
                    labels[h].trueTypeFont = Config.Instance.FONT;
                    // Modes other than NORMAL and MASTER leave the score label with the prefab's
                    // text.
                    switch( GameExtern.Instance.m_GameMode )
                    {
                        case GameMode.NORMAL:
                           labels[h].text = Extern.GetByTheThousands(obnenixFriend.GetScore(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage));
                           break;
                        case GameMode.MASTER:
                           labels[h].text = Extern.GetByTheThousands(obnenixFriend.GetScore(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage));
                           break;
                    }
                }
            }
            
            UITexture texCharacter = objCell.GetComponentInChildren<UITexture>();

            // Texture Download
            Photo photo = objCell.AddComponent(typeof(Photo)) as Photo;
            // Each cell gets its own Photo component, given the picture URL, the cell's first
            // UITexture and the NGUI layer index.
            photo.SetInfoFromUrl( obnenixFriend.PictureUrl, texCharacter, LayerMask.NameToLayer("NGUI") );
		}
		
		// Layout runs once after every cell is parented. The drag callback is wired only on this
		// logged-in path, so the arrows never change while the login message is shown.
		this._UIGrid.Reposition();
		this._UIPanel.Refresh();
		this._UIScrollView.onDragFinished = this.OnDragFinished;
        
        this.sprLeftArrow.enabled = false;
        this.sprRightArrow.enabled = false;
        
        // The right arrow starts visible only when the grid has more than four children, for
        // example five friends; the left arrow waits for the first drag.
        if( _UIGrid.GetChildList().Count > 4 )
            this.sprRightArrow.enabled = true;
	}
    						
	private void OnDragFinished()
    {
        this.sprLeftArrow.enabled = true;
        this.sprRightArrow.enabled = true;

        // The offset is what the panel would apply to bring the content bounds back inside it. A
        // positive x hides the right arrow, a negative x hides the left, and zero leaves both
        // shown.
        Vector3 offset = this._UIPanel.CalculateConstrainOffset(this._UIScrollView.bounds.min, this._UIScrollView.bounds.max);
        if (offset.x > 0f)
            this.sprRightArrow.enabled = false;
        else if (offset.x < 0f)
            this.sprLeftArrow.enabled = false;
    }
    
    public void Release()
    {
         // Destroys the view and this component's object; OnDestroy then clears the singleton
         // reference.
         Destroy(objPrefab);
         Destroy(gameObject);
    }    
}
