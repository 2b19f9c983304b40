/*
 * Provides a GameLog singleton that persists across scenes, with an entry point that takes an
 * event name and a parameter dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameLog : MonoBehaviour
{
    private static GameLog _Instance = null;
    public static GameLog Instance {
        get {
            // Reuses any GameLog already in the scene. Otherwise it creates one on a new object
            // that is kept across scene loads.
            if (!_Instance) {
                // インスタンスを探す
                _Instance = FindObjectOfType(typeof(GameLog)) as GameLog;
                if (!_Instance) {
                    // なかったら生成
                    GameObject obj = new GameObject();
                    obj.name = "GameLog";
                    _Instance = obj.AddComponent(typeof(GameLog)) as GameLog;
                    // シーンが切り替わっても破棄しない
                    DontDestroyOnLoad(obj);
                }
            }
            return _Instance;
        }
    }

    public void LogEvent(string event_name, Dictionary<string, object> dic) {
    }
}
