using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using JsonFx.Json;
using UnityEngine.SceneManagement;

#if UNITY_ANDROID
using FirebaseMessaging = Firebase.Messaging.FirebaseMessaging;
#endif
 
public class Extern
{
	public static string		SAVE_KEY									= "YOUR_SAVE_KEY_16"; 
	public static string		SAVE_IV										= "YOUR_SAVE_IV_PLACEHOLDER_32CHARS"; 
	public static SimpleJSON.JSONNode m_Msg									= null;
	public static JsonParse 	m_JsonParse									= null;
	public static int			m_OldGrade									= 0;

	public static string		m_CountryCode								= "Unknown";
	
	public static List<string>	m_DownLoadFileName							= new List<string>();			// 다운로드 파일 이름

	public static SCENE			m_OldScene									= SCENE.NONE;
	public static SCENE			m_CurScene									= SCENE.NONE;

	private static TimeSpan 	m_GapTime;

	public static void DeleteDownLoadFile()
	{
		foreach (string name in m_DownLoadFileName)
		{
			string filePath = GetFilePath(name + ".txt");
			DeleteFile(filePath);
		}
	}

	public static void DeleteFileAll()
	{
		string filePath = GetFilePath("config.dat");
		DeleteFile (filePath);

		filePath = GetFilePath("gamenotice.dat");
		DeleteFile (filePath);

		filePath = GetFilePath("data-Common.dat");
		DeleteFile (filePath);

		foreach (AreaItems areaItems in Enum.GetValues(typeof(AreaItems)))
		{
			filePath 				= GetFilePath ("data-" + areaItems.ToString() + ".dat");
			DeleteFile (filePath);
		}
	}

	public static void DeleteAreaData()
	{
		string filePath = GetFilePath("gamenotice.dat");
		DeleteFile (filePath);
		
		filePath = GetFilePath("data-Common.dat");
		DeleteFile (filePath);
		
		foreach (AreaItems areaItems in Enum.GetValues(typeof(AreaItems)))
		{
			filePath 				= GetFilePath ("data-" + areaItems.ToString() + ".dat");
			DeleteFile (filePath);
		}
	}

	public static void InitVariable()
	{
		Config.Instance.Init ();

		InitMsg ();
	}

	public static void GoScene(SCENE scene, SCENE old_scene = SCENE.NONE)
	{
		PopupUIManager.Instance.Clear ();

		switch (scene) 
		{
			case SCENE.LOGO:
			{
				SceneManager.LoadScene ("Logo");
			}
			break;
			case SCENE.TITLE:
			{
				{
					if(GameExtern.Instance.m_Norma != null)
					{
						GameExtern.Instance.m_Norma.DeleteNorma ();
						GameExtern.Instance.m_Norma = null;
					}

					SceneManager.LoadScene("ObnenixTitle");
				}
			}
			break;
			case SCENE.FIRST_INTRO:
			{
				SceneManager.LoadScene ("FirstIntro");
			}
			break;
			case SCENE.SECOND_INTRO:
			{
				SceneManager.LoadScene ("SecondIntro");
			}
			break;
			case SCENE.FIRST_WORLD:
			{
				SceneManager.LoadScene ("FirstWorld");
			}
			break;
			case SCENE.SECOND_WORLD:
			{
				SceneManager.LoadScene ("SecondWorld");
			}
			break;
			case SCENE.CIRCLE_STAGE:
			{
				SceneManager.LoadScene ("CircleStage");
			}
			break;
			case SCENE.RESUME:
			{
				SceneManager.LoadScene ("Resume");
			}
			break;
			case SCENE.GAME:
			{
				switch (GameExtern.Instance.m_GameMode) 
				{
					case GameMode.NORMAL:
					{
						Config.Instance.SetNormalFocusStage(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage);
					}
					break;
					case GameMode.MASTER:
					{
						Config.Instance.SetMasterFocusStage(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage);
					}
					break;
				}

				SceneManager.LoadScene ("Game");
			}
			break;
			case SCENE.RANKING_LOBBY:
			{
				SceneManager.LoadScene ("RankingLobby");
			}
			break;
		}

		m_CurScene												= scene;
		m_OldScene												= old_scene;
	}

