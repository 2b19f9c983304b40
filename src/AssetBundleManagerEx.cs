/*
 * Downloads Unity asset bundles over HTTP, keeps the loaded ones by name, and loads assets out of
 * them. A single instance is found or created by GetClass and set again in Awake, where it also
 * reads the base URL that is put in front of every bundle name. LoadAssetBundle is a coroutine,
 * and the manifest bundle has to be loaded first with bManifestFile true, because later loads read
 * hashes and dependencies from m_AssetBundleManifest. While a request runs it sits in
 * m_dicAssetBundleDownloading, which GetDownLoadProgressValue reads along with the size table that
 * DownloadForAssetBundleFileSizeInfo fills. Both download coroutines share m_nRetryCount and retry
 * up to three times before showing a message whose button calls GoTitleScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

/// <summary>
/// One request still in progress; m_bManifestFile tells the completion step to read the manifest
/// out of the downloaded bundle.
/// </summary>
public class AssetBundleDownloadingNode
{
	public UnityWebRequest m_unityWebRequest;
	public bool m_bManifestFile;
}

/// <summary>
/// Pairs a loaded bundle with its name; m_bIgnoreUnload is set for the manifest bundle, so unload
/// calls leave it both in memory and in the dictionary.
/// </summary>
public class AssetBundleNode
{
	public AssetBundle m_assetBundle;
	public string m_strName;
	public bool m_bIgnoreUnload;

	public AssetBundleNode(string name, AssetBundle bundle)
	{
		this.m_strName = name;
		this.m_assetBundle = bundle;
	}

	/// <summary>
	/// Unload(true) also destroys every asset already loaded from the bundle, so callers must drop
	/// their references to those assets first.
	/// </summary>
	public void UnloadAssetBundle()
	{
		if ( m_bIgnoreUnload )
		{
			return;
		}

		if (m_assetBundle != null)
		{
			m_assetBundle.Unload(true);
		}
	}
}

public class AssetBundleManagerEx : MonoBehaviour {
	// 外から参照されるアセットバンドル
	[HideInInspector]
	public Dictionary<string, AssetBundleNode> m_dicAssetBundle = new Dictionary<string, AssetBundleNode>();

	/// <summary>
	/// Requests still running, keyed by bundle name; DelDownloadingNode disposes each request and
	/// removes its entry.
	/// </summary>
	[HideInInspector]
	public Dictionary<string, AssetBundleDownloadingNode> m_dicAssetBundleDownloading = new Dictionary<string, AssetBundleDownloadingNode>();

	/// <summary>
	/// Null until a manifest bundle finishes loading; a non-manifest LoadAssetBundle dereferences
	/// it for the bundle hash.
	/// </summary>
	[HideInInspector]
	public AssetBundleManifest m_AssetBundleManifest;

	/// <summary>
	/// Byte sizes stored as strings, keyed by bundle name without the .unity3d suffix, and replaced
	/// as a whole each time the JSON list downloads.
	/// </summary>
	[HideInInspector]
	public Dictionary<string, string> m_dicAssetBundleFileSizeInfo = new Dictionary<string, string>();

	private		string	m_strBaseUrl = "";

	private static AssetBundleManagerEx s_instance = null;

	/// <summary>
	/// Shared by both download coroutines: raised on each failure, and reset to 0 when a coroutine
	/// finishes or GoTitleScene runs.
	/// </summary>
	private int m_nRetryCount = 0;

	/// <summary>
	/// Returns the cached instance, otherwise searches the scene, otherwise creates a GameObject
	/// that survives scene loads and adds the component to it.
	/// </summary>
	public static AssetBundleManagerEx GetClass()
	{
		if(s_instance == null)
		{
			s_instance = FindObjectOfType(typeof(AssetBundleManagerEx)) as AssetBundleManagerEx;
		}
		if(s_instance == null)
		{
			GameObject go = new GameObject("AssetBundleManagerEx");
			s_instance = go.AddComponent(typeof(AssetBundleManagerEx)) as AssetBundleManagerEx;
			DontDestroyOnLoad(go);
		}

		return	s_instance;
	}

	void Awake()
	{
		// Runs for every instance, so the last one to wake replaces s_instance.
		s_instance = this;

		m_strBaseUrl = Network.Instance.GetAssetUrl ();
	}

	void Update ()
	{
		
	}

	// アセットバンドルアンロード
	public void UnloadAssetBundle(string strBundleName)
	{
		// Unknown names are ignored; a pinned node stays in the dictionary so the manifest can
		// still be found.
		if (m_dicAssetBundle.ContainsKey(strBundleName))
		{
			m_dicAssetBundle[strBundleName].UnloadAssetBundle();

			if ( m_dicAssetBundle[strBundleName].m_bIgnoreUnload )
			{
				
			}
			else
			{
				m_dicAssetBundle.Remove(strBundleName);
			}
		}
	}

	// 全アセットバンドルアンロード
	public void UnloadAllAssetBundle()
	{
		// Keys are gathered first because removing from a Dictionary while enumerating it throws.
		List<string> delKeys = new List<string>();

		foreach (KeyValuePair<string, AssetBundleNode> pair in m_dicAssetBundle)
		{
			pair.Value.UnloadAssetBundle();

			if ( pair.Value.m_bIgnoreUnload )
			{
			}
			else
			{
				delKeys.Add(pair.Key);
			}
		}

		foreach (string key in delKeys)
		{
			m_dicAssetBundle.Remove(key);
		}
	}

	/// <summary>
	/// Returns null for a name that has not finished loading; bundles still downloading are not in
	/// this dictionary.
	/// </summary>
	public AssetBundleNode GetAssetBundleNode(string strBundleName)
	{
		AssetBundleNode node = null;
		m_dicAssetBundle.TryGetValue(strBundleName, out node);
		return node;
	}

	// アセットバンドル読み込みコルーチン
	public IEnumerator LoadAssetBundle(string strBundleName, System.Action callBackFunc = null, bool bManifestFile = false)
	{
		// 既にAssetbundleがあればコールバックを返して終了
		AssetBundleNode node = GetAssetBundleNode(strBundleName);
		// A bundle already loaded is not fetched again, and the callback runs at once.
		if (node != null)
		{
			if (callBackFunc != null)
			{
				callBackFunc.Invoke();
			}
			
			yield break;
		}

		string	strUrl = m_strBaseUrl + strBundleName;

		UnityWebRequest requestDownload = null;

		// The manifest is requested without a hash; other bundles pass the manifest's hash with a
		// CRC of 0, so Unity can serve a cached copy of that version.
		if ( bManifestFile )
		{
			requestDownload = UnityWebRequest.GetAssetBundle(strUrl);
		}
		else
		{
			requestDownload = UnityWebRequest.GetAssetBundle(strUrl, m_AssetBundleManifest.GetAssetBundleHash(strBundleName), 0);
		}

		AssetBundleDownloadingNode downloadingNode = new AssetBundleDownloadingNode();
		downloadingNode.m_bManifestFile = bManifestFile;
		downloadingNode.m_unityWebRequest = requestDownload;
		// Add throws if the same name is already downloading, so a second concurrent load of one
		// bundle stops here instead of waiting.
		m_dicAssetBundleDownloading.Add(strBundleName,downloadingNode);

		// ダウンロード開始
		AsyncOperation async = requestDownload.Send();

		// ダウンロード完了まで待機
		while (!requestDownload.isDone)
		{
			yield return null;
		}

		// エラーが起きた場合
		if (downloadingNode.m_unityWebRequest.error != null)
		{
			// The failed request is removed before the retry so the recursive call can add its own
			// entry under the same name.
			DelDownloadingNode(strBundleName);

			// エラー回数上限かどうか
			m_nRetryCount++;
			// The counter starts at 0, so failures 1 to 3 retry and the fourth shows the message.
			if ( m_nRetryCount <= 3 )
			{
				yield return StartCoroutine(LoadAssetBundle(strBundleName,callBackFunc,bManifestFile));
			}
			else
			{
			    GameExtern.OkBox(Extern.GetMsg("ASSET_DOWNLOAD_FAIL"),GoTitleScene);
			}

			// 以下の処理はしない
			yield break;
		}

		if(downloadingNode.m_unityWebRequest.isDone)
		{
			// 依存関係のあるAssetBundleも読み込む
			if (m_AssetBundleManifest != null)
			{
				// Dependencies load one at a time, each finishing before the next starts; they get
				// no callback and skip any bundle already loaded.
				string[] dependencies = m_AssetBundleManifest.GetAllDependencies(strBundleName);
				for (int i = 0 ; i < dependencies.Length ; i++)
				{
					yield return StartCoroutine(LoadAssetBundle(dependencies[i]));
				}
			}

			// 自身のAssetBundle読み込み
			AssetBundle bundle = ((DownloadHandlerAssetBundle)downloadingNode.m_unityWebRequest.downloadHandler).assetBundle;
			AssetBundleNode bundleNode = new AssetBundleNode(strBundleName, bundle);

			// For the manifest bundle, the manifest object is read out and the node is pinned
			// against unloads.
			if ( downloadingNode.m_bManifestFile )
			{
				m_AssetBundleManifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
				bundleNode.m_bIgnoreUnload = true;
			}

			// ロードしたAssetBundleを記録しておく
			m_dicAssetBundle.Add(strBundleName, bundleNode);
		}

		// Disposal comes only after the bundle has been taken from the download handler.
		DelDownloadingNode(strBundleName);
		// ダウンロード中リストから削除

		// ロードし終わったのでコールバックの実行
		if (null != callBackFunc)
		{
			callBackFunc.Invoke();
		}

		// A success clears the shared failure count.
		m_nRetryCount = 0;
	}

	private void DelDownloadingNode(string strKey)
	{
		// Does nothing for a name that is not in the downloading table.
		if(!m_dicAssetBundleDownloading.ContainsKey(strKey))
		{
			return;
		}

		AssetBundleDownloadingNode node = m_dicAssetBundleDownloading[strKey];
		if(node.m_unityWebRequest != null)
		{
			node.m_unityWebRequest.Dispose();

		}
		m_dicAssetBundleDownloading.Remove(strKey);
	}

	/// <summary>
	/// objResult stays null when the bundle is not loaded; otherwise it holds whatever LoadAsset
	/// returns for that name.
	/// </summary>
	public void LoadObjectOut(string strBundleName, string strObjectName, out Object objResult)
	{
		objResult = null;

		AssetBundleNode node = GetAssetBundleNode(strBundleName);
		if (node == null)
		{
			return;
		}

		objResult = node.m_assetBundle.LoadAsset(strObjectName);
	}

	public void LoadTextureOut(string strBundleName, string strTextureName, out Texture texResult)
	{
		
		texResult = null;

		AssetBundleNode node = GetAssetBundleNode(strBundleName);
		if (node == null)
		{
			
			return;
		}

		texResult = (Texture)node.m_assetBundle.LoadAsset<Texture>(strTextureName);
	}

	// キャッシュされているかどうかをチェック
	public bool CheckCachingAssetBundle(string strBundleName)
	{
		bool bResult = false;
		// Without a manifest there is no hash to check, so the result is false.
		if (GetClass().m_AssetBundleManifest != null)
		{
			Hash128 hashValue = GetClass().m_AssetBundleManifest.GetAssetBundleHash(strBundleName);
			string strUrl = m_strBaseUrl + strBundleName;
			bResult = Caching.IsVersionCached(strUrl, hashValue);
		}

		return	bResult;
	}

	/// <summary>
	/// Returns 1 for a cached bundle, the downloaded fraction for one in progress, and 0 otherwise;
	/// for example, 250000 bytes received of a listed 1000000 gives 0.25. The size lookup throws if
	/// the trimmed key is missing or not a whole number.
	/// </summary>
	public float GetDownLoadProgressValue(string strBundleName)
	{
		float		fResult = 0;

		if(CheckCachingAssetBundle(strBundleName))
		{
			fResult = 1.0f;
		}
		else
		if(m_dicAssetBundleDownloading.ContainsKey(strBundleName))
		{
			string	strAllSize =  m_dicAssetBundleFileSizeInfo[strBundleName.Replace(".unity3d","")];
			long	lAllSize   =  long.Parse(strAllSize);

			fResult = (float)( (double)m_dicAssetBundleDownloading[strBundleName].m_unityWebRequest.downloadedBytes / (double)lAllSize );
		}
		return fResult;
	}

	// ダウンロードするAssetBundleのサイズリストをダウンロード
	public IEnumerator DownloadForAssetBundleFileSizeInfo(string name)
	{
		string	strUrl = m_strBaseUrl + name;

		UnityWebRequest requestDownload = UnityWebRequest.Get( strUrl );

		// リクエストが終了するまで待機
		yield return requestDownload;

		requestDownload.Send ();

		// ダウンロード完了まで待機
		while ( !requestDownload.isDone )
		{
			yield return null;
		}

		// エラーハンドラ
		if ( requestDownload.error == null )
		{
			// The response body is parsed as JSON into the size table, replacing the previous
			// table.
			string a = ((DownloadHandlerBuffer)requestDownload.downloadHandler).text;
			m_dicAssetBundleFileSizeInfo = JsonEx.Read(a);
		}
		else
		{
			// エラー回数上限かどうか
			m_nRetryCount++;
			if ( m_nRetryCount <= 3 )
			{
				// Failures here and in LoadAssetBundle count toward the same limit of three.
				yield return StartCoroutine(DownloadForAssetBundleFileSizeInfo(name));
			}
			else
			{		
				GameExtern.OkBox(Extern.GetMsg("ASSET_DOWNLOAD_FAIL"),GoTitleScene);
			}
		}

		m_nRetryCount = 0;
	}

	/// <summary>
	/// Clears the retry count so downloads started afterwards get a full set of retries.
	/// </summary>
	public void GoTitleScene()
	{
		m_nRetryCount = 0;
		Extern.GoTitleScene();
	}

}
