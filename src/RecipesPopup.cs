/*
 * Shows the recipe book for the current area as a popup with a scrolling list of entries. Init
 * registers with PopupUIManager, reads the entries, builds the popup and plays an opening
 * animation on its Bg widget that calls EndOpen by name. EndOpen then starts a chain of
 * CreateScroll coroutines that adds one cell per frame. Entries not yet reached in normal mode are
 * shown faded. The close button works only after opening completes; it runs a closing animation
 * that calls Release, which destroys the popup and this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RecipesPopup : MonoBehaviour {

	private static RecipesPopup	_instance = null;
	/// <summary>
	/// Finds an existing RecipesPopup or hosts a new one on its own GameObject; OnDestroy resets it
	/// so the next access makes a new one.
	/// </summary>
	public static RecipesPopup Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType(typeof (RecipesPopup)) as RecipesPopup;
				if (!_instance) {
					GameObject obj = new GameObject("RecipesPopup");
					_instance = obj.AddComponent(typeof (RecipesPopup)) as RecipesPopup;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;

        objPrefab = null;
        objRecipesCell = null;
	}


  private GameObject objPrefab = null;
	private UIWidget widgetBg = null;

	private UIScrollView _UIScrollView = null;
  private UIGrid _UIGrid = null;
  private UIPanel _ScrollViewUIPanel = null;

  /// <summary>
  /// Set only in EndOpen; ClickClose ignores taps until then, so closing cannot begin before the
  /// open animation has finished.
  /// </summary>
  private bool isOpenCompleted = false;

  private List<PictureBook> cellRecipesList = null;
  private GameObject objRecipesCell = null;

  /// <summary>
  /// Index of the entry whose cell is being built, one step per cell.
  /// </summary>
  private int curCellCount = 0;

  private int maxCellCount = 0;

  public void Init()
	{
        isOpenCompleted = false;
        PopupUIManager.Instance.AddPopup(gameObject);

        // Data is read before the popup exists, so cellRecipesList is ready when EndOpen sizes the
        // scroll from it.
        SetRecipesData();

        CreatePopup();

        UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
        // Only the first widget named Bg drives the grow animation, and it is kept for the closing
        // one.
        foreach(UIWidget widget in widgets) {
            if(widget.name.Equals("Bg")) {
                widgetBg = widget;

                // EndOpen is passed by name, so renaming it breaks the callback.
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, gameObject, "EndOpen");
                break;
            }
        }
        Sound.Play(SND.RECIPE_BT_SND, false, false);
	}

    void EndOpen() {
        isOpenCompleted = true;

        // Cells are built only after the opening animation completes.
        objRecipesCell = Resources.Load("Over100/StageUI/RecipesCell") as GameObject;
        curCellCount = 0;
        maxCellCount = cellRecipesList.Count;
        StartCoroutine("CreateScroll");
    }

  private void CreatePopup()
  {
        objPrefab = Instantiate( Resources.Load( "Over100/StageUI/RecipesPopup") ) as GameObject;

		GameObject Instance = GameObject.Find("UI Root");
		objPrefab.transform.parent = Instance.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		objPrefab.transform.localPosition = new Vector3(0, -110, 0);
		
        _UIScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        _UIGrid = _UIScrollView.GetComponentInChildren<UIGrid>();
        _ScrollViewUIPanel = _UIScrollView.GetComponent<UIPanel>();

        UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in buttons)
        {
            // Only a button named CloseBtn is wired; other buttons in the prefab get no handler
            // here.
            if (btn.name.Equals("CloseBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickClose));
            }
        }

        UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            // The title sprite is swapped to a fixed sprite name.
            if (sprite.name.Equals("RecipesTitle"))
            {
                sprite.spriteName = "title_recipe_ko";
            }
        }

        
  }

    IEnumerator CreateScroll()
    {
        // Builds one cell per frame, continuing while the current index is below the last one:
        // with 3 entries, cells 0, 1 and 2 are made. With none, CreateCell(0) returns at its guard
        // and the chain stops.
        bool load = CreateCell(curCellCount);
        yield return load;
        if(curCellCount < (maxCellCount-1))
        {
            curCellCount++;
            StartCoroutine("CreateScroll");
        }
    }

    bool CreateCell(int Index)
    {
        // Catches an index past the list, which happens when the list is empty.
        if(Index >= cellRecipesList.Count)
            return true;
        PictureBook m_recipesData = cellRecipesList[Index];

        GameObject prefab = UnityEngine.Object.Instantiate(objRecipesCell);
        // Cells are named by the entry ID rather than by position.
        prefab.name = "cell_" + m_recipesData.ID;
        prefab.transform.parent = _UIGrid.gameObject.transform;
        prefab.transform.localScale = new Vector3(1f, 1f, 1f);

        UILabel[] labels = prefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name.Equals("Name"))
            {
                label.trueTypeFont = Config.Instance.FONT;
                label.text = m_recipesData.Name;

                // In normal mode, an entry whose Open stage is past NormalStage is faded to 0.2
                // alpha. With Open 5 and NormalStage 3 it fades; with Open 3 it does not. The same
                // test fades the explanation, icon and material.
                if(GameExtern.Instance.IsNormalMode
                   && m_recipesData.Open > GameExtern.Instance.NormalStage)
                   label.alpha = 0.2f;
            }
            else if (label.name.Equals("Explain"))
            {
                label.trueTypeFont = Config.Instance.FONT;
                label.text = m_recipesData.Description;

                if(GameExtern.Instance.IsNormalMode
                   && m_recipesData.Open > GameExtern.Instance.NormalStage)
                   label.alpha = 0.2f;
            }
        }

        UITexture[] textures = prefab.GetComponentsInChildren<UITexture>();
        foreach(UITexture texture in textures)
        {
            if (texture.name.Equals("Icon"))
            {
                // Icon and material textures come from the current area's asset bundle, keyed
                // picturebook_ and material_ plus the entry ID.
                Texture newTexture = MyAssetBundle.LoadTexture(GameExtern.Instance.GetAreaString(), "picturebook_" + m_recipesData.ID);
                GameExtern.ChangeUITextures(texture, newTexture, 1f, 1f);

                if(GameExtern.Instance.IsNormalMode
                   && m_recipesData.Open > GameExtern.Instance.NormalStage)
                   texture.color = new Color(1,1,1,0.2f);
            }
            else if (texture.name.Equals("Material"))
            {
                Texture newTexture = MyAssetBundle.LoadTexture(GameExtern.Instance.GetAreaString(), "material_" + m_recipesData.ID);
                GameExtern.ChangeUITextures(texture, newTexture, 1f, 1f);

                if(GameExtern.Instance.IsNormalMode
                   && m_recipesData.Open > GameExtern.Instance.NormalStage)
                   texture.color = new Color(1,1,1,0.2f);
            }
        }

        // The grid is laid out and the panel refreshed after each cell, so the list grows visibly
        // while scrolling stays in step.
        _UIGrid.Reposition();
        _ScrollViewUIPanel.Refresh();
        return true;
    }

    private void SetRecipesData() {
      cellRecipesList = JsonParse.Instance.GetPictureBook(GameExtern.Instance.AreaItem);
    }


    private void ClickClose()
    {
        if(!isOpenCompleted)
            return;

        // Removed from PopupUIManager before the close animation, which calls Release by name when
        // done.
        PopupUIManager.Instance.RemoveObject(gameObject);

        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "Release");

        Sound.Play(SND.SELECT_BT_SND, false, false);
    }
    private void Release()
    {
        // Destroying this GameObject runs OnDestroy, which clears the singleton.
        UnityEngine.Object.Destroy(objPrefab);
        UnityEngine.Object.Destroy(this.gameObject);
    }
}