	public static void GoTitleScene()
	{
		GameExtern.Instance.ClearThemeStar ();

		string[] arrResult										= new string[] {"RankingEvent", "GameSetting", "JsonParse", "ModelManager", "LocalData", "VirtualServer", "ObnenixSDKManager", "MyAssetBundle", "TimeBonus"};

		for (int i = 0 ; i < arrResult.Length ; i ++)
		{
			GameObject kObj										= GameObject.Find(arrResult[i]);
			if (kObj != null)
			{
				GameObject.Destroy (kObj);
			}
		}

		GoScene (SCENE.TITLE);
	}

	public static void GoTitleSceneWithDeleteFile()
	{
		GameExtern.Instance.ClearThemeStar();
		
		string[] arrResult = new string[] { "RankingEvent", "GameSetting", "JsonParse", "ModelManager", "LocalData", "VirtualServer", "ObnenixSDKManager", "MyAssetBundle", "TimeBonus" };
		for (int i = 0; i < arrResult.Length; i++)
		{
			GameObject kObj = GameObject.Find(arrResult[i]);
			if (kObj != null)
			{
				GameObject.Destroy(kObj);
			}
		}
		DeleteFileAll();
		GoScene(SCENE.TITLE);
	}

	public static void GoTitleSceneWithMissmatchUserID()
	{
		string[] arrResult										= new string[] {"RankingEvent", "JsonParse", "ModelManager", "LocalData", "VirtualServer", "ObnenixSDKManager", "TimeBonus"};
		for (int i = 0 ; i < arrResult.Length ; i ++)
		{
			GameObject	kObj 									= GameObject.Find(arrResult[i]);
			GameObject.Destroy (kObj);
		}

		DeleteAreaData ();
		
		GoScene (SCENE.TITLE);
	}

	static void InitMsg()
	{
		TextAsset		tAsset 				= Resources.Load ("Data/msg") as TextAsset;
		m_Msg								= SimpleJSON.JSON.Parse (tAsset.ToString());
	}

	public static string GetMsg(string key)
	{
		return JsonParse.Instance.GetMessage (key);
	}

	public static string GetMsg(string key, int idx)
	{
		return JsonParse.Instance.GetMessage (key, idx);
	}

	public static string GetMsgFromLocal(string key)
	{
		return (m_Msg [key] [GetLanguage ()]);
	}

	public static string GetLanguage()
	{
		string		language							= string.Empty;

		switch (Config.Instance.LANGUAGE) 
		{
			case SystemLanguageEx.Korean:				language						= "ko";		break;
			default: 									language						= "en";		break;
		}

		return language;
	}

	public static MARKET GetMarket()
	{
		MARKET		market								= MARKET.NONE;

		market											= MARKET.ANDROID;

		return market;
	}

	public static bool GetFileExists(string filePath)
	{
		return System.IO.File.Exists (filePath);
	}

	public static void DeleteFile(string filePath)
	{
		if (GetFileExists (filePath))
		{
			System.IO.File.Delete (filePath);
		}
	}

	public static string GetFilePath(string filename)
	{
		string filePath											= null;

		if( Application.platform == RuntimePlatform.Android   || 
			Application.platform == RuntimePlatform.IPhonePlayer)
		{													
			filePath 											= Application.persistentDataPath + "/" + filename;
		}
		else if (Application.platform == RuntimePlatform.WebGLPlayer ) 
		{
			filePath 											= filename;
		}
		else                       
		{
			filePath 											= Application.dataPath + "/Resources/" + filename;
		}

		return filePath;
	}

	public static string GetAssetFilePath()
	{
		return Network.Instance.GetAssetUrl ();
	}

	public static string GetBsonDataFilePath(string filename)
	{
		string filePath											= null;
		
		if( Application.platform == RuntimePlatform.Android   || 
			Application.platform == RuntimePlatform.IPhonePlayer)
		{													
			filePath 											= Application.persistentDataPath + "/" + filename;
		}
		else if (Application.platform == RuntimePlatform.WebGLPlayer ) 
		{
			filePath											= filename;
		}
		else								
		{
			filePath 											= Application.dataPath + "/Resources/" + filename;
		}
		
		return filePath;
	}

