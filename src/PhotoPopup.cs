/*
 * Builds a scrolling gallery of scenario illustrations inside a scenario panel, with four photos
 * to a cell, and opens a photo player when an unlocked photo is tapped. Init creates the popup
 * from a resource prefab. A chain of CreateScroll coroutines then adds one cell per frame to the
 * grid, fills each PhotoSlot with illustration data from ModelManager, and wires its button to
 * ClickPhoto. Every slot made is kept in a list so RefreshPhotoSlot can reapply data later.
 * Release destroys both the popup and this component, whose OnDestroy clears the shared instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhotoPopup : MonoBehaviour {

	private static PhotoPopup	_instance = null;
	/// <summary>
	/// Lazily resolves the single instance. An existing PhotoPopup in the scene is reused;
	/// otherwise a new GameObject named PhotoPopup is made to host one. Unity's overloaded bool
	/// test treats a destroyed component as missing.
	/// </summary>
	public static PhotoPopup Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType(typeof (PhotoPopup)) as PhotoPopup;
				if (!_instance) {
					GameObject obj = new GameObject("PhotoPopup");
					_instance = obj.AddComponent(typeof (PhotoPopup)) as PhotoPopup;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		// Clearing the static lets the next Instance access build a fresh popup instead of
		// returning the destroyed one.
		_instance = null;

    objPrefab = null;
    objPhotoCell = null;
    m_listPhotoSlot.Clear();
	}

    /// <summary>
    /// Unlike Instance, this check never creates a popup.
    /// </summary>
    public static bool IsCreatedInstance() {
        if(_instance == null)
            return false;
        return true;
    }


  private GameObject objPrefab = null;
	private UIPanel _UIPanel = null;
	private UIWidget widgetBg = null;

	private UIScrollView _UIScrollView = null;
  private UIGrid _UIGrid = null;
  private UIPanel _ScrollViewUIPanel = null;
  private GameObject objPhotoCell = null;
  /// <summary>
  /// Index of the first photo in the cell being built; it advances by four, one step per cell.
  /// </summary>
  private int curCellCount = 0;
  /// <summary>
  /// Total illustration count; photos at or past this index are hidden.
  /// </summary>
  private int maxCellCount = 0;
  private List<PhotoSlot> m_listPhotoSlot = new List<PhotoSlot>();


  public GameObject Init( Transform ScenarioPanel )
	{
		CreatePopup();

        // CreatePopup parents the popup under UI Root, and it is moved under the given panel here,
        // with scale reset after the reparent.
        objPrefab.transform.parent = ScenarioPanel.transform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

        objPhotoCell = Resources.Load("Over100/StageUI/PhotoCell") as GameObject;
        curCellCount = 0;
        maxCellCount = ModelManager.Instance.GetScenarioData().GetIllust().Count;
        // Started by name, so CreateScroll must keep its name; cells then appear one per frame
        // rather than all at once.
        StartCoroutine("CreateScroll");
        return gameObject;
	}

	public void Show()
	{
    if(objPrefab != null)
      objPrefab.SetActive(true);
	}

	public void Hide()
	{
    if(objPrefab != null)
      objPrefab.SetActive(false);
	}

  private void CreatePopup()
  {
        objPrefab = Instantiate( Resources.Load( "Over100/StageUI/PhotoPopup") ) as GameObject;

		GameObject Instance = GameObject.Find("UI Root");
		objPrefab.transform.parent = Instance.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		objPrefab.transform.localPosition = new Vector3(0, -110, 0);
		
        _UIPanel = objPrefab.GetComponent<UIPanel>();
        _UIScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        _UIGrid = _UIScrollView.GetComponentInChildren<UIGrid>();
        _ScrollViewUIPanel = _UIScrollView.GetComponent<UIPanel>();
  }

    IEnumerator CreateScroll()
    {
        // Builds one cell, yields for a frame, then chains a new coroutine while a further group
        // of four starts below the total. With 10 illustrations, cells start at 0, 4 and 8, and 8
        // + 4 < 10 fails, so the chain stops. With none, one cell is still made with every photo
        // hidden.
        bool load = CreateCell(curCellCount);
        yield return load;
        if((curCellCount + 4) < maxCellCount)
        {
            curCellCount += 4;
            StartCoroutine("CreateScroll");
        }
    }

    bool CreateCell(int Index)
    {
        GameObject prefab = UnityEngine.Object.Instantiate(objPhotoCell);
        prefab.name = "cell_" + (curCellCount / 4);
        prefab.transform.parent = _UIGrid.gameObject.transform;
        prefab.transform.localScale = new Vector3(1f, 1f, 1f);

        UITexture[] textures = prefab.GetComponentsInChildren<UITexture>();
        foreach(UITexture texture in textures)
        {
            // Each texture name must be Photo_ followed by an integer, its position within the
            // cell, or Convert.ToInt32 throws. It is renamed to its overall index: in the cell at
            // 8, Photo_2 becomes Photo_10, and it is hidden when there are 10 illustrations.
            int index = System.Convert.ToInt32(texture.name.Replace("Photo_", string.Empty));
            texture.name = "Photo_" + (curCellCount + index);
            if((curCellCount + index) >= maxCellCount)
                texture.gameObject.SetActive(false);
        }

        UIButton[] btns = prefab.GetComponentsInChildren<UIButton>();
        // Hiding runs before this loop, so a button on a hidden photo's object is skipped and
        // stays unwired.
        foreach (UIButton btn in btns)
        {
            if (btn.gameObject.activeSelf)
            {
                // ClickPhoto is bound by name with the button's GameObject as its argument, so
                // ClickPhoto must keep its name and its single GameObject parameter.
                EventDelegate ed = new EventDelegate((MonoBehaviour)this, "ClickPhoto");
                ed.parameters[0] = new EventDelegate.Parameter();
                ed.parameters[0].obj = btn.gameObject;
                ed.parameters[0].expectedType = typeof(UnityEngine.GameObject);
                EventDelegate.Add(btn.onClick, ed);
            }
        }

        PhotoSlot[] slots = prefab.GetComponentsInChildren<PhotoSlot>();
        for (int i = 0; i < slots.Length; i++)
        {
            // Slots past the end of the illustration list get null data, which leaves their
            // texture untouched.
            if(i + curCellCount >= ModelManager.Instance.GetScenarioData().GetIllust().Count)
            {
                slots[i].SetStoryData(null);
            }
            else
            {
                slots[i].SetStoryData(ModelManager.Instance.GetScenarioData().GetIllust()[i + curCellCount]);
            }
            
            // Kept so RefreshPhotoSlot can reach every slot made.
            m_listPhotoSlot.Add(slots[i]);
        }
        // Repositioning the grid and refreshing the scroll panel after each cell keeps the new
        // cell laid out and clipped.
        _UIGrid.Reposition();
        _ScrollViewUIPanel.Refresh();
        return true;
    }

    void ClickPhoto( GameObject photoObj )
    {
        Sound.Play(SND.SELECT_BT_SND, false, false);
        // Only one photo player runs at a time; a tap while one exists is ignored after the sound
        // plays.
        if(ScenarioPhotoPlayer.GetClass() != null)
          return;

        PhotoSlot m_photoSlot = photoObj.GetComponent<PhotoSlot>();
        if(m_photoSlot == null)
          return;

        // Photos that are not OPEN only give the click sound.
        if(m_photoSlot.m_storyData.STATUS == StoryStatus.OPEN)
        {
          // The player is created under UI Root, then configured and started through
          // ScenarioPhotoPlayer.GetClass.
          GameObject m_scenarioPhotoPlayer = GameObject.Instantiate(Resources.Load("Over100/StageUI/ScenarioPhotoPlayer") as GameObject) as GameObject;
          GameObject ui = GameObject.Find("UI Root");
          m_scenarioPhotoPlayer.transform.parent = ui.transform;
          m_scenarioPhotoPlayer.transform.localScale = new Vector3(1f, 1f, 1f);
          m_scenarioPhotoPlayer.transform.localPosition = Vector3.zero; 
          ScenarioPhotoPlayer.GetClass().SetStageData(m_photoSlot.m_storyData);
		      ScenarioPhotoPlayer.GetClass().PlayPhoto();
        }
    }
    public void Release()
    {
        // Destroying this GameObject triggers OnDestroy, which clears the singleton and the slot
        // list.
        UnityEngine.Object.Destroy(objPrefab);
        UnityEngine.Object.Destroy(this.gameObject);
        objPrefab = null;
    }

    public void RefreshPhotoSlot()
    {
        for(int i=0; i<m_listPhotoSlot.Count; i++)
        {
            // Reapplies each slot's own data so a photo whose status has become OPEN loads its
            // thumbnail; slots still not OPEN keep their current texture.
            m_listPhotoSlot[i].SetStoryData(m_listPhotoSlot[i].m_storyData);
        }
    }
}
