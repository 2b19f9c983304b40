/*
 * Wraps the Kochava tracker as a singleton that survives scene loads. Init picks the app GUID and
 * log level from the compile mode and then starts the tracker, and the Send methods forward events
 * to it. SendEvent adds the user's currencies, FacebookSDKManager login state and worn costume IDs
 * to the caller's dictionary, then serializes it to JSON. SendRetention sends its dictionary
 * unchanged, and SendPurchase sends a typed purchase event. The Get...Name helpers build short
 * labels from game enums and IDs, using mode prefixes or a modulo-3 grouping.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using JsonFx.Json;

public class KochavaManager : MonoBehaviour
{
    /// <summary>
    /// Cached singleton. Unity's overloaded null check treats a destroyed component as missing, so
    /// the getter rebuilds it.
    /// </summary>
    static KochavaManager _Instance = null;
    
    public int UseCoin   = 0;
    public int UseTiara  = 0;
    public string UseVitamin = string.Empty;
    
    /// <summary>
    /// Lazy accessor: it reuses an active KochavaManager already in the scene, or else creates a
    /// dedicated GameObject that survives scene loads, so all callers share one component.
    /// </summary>
    public static KochavaManager Instance
    {
        get
        {
            if (!_Instance)
            {
                // 먼저 인스턴스가 생성되어 있는지 확인해 본다.
                _Instance = FindObjectOfType(typeof(KochavaManager)) as KochavaManager;
                if (!_Instance)
                {
                    // 만약 인스턴스가 아직 없으면 GameObject를 생성하여 
                    // 컴포넌트로 붙인다.
                    GameObject newObj = new GameObject("KochavaManager");
                    _Instance = newObj.AddComponent(typeof(KochavaManager)) as KochavaManager;
                    DontDestroyOnLoad(newObj);
                }
            }
            return _Instance;
        }
    }
    
    /// <summary>
    /// Call this before any Send method. The GUID and log level go into Tracker.Config first
    /// because Initialize starts the tracker with whatever configuration is set at that moment.
    /// </summary>
    public void Init(){
        
        // Only the Obnenix GUID is used here; the global one is never chosen in this path.
        string keyGUID = GetAppGUIDWithObnenix();
        
        // Both branches set the same key; only the log level differs, with no logging in product
        // builds and info level otherwise.
        if(Network.Instance.GetCompile() == COMPILE.PRODUCT){
            Kochava.Tracker.Config.SetAppGuid(keyGUID);
            Kochava.Tracker.Config.SetLogLevel(Kochava.DebugLogLevel.none);
           
        } else {
            Kochava.Tracker.Config.SetAppGuid(keyGUID);
            Kochava.Tracker.Config.SetLogLevel(Kochava.DebugLogLevel.info);

        }

        Kochava.Tracker.Initialize();
    }

    /// <summary>
    /// Returns the production constant when the build is COMPILE.PRODUCT and the test constant for
    /// every other compile mode.
    /// </summary>
    private string GetAppGUIDWithGlobal(){
        string keyGUID = string.Empty;

        if(Network.Instance.GetCompile() == COMPILE.PRODUCT){
            
            keyGUID = "YOUR_KOCHAVA_GLOBAL_APP_GUID";
            //real id.
            
        }else{
            //test id.
            keyGUID = "YOUR_KOCHAVA_GLOBAL_TEST_APP_GUID";
        }
        
        return keyGUID;
    }
    
    /// <summary>
    /// Makes the same production/test choice as GetAppGUIDWithGlobal, using the Obnenix constants;
    /// Init relies on this method.
    /// </summary>
    private string GetAppGUIDWithObnenix(){
        string keyGUID = string.Empty;

        if(Network.Instance.GetCompile() == COMPILE.PRODUCT){
            
            keyGUID = "YOUR_KOCHAVA_OBNENIX_APP_GUID";
            //real id.
            
        }else{
            //test id.
            keyGUID = "YOUR_KOCHAVA_OBNENIX_TEST_APP_GUID";
        }
        
        return keyGUID;
    }
    
    /// <summary>
    /// Adds the shared context fields to the caller's dictionary itself, so the dictionary is
    /// changed after the call.
    /// </summary>
    public void SendEvent(string EventName, Dictionary<string, object> dicLog)
    {
        // Dictionary.Add throws if the caller already supplied any of these keys, for example
        // Coin. The empty catch then drops the whole event, and the keys added so far stay in the
        // dictionary. A null singleton or a missing worn costume part ends the same way.
        try{        
            dicLog.Add("LOGTM", Extern.GetCurTime());
            dicLog.Add("GAMEID", ModelManager.Instance.GetUserData().UserID);
            // Login state and friend count are read from the Facebook manager, not from
            // ObnenixSDKManager.
            dicLog.Add("FB", FacebookSDKManager.Instance.Login);
            dicLog.Add("Freind_CNT", FacebookSDKManager.Instance.myFriendDic.Count);
            
            dicLog.Add("Coin", ModelManager.Instance.GetUserData().Coin);
            dicLog.Add("Gem", ModelManager.Instance.GetUserData().Gem);
            dicLog.Add("Ticket", ModelManager.Instance.GetUserData().Ticket);
            dicLog.Add("Vitamin", ModelManager.Instance.GetUserData().Energy);            
            dicLog.Add("Tiara", ModelManager.Instance.GetUserData().Tiara);
            
            
            
            // Costume IDs come from the item currently worn in each part. DRESS is reported under
            // the key Body and DOLL under Shoulder.
            dicLog.Add("Hair",  ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.HAIR).ID);
            dicLog.Add("Eye",   ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.EYE).ID);
            dicLog.Add("Body",  ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DRESS).ID);
            dicLog.Add("Shoulder", ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DOLL).ID);
            
            // JsonFx turns the whole dictionary into one JSON string, which the tracker sends as
            // the event payload.
            string dicLogString = JsonWriter.Serialize(dicLog);
            
            Kochava.Tracker.SendEvent(EventName, dicLogString);
            
        }catch{
            
        }
        
    }

    /// <summary>
    /// Sends the caller's dictionary unchanged, without SendEvent's context fields and without a
    /// try/catch, so serialization or tracker exceptions reach the caller.
    /// </summary>
    public void SendRetention(string EventName, Dictionary<string, object> dicLog){
        
        string dicLogString = JsonWriter.Serialize(dicLog);
        
        Kochava.Tracker.SendEvent(EventName, dicLogString);

    }
    
    /// <summary>
    /// Reports a purchase with PID as the order ID. The currency is fixed to KRW, so Price is
    /// reported as an amount in won.
    /// </summary>
    public void SendPurchase(string PID, string ProductName, double Price){
        Kochava.Tracker.SendEvent(
            new Kochava.Event(Kochava.EventType.Purchase)
            {
                orderId = PID,
                name = ProductName,
                price = Price,
                currency = "KRW"
            }
        );
    }
    
    /// <summary>
    /// Maps an area to its content label and then adds a mode prefix, where master mode takes
    /// precedence over ranking. Example: A_0003 gives CHEF,STEAK in ranking mode and M_STEAK in
    /// master mode. An area without a case leaves the name empty, so master mode would return just
    /// M_.
    /// </summary>
    public string GetContentName(AreaItems CurAreaItem){
        string name = string.Empty;
        
        switch(CurAreaItem){
        case AreaItems.A_0003  :
            name = "STEAK";
            break;
        case AreaItems.A_0004  :
            name = "SUSHI";
            break;
        case AreaItems.A_0001  :
            name = "COFFEE";
            break;
        case AreaItems.A_0002  :
            name = "PASTA";
            break;
        case AreaItems.A_0005  :
            name = "DONUT";
            break;
        case AreaItems.A_0006  :
            name = "CHINESE";
            break;
        case AreaItems.A_0007  :
            name = "INDIAN";
            break;
        case AreaItems.A_0008  :
            name = "TACO";
            break;
        case AreaItems.A_0009  :
            name = "RAMEN";
            break;
        case AreaItems.A_0010  :
            name = "KOREAN";
            break;
        case AreaItems.A_0011  :
            name = "ICECREAM";
            break;
        case AreaItems.A_0012  :
            name = "HAMBURGER";
            break;
        case AreaItems.A_0013  :
            name = "SPANISH";
            break;
        case AreaItems.A_0014  :
            name = "SEAFOOD";
            break;
        case AreaItems.A_0015  :
            name = "VIETNAM";
            break;
        case AreaItems.A_0016  :
            name = "BAKERY";
            break;
        case AreaItems.A_0017  :
            name = "PIZZA";
            break;
        case AreaItems.A_0018  :
            name = "PANCAKE";
            break;
        }
         
         if(GameExtern.Instance.IsMasterMode) {
            name = "M_" + name;
        } else if(GameExtern.Instance.m_GameMode == GameMode.RANKING) {
            name = "CHEF," + name;
        }
        
        return name;
    } 
    
    /// <summary>
    /// Groups icons by Icon % 3; for example, Icon 7 gives 1 and so F_T . A negative Icon gives a
    /// negative remainder in C#, which matches no case and returns an empty string. Each label
    /// keeps its trailing space.
    /// </summary>
    public string GetSpecialStoreItemName(int Icon){
        string name = string.Empty;
        switch(Icon % 3){
            case 1 :
                name = "F_T ";          //full topping : mini happiness potion
                break;
            case 2 :
                name = "F_A ";          //full album : mini magic item
                break;
            case 0 :
                name = "F_H ";          //full happiness : med happiness potion
                break;
        }
        
        return name;
    }
    
    /// <summary>
    /// Uses the same modulo-3 grouping as GetSpecialStoreItemName with one-letter labels: ID 5
    /// gives 2 and A , and ID 6 gives 0 and H . Negative IDs return an empty string.
    /// </summary>
    public string GetStartItemName(int ID){
        string name = string.Empty;
        switch(ID % 3){
            case 1 :
                name = "T ";
                break;
            case 2 :
                name = "A ";
                break;
            case 0 :
                name = "H ";
                break;
        }
        
        return name;
    }
}
