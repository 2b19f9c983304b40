/*
 * Shows a single image hint over the UI: InitImageTutorialManager registers this object as a
 * popup, shows the Norma character under UI Root, instantiates a hint prefab and hooks its button
 * to ClickClose. Release reverses those steps and destroys both the hint and this object.
 */
using UnityEngine;
using System;

public class ImageTutorialManager : MonoBehaviour
{
    public bool m_IsTutorial = false;
    private GameObject m_Hint;

	/// <summary>
	/// Returns a scene instance if one exists, otherwise creates a new GameObject carrying the
	/// component; OnDestroy clears the cache so the next access finds or creates one again.
	/// </summary>
	public static ImageTutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(ImageTutorialManager)) as ImageTutorialManager;

				if (_instance == null)
				{
					GameObject singleton = new GameObject("ImageTutorialManager");
					_instance = singleton.AddComponent(typeof(ImageTutorialManager)) as ImageTutorialManager;
				}
			}

			return _instance;
		}
	}
	private static ImageTutorialManager _instance = null;

	private void Start()
	{
		System.GC.Collect();
	}

	private void OnDestroy()
	{
		_instance = null;
	}

    public void InitImageTutorialManager(int hintID)
    {
        m_IsTutorial = true;
       
        PopupUIManager.Instance.AddPopup(this.gameObject);
        var rootUI = GameObject.Find("UI Root");
        GameExtern.Instance.m_Norma.ShowNorma(
            new Vector3(-700.0f, -480.0f, 0.0f),
            DIR.LEFT, 10, rootUI.transform);

        GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.REFER_0, true);

        // The prefab name is the area item's enum name, then _ko_, then hintID, so hintID 3 in
        // area A_0014 loads A_0014_ko_3 from the interface bundle.
        m_Hint = Instantiate(MyAssetBundle.LoadPrefab("interface", GameExtern.Instance.AreaItem.ToString() + "_ko_" + hintID));
        m_Hint.transform.parent = rootUI.transform;
        m_Hint.transform.localScale = new Vector3(1f, 1f, 1f);

        UIButton button = m_Hint.GetComponentInChildren<UIButton>();
        button.onClick.Add(new EventDelegate(ClickClose));
    }
	
    private void ClickClose()
    {
		Release();
    }

    private void Release()
    {
        // The OysterManager is resumed only in area A_0014, and only when IsCreatedInstance
        // reports that one exists.
        if (GameExtern.Instance.AreaItem == AreaItems.A_0014)
        {
            if (OysterManager.IsCreatedInstance() == true)
            {
                OysterManager.Instance.Resume();
            }
        }

        PopupUIManager.Instance.RemoveObject(this.gameObject);


        m_IsTutorial = false;
        GameExtern.Instance.m_Norma.HideNorma();
        Destroy(m_Hint);
        Destroy(this.gameObject);
    }

}