	public static string LoadFile(string filePath)
	{
		string data												= string.Empty;

		data													= System.IO.File.ReadAllText (filePath);

		return data;
	}

	public static void SaveFile(string filePath, string data)
	{
		System.IO.File.WriteAllText (filePath, data);
	}

	public static string GetByTheThousands(int Number)
	{
		return string.Format ("{0:#,0}", Number);
	}

	public static void UIRootChange_WebGl ()
	{

	}

	public static void SetServerTime(string time)
	{
		DateTime local 											= DateTime.UtcNow;
		DateTime server 										= DateTime.Parse(time);

		m_GapTime                                               = server - local;
	}

	public static DateTime GetCurTime()
	{
		TimeSpan local											= new TimeSpan(DateTime.UtcNow.Ticks);

		DateTime now											= new DateTime ();
		now														= now.AddSeconds(Math.Floor((double)local.TotalSeconds));

		return now.AddSeconds((int)m_GapTime.TotalSeconds);
	}

	public static int GetRemainderTimeFromSecond(DateTime time)
	{
		if (time.Ticks <= 0)
		{
			return -1;
		}

		return (int) (time - GetCurTime ()).TotalSeconds;
	}

	public static string GetRemainderTimeFromString(DateTime time, bool show_second = false)
	{
		if (time.Ticks <= 0)
		{
			return "0";
		}

		return GetStringTime ((int) (time - GetCurTime ()).TotalSeconds, show_second);
	}

	public static string GetStringTime(int sec, bool show_second = false)
	{
		string		time 										= "0";
		int			day											= 0;

		if (sec > 0) {
			int			seconds 								= sec % 60;
			int			minutes 								= sec / 60;
			int			hour 									= minutes / 60;
			day							 						= hour / 24;

			if (day > 0)
			{
				time												= String.Format ("{0:00}:{1:00}", day, hour % 24);
			}
			else
			{
				if (show_second) {
					if (hour > 0)
						time											= String.Format ("{0:00}:{1:00}:{2:00}", hour, minutes % 60, seconds);
					else
						time											= String.Format ("{0:00}:{1:00}", minutes % 60, seconds);
				}
				else
				{
					if (hour > 0)
						time											= String.Format ("{0:00}:{1:00}", hour, minutes % 60);
					else
						time											= String.Format ("{0:00}:{1:00}", minutes % 60, seconds);
				}
			}
		} 

		return time;
	}

	public static void InitPushNotification()
	{
		string local_language												= string.Empty;

		if (Network.Instance.GetActivity () != null) 
		{
			local_language													= Network.Instance.GetActivity ().CallStatic<string> ("SetPushNotification", Config.Instance.LANGUAGE.ToString ());

			GameSetting.Instance.SetToken(local_language);
		}
	}

	public static void LocalPush(int sec, LOCAL_PUSH type)
	{
	}

	public static string EscapeUnicode(string str)
	{
		string				patiern											= @"\uD83E[\uDC00-\uDFFF]|" +
																				@"\uD83C[\uDC00-\uDFFF]|" +
																				@"\uD83D[\uDC00-\uDFFF]|" +
																				@"[\u2600-\u27BF]|" +
																				@"[\u2B00-\u2BFF]|" +
																				@"[\u2190-\u21FF]|" +
																				@"[\uFE0E-\uFE0F]|" +
																				@"[\u27BF]";

		string changeStr																= "□";
		
		Regex r 															= new Regex(patiern);
		string cchangestr 													= r.Replace(str, changeStr);

		return cchangestr;

	}


	public static void ShuffleList<T>(List<T> list) 
	{ 
		for (int i = 0; i < list.Count; i++) 
		{ 
			int random1 = UnityEngine.Random.Range(0, list.Count); 
			int random2 = UnityEngine.Random.Range(0, list.Count); 
			var temp = list[random1]; 
			list[random1] = list[random2]; 
			list[random2] = temp; 
		} 
	}
}

// Sent to the server as "market".
public enum MARKET
{
	NONE,
	ANDROID
}

public enum LOCAL_PUSH
{
}
