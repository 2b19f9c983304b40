/*
 * Sets up the bundle system, then runs per-bundle downloads and shows their progress. It works
 * through one component that is found in the scene or created on demand. Init must run before
 * Load, because it assigns m_AssetBundle, which Load uses to start the download coroutine. Load
 * picks either the network-side indicator or a Loading overlay, and Update feeds the overlay with
 * download progress. The completion callback then goes through LoadDone, which removes the chosen
 * indicator before calling the caller's action.
 */
using UnityEngine;

public class LoadMyAssetBundle : MonoBehaviour
{

	//=============================================================
	static LoadMyAssetBundle _instance = null;

	//=============================================================
	MyAssetBundle m_AssetBundle = null;
	Loading m_Loading = null;
	string m_LoadingAssetName = string.Empty;

	bool m_bCachedAsset = false;
	System.Action m_Func = null;

	//=============================================================
	public static LoadMyAssetBundle Instance
	{
		get
		{
			// The scene is searched first, and a new persistent GameObject is made only when no
			// component exists, so repeated access returns the same instance.
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(LoadMyAssetBundle)) as LoadMyAssetBundle;

				// If it is still null, create a new instance
				if (_instance == null)
				{
					GameObject singleton = new GameObject("LoadMyAssetBundle");
					_instance = singleton.AddComponent(typeof(LoadMyAssetBundle)) as LoadMyAssetBundle;
					DontDestroyOnLoad(singleton);
				}
			}
			return _instance;
		}
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// This runs only while an overlay exists. A progress of 0.456 shows as "45%", because the
		// int cast truncates.
		if (m_Loading)
		{
			float prog = AssetBundleManagerEx.GetClass().GetDownLoadProgressValue(m_LoadingAssetName);
			m_Loading.UpdateState((int)(prog * 100) + "%", prog);
		}
	}

	public void Init(System.Action func)
	{
		GameObject obj = GameObject.Find("MyAssetBundle");
		if (obj == null)
		{
			obj = new GameObject("MyAssetBundle");
			m_AssetBundle = obj.AddComponent<MyAssetBundle>();
		}
		else
		{
			m_AssetBundle = obj.GetComponent<MyAssetBundle>();
		}
		StartCoroutine(m_AssetBundle.InitMyAssetBundle(func));
	}

	public void Load(string bundle_name, System.Action func, bool msg = true)
	{
		// There are three cases: a cached bundle uses the network indicator; an uncached bundle
		// with msg uses the overlay; an uncached bundle without msg uses the network indicator and
		// forces the flag true, so that LoadDone removes that indicator rather than an overlay.
		m_bCachedAsset = MyAssetBundle.ExistMyAssetBundle(bundle_name);
		if (m_bCachedAsset)
		{
			Network.Instance.AssetLoading();
		}
		else if (msg)
		{
			CreateLoading(bundle_name);
		}
		else
		{
			Network.Instance.AssetLoading();
			m_bCachedAsset = true;
		}
		// Each download keeps its own callback, flag and overlay, restored before LoadDone runs.
		m_Func = func;
		bool cached = m_bCachedAsset;
		Loading loading = m_Loading;
		StartCoroutine(m_AssetBundle.DownloadAssetBundle(bundle_name, () =>
		{
			// A later Load may have replaced m_Loading with its own overlay. That newer overlay is
			// saved here and put back after LoadDone clears this download's overlay.
			Loading current = m_Loading;
			m_bCachedAsset = cached;
			m_Func = func;
			m_Loading = loading;
			LoadDone();
			if (current != loading) m_Loading = current;
		}));

	}

	/// <summary>
	/// Reads the fields restored by the Load callback. A true flag means the network indicator path
	/// was taken.
	/// </summary>
	void LoadDone()
	{
		if (m_bCachedAsset)
		{
			Network.Instance.DeleteAssetLoading();
		}
		else
		{
			DeleteLoading();
		}
		if (m_Func != null)
		{
			m_Func();
		}
	}

	//	加載中ダイアログを生成＆初期化
	void CreateLoading(string name)
	{
		// Builds the same lowercase ".unity3d" key that MyAssetBundle uses, so the progress lookup
		// in Update matches; for example "Map01" becomes "map01.unity3d".
		m_LoadingAssetName = name.ToLower() +".unity3d";
		GameObject load_obj = Instantiate(Resources.Load("Obnonex/UI/LoadingUI")) as GameObject;
		m_Loading = load_obj.AddComponent<Loading>();
		m_Loading.Init(Extern.GetMsg("FILE_ANALYSIS"), true);
	}

	//	加載中ダイアログを削除
	void DeleteLoading()
	{
		if (m_Loading)
		{
			m_Loading.Release();
			m_Loading = null;
		}
	}
}
