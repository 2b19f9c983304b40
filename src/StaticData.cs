/*
 * Brings local data files up to date with a CDN manifest before calling back.
 * LoadStaticFileFromCdn fetches game.txt, a Base64 BSON manifest. CheckHash then compares each
 * listed file's SHA1 with the local copy and queues missing or changed files. LoadDataFile
 * downloads that list one file at a time, using m_Cnt as the cursor. CompleteLoadFile removes the
 * indicators and invokes the stored callback. Network failures are retried up to three attempts in
 * total.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Kernys.Bson;

public class StaticData : MonoBehaviour {

  /// <summary>
  /// Called once loading finishes, including when the manifest could not be fetched.
  /// </summary>
  StaticDataFunc m_Func;
	/// <summary>
	/// Index of the file now downloading; it only grows, so each list is downloaded once.
	/// </summary>
	int m_Cnt;
  WWW m_LoadWWW;
  /// <summary>
  /// Shared by the manifest and file retries; it is reset when the manifest is processed and after
  /// each saved file.
  /// </summary>
  int m_ErrorCnt;
  Loading m_Loading;
	List<BSONObject> m_DownloadList = new List<BSONObject>();

  void Start()
  {
    // Shows Network's request indicator at once; CompleteLoadFile removes it.
    Network.Instance.Loading();
  }

	void Update()
	{
		// m_Loading exists only after CreateLoading, which starts LoadDataFile in the same call,
		// so m_LoadWWW is already set. For example, the first of four files shows "1/4".
		if(m_Loading)
		{
			m_Loading.UpdateState(string.Format("{0}/{1}", m_Cnt+1, m_DownloadList.Count), m_LoadWWW.progress);
		}
	}

	void CheckHash(BSONObject download_bson)
	{
    // The retry counter restarts for the file downloads.
    m_ErrorCnt = 0;
    CheckStageDatas(download_bson);
		foreach(string name in download_bson.Keys)
		{
			if(!IsPlainFileName(download_bson[name]["id"].stringValue))
			{
				continue;
			}
			// ".txt" is stripped and then re-added, so the local name ends in ".txt" whether or
			// not the manifest id has it.
			string filename = download_bson[name]["id"].stringValue.Replace(".txt", string.Empty);
			string filepath = Extern.GetBsonDataFilePath(filename+".txt");
			Extern.m_DownLoadFileName.Add(filename);
			string data = string.Empty;
			
			//언어는 현재 언어에 대해서만 다운로드 받는다.
			if(filename.Contains("Language"))
			{
				string backLang = Config.Instance.LANGUAGE.ToString().ToLower();
				// Only English and the current language are kept. For example, with the setting
				// "korean", a file named "Language_japanese" is deleted locally and skipped.
				if(!filename.Contains("english") && !filename.Contains(backLang))
				{
					Extern.DeleteFile(filepath);
					continue;
				}
			}

			if(!Extern.GetFileExists(filepath))
			{
				//파일이 없으면 리스트에 넣는다.			
				m_DownloadList.Add(download_bson[name] as BSONObject);	
			}
			else
			{
				//파일을 읽어서 해쉬를 비교한다.
				//다르면 리스트에 넣는다.
				data = Extern.LoadFile(filepath);

				byte[] data2;
				try
				{
					// Local files are kept as Base64 text; content that cannot be decoded is
					// downloaded again.
					data2 = System.Convert.FromBase64String (data);
				}
				catch(FormatException)
				{//읽을 수 없으면 다시 받는다.
					m_DownloadList.Add(download_bson[name] as BSONObject);
					continue;
				}
				System.Security.Cryptography.SHA1 sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider ();
				byte[] hash = sha1.ComputeHash (data2);

				System.Text.StringBuilder sb = new System.Text.StringBuilder ();
				for (int i = 0; i < hash.Length; i++) {
					// Builds lowercase hex, for example bytes 0x0A 0xFF give "0aff". The manifest
					// hash must match exactly, case included.
					sb.Append (hash [i].ToString ("x2"));
				}

				string sb1 = sb.ToString ();

				if(!download_bson[name]["hash"].stringValue.Equals(sb1))
				{//받을 리스트에 넣어준다.
					m_DownloadList.Add(download_bson[name] as BSONObject);		
				}
			}
		}

		if(m_DownloadList.Count > 0)
		{		//다운로드 시작 
			DownloadStaticData ();
		}
		else
		{		//완료
			// When every file is current, the callback runs with no download.
			CompleteLoadFile ();
		}		
	}

	/// <summary>
	/// Accepts only a single file name, so a manifest id cannot point outside the data folder.
	/// "Item.txt" passes, while "../Item.txt", "a/b.txt", "." and empty names are rejected.
	/// </summary>
	private static bool IsPlainFileName(string name)
	{
		if(string.IsNullOrEmpty(name) || name == "." || name == "..")
		{
			return false;
		}
		if(name.IndexOf('/') >= 0 || name.IndexOf('\\') >= 0)
		{
			return false;
		}
		return name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
	}

	void DownloadStaticData()
	{
    CreateLoading();
		StartCoroutine ("LoadDataFile");
	}
  void ExitApp()
  {
    Extern.GoTitleScene();
  }

  public void LoadStaticFileFromCdn(StaticDataFunc func)
  {
    m_Func = func;

    StartCoroutine("StaticDataInfo");
  }

  /// <summary>
  /// Fetches game.txt from the CDN base. A failure restarts this coroutine; on the third failed
  /// attempt loading completes with the local files as they are.
  /// </summary>
  IEnumerator StaticDataInfo()
  {
    string url = GetUrl() + "game.txt";

    WWW www = new WWW(url);

    do 
    {           
        yield return null;    // wait until next frame    
    } while(!www.isDone); // repeat until the request is done
      

    if(string.IsNullOrEmpty(www.error))
    {
      BSONObject bson = SimpleBSON.Load(Convert.FromBase64String(www.text));

      CheckHash(bson);
    }
    else
    {
      if(++m_ErrorCnt < 3)
      {
        StartCoroutine("StaticDataInfo");
      }
      else
      {       
        m_ErrorCnt = 0;
        CompleteLoadFile();
      }
    }
      
    www.Dispose ();
  }
  string GetUrl()
  {
    string url = Network.Instance.GetStaticUrl();

    return url;
  }
  /// <summary>
  /// For every AreaItems value except None, deletes the local "MySource_&lt;area&gt;.txt" when the
  /// manifest has no key named after that area.
  /// </summary>
  void CheckStageDatas(BSONObject name)
  {
    string stagefilename = string.Empty;
    string stagefilepath = string.Empty;

    AreaItems area;
    foreach(object obj in Enum.GetValues(typeof(AreaItems)))
    {
      area = (AreaItems)obj;
      if(area == AreaItems.None)
        continue;

      stagefilename = area.ToString();
      stagefilepath = "MySource_" + area + ".txt";

      if(!name.ContainsKey(stagefilename))
      {
        Extern.DeleteFile(Extern.GetFilePath(stagefilepath));
      }
    }
  }

  IEnumerator LoadDataFile()
  {
    // Drops the first character of the source path before appending it to the base, so "/a.txt"
    // becomes base + "a.txt".
    string url = GetUrl() + m_DownloadList[m_Cnt]["source"].stringValue.Substring(1);

    m_LoadWWW = new WWW(url);

    do 
    {           
        yield return null;    // wait until next frame    
    } while(!m_LoadWWW.isDone); // repeat until the request is done

    if(string.IsNullOrEmpty(m_LoadWWW.error))
    {
      // Saves the downloaded text unchanged under the manifest id; CheckHash later Base64-decodes
      // that text to verify it.
      SaveDownLoadFile(m_DownloadList[m_Cnt]["id"].stringValue , m_LoadWWW.text);
      m_ErrorCnt = 0;     
      if(++m_Cnt < m_DownloadList.Count)
      {//다시받는다.
        StartCoroutine("LoadDataFile");    
      }
      else
      {//저장하고 끝냄
        CompleteLoadFile();       
      }
    }
    else
    {
      // A file that fails three times in a row is not skipped; a message box sends the player back
      // to the title scene.
      if(++m_ErrorCnt < 3)
      {
        StartCoroutine("LoadDataFile");
      }
      else
      {       
        m_ErrorCnt = 0;
        GameExtern.OkBox ( Extern.GetMsg ("UNSTABLE_NETWORK"), ExitApp );
      }
    }
  }

  void SaveDownLoadFile(string path, string data)
  {
    string filepath = Extern.GetFilePath(path);
   
    Extern.SaveFile(filepath, data);
  }


  /// <summary>
  /// Removes both the request indicator and the progress UI before invoking the callback.
  /// </summary>
  void CompleteLoadFile()
  {
    Network.Instance.DeleteLoading();
    if(m_Loading)
    {
      m_Loading.Release();
    }
      
    if(m_Func!=null)
    {
      m_Func();
    }
  }
  void CreateLoading()
  {    
    // The progress UI is created from a Resources prefab, and Update drives its Loading component.
    GameObject loadingPrefab = Instantiate(Resources.Load ("Over100/UI/LoadingUI")) as GameObject;
    m_Loading = loadingPrefab.AddComponent<Loading>();
    m_Loading.Init("now loading", false);
  }
}
