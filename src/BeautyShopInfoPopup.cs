/*
 * Shows a beauty-shop information popup through a lazily created singleton component. Init
 * registers the component with PopupUIManager and builds the popup from the "interface" asset
 * bundle under the "UI Root" object. It then fills the popup's labels with localized messages and
 * plays a grow-edge opening on the "Back" widget. The close button reverses this: it unregisters
 * the popup, starts a closing animation and names Release, which destroys both the prefab instance
 * and the component's own object.
 */
using UnityEngine;

public class BeautyShopInfoPopup : MonoBehaviour
{
    private static BeautyShopInfoPopup _instance = null;
    /// <summary>
    /// Returns the scene's existing popup component, or creates a new GameObject carrying one when
    /// none exists, so merely reading this property can add an object to the scene.
    /// </summary>
    public static BeautyShopInfoPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(BeautyShopInfoPopup)) as BeautyShopInfoPopup;
                
                if (!_instance)
                {
                    GameObject obj = new GameObject("BeautyShopInfoPopup");
                    _instance = obj.AddComponent(typeof(BeautyShopInfoPopup)) as BeautyShopInfoPopup;
                }
            }
            return _instance;
        }
    }  

    private void OnDestroy()
    {
        // Clears the static reference so the next Instance read searches or creates again instead
        // of handing back a destroyed component.
        _instance = null; 
    }
    
    //---------------------------------------------------------
    GameObject objPrefab;
    UIWidget   widgetBg;
 
    public void Init()
    {
        // Registration happens before the prefab is built; ClickClose removes the same object from
        // the manager.
        PopupUIManager.Instance.AddPopup(this.gameObject);
        
        CreatePopup();
        
        // Background
        UIWidget[] widget = this.objPrefab.GetComponentsInChildren<UIWidget>();
        
        // Only the first child widget named exactly "Back" is kept; if none is found, widgetBg
        // stays null and no opening animation runs.
        for (int i = 0; i < widget.Length; i++)
        {
            if (widget[i].name.Equals("Back"))
            {
                widgetBg = widget[i];
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject);
                break;
            }
        }    
    }

    private void CreatePopup()
    {
        this.objPrefab = Instantiate(MyAssetBundle.LoadPrefab("interface","BeautyShopInfoPopup")) as GameObject;
        MyAssetBundle.ChangeShader(objPrefab);

        GameObject objUIRoot = GameObject.Find("UI Root");
        
        objPrefab.transform.parent = objUIRoot.transform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f); 
        
        // Label
        UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();

        for (int i = 0; i < labels.Length; i++)
        {
            // The title is matched with Contains, so any label whose name includes "TitleText"
            // gets the title text, while the three explanation labels need an exact name.
            if (labels[i].name.Contains("TitleText"))
            {
                labels[i].trueTypeFont = Config.Instance.FONT;
                labels[i].text = Extern.GetMsg("BEAUTYSHOP_TITLE");
            }
            else if (labels[i].name.Equals("ShopExplain"))
            {
                labels[i].trueTypeFont = Config.Instance.FONT;
                labels[i].text = Extern.GetMsg("BEAUTY_SALON_EXPLANATION1");
            }
            else if (labels[i].name.Equals("EffectExplain"))
            {
                labels[i].trueTypeFont = Config.Instance.FONT;
                labels[i].text = Extern.GetMsg("BEAUTY_SALON_EXPLANATION2");
            }
            else if (labels[i].name.Equals("GetExplain"))
            {
                labels[i].trueTypeFont = Config.Instance.FONT;
                labels[i].text = Extern.GetMsg("BEAUTY_SALON_EXPLANATION3");
            }
        }
        
        // The first UIButton found in the hierarchy is treated as the close button.
        UIButton btnClose = objPrefab.GetComponentInChildren<UIButton>();
        btnClose.onClick.Add(new EventDelegate(ClickClose));
    }

    private void ClickClose()
    {
        PopupUIManager.Instance.RemoveObject(this.gameObject);
        // Depends on widgetBg having been found in Init. The string "Release" matches the private
        // method below, so renaming either one breaks the pairing.
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject,this.gameObject,"Release");
              
        Sound.Play(SND.SELECT_BT_SND);
    }

    private void Release()
    {
        Destroy(this.objPrefab);
        Destroy(this.gameObject);
    }
}
