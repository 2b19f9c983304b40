/*
 * Loads the game's static data tables from base64-encoded BSON text files into in-memory
 * dictionaries and answers lookups on them. InitJsonParse starts a coroutine that runs sixteen
 * loaders in a fixed order, one per coroutine run, reports progress to the title manager and
 * signals completion after the last. Later steps read state filled by earlier ones: the text table
 * and messages from the language step feed the item, shop, quest and scenario loaders. Stage files
 * are not read at startup: LoadStages creates empty per-area tables, and the stage getters read an
 * area's file, or an asset-bundle JSON copy, the first time they need it. An empty or unreadable
 * file calls LoadFail, which shows a dialog whose button quits the application.
 */
using UnityEngine;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Kernys.Bson;
using JsonFx.Json;
using Facebook.Unity;
using SimpleJSON;

/// <summary>
/// json파일을 읽어 게임 내에서 사용 가능한 객체로 변환 시키는 class.
/// </summary>
public class JsonParse : MonoBehaviour
{
    /// <summary>
    /// Instance reassigns this on every access from a scene search, so its stored value is whatever
    /// the most recent lookup found or created.
    /// </summary>
    private static JsonParse _instance = null;
    public string m_TubeUrl;
    public string m_YoukuUrl;
    private List<AreaStruct> m_LoadAreas;
    private int m_LoadAreaCnt;
    /// <summary>
    /// Step index for LoadStaticFile, from 0 to 15; it starts at the default 0 and is advanced
    /// after each step succeeds, so it also drives the progress percentage.
    /// </summary>
    private int m_FileCnt;

    private float t;
    /// <summary>
    /// Starts true and is set to false only by LoadFail, so IsDone reports false once any loader
    /// has found an empty or unreadable file.
    /// </summary>
    private bool m_IsDone = true;
    #region 정적 파일에 포함하는 데이터들.
    private Dictionary<string, ItemStruct> _m_item = new Dictionary<string, ItemStruct>();
    /// <summary>
    /// Item rows keyed by the top-level key of the item index file; the enum-based GetItemInfo
    /// overloads look rows up by the enum member's name, so those keys must match member names.
    /// </summary>
    private Dictionary<string, ItemStruct> m_item
    {
        get { return _m_item; }
        set { _m_item = value; }
    }

    // {text, {Key, {name, description1, description2}}}
    private Dictionary<string, Dictionary<string, string>> m_text = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// Areas keyed by the id field inside each area entry rather than by the enum member that
    /// located the entry; LoadStages and LoadPictureBook iterate these keys.
    /// </summary>
    private Dictionary<AreaItems, AreaStruct> m_area = new Dictionary<AreaItems, AreaStruct>();
    /// <summary>
    /// Holds an entry for every GuestItems member except None: one built from the guest file when
    /// the member has an entry there, a default one otherwise.
    /// </summary>
    private Dictionary<GuestItems, GuestStruct> m_guest = new Dictionary<GuestItems, GuestStruct>();
    /// <summary>
    /// The six upgrade tables share one shape: item name, then upgrade level, then row.
    /// InitDictionary picks the table from the function id, and the matching GetUpgrade method
    /// returns null for a missing name or level.
    /// </summary>
    private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Operation = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
    private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Slot = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
    private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Price = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
    private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Playtime = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
    private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Waittime = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
    private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Bonus = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
    /// <summary>
    /// Product rows keyed by product; the same ProductStruct objects also appear in the per-bowl
    /// lists of m_makebowlimage.
    /// </summary>
    private Dictionary<ProductItems, ProductStruct> m_bowlimage = new Dictionary<ProductItems, ProductStruct>();
    /// <summary>
    /// Holds a list for every BowlItems member, created before products are read, so a bowl with no
    /// products maps to an empty list rather than a missing key.
    /// </summary>
    private Dictionary<BowlItems, List<ProductStruct>> m_makebowlimage = new Dictionary<BowlItems, List<ProductStruct>>();

    // 종류별 굿즈
    private Dictionary<GoodsItems, GoodsStruct> m_goods = new Dictionary<GoodsItems, GoodsStruct>();
    // 그릇별 굿즈
    private Dictionary<BowlItems, List<GoodsStruct>> m_makegoods = new Dictionary<BowlItems, List<GoodsStruct>>();
    /// <summary>
    /// Per machine, one MachineTable for each key in that machine's section of the table file, in
    /// key order.
    /// </summary>
    private Dictionary<MachineItems, List<MachineTable>> m_machinetable = new Dictionary<MachineItems, List<MachineTable>>();

    /// <summary>
    /// Areas whose stage file has been read; the lazy stage getters call LoadStageLevel only for
    /// areas not yet listed.
    /// </summary>
    private List<AreaItems> m_LoadedStageLevel = new List<AreaItems>();

    /// <summary>
    /// Area to stage number to stage settings. LoadStages creates the empty per-area dictionaries,
    /// and LoadStage then indexes them directly, so it needs LoadStages to have run first.
    /// </summary>
    private Dictionary<AreaItems, Dictionary<int, StageStruct>> m_stages = new Dictionary<AreaItems, Dictionary<int, StageStruct>>();
    private Dictionary<AreaItems, Dictionary<int, StageStruct>> m_masters = new Dictionary<AreaItems, Dictionary<int, StageStruct>>();
    /// <summary>
    /// Per area and stage number, the orders of that stage in file order. A stage whose entry has
    /// no orders object gets no list here and no StageStruct either.
    /// </summary>
    private Dictionary<AreaItems, Dictionary<int, List<OrderStruct>>> m_orders = new Dictionary<AreaItems, Dictionary<int, List<OrderStruct>>>();
    private Dictionary<AreaItems, Dictionary<int, List<OrderStruct>>> m_masterorders = new Dictionary<AreaItems, Dictionary<int, List<OrderStruct>>>();
    /// <summary>
    /// Naming rules from the image section of the machine table; GetItemInfo for a machine passes
    /// null when a machine has no rule.
    /// </summary>
    private Dictionary<MachineItems, NamingRule> m_naming = new Dictionary<MachineItems, NamingRule>();
    /// <summary>
    /// Per area, in-game items keyed by their number in the item shop file; the area with value 0
    /// goes to m_rankingitem instead.
    /// </summary>
    private Dictionary<AreaItems, Dictionary<int, InGameItemsStruct>> m_ingames = new Dictionary<AreaItems, Dictionary<int, InGameItemsStruct>>();
    /// <summary>
    /// Keyed by the integer day keys of the daily bonus file; GetBonus assumes these run from 1 to
    /// the entry count.
    /// </summary>
    private Dictionary<int, DailyBonusStruct> m_dailyBonus = new Dictionary<int, DailyBonusStruct>();
    /// <summary>
    /// Per area, picture book entries sorted by their Open value in ascending order.
    /// </summary>
    private Dictionary<AreaItems, List<PictureBook>> m_picturebook = new Dictionary<AreaItems, List<PictureBook>>();
    /// <summary>
    /// Tutorial steps per goods type, in ascending numeric order of their step keys.
    /// </summary>
    private Dictionary<GoodsItems, List<TutorialStruct>> m_tutorial = new Dictionary<GoodsItems, List<TutorialStruct>>();
    /// <summary>
    /// UI tutorial steps per id string, in ascending numeric order of their step keys.
    /// </summary>
    private Dictionary<string, List<TutorialStruct>> m_ui_tutorial = new Dictionary<string, List<TutorialStruct>>();
    /// <summary>
    /// Local mail by id; the same objects are grouped in m_LocalMailHash by a hash of their send
    /// case, area and trigger.
    /// </summary>
    private Dictionary<LocalMailID, LocalMailStruct> m_LocalMail = new Dictionary<LocalMailID, LocalMailStruct>();
    /// <summary>
    /// Key is the SHA1 hash that Crypt.SHA1_HASH produces for the concatenated case, area and
    /// trigger names; FindLocalMail rebuilds the same string to look up a group.
    /// </summary>
    private Dictionary<string, List<LocalMailStruct>> m_LocalMailHash = new Dictionary<string, List<LocalMailStruct>>();
    /// <summary>
    /// Notice mails by id; GetNoticeMail filters these by their start and expire dates.
    /// </summary>
    private Dictionary<string, MailStruct> m_NoticeMail = new Dictionary<string, MailStruct>();
    /// <summary>
    /// Price per spin type, read from the value field of the three spin entries.
    /// </summary>
    private Dictionary<PowerBallItems, int> m_PowerBallV2Price = new Dictionary<PowerBallItems, int>();
    /// <summary>
    /// Reward currency and amount for each of the four match results.
    /// </summary>
    private Dictionary<PowerBallItems, KeyValuePair<MoneyTypes, int>> m_PowerBallV2Reward = new Dictionary<PowerBallItems, KeyValuePair<MoneyTypes, int>>();
    /// <summary>
    /// Message id to one or more texts; GetMessage picks a random one when an id has several.
    /// </summary>
    private Dictionary<string, List<string>> m_Message = new Dictionary<string, List<string>>();
    /// <summary>
    /// Each shop dictionary is keyed by the numeric entry key in the shop file; the index-based
    /// display getters look up key seq + 1, so a zero-based position maps onto keys that start at
    /// 1.
    /// </summary>
    private Dictionary<int, InappShopV2> m_GemShopV2 = new Dictionary<int, InappShopV2>();
    private Dictionary<int, InappShopV2> m_CoinShopV2 = new Dictionary<int, InappShopV2>();
    private Dictionary<int, InappShopV2> m_TiaraShopV2 = new Dictionary<int, InappShopV2>();
    private Dictionary<int, InappShopV2> m_SpcialShopV2 = new Dictionary<int, InappShopV2>();
    private Dictionary<int, InappShopV2> m_EventShopV2 = new Dictionary<int, InappShopV2>();
    /// <summary>
    /// Per area, starter package products keyed by their entry number; entries "3", "4" and "5" go
    /// to m_InGameItemShop instead.
    /// </summary>
    private Dictionary<AreaItems, Dictionary<int, InappShopV2>> m_StartPackage = new Dictionary<AreaItems, Dictionary<int, InappShopV2>>();
    private Dictionary<int, EnergyShop> m_EnergyShopV2 = new Dictionary<int, EnergyShop>();
    private Dictionary<int, ProductShop> m_ProductShopV2 = new Dictionary<int, ProductShop>();
    /// <summary>
    /// Keyed by the area each InGameItemShop reports about itself, which may differ from the
    /// starter section it was read from.
    /// </summary>
    private Dictionary<AreaItems, Dictionary<InGameItems, InGameItemShop>> m_InGameItemShop = new Dictionary<AreaItems, Dictionary<InGameItems, InGameItemShop>>();
    /// <summary>
    /// Integer settings read by LoadSetting; GetSettingValue indexes this directly, so it throws
    /// KeyNotFoundException before step 0 has run.
    /// </summary>
    private Dictionary<SettingType, int> m_Setting = new Dictionary<SettingType, int>();
    private List<SystemLanguageEx> m_SupportLanguages = new List<SystemLanguageEx>(); // 서버에서 지원하는 언어 리스트
    /// <summary>
    /// World event flags from the settings file; IsWorldEvent treats only the value 1 as on.
    /// </summary>
    private Dictionary<string, int> m_WorldEventDic = new Dictionary<string, int>();
    private List<AreaItems> m_CloseThemeList = new List<AreaItems>(); // 접수 중인 테마 리스트

    /// <summary>
    /// Per guest, the count field of its trigger entry; GuestQuestTriggerMaxCount returns 0 for a
    /// guest without a trigger entry.
    /// </summary>
    private Dictionary<GuestItems, int> m_QuestTriggerMaxCount = new Dictionary<GuestItems, int>();
    /// <summary>
    /// Per guest, the quests named by its quest1 to quest5 fields, in that field order.
    /// </summary>
    private Dictionary<GuestItems, List<GuestQuestItems>> m_QuestTrigger = new Dictionary<GuestItems, List<GuestQuestItems>>();
    /// <summary>
    /// Quest definitions for each GuestQuestItems member that has an entry in the quest section.
    /// </summary>
    private Dictionary<GuestQuestItems, GuestQuestStruct> m_QuestStruct = new Dictionary<GuestQuestItems, GuestQuestStruct>();
    /// <summary>
    /// Exactly five keys, "scene1" to "scene5", each holding the scenes of that section in file key
    /// order.
    /// </summary>
    private Dictionary<string, List<IntroScene>> m_IntroScene = new Dictionary<string, List<IntroScene>>();

    /// <summary>
    /// Per area, the stage numbers listed for that area in the settings file's share list;
    /// IsShowFacebookShare checks membership here.
    /// </summary>
    private Dictionary<AreaItems, List<int>> m_ShowFaceBookShareStage = new Dictionary<AreaItems, List<int>>();

    // 특별한 손님 이동 일시 정지
    private Dictionary<AreaItems, List<string>> m_SpecialGuest = new Dictionary<AreaItems, List<string>>();

    /// <summary>
    /// Outer key is the integer value of a Platforms member, inner key an area; both tables hold a
    /// factor for every area except NONE, rounded to two decimals, or 1.0 when the platform is
    /// absent from the file.
    /// </summary>
    private Dictionary<int, Dictionary<AreaItems, double>> m_PlatformPlayTimeCorrection = new Dictionary<int, Dictionary<AreaItems, double>>();
    private Dictionary<int, Dictionary<AreaItems, double>> m_PlatformWaitTimeCorrection = new Dictionary<int, Dictionary<AreaItems, double>>();

    // Costume 2.0
    Dictionary<CostumeParts, Dictionary<string, CostumeStructV2>> m_CostumeV2 = new Dictionary<CostumeParts, Dictionary<string, CostumeStructV2>>();
    /// <summary>
    /// Display rows per part keyed by the numeric key in the display file; the face section is
    /// stored under the EYE part.
    /// </summary>
    Dictionary<CostumeParts, Dictionary<int, CostumeDisplayV2>> m_CostumeDisplayV2 = new Dictionary<CostumeParts, Dictionary<int, CostumeDisplayV2>>();
    Dictionary<string, CostumeDisplayV2> m_CostumeDisplayID = new Dictionary<string, CostumeDisplayV2>();    // 상품 ID로 코스튬 찾기

    /// <summary>
    /// Episodes for every EpisodeTypes member except NONE, built with the message table.
    /// </summary>
    Dictionary<EpisodeTypes, EpisodeStruct> m_EpisodeStruct = new Dictionary<EpisodeTypes, EpisodeStruct>();
    /// <summary>
    /// Stories for every StoryTypes member except NONE and ST_0000.
    /// </summary>
    Dictionary<StoryTypes, StoryStruct> m_StoryStruct = new Dictionary<StoryTypes, StoryStruct>();
    /// <summary>
    /// Per story, script entries keyed by the integer form of their key in the language file's
    /// scenario section.
    /// </summary>
    Dictionary<StoryTypes, Dictionary<int, StoryScript>> m_StoryScript = new Dictionary<StoryTypes, Dictionary<int, StoryScript>>();

    /// <summary>
    /// Holds exactly the keys "version", "faq" and "policy" after LoadPolicy; the GetPrivacyPolicy
    /// methods index them directly.
    /// </summary>
    Dictionary<string, string> m_PrivacyPolicy = new Dictionary<string, string>();
    /// <summary>
    /// Name and link pairs from the PRIVACY array, kept in array order.
    /// </summary>
    List<KeyValuePair<string, string>> m_PrivacyPolicyLinks = new List<KeyValuePair<string, string>>();

    /// <summary>
    /// Four ad settings read from the compensation_ads object; GetCompensationAds returns a
    /// default-constructed object for any other type.
    /// </summary>
    Dictionary<CompensationAdsType, CompensationAds> m_CompensationAds = new Dictionary<CompensationAdsType, CompensationAds>();
    #endregion

    #region 정적파일과 다르게 서버에서 플레이어마다 다른 값을 받아오는 데이터.
    /// <summary>
    /// Holds at most one entry, under RankingItem, and only when the area-0 section of the item
    /// shop file has an entry keyed by NONE's number.
    /// </summary>
    private Dictionary<NoneAreaItemKind, InGameItemsStruct> m_rankingitem = new Dictionary<NoneAreaItemKind, InGameItemsStruct>();
    #endregion

    string m_FilePath = string.Empty;

    #region 게임 내에서 사용하는 단일 인스턴스
    /// <summary>
    /// Searches the loaded scene for a JsonParse on every access; when none is found it creates a
    /// new GameObject with the component and keeps it across scene loads through DontDestroyOnLoad.
    /// </summary>
    public static JsonParse Instance
    {
        get
        {
            _instance = FindObjectOfType(typeof(JsonParse)) as JsonParse;
            if (_instance == null)
            {
                GameObject instance = new GameObject("JsonParse");
                DontDestroyOnLoad(instance);
                _instance = instance.AddComponent(typeof(JsonParse)) as JsonParse;
            }
            return _instance;
        }
    }
    #endregion

    // 초기 파일 파싱
    public void InitJsonParse()
    {
        // Starts the loading chain at the step held in m_FileCnt, which is 0 on a fresh component.
        StartCoroutine("LoadStaticFile");
    }

    /// <summary>
    /// Runs one static file loader, waits at least one frame, then either starts itself again for
    /// the next step or tells the title manager that loading is done; each step is therefore a
    /// separate coroutine run.
    /// </summary>
    IEnumerator LoadStaticFile()
    {
        bool ret = false;
        // Set but not read afterward in this method.
        DateTime ss = DateTime.Now;

        // The order matters: settings come first, and the language step fills m_text and m_Message
        // before the item, shop, quest, costume and scenario steps read them.
        switch (m_FileCnt)
        {
            case 0: ret = LoadSetting(); break;
            case 1: ret = LoadLangauge(); break;
            case 2: ret = LoadItem(); break;
            case 3: ret = LoadUpgradeTable(); break;
            case 4: ret = LoadMachineTable(); break;
            case 5: ret = LoadGoods(); break;
            case 6: ret = LoadBowlImage(); break;
            case 7: ret = LoadDailyTable(); break;
            case 8: ret = LoadInGameItems(); break;
            case 9: ret = LoadShop(); break;
            case 10: ret = LoadPowerBall(); break;
            case 11: ret = LoadQuest(); break;
            case 12: ret = LoadCostume(); break;
            case 13: ret = LoadCostumeDisplay(); break;
            case 14: ret = LoadScenario(); break;
            case 15: ret = LoadPolicy();  break;
        }

        // Every loader returns synchronously, so this yields exactly once on success; a false
        // result keeps it yielding every frame and the chain never advances to the next step.
        do { yield return null; } while (!ret);

        int max_file = 0;
        // Number of switch cases; a new step needs a new case and a larger value here, or it is
        // never reached.
        max_file = 16;

        // Example: after step 0 succeeds, m_FileCnt becomes 1 and the percentage is 1 * 100 / 16 =
        // 6 in integer arithmetic; after step 14 it is 15 * 100 / 16 = 93; after step 15 it
        // becomes 16, the test fails and DoneLoadStaticFile runs.
        if (++m_FileCnt <= max_file - 1)
        {
            ObnenixTitleManager.Instance.UpdateFileLoadPercent(m_FileCnt * 100 / max_file);
            StartCoroutine("LoadStaticFile");
        }
        else
        {
            ObnenixTitleManager.Instance.DoneLoadStaticFile();
        }
    }

    #region 파일 읽어 들이는 함수
    public bool IsDone
    {
        get
        {
            return m_IsDone;
        }
    }

    /// <summary>
    /// Resolves the path with a ".txt" suffix through Extern.GetFilePath, loads the text, decodes
    /// it from base64 and parses the bytes as BSON; every loader treats an empty result as failure.
    /// </summary>
    private BSONObject Read(string filePath)
    {
        filePath = Extern.GetFilePath(filePath + ".txt");

        if (!Extern.GetFileExists(filePath))
        {
            // A missing file yields an empty object, so callers see Count 0 and call LoadFail
            // instead of handling an exception.
            return new BSONObject();
        }

        string json = Extern.LoadFile(filePath);
        // Content that is not valid base64 also returns an empty object.
        byte[] bytes;
        try
        {
            bytes = Convert.FromBase64String(json);
        }
        catch (FormatException)
        {
            return new BSONObject();
        }
        // Parse errors inside valid base64 are not caught here and propagate to the caller.
        BSONObject ret = SimpleBSON.Load(bytes);

        return ret;
    }
    #endregion

    /// <summary>
    /// Passed to the OK box as its callback, so the application quits when the player confirms the
    /// dialog.
    /// </summary>
    void QuitApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shows the localized REQUIRE_INTERNET message with QuitApp as its button action and clears
    /// m_IsDone; it does not stop the caller, which must return on its own.
    /// </summary>
    private void LoadFail()
    {
        GameExtern.OkBox(Extern.GetMsgFromLocal("REQUIRE_INTERNET"), QuitApp);
        m_IsDone = false;
    }

    /// <summary>
    /// Reads the settings file into integer settings, closed themes, video URLs, ad settings,
    /// supported languages, world event flags, share stages, special guests and per-platform time
    /// factors; it runs as step 0, before LoadLangauge reads Config.Instance.LANGUAGE in step 1.
    /// </summary>
    private bool LoadSetting()
    {
        string setting_file_name = "MySource_setting";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject setting_hash = Read(setting_file_path);

        if (setting_hash.Count <= 0)
        {
            LoadFail();
            return false;
        }

        // Every listed key must exist; Add also throws ArgumentException if this method runs a
        // second time on the same instance.
        m_Setting.Add(SettingType.Database, setting_hash["database"].int32Value);
        m_Setting.Add(SettingType.FaceBookSendCoolTime, setting_hash["facebookgiftcool"].int32Value);
        m_Setting.Add(SettingType.FaceBookSendCount, setting_hash["facebookgiftcount"].int32Value);
        m_Setting.Add(SettingType.MaxEnergy, setting_hash["max_energy"].int32Value);
        m_Setting.Add(SettingType.EnergyChargingTime, setting_hash["energy_charing_time"].int32Value);
        m_Setting.Add(SettingType.MasterPerfectScore, setting_hash["master_perfect_score"].int32Value);
        m_Setting.Add(SettingType.MasterGoodScore, setting_hash["master_good_score"].int32Value);
        m_Setting.Add(SettingType.AdsCoolTime, setting_hash["ads_cool_time"].int32Value);
        m_Setting.Add(SettingType.SleepTime, setting_hash["honey_sleep_time"].int32Value);

        // Unlike the share and special guest sections, a theme name that is not an AreaItems
        // member is not skipped: Enum.Parse throws ArgumentException.
        BSONArray close_theme_bson = setting_hash["close_theme"] as BSONArray;
        for (int i = 0; i < close_theme_bson.Count; i++)
        {
            m_CloseThemeList.Add((AreaItems)Enum.Parse(typeof(AreaItems), close_theme_bson[i].stringValue));
        }
        
        // Both URL fields are public and are filled only here.
        m_YoukuUrl = setting_hash["video_url"].stringValue;
        m_TubeUrl = setting_hash["tube_url"].stringValue;

        // The four ad entries are each built from one named child of the compensation_ads object.
        m_CompensationAds.Add(CompensationAdsType.AD_Vitamin_SHOP, new CompensationAds(CompensationAdsType.AD_Vitamin_SHOP, setting_hash["compensation_ads"]["energy_shop"] as BSONObject));
        m_CompensationAds.Add(CompensationAdsType.AD_Tiara_SHOP, new CompensationAds(CompensationAdsType.AD_Tiara_SHOP, setting_hash["compensation_ads"]["tiara_shop"] as BSONObject));
        m_CompensationAds.Add(CompensationAdsType.AD_Willy_FREE, new CompensationAds(CompensationAdsType.AD_Willy_FREE, setting_hash["compensation_ads"]["willy"] as BSONObject));
        m_CompensationAds.Add(CompensationAdsType.AD_Looloo_FREE, new CompensationAds(CompensationAdsType.AD_Looloo_FREE, setting_hash["compensation_ads"]["looloo"] as BSONObject));
        BSONObject language_bson = setting_hash["language"] as BSONObject;
        // Only the keys of the language object are used; each must be a SystemLanguageEx name or
        // Enum.Parse throws. The list is then passed to Config.Instance.ApplySupportLanguage
        // before the language step runs.
        foreach (var lang in language_bson.Keys)
        {
            SystemLanguageEx supportLanguage = (SystemLanguageEx)Enum.Parse(typeof(SystemLanguageEx), lang);
            m_SupportLanguages.Add(supportLanguage);
        }

        BSONObject world_event = setting_hash["world_event"] as BSONObject;
        // Each flag is stored as an integer; IsWorldEvent later compares it with 1.
        foreach (var key in world_event.Keys)
        {
            m_WorldEventDic.Add(key, world_event[key].int32Value);
        }

        // 현재 기기에서 지원하는 언어인지 확인
        Config.Instance.ApplySupportLanguage(m_SupportLanguages);
        
        BSONObject Facebookshare_bson = setting_hash["facebook_share"] as BSONObject;
        // Area names that are not AreaItems members are skipped, so the file can list areas this
        // build does not define.
        foreach (var area_item in Facebookshare_bson.Keys)
        {
            if (!Enum.IsDefined(typeof(AreaItems), area_item))
                continue;

            AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), area_item);
            // Add throws if the same area name appears twice in the object.
            m_ShowFaceBookShareStage.Add(area, new List<int>());

            BSONArray stage_list = Facebookshare_bson[area_item] as BSONArray;
            for (int i = 0; i < stage_list.Count; i++)
            {
                // Each array element is cast to int through the BSON value's explicit conversion.
                m_ShowFaceBookShareStage[area].Add((int)stage_list[i]);
            }
        }
        

        BSONObject SpecialGuest_bson = setting_hash["special_guest"] as BSONObject;
        // Guest ids are kept as plain strings per area, in array order; GetNotMoveGuest returns
        // this list.
        foreach (string area_item in SpecialGuest_bson.Keys)
        {
            if (!Enum.IsDefined(typeof(AreaItems), area_item))
                continue;

            AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), area_item);
            m_SpecialGuest.Add(area, new List<string>());

            BSONArray guest_ids = SpecialGuest_bson[area_item] as BSONArray;
            for (int i = 0; i < guest_ids.Count; i++)
            {
                m_SpecialGuest[area].Add((string)guest_ids[i]);
            }
        }

        // Only the play time table is cleared here; both tables are then filled by index
        // assignment, which replaces each platform's inner dictionary.
        m_PlatformPlayTimeCorrection.Clear();

        var platform_correction = setting_hash["platform_correction"] as BSONObject;
        // Walks every platform and every area except NONE, so both tables end up with a factor for
        // every pair whether or not the file mentions the platform.
        foreach(Platforms platformType in Enum.GetValues(typeof(Platforms)))
        {
            m_PlatformPlayTimeCorrection[(int)platformType] = new Dictionary<AreaItems, double>();
            m_PlatformWaitTimeCorrection[(int)platformType] = new Dictionary<AreaItems, double>();

            foreach(AreaItems areaType in Enum.GetValues(typeof(AreaItems)))
            {
                if (areaType == AreaItems.NONE) continue;

                // A platform missing from platform_correction gets 1.0 for all areas, leaving
                // times unchanged; a present platform must list every area, or the indexer returns
                // no array.
                if (platform_correction.ContainsKey(platformType.ToString()))
                {
                    var temp = platform_correction[platformType.ToString()][areaType.ToString()] as BSONArray;
                    // Element 0 of each area's array is the play time factor and element 1 the
                    // wait time factor, each rounded to two decimals; for example 1.234 is stored
                    // as 1.23.
                    m_PlatformPlayTimeCorrection[(int)platformType].Add(areaType, Math.Round(temp[0].doubleValue, 2));
                    m_PlatformWaitTimeCorrection[(int)platformType].Add(areaType, Math.Round(temp[1].doubleValue, 2));
                }
                else
                {
                    m_PlatformPlayTimeCorrection[(int)platformType].Add(areaType, 1.0);
                    m_PlatformWaitTimeCorrection[(int)platformType].Add(areaType, 1.0);
                }
            }
        }

        return true; // 정상적으로 실행이 되었다면 true값을 반환한다.
    }

    /// <summary>
    /// True only for areas named in the close_theme list of the settings file.
    /// </summary>
    public bool IsCloseTheme(AreaItems item)
    {
        if (m_CloseThemeList.Contains(item))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the language file from the configured language, falls back to the English file when
    /// that is missing, then fills text, areas, picture book, tutorials, intro, local mail,
    /// messages, guests and scenario scripts from it and related files.
    /// </summary>
    private bool LoadLangauge()
    {
        // Example: a LANGUAGE value that prints as "Korean" selects "MySource_Language_korean".
        string lang = Config.Instance.LANGUAGE.ToString().ToLower();
        string setting_file_name = "MySource_Language_" + lang;
        string setting_file_path = m_FilePath + setting_file_name;

        // Only existence is checked for the fallback; an existing but empty or undecodable file
        // still fails in Read.
        if(!Extern.GetFileExists(Extern.GetFilePath(setting_file_path + ".txt")))
        {
            setting_file_path = m_FilePath + "MySource_Language_english";
        }

        BSONObject lang_hash = Read(setting_file_path);

        if (lang_hash.Count <= 0)
        {
            LoadFail();
            return false;
        }

        // LoadText must run first because LoadArea and LoadGuest build their structs from m_text;
        // LoadArea must precede LoadPictureBook, which creates its lists from m_area keys.
        // Failures inside these void loaders call LoadFail, but this method still returns true.
        LoadText(lang_hash["text"] as BSONObject);
        LoadArea();
        LoadPictureBook(lang_hash["picturebook"] as BSONObject);
        LoadTutotalForBson(lang_hash["tuto"] as BSONObject);
        LoadUITutotalForBson(lang_hash["ui_tuto"] as BSONObject);
        LoadIntro(lang_hash["intro"] as BSONObject);
        LoadMailContents(lang_hash["mail"] as BSONObject);
        LoadMessage(lang_hash["msg"] as BSONObject);
        LoadGuest(lang_hash["ment"] as BSONObject);
        LoadScenario(lang_hash["scenario"] as BSONObject);

        return true;
    }

    /// <summary>
    /// Stores name and the two descriptions under each entry's id field; a missing description
    /// becomes an empty string, and a repeated id replaces the earlier entry.
    /// </summary>
    private void LoadText(BSONObject bson)
    {
        foreach (string key in bson.Keys)
        {
            BSONObject temp = bson[key] as BSONObject;
            string id = temp["id"].stringValue;
            string name = temp["name"].stringValue;
            string description1 = string.Empty;
            string description2 = string.Empty;

            if (temp.ContainsKey("description1"))
            {
                description1 = temp["description1"].stringValue;
            }
            if (temp.ContainsKey("description2"))
            {
                description2 = temp["description2"].stringValue;
            }
            
            m_text[id] = new Dictionary<string, string>();
            m_text[id]["name"] = name;
            m_text[id]["description1"] = description1;
            m_text[id]["description2"] = description2;
        }
    }

    /// <summary>
    /// Reads the area file and builds an AreaStruct for every AreaItems member except NONE; the
    /// file must hold an entry under each of those names.
    /// </summary>
    private void LoadArea()
    {
        string setting_file_name = "MySource_area";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject area_hash = Read(setting_file_path);

        if (area_hash.Count <= 0)
        {
            LoadFail();
            return;
        }

        foreach (AreaItems areatype in Enum.GetValues(typeof(AreaItems)))
        {
            if(areatype == AreaItems.NONE)
            {
                continue;
            }

            string key = areatype.ToString();

            if (!Enum.IsDefined(typeof(AreaItems), key))
                continue;

            BSONObject hash = area_hash[key] as BSONObject;
            AreaItems id = (AreaItems)Enum.Parse(typeof(AreaItems), hash["id"].stringValue);

            // The area struct is built from the text table, so m_text must already be filled.
            AreaStruct area = new AreaStruct(hash, m_text);
            m_area.Add(id, area);
        }
    }


    /************************************************************************/
    /* 손님 내용 읽은 후 추가된 세부 대사를 입력한다.                       */
    /************************************************************************/
    private void LoadGuest(BSONObject ment_bson)
    {
        // Builds a GuestStruct for every guest type except None, from the guest file when an entry
        // exists and from defaults otherwise, then appends lines from the language file's ment
        // section onto those guests.
        string setting_file_name = "MySource_guest";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject bson = Read(setting_file_path);

        if (bson.Count <= 0)
        {
            LoadFail();
            return;
        }

        // The defaults mean m_guest has an entry for every member except None, so a ment for any
        // of those members has a guest to append to.
        foreach (GuestItems guestType in Enum.GetValues(typeof(GuestItems)))
        {
            if(guestType == GuestItems.None)
            {
                continue;
            }

            string key = guestType.ToString();

            if (bson.ContainsKey(key))
            {
                BSONObject hash = bson[key] as BSONObject;
                GuestItems id = (GuestItems)Enum.Parse(typeof(GuestItems), hash["id"].stringValue);

                GuestStruct guest = new GuestStruct(hash, m_text);
                m_guest.Add(id, guest);
            }
            else
            {
                GuestStruct guest = new GuestStruct(guestType, m_text);
                m_guest.Add(guestType, guest);
            }
        }

        // Ment entries whose id is not a GuestItems member are skipped; the rest are appended in
        // ment key order.
        foreach(var key in ment_bson.Keys)
        {
            BSONObject hash = ment_bson[key] as BSONObject;
            if (!Enum.IsDefined(typeof(GuestItems), hash["id"].stringValue))
                continue;

            GuestItems id = (GuestItems)Enum.Parse(typeof(GuestItems), hash["id"].stringValue);
            m_guest[id].AppendMent(hash);
        }
    }

    /// <summary>
    /// Reads scripts for every story type except NONE and ST_0000 from the scenario section of the
    /// language file; each of those story names must be present there.
    /// </summary>
    private void LoadScenario(BSONObject bson)
    {
        foreach (StoryTypes storyType in Enum.GetValues(typeof(StoryTypes)))
        {
            if (storyType == StoryTypes.NONE) continue;
            if (storyType == StoryTypes.ST_0000) continue; // 이 데이텉는 BSON static쪽에 들어 있기 때문에 암호화 하지 않기 위해 잠시 배제

            // Index assignment replaces any earlier script dictionary for the story type.
            m_StoryScript[storyType] = new Dictionary<int, StoryScript>();
            var episodesObj = bson[storyType.ToString()] as BSONObject;

            List<string> keys = episodesObj.Keys.ToList<string>();
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                StoryScript script = new StoryScript(storyType, episodesObj[key] as BSONObject);
                // Script keys must be integers; Add throws if two keys convert to the same number.
                m_StoryScript[storyType].Add(Convert.ToInt32(key), script);
            }
        }
    }

    /// <summary>
    /// Reads the item index into m_item, skipping rows whose area field is not an AreaItems member.
    /// </summary>
    private bool LoadItem()
    {
        string setting_file_name = "MySource_item_index";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject item_hash = Read(setting_file_path);

        if (item_hash.Count <= 0)
        {
            LoadFail();
            return false;
        }

        foreach (string key in item_hash.Keys)
        {
            BSONObject item_bson = item_hash[key] as BSONObject;
            if (!Enum.IsDefined(typeof(AreaItems), item_bson["area"].stringValue))
                continue;

            ItemStruct item = new ItemStruct(item_bson, m_text);
            // The row is stored under its file key, so a GetItemInfo overload finds it only when
            // that key equals the enum member's name.
            m_item.Add(key, item);
        }

        return true;
    }

    /// <summary>
    /// Reads a goods entry for every GoodsItems member except NONE and files each one both by goods
    /// type and under the bowl it is made in.
    /// </summary>
    private bool LoadGoods()
    {
        string setting_file_name = "MySource_goods";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject goods_hash = Read(setting_file_path);

        if (goods_hash.Count <= 0)
        {
            LoadFail();
            return false;
        }

        foreach (GoodsItems goodsType in Enum.GetValues(typeof(GoodsItems)))
        {  
            if(goodsType == GoodsItems.NONE)
            {
                continue;
            }

            string key = goodsType.ToString();

            BSONObject hash = goods_hash[key] as BSONObject;
            BowlItems makebowl = BowlItems.None;
            
            // Goods without a bowl field are grouped under BowlItems.None.
            if (hash.ContainsKey("bowl"))
            {
                makebowl = (BowlItems)Enum.Parse(typeof(BowlItems), hash["bowl"].stringValue);
            }

            if (!m_makegoods.ContainsKey(makebowl))
            {
                m_makegoods[makebowl] = new List<GoodsStruct>();
            }

            GoodsStruct goods = new GoodsStruct(hash, m_text);
            // The same GoodsStruct object goes into both dictionaries, so both see any change made
            // to it.
            m_makegoods[makebowl].Add(goods);
            m_goods.Add(goodsType, goods);
        }

        return true;
    }

    /// <summary>
    /// Builds product entries for every ProductItems member except NONE and groups them by the bowl
    /// named in each entry.
    /// </summary>
    private bool LoadBowlImage()
    {
        string setting_file_name = "MySource_bowl_image";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject bowlimage_hash = Read(setting_file_path);

        if (bowlimage_hash.Count <= 0)
        {
            LoadFail();
            return false;
        }

        // Every bowl gets an empty list first, so a product can be appended for any bowl without a
        // key check and bowls with no products still have an entry.
        foreach(BowlItems bowlType in Enum.GetValues(typeof(BowlItems)))
        {
            m_makebowlimage[bowlType] = new List<ProductStruct>();
        }

        foreach (ProductItems prdType in Enum.GetValues(typeof(ProductItems)))
        {
            if(prdType == ProductItems.NONE)
            {
                continue;
            }
            string key = prdType.ToString();
            
            BSONObject hash = bowlimage_hash[key] as BSONObject;
            // The bowl field is required here, and an unknown bowl name makes Enum.Parse throw.
            BowlItems makebowl = (BowlItems)Enum.Parse(typeof(BowlItems), hash["bowl"].stringValue);

            ProductStruct product = new ProductStruct(hash);
            m_makebowlimage[makebowl].Add(product);
            m_bowlimage.Add(prdType, product);
        }

        return true;
    }

    /// <summary>
    /// Reads naming rules from the image section and per-machine function tables from the table
    /// section; machine names that are not MachineItems members are skipped in both.
    /// </summary>
    private bool LoadMachineTable()
    {
        string setting_file_name = "MySource_machine_table";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject machinetale_hash = Read(setting_file_path);

        if (machinetale_hash.Count <= 0)
        {
            LoadFail();
            return false;
        }

        BSONObject table_hash = machinetale_hash["table"] as BSONObject;
        BSONObject image_hash = machinetale_hash["image"] as BSONObject;

        
        foreach (string type in image_hash.Keys)
        {
            if (!Enum.IsDefined(typeof(MachineItems), type))
                continue;

            MachineItems item = (MachineItems)Enum.Parse(typeof(MachineItems), type);

            NamingRule rule = new NamingRule(image_hash[type] as BSONObject);
            m_naming.Add(item, rule);
        }

        foreach (string type in table_hash.Keys)
        {
            if (!Enum.IsDefined(typeof(MachineItems), type))
                continue;

            MachineItems item = (MachineItems)Enum.Parse(typeof(MachineItems), type);

            // Index assignment starts a fresh list, so a machine's rows come only from its own
            // section.
            m_machinetable[item] = new List<MachineTable>();

            BSONObject hash = table_hash[type] as BSONObject;
            foreach(string funcType in hash.Keys)
            {
                MachineTable mtable = new MachineTable(hash[funcType] as BSONObject);
                m_machinetable[item].Add(mtable);
            }
        }

        return true;
    }

    /// <summary>
    /// The file nests item name, then function id, then level; each leaf becomes one UpgradeStruct
    /// that InitDictionary files into the table for its function id.
    /// </summary>
    private bool LoadUpgradeTable()
    {
        string setting_file_name = "MySource_upgrade_table";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject upgradetale_hash = Read(setting_file_path);

        if (upgradetale_hash.Count <= 0)
        {
            LoadFail();
            return false;
        }

        foreach (string key in upgradetale_hash.Keys)
        {
            BSONObject hash = upgradetale_hash[key] as BSONObject;

            foreach (string func_id in hash.Keys)
            {
                BSONObject hp_hash = hash[func_id] as BSONObject;

                foreach (string lv in hp_hash.Keys)
                {
                    UpgradeStruct item = new UpgradeStruct(hp_hash[lv] as BSONObject);
                    InitDictionary(func_id, key, lv, item);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Converts the level and function id strings to integers and stores the row in one of the six
    /// tables; a function id outside 0 to 5 is dropped. Example: key "BOWL_A", func_id "2", lv "3"
    /// lands in m_upgrade_Price["BOWL_A"][3].
    /// </summary>
    private void InitDictionary(string func_id, string key, string lv, UpgradeStruct item)
    {
        int n_lv = Convert.ToInt32(lv);
        int func = Convert.ToInt32(func_id);
        // Convert.ToInt32 throws FormatException when a level or function id key is not numeric.
        switch (func)
        {
            case 0: // 동작속도
                if (!m_upgrade_Operation.ContainsKey(key))
                {
                    m_upgrade_Operation[key] = new Dictionary<int, UpgradeStruct>();
                }
                m_upgrade_Operation[key][n_lv] = item;
                break;

            case 1: // 슬롯
                if (!m_upgrade_Slot.ContainsKey(key))
                {
                    m_upgrade_Slot[key] = new Dictionary<int, UpgradeStruct>();
                }
                m_upgrade_Slot[key][n_lv] = item;
                break;

            case 2: // 가격
                if (!m_upgrade_Price.ContainsKey(key))
                {
                    m_upgrade_Price[key] = new Dictionary<int, UpgradeStruct>();
                }
                m_upgrade_Price[key][n_lv] = item;
                break;

            case 3: // Play Time
                if (!m_upgrade_Playtime.ContainsKey(key))
                {
                    m_upgrade_Playtime[key] = new Dictionary<int, UpgradeStruct>();
                }
                m_upgrade_Playtime[key][n_lv] = item;
                break;

            case 4: // Wait Time
                if (!m_upgrade_Waittime.ContainsKey(key))
                {
                    m_upgrade_Waittime[key] = new Dictionary<int, UpgradeStruct>();
                }
                m_upgrade_Waittime[key][n_lv] = item;
                break;

            case 5: // Bonus
                if (!m_upgrade_Bonus.ContainsKey(key))
                {
                    m_upgrade_Bonus[key] = new Dictionary<int, UpgradeStruct>();
                }
                m_upgrade_Bonus[key][n_lv] = item;
                break;
        }
    }

    /// <summary>
    /// Creates the empty normal, master and order dictionaries for each loaded area without reading
    /// any stage files; it must run after the language step fills m_area and before any stage
    /// getter, because LoadStage indexes these dictionaries directly.
    /// </summary>
    public void LoadStages()
    {
        string setting_file_path = string.Empty;
        List<AreaStruct> areaStructs = m_area.Values.ToList<AreaStruct>();
        foreach (AreaStruct item in areaStructs)
        {
            setting_file_path = m_FilePath + "MySource_" + item.ID;

            // The ContainsKey checks let this run more than once without discarding stages already
            // loaded.
            if (!m_stages.ContainsKey(item.ID))
            {
                m_stages[item.ID] = new Dictionary<int, StageStruct>();
            }

            if (!m_orders.ContainsKey(item.ID))
            {
                m_orders[item.ID] = new Dictionary<int, List<OrderStruct>>();
            }

            if (!m_masters.ContainsKey(item.ID))
            {
                m_masters[item.ID] = new Dictionary<int, StageStruct>();
            }

            if (!m_masterorders.ContainsKey(item.ID))
            {
                m_masterorders[item.ID] = new Dictionary<int, List<OrderStruct>>();
            }
        }
    }

    /// <summary>
    /// Reads one area's stage data, from the BSON file when it exists and otherwise from the JSON
    /// text stored under the area's name in the stagedata asset bundle.
    /// </summary>
    private void LoadStageLevel(AreaItems area)
    {
        string setting_file_path = m_FilePath + "MySource_" + area.ToString();

        if (Extern.GetFileExists(Extern.GetFilePath(setting_file_path) + ".txt"))
        {
            LoadStage(area, setting_file_path);
        }
        else
        {
            string json = MyAssetBundle.LoadText("stagedata", area.ToString());
            JSONNode node = JSONNode.Parse(json);
            LoadStage(area, node);
        }

        // The area is marked loaded after either branch, including when LoadStage returned early
        // after LoadFail, so a failed read is not retried by later getters.
        m_LoadedStageLevel.Add(area);
    }
    /// <summary>
    /// JSON form of the stage loader; it builds normal stages, then master stages, filing stages
    /// and orders into the per-area dictionaries that LoadStages created.
    /// </summary>
    private void LoadStage(AreaItems area, JSONNode node)
    {
        if (node.Count <= 0)
        {
            LoadFail();
            return;
        }

        // These lists are shared across all loop passes, so each stage receives the items opened
        // by every stage read before it as well as its own.
        List<string> bowlss = new List<string>();
        List<string> goodss = new List<string>();
        List<string> guestss = new List<string>();
        List<string> machiness = new List<string>();
        List<string> worktabless = new List<string>();
        List<string> stuffss = new List<string>();

        JSONNode normal_hash = node["normal"];
        JSONNode master_hash = node["master"];

        // Tracks the open-item node of the highest-numbered normal stage; master stages reuse that
        // node. Example: with normal stages 1, 2 and 3, item_list ends as stage 3's open node.
        int max_stage = 0;
        JSONNode item_list = new JSONNode();
        foreach (string key in normal_hash.Keys)
        {
            int stage_no = Convert.ToInt32(key);
            JSONNode item = normal_hash[key]["open"];
            JSONNode setting = normal_hash[key]["setting"];

            if (max_stage < stage_no)
            {
                max_stage = stage_no;
                item_list = item;
            }

            // Items from stages without orders are still collected, so they count as opened for
            // the stages read after them.
            bowlss.AddRange(LoadOpenItem(item["bowl"] as JSONArray));
            goodss.AddRange(LoadOpenItem(item["goods"] as JSONArray));
            guestss.AddRange(LoadOpenItem(item["guest"] as JSONArray));
            machiness.AddRange(LoadOpenItem(item["machine"] as JSONArray));
            stuffss.AddRange(LoadOpenItem(item["stuff"] as JSONArray));
            worktabless.AddRange(LoadOpenItem(item["worktable"] as JSONArray));

            // Only an object node counts as an orders table; a missing or non-object orders value
            // skips the stage, so it gets no StageStruct and no order list.
            if (normal_hash[key]["orders"].GetType().Name != "JSONClass")
            {
                continue;
            }

            JSONNode order_hash = normal_hash[key]["orders"];
            m_orders[area][stage_no] = new List<OrderStruct>();
            int cnt = order_hash.Count;
            int total_order_cnt = 0;
            foreach (string orderkey in order_hash.Keys)
            {
                OrderStruct order = new OrderStruct(order_hash[orderkey]);
                // Example: three orders with OrderCount 2, 1 and 4 give cnt 3 and total_order_cnt
                // 7.
                total_order_cnt += order.OrderCount;
                m_orders[area][stage_no].Add(order);
            }

            StageStruct stage = new StageStruct(stage_no, item, setting, cnt, total_order_cnt);
            stage.SetOpendItem(bowlss, goodss, guestss, machiness, stuffss, worktabless);
            // Add throws ArgumentException when the area already holds the stage number, for
            // example if the area's stage data is loaded a second time.
            m_stages[area].Add(stage_no, stage);
        }

        // Each master stage appends the last normal stage's open items onto the same cumulative
        // lists, so every pass repeats those entries before the master stage is built.
        foreach (string key in master_hash.Keys)
        {
            int stage_no = Convert.ToInt32(key);
            JSONNode setting = master_hash[key]["setting"];

            bowlss.AddRange(LoadOpenItem(item_list["bowl"] as JSONArray));
            goodss.AddRange(LoadOpenItem(item_list["goods"] as JSONArray));
            guestss.AddRange(LoadOpenItem(item_list["guest"] as JSONArray));
            machiness.AddRange(LoadOpenItem(item_list["machine"] as JSONArray));
            stuffss.AddRange(LoadOpenItem(item_list["stuff"] as JSONArray));
            worktabless.AddRange(LoadOpenItem(item_list["worktable"] as JSONArray));

            if (master_hash[key]["orders"].GetType().Name != "JSONClass")
            {
                continue;
            }

            JSONNode order_hash = master_hash[key]["orders"];
            m_masterorders[area][stage_no] = new List<OrderStruct>();
            int cnt = order_hash.Count;
            int total_order_cnt = 0;
            foreach (string orderkey in order_hash.Keys)
            {
                OrderStruct order = new OrderStruct(order_hash[orderkey]);
                total_order_cnt += order.OrderCount;
                m_masterorders[area][stage_no].Add(order);
            }

            StageStruct stage = new StageStruct(stage_no, item_list, setting, cnt, total_order_cnt);
            stage.SetOpendItem(bowlss, goodss, guestss, machiness, stuffss, worktabless);
            m_masters[area].Add(stage_no, stage);
        }
    }

    /// <summary>
    /// BSON form of the stage loader with the same normal and master passes as the JSON form; a
    /// stage is kept only when its entry has an orders key.
    /// </summary>
    private void LoadStage(AreaItems area, string filePath)
    {
        BSONObject stage_hash = Read(filePath);

        if (stage_hash.Count <= 0)
        {
            LoadFail();
            return;
        }

        List<string> bowlss = new List<string>();
        List<string> goodss = new List<string>();
        List<string> guestss = new List<string>();
        List<string> machiness = new List<string>();
        List<string> worktabless = new List<string>();
        List<string> stuffss = new List<string>();

        BSONObject normal_hash = stage_hash["normal"] as BSONObject;
        BSONObject master_hash = stage_hash["master"] as BSONObject;

        int max_stage = 0;
        // Stays an empty object if the normal section has no stages, in which case the master pass
        // reads from an object with no open-item keys.
        BSONObject item_list = new BSONObject();
        foreach (string key in normal_hash.Keys)
        {
            int stage_no = Convert.ToInt32(key);
            BSONObject item = normal_hash[key]["open"] as BSONObject;
            BSONObject setting = normal_hash[key]["setting"] as BSONObject;

            if (max_stage < stage_no)
            {
                max_stage = stage_no;
                item_list = item as BSONObject;
            }

            bowlss.AddRange(LoadOpenItem(item["bowl"] as BSONArray));
            goodss.AddRange(LoadOpenItem(item["goods"] as BSONArray));
            guestss.AddRange(LoadOpenItem(item["guest"] as BSONArray));
            machiness.AddRange(LoadOpenItem(item["machine"] as BSONArray));
            stuffss.AddRange(LoadOpenItem(item["stuff"] as BSONArray));
            worktabless.AddRange(LoadOpenItem(item["worktable"] as BSONArray));

            // Presence of the key is the only test here; its value is then used as an object.
            if (!normal_hash[key].ContainsKey("orders"))
            {
                continue;
            }

            BSONObject order_hash = normal_hash[key]["orders"] as BSONObject;
            m_orders[area][stage_no] = new List<OrderStruct>();
            int cnt = order_hash.Count;
            int total_order_cnt = 0;
            foreach (string orderkey in order_hash.Keys)
            {
                OrderStruct order = new OrderStruct(order_hash[orderkey] as BSONObject);
                total_order_cnt += order.OrderCount;
                m_orders[area][stage_no].Add(order);
            }

            StageStruct stage = new StageStruct(stage_no, item, setting, cnt, total_order_cnt);
            stage.SetOpendItem(bowlss, goodss, guestss, machiness, stuffss, worktabless);
            m_stages[area].Add(stage_no, stage);
        }

        foreach (string key in master_hash.Keys)
        {
            int stage_no = Convert.ToInt32(key);
            BSONObject setting = master_hash[key]["setting"] as BSONObject;

            bowlss.AddRange(LoadOpenItem(item_list["bowl"] as BSONArray));
            goodss.AddRange(LoadOpenItem(item_list["goods"] as BSONArray));
            guestss.AddRange(LoadOpenItem(item_list["guest"] as BSONArray));
            machiness.AddRange(LoadOpenItem(item_list["machine"] as BSONArray));
            stuffss.AddRange(LoadOpenItem(item_list["stuff"] as BSONArray));
            worktabless.AddRange(LoadOpenItem(item_list["worktable"] as BSONArray));

            if (!master_hash[key].ContainsKey("orders"))
            {
                continue;
            }

            BSONObject order_hash = master_hash[key]["orders"] as BSONObject;
            m_masterorders[area][stage_no] = new List<OrderStruct>();
            int cnt = order_hash.Count;
            int total_order_cnt = 0;
            foreach (string orderkey in order_hash.Keys)
            {
                OrderStruct order = new OrderStruct(order_hash[orderkey] as BSONObject);
                total_order_cnt += order.OrderCount;
                m_masterorders[area][stage_no].Add(order);
            }

            StageStruct stage = new StageStruct(stage_no, item_list, setting, cnt, total_order_cnt);
            stage.SetOpendItem(bowlss, goodss, guestss, machiness, stuffss, worktabless);
            m_masters[area].Add(stage_no, stage);
        }
    }

    /// <summary>
    /// Copies each array element's string value, keeping array order.
    /// </summary>
    private List<string> LoadOpenItem(BSONArray items)
    {
        List<string> ret = new List<string>();
        for (int i = 0; i < items.Count; i++)
        {
            ret.Add(items[i].stringValue);
        }
        return ret;
    }

    /// <summary>
    /// JSON counterpart of the list copy above, taking each element's Value string.
    /// </summary>
    private List<string> LoadOpenItem(JSONArray items)
    {
        List<string> ret = new List<string>();
        for (int i = 0; i < items.Count; i++)
        {
            ret.Add(items[i].Value);
        }
        return ret;
    }

    /// <summary>
    /// Reads daily bonus rows keyed by the integer form of each file key; Add throws on duplicate
    /// numbers.
    /// </summary>
    private bool LoadDailyTable()
    {
        string setting_file_name = "MySource_daily_bonus";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject daily_hash = Read(setting_file_path);

        if (daily_hash.Count <= 0)
        {
            LoadFail();
            return false;
        }

        foreach (string key in daily_hash.Keys)
        {
            BSONObject hash = daily_hash[key] as BSONObject;

            int n_key = Convert.ToInt32(key);
            m_dailyBonus.Add(n_key, new DailyBonusStruct(hash));
        }

        return true;
    }

    /// <summary>
    /// Reads in-game shop items per area from the item shop file; the area whose value is 0
    /// supplies only the ranking item, and other areas map item numbers to structs.
    /// </summary>
    private bool LoadInGameItems()
    {
        string setting_file_name = "MySource_item_shop";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject game_hash = Read(setting_file_path);

        if (game_hash.Count <= 0)
        {
            LoadFail();
            return false;
        }

        foreach (string area_key in game_hash.Keys)
        {
            BSONObject shop_hash = game_hash[area_key] as BSONObject;

            // Area keys that are not AreaItems members are skipped before any parsing.
            if (!Enum.IsDefined(typeof(AreaItems), area_key))
                continue;

            AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), area_key);

            // The area section with value 0 is looked up by NONE's number as its inner key and
            // produces at most the ranking item; its other entries are ignored.
            if ((int)area == 0)
            {
                /* 랭킹 보내주기 아이템은 모든 구역에 참여할 수 으므로 무조건 구역은 0으로 들어온다 */
                string area_zero = string.Empty;
                area_zero = ((int)AreaItems.NONE).ToString();

                if (shop_hash.ContainsKey(area_zero))
                {
                    string id = shop_hash[area_zero]["item_id"].stringValue;
                    // m_text[id] throws KeyNotFoundException when the item's text is missing, so
                    // the language step must run before this one.
                    m_rankingitem.Add(NoneAreaItemKind.RankingItem, new InGameItemsStruct(shop_hash[area_zero] as BSONObject, m_text[id]));
                }

                continue;
            }


            if (!m_ingames.ContainsKey(area))
            {
                m_ingames[area] = new Dictionary<int, InGameItemsStruct>();
            }

            // Every key under an area must be an integer item number; Add throws on a repeated
            // number within the area.
            foreach (string no in shop_hash.Keys)
            {
                int n_no = Convert.ToInt32(no);

                string id = shop_hash[no]["item_id"].stringValue;
                m_ingames[area].Add(n_no, new InGameItemsStruct(shop_hash[no] as BSONObject, m_text[id]));
            }
        }

        return true;
    }

    /// <summary>
    /// Creates an empty list per known area, adds every entry whose area field names an AreaItems
    /// member, then sorts each list by Open.
    /// </summary>
    public void LoadPictureBook(BSONObject bson)
    {
        foreach (AreaItems area in m_area.Keys)
        {
            m_picturebook[area] = new List<PictureBook>();
        }

        foreach (string key in bson.Keys)
        {
            if (Enum.IsDefined(typeof(AreaItems), bson[key]["area"].stringValue))
            {
                PictureBook picturebook = new PictureBook(bson[key] as BSONObject);
                // An entry whose area is a member but not a key of m_area throws
                // KeyNotFoundException, since only areas from m_area have lists.
                m_picturebook[picturebook.Area].Add(picturebook);
            }
        }

        foreach (AreaItems area in m_area.Keys)
        {
            // List.Sort is not stable, so entries with equal Open values can end up in any order.
            m_picturebook[area].Sort(new Comparison<PictureBook>((PictureBook p1, PictureBook p2) => { return p1.Open.CompareTo(p2.Open); }));
        }
    }

    /// <summary>
    /// Builds tutorial steps for each goods name present in the section; names that are not
    /// GoodsItems members are skipped.
    /// </summary>
    public void LoadTutotalForBson(BSONObject bson)
    {
        foreach (string key in bson.Keys)
        {
            if (!Enum.IsDefined(typeof(GoodsItems), key))
                continue;

            GoodsItems goods = (GoodsItems)Enum.Parse(typeof(GoodsItems), key);
            m_tutorial[goods] = new List<TutorialStruct>();

            // Keys are parsed to integers before sorting so the order is numeric: keys "1", "2",
            // "10" come out 1, 2, 10 rather than the text order 1, 10, 2. A non-numeric key makes
            // int.Parse throw.
            List<int> tutorial_Key = (bson[key] as BSONObject).Keys.Select(int.Parse).ToList();
            tutorial_Key.Sort();

            foreach (var tutorial_index in tutorial_Key)
            {
                // The sorted number is turned back into a string to index the entry, which matches
                // only when the file key has no leading zeros.
                TutorialStruct tutorial = new TutorialStruct(bson[key][tutorial_index.ToString()] as BSONObject);
                m_tutorial[goods].Add(tutorial);
            }
        }
    }

    /// <summary>
    /// Same numeric step ordering as the goods tutorial, keyed by arbitrary id strings instead of
    /// goods types.
    /// </summary>
    public void LoadUITutotalForBson(BSONObject bson)
    {
        foreach (string id in bson.Keys)
        {
            m_ui_tutorial[id] = new List<TutorialStruct>();

            List<int> tutorial_Key = (bson[id] as BSONObject).Keys.Select(int.Parse).ToList();
            tutorial_Key.Sort();

            foreach (var tutorial_index in tutorial_Key)
            {
                TutorialStruct tutorial = new TutorialStruct(bson[id][tutorial_index.ToString()] as BSONObject);
                m_ui_tutorial[id].Add(tutorial);
            }
        }
    }

    /// <summary>
    /// Requires all five scene sections; each becomes a list of scenes in the section's key order.
    /// </summary>
    private void LoadIntro(BSONObject bson)
    {
        BSONObject scene1 = bson["scene1"] as BSONObject;
        BSONObject scene2 = bson["scene2"] as BSONObject;
        BSONObject scene3 = bson["scene3"] as BSONObject;
        BSONObject scene4 = bson["scene4"] as BSONObject;
        BSONObject scene5 = bson["scene5"] as BSONObject;

        m_IntroScene["scene1"] = new List<IntroScene>();
        m_IntroScene["scene2"] = new List<IntroScene>();
        m_IntroScene["scene3"] = new List<IntroScene>();
        m_IntroScene["scene4"] = new List<IntroScene>();
        m_IntroScene["scene5"] = new List<IntroScene>();

        foreach (string key in scene1.Keys)
        {
            IntroScene temp = new IntroScene(scene1[key] as BSONObject);
            m_IntroScene["scene1"].Add(temp);
        }

        foreach (string key in scene2.Keys)
        {
            IntroScene temp = new IntroScene(scene2[key] as BSONObject);
            m_IntroScene["scene2"].Add(temp);
        }
        foreach (string key in scene3.Keys)
        {
            IntroScene temp = new IntroScene(scene3[key] as BSONObject);
            m_IntroScene["scene3"].Add(temp);
        }
        foreach (string key in scene4.Keys)
        {
            IntroScene temp = new IntroScene(scene4[key] as BSONObject);
            m_IntroScene["scene4"].Add(temp);
        }
        foreach (string key in scene5.Keys)
        {
            IntroScene temp = new IntroScene(scene5[key] as BSONObject);
            m_IntroScene["scene5"].Add(temp);
        }
    }

    /// <summary>
    /// Stores each local mail by id and also groups it under the hash of its case, area and trigger
    /// names, which is the key FindLocalMail rebuilds.
    /// </summary>
    public void LoadMailContents(BSONObject bson)
    {
        foreach (string key in bson.Keys)
        {
            LocalMailStruct mail = new LocalMailStruct(bson[key] as BSONObject);
            // Add throws ArgumentException when two entries share a mail id.
            m_LocalMail.Add(mail.ID, mail);

            // Example: case STAGE, an area printing as "AREA_1" and trigger 5 hash the string
            // "STAGEAREA_15".
            string s_hash_key = mail.Case.ToString() + mail.Area.ToString() + mail.Trigger.ToString();
            string hash_key = Crypt.SHA1_HASH(s_hash_key);


            if (!m_LocalMailHash.ContainsKey(hash_key))
            {
                m_LocalMailHash[hash_key] = new List<LocalMailStruct>();
            }
            m_LocalMailHash[hash_key].Add(mail);
        }
    }

    /// <summary>
    /// Reads notice mails keyed by their id into m_NoticeMail; it is not one of the LoadStaticFile
    /// steps.
    /// </summary>
    private bool LoadNoticeContents()
    {
        string setting_file_name = "MySource_notice_depoly";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject bson = Read(setting_file_path);

        if (bson.Count <= 0)
        {
            LoadFail();
            return false;
        }

        foreach (string key in bson.Keys)
        {
            MailStruct mail = new MailStruct(bson[key] as BSONObject);
            m_NoticeMail.Add(mail.ID, mail);
        }

        return true;
    }

    /// <summary>
    /// Keeps entries that have a text field: a string becomes a one-item list, an array becomes one
    /// item per element, and any other type leaves an empty list.
    /// </summary>
    private void LoadMessage(BSONObject bson)
    {
        foreach (string key in bson.Keys)
        {
            if (!(bson[key] as BSONObject).ContainsKey("text"))
                continue;

            m_Message[key] = new List<string>();
            if ((bson[key] as BSONObject)["text"].valueType == BSONValue.ValueType.String)
            {
                m_Message[key].Add((bson[key] as BSONObject)["text"].stringValue);
            }
            else if ((bson[key] as BSONObject)["text"].valueType == BSONValue.ValueType.Array)
            {
                BSONArray test = (bson[key] as BSONObject)["text"] as BSONArray;
                for (int i = 0; i < test.Count; i++)
                {
                    m_Message[key].Add(test[i].stringValue);
                }
            }
        }
    }

    /// <summary>
    /// Reads the gem, coin, tiara, special, energy, ranking ticket and starter sections of the shop
    /// display file, plus event products already held in GameSetting; each named section must
    /// exist.
    /// </summary>
    private bool LoadShop()
    {
        string setting_file_name = "MySource_shop_display";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject bson = Read(setting_file_path);

        if (bson.Count <= 0)
        {
            LoadFail();
            return false;
        }

        BSONObject gem_bson = bson["gem"] as BSONObject;
        BSONObject coin_bson = bson["coin"] as BSONObject;
        BSONObject spcial_bson = bson["spcial"] as BSONObject;
        BSONObject starter_bson = bson["starter"] as BSONObject;
        BSONObject tiara_bson = bson["tiara"] as BSONObject;
        BSONObject energy_bson = bson["energy"] as BSONObject;
        BSONObject ranking_bson = bson["ranking_ticket"] as BSONObject;

        foreach (string key in gem_bson.Keys)
        {
            // Section keys must be integers; int.Parse throws otherwise, and Add throws on a
            // repeated number.
            int itemNo = int.Parse(key);
            InappShopV2 shop = new InappShopV2(gem_bson[key] as BSONObject, itemNo, m_text);
            m_GemShopV2.Add(itemNo, shop);
        }

        foreach (string key in coin_bson.Keys)
        {
            int itemNo = int.Parse(key);
            InappShopV2 shop = new InappShopV2(coin_bson[key] as BSONObject, itemNo, m_text);
            m_CoinShopV2.Add(itemNo, shop);
        }

        foreach (string key in tiara_bson.Keys)
        {
            int itemNo = int.Parse(key);
            InappShopV2 shop = new InappShopV2(tiara_bson[key] as BSONObject, itemNo, m_text);
            m_TiaraShopV2.Add(itemNo, shop);
        }

        foreach (string key in spcial_bson.Keys)
        {
            int itemNo = int.Parse(key);
            InappShopV2 shop = new InappShopV2(spcial_bson[key] as BSONObject, itemNo, m_text);
            m_SpcialShopV2.Add(itemNo, shop);
        }

        // Event shop entries come from GameSetting.Instance.EventShopDic, so that dictionary must
        // be filled before step 9 runs.
        foreach (int key in GameSetting.Instance.EventShopDic.Keys)
        {
            InappShopV2 shop = new InappShopV2(GameSetting.Instance.EventShopDic[key] as JSONNode, key, m_text);
            m_EventShopV2.Add(key, shop);
        }

        foreach (string key in energy_bson.Keys)
        {
            int itemNo = int.Parse(key);
            EnergyShop eshop = new EnergyShop(energy_bson[key] as BSONObject, itemNo, m_text);
            m_EnergyShopV2.Add(itemNo, eshop);
        }



        foreach (string key in ranking_bson.Keys)
        {
            int itemNo = int.Parse(key);
            ProductShop pshop = new ProductShop(ranking_bson[key] as BSONObject, itemNo, m_text);
            m_ProductShopV2.Add(itemNo, pshop);
        }

        foreach (string key in starter_bson.Keys)
        {
            if (!Enum.IsDefined(typeof(AreaItems), key))
                continue;

            AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), key);
            if (!m_StartPackage.ContainsKey(area))
            {
                m_StartPackage[area] = new Dictionary<int, InappShopV2>();
            }

            BSONObject start_package = starter_bson[key] as BSONObject;
            foreach (string itemNo in start_package.Keys)
            {
                // In every starter section, entries "3" to "5" are treated as in-game item offers
                // and need a product_id naming an InGameItems member; other entries are starter
                // packages.
                if (itemNo.Equals("3") || itemNo.Equals("4") || itemNo.Equals("5"))
                {
                    string product_id = start_package[itemNo]["product_id"].stringValue;
                    if (!Enum.IsDefined(typeof(InGameItems), product_id))
                        continue;

                    InGameItemShop shop = new InGameItemShop(start_package[itemNo] as BSONObject, m_text);

                    if (!m_InGameItemShop.ContainsKey(shop.Area))
                    {
                        m_InGameItemShop[shop.Area] = new Dictionary<InGameItems, InGameItemShop>();
                    }
                    // Filed under the area the shop struct reports, not the section key; Add
                    // throws if that area already has an offer for the same product.
                    m_InGameItemShop[shop.Area].Add(shop.ProductId, shop);
                }
                else
                {
                    int no = int.Parse(itemNo);

                    InappShopV2 shop = new InappShopV2(start_package[itemNo] as BSONObject, no, m_text);
                    m_StartPackage[area].Add(no, shop);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Adds one event product after loading; Add throws ArgumentException when the id already
    /// exists.
    /// </summary>
    public void AppendEventShop(int id, JSONNode json)
    {
        InappShopV2 shop = new InappShopV2(json, id, m_text);
        m_EventShopV2.Add(id, shop);
    }

    /// <summary>
    /// Reads three spin prices and four match rewards by fixed key names; every key must be present
    /// and each reward type must be a MoneyTypes name.
    /// </summary>
    private bool LoadPowerBall()
    {
        string setting_file_name = "MySource_power_ball";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject bson = Read(setting_file_path);

        if (bson.Count <= 0)
        {
            LoadFail();
            return false;
        }

        m_PowerBallV2Price.Add(PowerBallItems.SPIN_COIN, bson["SPIN_COIN"]["value"].int32Value);
        m_PowerBallV2Price.Add(PowerBallItems.SPIN_FREE, bson["SPIN_FREE"]["value"].int32Value);
        m_PowerBallV2Price.Add(PowerBallItems.SPIN_TICKET, bson["SPIN_TICKET"]["value"].int32Value);

        m_PowerBallV2Reward.Add(PowerBallItems.MATCH_1, new KeyValuePair<MoneyTypes, int>((MoneyTypes)Enum.Parse(typeof(MoneyTypes), bson["MATCH_1"]["type"].stringValue), bson["MATCH_1"]["value"].int32Value));
        m_PowerBallV2Reward.Add(PowerBallItems.MATCH_2, new KeyValuePair<MoneyTypes, int>((MoneyTypes)Enum.Parse(typeof(MoneyTypes), bson["MATCH_2"]["type"].stringValue), bson["MATCH_2"]["value"].int32Value));
        m_PowerBallV2Reward.Add(PowerBallItems.MATCH_3, new KeyValuePair<MoneyTypes, int>((MoneyTypes)Enum.Parse(typeof(MoneyTypes), bson["MATCH_3"]["type"].stringValue), bson["MATCH_3"]["value"].int32Value));
        m_PowerBallV2Reward.Add(PowerBallItems.MATCH_4, new KeyValuePair<MoneyTypes, int>((MoneyTypes)Enum.Parse(typeof(MoneyTypes), bson["MATCH_4"]["type"].stringValue), bson["MATCH_4"]["value"].int32Value));
        return true;
    }

    /// <summary>
    /// Reads per-guest quest triggers and then quest definitions; guests and quests without entries
    /// are left out rather than failing.
    /// </summary>
    private bool LoadQuest()
    {
        string setting_file_name = "MySource_quest";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject bson = Read(setting_file_path);

        if (bson.Count <= 0)
        {
            LoadFail();
            return false;
        }

        BSONObject quest = bson["quest"] as BSONObject;
        BSONObject trigger = bson["trigger"] as BSONObject;

        // Only the count table is cleared; the trigger lists are replaced by index assignment for
        // guests present in the file.
        m_QuestTriggerMaxCount.Clear();
        foreach (GuestItems type in Enum.GetValues(typeof(GuestItems)))
        {
            string key = type.ToString();
            if (!trigger.ContainsKey(key))
            {
                continue;
            }

            m_QuestTriggerMaxCount.Add(type, trigger[key]["count"].int32Value);
            m_QuestTrigger[type] = new List<GuestQuestItems>();

            // Quests are read from fixed field names quest1 to quest5 in that order, so a sixth
            // field would be ignored.
            if (trigger[key].ContainsKey("quest1"))
            {
                GuestQuestItems type1 = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), trigger[key]["quest1"].stringValue);
                m_QuestTrigger[type].Add(type1);
            }

            if (trigger[key].ContainsKey("quest2"))
            {
                GuestQuestItems type2 = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), trigger[key]["quest2"].stringValue);
                m_QuestTrigger[type].Add(type2);
            }

            if (trigger[key].ContainsKey("quest3"))
            {
                GuestQuestItems type3 = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), trigger[key]["quest3"].stringValue);
                m_QuestTrigger[type].Add(type3);
            }

            if (trigger[key].ContainsKey("quest4"))
            {
                GuestQuestItems type4 = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), trigger[key]["quest4"].stringValue);
                m_QuestTrigger[type].Add(type4);
            }

            if (trigger[key].ContainsKey("quest5"))
            {
                GuestQuestItems type5 = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), trigger[key]["quest5"].stringValue);
                m_QuestTrigger[type].Add(type5);
            }
        }

        // Walks the enum rather than the file, so quest entries whose names are not
        // GuestQuestItems members are never read.
        foreach (GuestQuestItems type in Enum.GetValues(typeof(GuestQuestItems)))
        {
            string key = type.ToString();

            if (!quest.ContainsKey(key))
            {
                continue;
            }
            GuestQuestStruct questStruct = new GuestQuestStruct(quest[key] as BSONObject, m_text);
            m_QuestStruct.Add(type, questStruct);
        }

        return true;
    }

    /// <summary>
    /// Reads every costume row and files it under the part it reports; each part's dictionary
    /// exists before any row is read.
    /// </summary>
    private bool LoadCostume()
    {
        string setting_file_name = "MySource_costume";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject bson = Read(setting_file_path);

        if (bson.Count <= 0)
        {
            LoadFail();
            return false;
        }

        foreach (CostumeParts type in Enum.GetValues(typeof(CostumeParts)))
        {
            m_CostumeV2[type] = new Dictionary<string, CostumeStructV2>();
        }

        foreach (string key in bson.Keys)
        {
            CostumeStructV2 cos = new CostumeStructV2(bson[key] as BSONObject, m_text);

            // The skip test uses the file key while the row is stored under cos.ID, so it only
            // skips rows whose file key equals an id already stored for that part.
            if (m_CostumeV2[cos.Parts].ContainsKey(key))
                continue;

            m_CostumeV2[cos.Parts].Add(cos.ID, cos);
        }

        return true;
    }

    /// <summary>
    /// Reads the dress, hair, face and doll sections into per-part display tables and also indexes
    /// every row by its product id across all parts.
    /// </summary>
    private bool LoadCostumeDisplay()
    {
        string setting_file_name = "MySource_costume_display";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject bson = Read(setting_file_path);

        if (bson.Count <= 0)
        {
            LoadFail();
            return false;
        }

        foreach (CostumeParts type in Enum.GetValues(typeof(CostumeParts)))
        {
            m_CostumeDisplayV2[type] = new Dictionary<int, CostumeDisplayV2>();
        }

        BSONObject dress = bson["dress"] as BSONObject;
        BSONObject hair = bson["hair"] as BSONObject;
        BSONObject face = bson["face"] as BSONObject;
        BSONObject doll = bson["doll"] as BSONObject;

        foreach (string key in dress.Keys)
        {
            CostumeDisplayV2 cos = new CostumeDisplayV2(dress[key] as BSONObject);
            m_CostumeDisplayV2[CostumeParts.DRESS].Add(Convert.ToInt32(key), cos);
            // The product index spans all four sections, so Add throws when two display rows share
            // a product id.
            m_CostumeDisplayID.Add(cos.Product, cos);
        }

        foreach (string key in hair.Keys)
        {
            CostumeDisplayV2 cos = new CostumeDisplayV2(hair[key] as BSONObject);
            m_CostumeDisplayV2[CostumeParts.HAIR].Add(Convert.ToInt32(key), cos);
            m_CostumeDisplayID.Add(cos.Product, cos);
        }

        foreach (string key in face.Keys)
        {
            CostumeDisplayV2 cos = new CostumeDisplayV2(face[key] as BSONObject);
            // The face section is filed under the EYE part.
            m_CostumeDisplayV2[CostumeParts.EYE].Add(Convert.ToInt32(key), cos);
            m_CostumeDisplayID.Add(cos.Product, cos);
        }

        foreach (string key in doll.Keys)
        {
            CostumeDisplayV2 cos = new CostumeDisplayV2(doll[key] as BSONObject);
            m_CostumeDisplayV2[CostumeParts.DOLL].Add(Convert.ToInt32(key), cos);
            m_CostumeDisplayID.Add(cos.Product, cos);
        }
        return true;
    }

    /// <summary>
    /// Builds episodes for every EpisodeTypes member except NONE and stories for every StoryTypes
    /// member except NONE and ST_0000, passing the message table to each.
    /// </summary>
    private bool LoadScenario()
    {
        string setting_file_name = "MySource_scenario";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject bson = Read(setting_file_path);

        if (bson.Count <= 0)
        {
            LoadFail();
            return false;
        }

        var episode_bson = bson["episode"] as BSONObject;
        var story_bson = bson["story"] as BSONObject;

        foreach(EpisodeTypes episodeType in Enum.GetValues(typeof(EpisodeTypes)))
        {
            if (episodeType == EpisodeTypes.NONE) continue;

            // m_Message is filled by the language step, so this step must run after it; a missing
            // episode name passes null to the constructor.
            m_EpisodeStruct[episodeType] = new EpisodeStruct(episode_bson[episodeType.ToString()] as BSONObject, m_Message);
        }

        foreach (StoryTypes storyType in Enum.GetValues(typeof(StoryTypes)))
        {
            if (storyType == StoryTypes.NONE) continue;
            if (storyType == StoryTypes.ST_0000) continue; // 이 데이텉는 BSON static쪽에 들어 있기 때문에 암호화 하지 않기 위해 잠시 배제

            m_StoryStruct[storyType] = new StoryStruct(story_bson[storyType.ToString()] as BSONObject, m_Message);
        }

        return true;
    }

    /// <summary>
    /// Reads three policy strings from the GRAMPUS object and the name and link pairs from the
    /// PRIVACY array.
    /// </summary>
    private bool LoadPolicy()
    {
        string setting_file_name = "MySource_policy";
        string setting_file_path = m_FilePath + setting_file_name;
        BSONObject bson = Read(setting_file_path);

        if (bson.Count <= 0)
        {
            LoadFail();
            return false;
        }

        var grampus = bson["GRAMPUS"] as BSONObject;
        var privacy = bson["PRIVACY"] as BSONArray;

        m_PrivacyPolicy.Add("version", grampus["version"].stringValue);
        m_PrivacyPolicy.Add("faq", grampus["faq"].stringValue);
        m_PrivacyPolicy.Add("policy", grampus["policy"].stringValue);

        // Each array element must have NAME and link fields; pairs keep array order.
        for(int i=0; i< privacy.Count; i++)
        {
            KeyValuePair<string, string> pair = new KeyValuePair<string, string>(privacy[i]["NAME"].stringValue, privacy[i]["link"].stringValue);
            m_PrivacyPolicyLinks.Add(pair);
        }

        return true;
    }

    #region Get
    /// <summary>
    /// Returns the stored dictionary itself, so changes made by a caller affect every later lookup.
    /// </summary>
    public Dictionary<string, string> GetText(string key)
    {
        if (m_text.ContainsKey(key))
        {
            return m_text[key];
        }
        throw new DataNotFoundException("Not Find Key: " + key);
    }

    public AreaStruct GetItemInfo(AreaItems item)
    {
        if (!m_area.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_area[item];
    }

    public GuestStruct GetItemInfo(GuestItems item)
    {
        if (!m_guest.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_guest[item];
    }

    /// <summary>
    /// Scans all item rows and returns those matching both the area and the type string; it returns
    /// an empty list when nothing matches.
    /// </summary>
    public List<ItemStruct> GetItemList(AreaItems item, string type)
    {
        List<ItemStruct> list = m_item.Values.ToList<ItemStruct>();
        List<ItemStruct> temp = list.FindAll(i => i.Area == item && type == i.Type);
        return temp;
    }

    public ItemStruct GetItemInfo(BowlItems item)
    {
        string key = item.ToString();
        if (!m_item.ContainsKey(key))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_item[key];
    }

    /// <summary>
    /// BowlItems.None yields an empty BowlStruct without a table lookup; any other bowl needs a
    /// price row for its name and level or this throws DataNotFoundException.
    /// </summary>
    public BowlStruct GetItemInfo(BowlItems item, int lv)
    {
        // 국자는 업그레이드 정보가 없음.
        if (item == BowlItems.None)
        {
            return new BowlStruct();
        }

        UpgradeStruct price = GetUpgradePrice(item.ToString(), lv);

        if (price == null)
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }

        return new BowlStruct(item, price);
    }

    public ItemStruct GetItemInfo(MachineItems item)
    {
        string key = item.ToString();
        if (!m_item.ContainsKey(key))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_item[key];
    }

    /// <summary>
    /// Needs both an operation time row and a slot row for the machine at the given levels; the
    /// naming rule is optional and passed as null when absent.
    /// </summary>
    public MachineStruct GetItemInfo(MachineItems item, int operation_lv, int slot_lv)
    {
        UpgradeStruct operation = GetUpgradeOperationTime(item.ToString(), operation_lv);
        UpgradeStruct slot = GetUpgradeSlot(item.ToString(), slot_lv);

        if (operation == null)
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }

        if (slot == null)
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }

        if (m_naming.ContainsKey(item))
        {
            return new MachineStruct(item, operation, slot, m_naming[item]);
        }
        else
        {
            return new MachineStruct(item, operation, slot, null);
        }
    }

    public ItemStruct GetItemInfo(StuffItems item)
    {
        string key = item.ToString();
        if (!m_item.ContainsKey(key))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_item[key];
    }


    /// <summary>
    /// Builds a stuff struct from the price row for the item's name and level, throwing when the
    /// row is missing.
    /// </summary>
    public StuffStruct GetItemInfo(StuffItems item, int lv)
    {
        UpgradeStruct price = GetUpgradePrice(item.ToString(), lv);

        if (price == null)
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }

        return new StuffStruct(item, price);
    }

    public ItemStruct GetItemInfo(TableItems item)
    {
        string key = item.ToString();
        if (!m_item.ContainsKey(key))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_item[key];
    }


    /// <summary>
    /// Table items use the slot upgrade table, keyed by the item's name and level.
    /// </summary>
    public TableStruct GetItemInfo(TableItems item, int lv)
    {
        UpgradeStruct slot = GetUpgradeSlot(item.ToString(), lv);

        if (slot == null)
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }

        return new TableStruct(item, slot);
    }

    public ItemStruct GetItemInfo(InteriorItems item)
    {
        string key = item.ToString();
        if (!m_item.ContainsKey(key))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_item[key];
    }

    /// <summary>
    /// Returns null for every input.
    /// </summary>
    public InteriorStruct GetItemInfo(InteriorItems item, int lv)
    {
        return null;
    }

    // Stage 리스트
    public List<int> GetStage(AreaItems item)
    {
        // Loads the area's stage data on first use, then returns the normal stage numbers in
        // dictionary enumeration order.
        if (!m_LoadedStageLevel.Contains(item))
        {
            LoadStageLevel(item);
        }

        if (!m_stages.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_stages[item].Keys.ToList<int>();
    }

    /// <summary>
    /// The stage data is loaded here and GetStage checks again, so the load happens once either
    /// way.
    /// </summary>
    public int GetNormalStageCount(AreaItems item)
    {
        if (!m_LoadedStageLevel.Contains(item))
        {
            LoadStageLevel(item);
        }

        return GetStage(item).Count;
    }

    /// <summary>
    /// Does not load stage data; for an area not yet read by a lazy getter the dictionary from
    /// LoadStages is empty and this throws "Not Found Stage".
    /// </summary>
    public StageStruct GetNormalStageSetting(AreaItems item, int stage)
    {
        if (!m_stages.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Area: " + item.ToString());
        }
        if (!m_stages[item].ContainsKey(stage))
        {
            throw new DataNotFoundException("Not Found Stage: " + stage.ToString());
        }
        return m_stages[item][stage];
    }

    /// <summary>
    /// Loads on first use, then throws when the area or stage has no order list, which includes
    /// stages whose entry had no orders.
    /// </summary>
    public List<OrderStruct> GetStageOrder(AreaItems item, int stage)
    {
        if (!m_LoadedStageLevel.Contains(item))
        {
            LoadStageLevel(item);
        }

        if (!m_orders.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Area: " + item.ToString());
        }
        if (!m_orders[item].ContainsKey(stage))
        {
            throw new DataNotFoundException("Not Found Stage: " + stage.ToString());
        }
        return m_orders[item][stage];
    }

    #region 여러 단계에서 쓰는 Extern 함수에서 X 필드 확인하는 함수
    /// <summary>
    /// Outside normal mode every item is allowed; in normal mode the item must be in the stage's
    /// opened bowls, which include bowls opened by earlier stages read from the file.
    /// </summary>
    public bool IsEnableItem(AreaItems area, int stage_no, BowlItems item)
    {
        if (GameExtern.Instance.IsNormalMode)
        {
            StageStruct stage = GetNormalStageSetting(area, stage_no);
            if (stage.OpenedBowl.Contains(item))
            {
                return true;
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Same rule for goods, using the stage's opened goods.
    /// </summary>
    public bool IsEnableItem(AreaItems area, int stage_no, GoodsItems item)
    {
        if (GameExtern.Instance.IsNormalMode)
        {
            StageStruct stage = GetNormalStageSetting(area, stage_no);
            if (stage.OpenedGoods.Contains(item))
            {
                return true;
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Same rule for guests, using the stage's opened guests.
    /// </summary>
    public bool IsEnableItem(AreaItems area, int stage_no, GuestItems item)
    {
        if (GameExtern.Instance.IsNormalMode)
        {
            StageStruct stage = GetNormalStageSetting(area, stage_no);
            if (stage.OpenedGuest.Contains(item))
            {
                return true;
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Same rule for machines, using the stage's opened machines.
    /// </summary>
    public bool IsEnableItem(AreaItems area, int stage_no, MachineItems item)
    {
        if (GameExtern.Instance.IsNormalMode)
        {
            StageStruct stage = GetNormalStageSetting(area, stage_no);
            if (stage.OpenedMachine.Contains(item))
            {
                return true;
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Same rule for stuff, using the stage's opened stuff.
    /// </summary>
    public bool IsEnableItem(AreaItems area, int stage_no, StuffItems item)
    {
        if (GameExtern.Instance.IsNormalMode)
        {
            StageStruct stage = GetNormalStageSetting(area, stage_no);
            if (stage.OpenedStuff.Contains(item))
            {
                return true;
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Same rule for worktables, using the stage's opened worktables.
    /// </summary>
    public bool IsEnableItem(AreaItems area, int stage_no, TableItems item)
    {
        if (GameExtern.Instance.IsNormalMode)
        {
            StageStruct stage = GetNormalStageSetting(area, stage_no);
            if (stage.OpenedWorktable.Contains(item))
            {
                return true;
            }
            return false;
        }
        else
        {
            return true;
        }
    }
    #endregion

    #region 아이템이 잠겨있는 경우 열리는 스테이지를 반환.
    /// <summary>
    /// Returns the first normal stage, in dictionary enumeration order, whose IsOpen reports the
    /// bowl; it does not load stage data and throws when no stage matches.
    /// </summary>
    public int GetItemOpenStage(AreaItems area, BowlItems item)
    {
        if (!m_stages.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
        }

        foreach (KeyValuePair<int, StageStruct> key in m_stages[area])
        {
            if (key.Value.IsOpen(item))
            {
                return key.Key;
            }
        }

        throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
    }

    /// <summary>
    /// Goods form of the same search; throws when no stage opens the goods.
    /// </summary>
    public int GetItemOpenStage(AreaItems area, GoodsItems item)
    {
        if (!m_stages.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
        }

        foreach (KeyValuePair<int, StageStruct> key in m_stages[area])
        {
            if (key.Value.IsOpen(item))
            {
                return key.Key;
            }
        }

        throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
    }

    /// <summary>
    /// Guest form of the same search; throws when no stage opens the guest.
    /// </summary>
    public int GetItemOpenStage(AreaItems area, GuestItems item)
    {
        if (!m_stages.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
        }

        foreach (KeyValuePair<int, StageStruct> key in m_stages[area])
        {
            if (key.Value.IsOpen(item))
            {
                return key.Key;
            }
        }

        throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
    }

    /// <summary>
    /// Machine form of the same search; throws when no stage opens the machine.
    /// </summary>
    public int GetItemOpenStage(AreaItems area, MachineItems item)
    {
        if (!m_stages.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
        }

        foreach (KeyValuePair<int, StageStruct> key in m_stages[area])
        {
            if (key.Value.IsOpen(item))
            {
                return key.Key;
            }
        }

        throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
    }

    /// <summary>
    /// Stuff form of the same search; throws when no stage opens the stuff.
    /// </summary>
    public int GetItemOpenStage(AreaItems area, StuffItems item)
    {
        if (!m_stages.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
        }

        foreach (KeyValuePair<int, StageStruct> key in m_stages[area])
        {
            if (key.Value.IsOpen(item))
            {
                return key.Key;
            }
        }

        throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
    }

    /// <summary>
    /// Worktable form of the same search; throws when no stage opens the worktable.
    /// </summary>
    public int GetItemOpenStage(AreaItems area, TableItems item)
    {
        if (!m_stages.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
        }

        foreach (KeyValuePair<int, StageStruct> key in m_stages[area])
        {
            if (key.Value.IsOpen(item))
            {
                return key.Key;
            }
        }

        throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
    }

    /// <summary>
    /// String form of the search; unlike the typed overloads it returns 0 when no stage matches,
    /// though an unknown area still throws.
    /// </summary>
    public int GetItemOpenStage(AreaItems area, string item)
    {
        if (!m_stages.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");
        }

        foreach (KeyValuePair<int, StageStruct> key in m_stages[area])
        {
            if (key.Value.IsOpen(item))
            {
                return key.Key;
            }
        }

        return 0;
    }
    #endregion


    /// <summary>
    /// Returns the stored list itself, one row per function key of the machine.
    /// </summary>
    public List<MachineTable> GetMachineFunc(MachineItems item)
    {
        if (!m_machinetable.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_machinetable[item];
    }

    public GoodsStruct GetItemInfo(GoodsItems item)
    {
        if (!m_goods.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_goods[item];
    }

    public ProductStruct GetItemInfo(ProductItems item)
    {
        if (!m_bowlimage.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }
        return m_bowlimage[item];
    }

    /// <summary>
    /// Throws DataNotFoundException for goods without a loaded entry.
    /// </summary>
    public int GetGoodsTimeBonus(GoodsItems id)
    {
        if (m_goods.ContainsKey(id))
        {
            return m_goods[id].TimeBonus;
        }
        else
        {
            throw new DataNotFoundException("Not Found Goods [key=" + id.ToString() + "]");
        }
    }

    /// <summary>
    /// Sums the wait time of each listed goods; example: goods with wait times 10 and 15 give 25,
    /// an empty list gives 0, and an unknown goods throws.
    /// </summary>
    public int GetGoodsDefaultWaitTime(List<GoodsItems> goods)
    {
        int defaultWaitTime = 0;

        foreach (GoodsItems item in goods)
        {
            defaultWaitTime += GetItemInfo(item).WaitTime;
        }

        return defaultWaitTime;
    }

    /// <summary>
    /// Needs a goods list for the bowl in m_makegoods, which exists only for bowls that some goods
    /// entry names (or None for goods without a bowl); otherwise the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public GoodsRecipe GetRecipe(BowlInfo bowl)
    {
        return new GoodsRecipe(bowl, m_makegoods[bowl.ID], m_makebowlimage[bowl.ID]);
    }

    /// <summary>
    /// Returns null, rather than throwing, when either the item name or the level is missing; the
    /// other upgrade getters below follow the same rule for their own tables.
    /// </summary>
    public UpgradeStruct GetUpgradeOperationTime(string key, int lv)
    {
        if (!m_upgrade_Operation.ContainsKey(key))
        {
            return null;
        }
        if (!m_upgrade_Operation[key].ContainsKey(lv))
        {
            return null;
        }
        return m_upgrade_Operation[key][lv];
    }

    public UpgradeStruct GetUpgradeSlot(string key, int lv)
    {
        if (!m_upgrade_Slot.ContainsKey(key))
        {
            return null;
        }
        if (!m_upgrade_Slot[key].ContainsKey(lv))
        {
            return null;
        }
        return m_upgrade_Slot[key][lv];
    }

    public UpgradeStruct GetUpgradePrice(string key, int lv)
    {
        if (!m_upgrade_Price.ContainsKey(key))
        {
            return null;
        }
        if (!m_upgrade_Price[key].ContainsKey(lv))
        {
            return null;
        }
        return m_upgrade_Price[key][lv];
    }

    public UpgradeStruct GetUpgradePlaytime(string key, int lv)
    {
        if (!m_upgrade_Playtime.ContainsKey(key))
        {
            return null;
        }
        if (!m_upgrade_Playtime[key].ContainsKey(lv))
        {
            return null;
        }
        return m_upgrade_Playtime[key][lv];
    }

    public UpgradeStruct GetUpgradeWaittime(string key, int lv)
    {
        if (!m_upgrade_Waittime.ContainsKey(key))
        {
            return null;
        }
        if (!m_upgrade_Waittime[key].ContainsKey(lv))
        {
            return null;
        }
        return m_upgrade_Waittime[key][lv];
    }

    public UpgradeStruct GetUpgradeBonus(string key, int lv)
    {
        if (!m_upgrade_Bonus.ContainsKey(key))
        {
            return null;
        }
        if (!m_upgrade_Bonus[key].ContainsKey(lv))
        {
            return null;
        }
        return m_upgrade_Bonus[key][lv];
    }

    /// <summary>
    /// Throws when the area has no items or the item number is missing.
    /// </summary>
    public InGameItemsStruct GetGameItem(AreaItems area, int no)
    {
        if (!m_ingames.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Fount InGameItemsStruct Area: " + area);
        }
        if (!m_ingames[area].ContainsKey(no))
        {
            throw new DataNotFoundException("Not Fount InGameItemsStruct No: " + no);
        }
        return m_ingames[area][no];
    }

    /// <summary>
    /// Scans the area's items for a matching ItemID and returns the first found, or null; only a
    /// missing area throws.
    /// </summary>
    public InGameItemsStruct GetGameItem(AreaItems area, InGameItems item)
    {
        if (!m_ingames.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Fount InGameItemsStruct Area: " + area);
        }

        foreach (KeyValuePair<int, InGameItemsStruct> key in m_ingames[area])
        {
            if (key.Value.ItemID == item)
            {
                return key.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Like the scan above but matches SpcialItemId, and returns null instead of throwing for a
    /// missing area.
    /// </summary>
    public InGameItemsStruct GetSpcialGameItem(AreaItems area, InGameItems item)
    {
        if (!m_ingames.ContainsKey(area))
        {
            return null;
        }

        List<InGameItemsStruct> list = m_ingames[area].Values.ToList<InGameItemsStruct>();
        InGameItemsStruct temp = list.Find(i => i.SpcialItemId == item);
        return temp;
    }

    /// <summary>
    /// Cycles through the bonus rows: num = no % Count, then key num + 1. Example: with 7 rows
    /// keyed 1 to 7, no 9 gives 9 % 7 = 2 and row 3. A count of 0 throws DivideByZeroException, and
    /// a negative no gives a negative remainder and a key that is missing.
    /// </summary>
    public DailyBonusStruct GetBonus(int no)
    {
        int num = no % m_dailyBonus.Count;
        return m_dailyBonus[num + 1];
    }

    public List<PictureBook> GetPictureBook(AreaItems area)
    {
        if (m_picturebook.ContainsKey(area))
        {
            return m_picturebook[area];
        }

        throw new DataNotFoundException("Not Fount PictureBook AreaItems: " + area);
    }

    /// <summary>
    /// Returns a new list with the same step objects, so callers can reorder or remove steps
    /// without changing the stored tutorial.
    /// </summary>
    public List<TutorialStruct> GetTutorialList(GoodsItems goods)
    {
        if (!m_tutorial.ContainsKey(goods))
        {
            return null;
        }
        return new List<TutorialStruct>(m_tutorial[goods]);
    }

    public List<TutorialStruct> GetTutorialList(string key)
    {
        if (!m_ui_tutorial.ContainsKey(key))
        {
            return null;
        }
        return new List<TutorialStruct>(m_ui_tutorial[key]);
    }

    public List<IntroScene> GetIntroScene(string scenename)
    {
        if (!m_IntroScene.ContainsKey(scenename))
        {
            throw new DataNotFoundException("Not Fount TutotalStruct m_IntroScene: " + scenename);
        }
        return m_IntroScene[scenename];
    }

    /// <summary>
    /// Returns null for an unknown mail id.
    /// </summary>
    public LocalMailStruct GetLocalMail(LocalMailID id)
    {
        if (!m_LocalMail.ContainsKey(id))
        {
            return null;
        }
        return m_LocalMail[id];
    }

    /// <summary>
    /// Rebuilds the hash from the ACHIVES case name, area name and trigger name, matching the key
    /// LoadMailContents built, and returns the ids in the group or an empty list.
    /// </summary>
    public List<LocalMailID> FindLocalMail(AreaItems area, AchivementItems trigger)
    {
        string s_hash_key = LocalMailSendCase.ACHIVES.ToString() + area.ToString() + trigger.ToString();
        string hash_key = Crypt.SHA1_HASH(s_hash_key);
        List<LocalMailID> ret = new List<LocalMailID>();

        if (m_LocalMailHash.ContainsKey(hash_key))
        {
            foreach (LocalMailStruct temp in m_LocalMailHash[hash_key])
            {
                ret.Add(temp.ID);
            }
        }
        return ret;
    }

    /// <summary>
    /// Stage form of the lookup, hashing the STAGE case name, area name and trigger number.
    /// </summary>
    public List<LocalMailID> FindLocalMail(AreaItems area, int trigger)
    {
        string s_hash_key = LocalMailSendCase.STAGE.ToString() + area.ToString() + trigger.ToString();
        string hash_key = Crypt.SHA1_HASH(s_hash_key);
        List<LocalMailID> ret = new List<LocalMailID>();

        if (m_LocalMailHash.ContainsKey(hash_key))
        {
            foreach (LocalMailStruct temp in m_LocalMailHash[hash_key])
            {
                ret.Add(temp.ID);
            }
        }
        return ret;
    }

    /// <summary>
    /// Keeps mails whose start is strictly before and expiry strictly after the current UTC time,
    /// then sorts them by creation date, oldest first.
    /// </summary>
    public List<MailStruct> GetNoticeMail()
    {
        List<MailStruct> ret = m_NoticeMail.Values.ToList<MailStruct>().FindAll(i => i.StartDate < DateTime.UtcNow && i.ExpireDate > DateTime.UtcNow);
        ret.Sort(new Comparison<MailStruct>((MailStruct x, MailStruct y) => { return x.CreatDate.CompareTo(y.CreatDate); }));
        return ret;
    }

    /// <summary>
    /// A missing id returns a fixed fallback for EXIT_QUESTION and a "Key Not Found!" text
    /// otherwise; a single entry is returned directly; with several, Range(0, cnt) picks one
    /// uniformly since its integer maximum is exclusive. An empty list gives index 0 and throws.
    /// </summary>
    public string GetMessage(string id)
    {
        if (!m_Message.ContainsKey(id))
        {
            if (id.CompareTo("EXIT_QUESTION") == 0)
            {
                return "게임을 종료하시겠습니까?";
            }
            else
            {
                return id + ": Key Not Found!";
            }
        }
        else if (m_Message[id].Count == 1)
        {
            return m_Message[id][0];
        }

        int cnt = m_Message[id].Count;
        int idx = UnityEngine.Random.Range(0, cnt);

        return m_Message[id][idx];
    }

    /// <summary>
    /// Returns the entry at idx when the id has several texts; with one text idx is ignored, and an
    /// idx outside the list throws.
    /// </summary>
    public string GetMessage(string id, int idx)
    {
        if (!m_Message.ContainsKey(id))
        {
            return id + ": Key Not Found!";
        }
        else if (m_Message[id].Count == 1)
        {
            return m_Message[id][0];
        }

        int cnt = m_Message[id].Count;

        return m_Message[id][idx];
    }

    /// <summary>
    /// Flattens the per-area offers into one dictionary; Add throws when two areas offer the same
    /// InGameItems product.
    /// </summary>
    public Dictionary<InGameItems, InGameItemShop> GetInGameItem()
    {
        Dictionary<InGameItems, InGameItemShop> ingameitems = new Dictionary<InGameItems, InGameItemShop>();

        foreach (var item in m_InGameItemShop)
        {
            foreach (var item2 in item.Value)
            {
                ingameitems.Add(item2.Key, item2.Value);
            }
        }

        return ingameitems;
    }

    /// <summary>
    /// Throws when the area has no offers or lacks the requested product.
    /// </summary>
    public InGameItemShop GetInGameItemShopDisplay(AreaItems area, InGameItems item)
    {
        if (!m_InGameItemShop.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Found Key: " + area.ToString());
        }

        if (!m_InGameItemShop[area].ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }

        return m_InGameItemShop[area][item];
    }

    /// <summary>
    /// Returns the area's offers sorted by their Stage value.
    /// </summary>
    public List<InGameItemShop> GetInGameItemShopDisplay(AreaItems area)
    {
        if (!m_InGameItemShop.ContainsKey(area))
        {
            throw new DataNotFoundException("Not Found Key: " + area.ToString());
        }

        List<InGameItemShop> list = m_InGameItemShop[area].Values.ToList<InGameItemShop>();
        list.Sort(new Comparison<InGameItemShop>((InGameItemShop x, InGameItemShop y) => { return x.Stage.CompareTo(y.Stage); }));

        return list;
    }

    public int GetSettingValue(SettingType item)
    {
        return m_Setting[item];
    }

    /// <summary>
    /// Returns 0 for a guest without a trigger entry in the quest file.
    /// </summary>
    public int GuestQuestTriggerMaxCount(GuestItems item)
    {
        if (!m_QuestTriggerMaxCount.ContainsKey(item))
        {
            return 0;
        }
        return m_QuestTriggerMaxCount[item];
    }

    /// <summary>
    /// Returns a new empty list for a guest without triggers, but the stored list itself otherwise.
    /// </summary>
    public List<GuestQuestItems> GetTriggerQuest(GuestItems item)
    {
        if (!m_QuestTrigger.ContainsKey(item))
        {
            return new List<GuestQuestItems>();
        }
        return m_QuestTrigger[item];
    }

    /// <summary>
    /// Returns the first guest, in dictionary enumeration order, whose trigger list holds the
    /// quest, or None when no guest does.
    /// </summary>
    public GuestItems GetGuestByQuestID(GuestQuestItems id)
    {
        foreach (var item in m_QuestTrigger)
        {
            if (item.Value.Contains(id))
            {
                return item.Key;
            }
        }

        return GuestItems.None;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a quest without a definition in the quest file.
    /// </summary>
    public GuestQuestStruct GetGuestQuest(GuestQuestItems item)
    {
        return m_QuestStruct[item];
    }

    public List<SystemLanguageEx> GetSupportLanguages()
    {
        return m_SupportLanguages;
    }

    /// <summary>
    /// True only when the area has a share list in the settings file and that list contains the
    /// stage number.
    /// </summary>
    public bool IsShowFacebookShare(AreaItems area, int stage)
    {
        if (!m_ShowFaceBookShareStage.ContainsKey(area))
        {
            return false;
        }

        if (!m_ShowFaceBookShareStage[area].Contains(stage))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Scales a time by the play time factor for the current platform and area and rounds up;
    /// example: factor 1.25 and time 30 give 37.5, returned as 38. Area NONE has no factor and
    /// throws KeyNotFoundException.
    /// </summary>
    public int PlayTimeCorrection(AreaItems area, int time)
    {
        double t = m_PlatformPlayTimeCorrection[Config.Instance.PLATFORM][area] * time;

        return (int)Math.Ceiling(t);
    }

    /// <summary>
    /// Wait time counterpart, using the second factor from each area's array and the same round-up.
    /// </summary>
    public int WaitTimeCorrection(AreaItems area, int time)
    {
        double t = m_PlatformWaitTimeCorrection[Config.Instance.PLATFORM][area] * time;

        return (int)Math.Ceiling(t);
    }

    #region config에 따른 반환 함수
    /// <summary>
    /// Loads the area's stage data on first use, then returns the master stage settings or throws
    /// when the area or stage is missing.
    /// </summary>
    public StageStruct GetMasterStageSetting(AreaItems item, int stage)
    {
        if (!m_LoadedStageLevel.Contains(item))
        {
            LoadStageLevel(item);
        }

        if (!m_masters.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Area: " + item.ToString());
        }
        if (!m_masters[item].ContainsKey(stage))
        {
            throw new DataNotFoundException("Not Found Stage: " + stage.ToString());
        }

        return m_masters[item][stage];
    }

    /// <summary>
    /// Loads on first use, then returns the master stage's orders or throws when the stage had
    /// none.
    /// </summary>
    public List<OrderStruct> GetMasterStageOrder(AreaItems item, int stage)
    {
        if (!m_LoadedStageLevel.Contains(item))
        {
            LoadStageLevel(item);
        }

        if (!m_masterorders.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Area: " + item.ToString());
        }
        if (!m_masterorders[item].ContainsKey(stage))
        {
            throw new DataNotFoundException("Not Found Stage: " + stage.ToString());
        }

        return m_masterorders[item][stage];
    }

    /// <summary>
    /// Returns the master stage numbers in dictionary enumeration order after loading the area's
    /// stage data.
    /// </summary>
    public List<int> GetMasterStage(AreaItems item)
    {
        if (!m_LoadedStageLevel.Contains(item))
        {
            LoadStageLevel(item);
        }

        if (!m_LoadedStageLevel.Contains(item))
        {
            LoadStageLevel(item);
        }

        if (!m_masters.ContainsKey(item))
        {
            throw new DataNotFoundException("Not Found Key: " + item.ToString());
        }

        return m_masters[item].Keys.ToList<int>();
    }

    public int GetMasterStageCount(AreaItems item)
    {
        if (!m_LoadedStageLevel.Contains(item))
        {
            LoadStageLevel(item);
        }

        return GetMasterStage(item).Count;
    }

    #endregion

    #region ShopV2

    /// <summary>
    /// Returns a new list of the ranking ticket products sorted by their Seq value; the display
    /// getters below build and sort their lists the same way.
    /// </summary>
    public List<ProductShop> GetProductShopDisplayV2()
    {
        List<ProductShop> list = m_ProductShopV2.Values.ToList<ProductShop>();
        list.Sort(new Comparison<ProductShop>((ProductShop x, ProductShop y) => { return x.Seq.CompareTo(y.Seq); }));
        return list;
    }

    public List<EnergyShop> GetEnergyShopDisplayV2()
    {
        List<EnergyShop> list = m_EnergyShopV2.Values.ToList<EnergyShop>();
        list.Sort(new Comparison<EnergyShop>((EnergyShop x, EnergyShop y) => { return x.Seq.CompareTo(y.Seq); }));
        return list;
    }

    public List<InappShopV2> GetGemShopDisplayV2()
    {
        List<InappShopV2> list = m_GemShopV2.Values.ToList<InappShopV2>();
        list.Sort(new Comparison<InappShopV2>((InappShopV2 x, InappShopV2 y) => { return x.Seq.CompareTo(y.Seq); }));
        return list;
    }

    public List<InappShopV2> GetCoinShopDisplayV2()
    {
        List<InappShopV2> list = m_CoinShopV2.Values.ToList<InappShopV2>();
        list.Sort(new Comparison<InappShopV2>((InappShopV2 x, InappShopV2 y) => { return x.Seq.CompareTo(y.Seq); }));
        return list;
    }

    public List<InappShopV2> GetTiaraShopDisplayV2()
    {
        List<InappShopV2> list = m_TiaraShopV2.Values.ToList<InappShopV2>();
        list.Sort(new Comparison<InappShopV2>((InappShopV2 x, InappShopV2 y) => { return x.Seq.CompareTo(y.Seq); }));
        return list;
    }

    public List<InappShopV2> GetSpcialShopDisplayV2()
    {
        List<InappShopV2> list = m_SpcialShopV2.Values.ToList<InappShopV2>();
        list.Sort(new Comparison<InappShopV2>((InappShopV2 x, InappShopV2 y) => { return x.Seq.CompareTo(y.Seq); }));
        return list;
    }

    public List<InappShopV2> GetStarterPackDisplay(AreaItems area)
    {
        if (!m_StartPackage.ContainsKey(area))
        {
            return new List<InappShopV2>();
        }
        List<InappShopV2> list = m_StartPackage[area].Values.ToList<InappShopV2>();
        list.Sort(new Comparison<InappShopV2>((InappShopV2 x, InappShopV2 y) => { return x.Seq.CompareTo(y.Seq); }));
        return list;
    }

    /// <summary>
    /// Outside the event period this throws NotEventDateException instead of returning an empty
    /// list.
    /// </summary>
    public List<InappShopV2> GetEventShopDisplayV2()
    {
        if (IsEventDate())
        {
            List<InappShopV2> list = m_EventShopV2.Values.ToList<InappShopV2>();
            list.Sort(new Comparison<InappShopV2>((InappShopV2 x, InappShopV2 y) => { return x.Seq.CompareTo(y.Seq); }));
            return list;
        }
        else
        {
            throw new NotEventDateException();
        }
    }

    /// <summary>
    /// The window is inclusive: a current UTC time equal to EventStartDate or EventEndDate counts
    /// as inside, and the EventShop flag must be set.
    /// </summary>
    public bool IsEventDate()
    {
        if (GameSetting.Instance.EventShop)
        {
            DateTime now = DateTime.UtcNow;
            if (now < GameSetting.Instance.EventStartDate)
            {
                return false;
            }
            if (now > GameSetting.Instance.EventEndDate)
            {
                return false;
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Maps a zero-based position onto the file's item number: seq 0 reads key 1. The error message
    /// reports seq, not the key that was missing.
    /// </summary>
    public ProductShop GetProductShopDisplayV2(int seq)
    {
        if (m_ProductShopV2.ContainsKey(seq + 1))
        {
            return m_ProductShopV2[seq + 1];
        }
        else
        {
            throw new DataNotFoundException("Not Found Key: " + seq.ToString());
        }
    }
    public EnergyShop GetEnergyShopDisplayV2(int seq)
    {
        if (m_EnergyShopV2.ContainsKey(seq + 1))
        {
            return m_EnergyShopV2[seq + 1];
        }
        else
        {
            throw new DataNotFoundException("Not Found Key: " + seq.ToString());
        }
    }

    public InappShopV2 GetGemShopDisplayV2(int seq)
    {
        if (m_GemShopV2.ContainsKey(seq + 1))
        {
            return m_GemShopV2[seq + 1];
        }
        else
        {
            throw new DataNotFoundException("Not Found Key: " + seq.ToString());
        }
    }

    public InappShopV2 GetCoinShopDisplayV2(int seq)
    {
        if (m_CoinShopV2.ContainsKey(seq + 1))
        {
            return m_CoinShopV2[seq + 1];
        }
        else
        {
            throw new DataNotFoundException("Not Found Key: " + seq.ToString());
        }
    }

    public InappShopV2 GetTiaraShopDisplayV2(int seq)
    {
        if (m_TiaraShopV2.ContainsKey(seq + 1))
        {
            return m_TiaraShopV2[seq + 1];
        }
        else
        {
            throw new DataNotFoundException("Not Found Key: " + seq.ToString());
        }
    }

    public InappShopV2 GetSpcialShopDisplayV2(int seq)
    {
        if (m_SpcialShopV2.ContainsKey(seq + 1))
        {
            return m_SpcialShopV2[seq + 1];
        }
        else
        {
            throw new DataNotFoundException("Not Found Key: " + seq.ToString());
        }
    }

    /// <summary>
    /// Unlike the other index getters, seq is a position in the Seq-sorted list, not a file key; a
    /// missing area or a seq past the end returns null.
    /// </summary>
    public InappShopV2 GetStarterPackDisplay(AreaItems area, int seq)
    {
        if (!m_StartPackage.ContainsKey(area))
        {
            return null;
        }

        List<InappShopV2> list = GetStarterPackDisplay(area);
        if (list.Count <= seq)
        {
            return null;
        }
        return list[seq];
    }

    /// <summary>
    /// Checks the event period first, then maps seq to key seq + 1.
    /// </summary>
    public InappShopV2 GetEventShopDisplayV2(int seq)
    {
        if (IsEventDate())
        {
            if (m_EventShopV2.ContainsKey(seq + 1))
            {
                return m_EventShopV2[seq + 1];
            }
            else
            {
                throw new DataNotFoundException("Not Found Key: " + seq.ToString());
            }
        }
        else
        {
            throw new NotEventDateException();
        }
    }
    #endregion

    #region Costume 2.0
    /// <summary>
    /// Indexes the part directly; every part has a dictionary after LoadCostume, so before that
    /// step this throws.
    /// </summary>
    public List<CostumeStructV2> GetCostumeV2(CostumeParts part)
    {
        return m_CostumeV2[part].Values.ToList<CostumeStructV2>();
    }
    
    /// <summary>
    /// An unknown id falls back to a fixed default id for HAIR, DRESS, EYE and DOLL, which must
    /// exist in the costume file; any other part returns null.
    /// </summary>
    public CostumeStructV2 GetCostumeV2(CostumeParts part, string id)
    {
        if(m_CostumeV2[part].ContainsKey(id))
        {
            return m_CostumeV2[part][id];
        }

        switch(part)
        {
            case CostumeParts.HAIR: return m_CostumeV2[part]["CUS_2000"];
            case CostumeParts.DRESS: return m_CostumeV2[part]["CUS_1000"];
            case CostumeParts.EYE: return m_CostumeV2[part]["CUS_3000"];
            case CostumeParts.DOLL: return m_CostumeV2[part]["CUS_5000"];
        }

        return null;
    }

    public List<CostumeDisplayV2> GetCostumeDisplayV2(CostumeParts part)
    {
        return m_CostumeDisplayV2[part].Values.ToList<CostumeDisplayV2>();
    }
    /// <summary>
    /// Returns null when the part has no display row under the number.
    /// </summary>
    public CostumeDisplayV2 GetCostumeDisplayV2(CostumeParts part, int id)
    {
        if (m_CostumeDisplayV2[part].ContainsKey(id))
        {
            return m_CostumeDisplayV2[part][id];
        }
        return null;
    }

    /// <summary>
    /// Looks a display row up by product id across all parts, returning null when none matches.
    /// </summary>
    public CostumeDisplayV2 GetCostumeDisplayV2(string id)
    {
        if (m_CostumeDisplayID.ContainsKey(id))
        {
            return m_CostumeDisplayID[id];
        }
        return null;
    }
    #endregion
    /// <summary>
    /// Throws DataNotFoundException for spin types without a price; only the three spin entries are
    /// loaded.
    /// </summary>
    public int GetPowerBallV2Price(PowerBallItems item)
    {
        if (m_PowerBallV2Price.ContainsKey(item))
        {
            return m_PowerBallV2Price[item];
        }
        throw new DataNotFoundException("GetPowerBallPrice: " + item);
    }

    /// <summary>
    /// Only the four match results have rewards; any other item throws.
    /// </summary>
    public KeyValuePair<MoneyTypes, int> GetPowerBallV2Reward(PowerBallItems item)
    {
        if (m_PowerBallV2Reward.ContainsKey(item))
        {
            return m_PowerBallV2Reward[item];
        }
        throw new DataNotFoundException("Getm_PowerBallV2Reward: " + item);
    }


    /// <summary>
    /// Returns the stored list, or null when the settings file had no special guests for the area.
    /// </summary>
    public List<string> GetNotMoveGuest(AreaItems area)
    {
        if(m_SpecialGuest.ContainsKey(area))
        {
            return m_SpecialGuest[area];
        }
        return null;
    }


    /// <summary>
    /// Only a stored value of exactly 1 counts as on; missing keys and other values return false.
    /// </summary>
    public bool IsWorldEvent(string key)
    {
        if (m_WorldEventDic.ContainsKey(key))
        {
            if (m_WorldEventDic[key] == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException when the item shop file had no ranking item entry.
    /// </summary>
    public InGameItemsStruct GetRankingItem()
    {
        return m_rankingitem[NoneAreaItemKind.RankingItem];
    }

    /// <summary>
    /// These three getters index directly and throw KeyNotFoundException for NONE, and the two
    /// story getters also for ST_0000, since those are never loaded.
    /// </summary>
    public EpisodeStruct GetEpisodes(EpisodeTypes episode)
    {
        return m_EpisodeStruct[episode];
    }

    public StoryStruct GetStories(StoryTypes story)
    {
        return m_StoryStruct[story];
    }

    public Dictionary<int, StoryScript> GetScenarioScripts(StoryTypes story)
    {
        return m_StoryScript[story];
    }

    /// <summary>
    /// The three policy getters throw KeyNotFoundException until LoadPolicy has run.
    /// </summary>
    public string GetPrivacyPolicyVersion()
    {
        return m_PrivacyPolicy["version"];
    }

    public string GetPrivacyPolicyFaq()
    {
        return m_PrivacyPolicy["faq"];
    }

    public string GetPrivacyPolicyPolicy()
    {
        return m_PrivacyPolicy["policy"];
    }

    public List<KeyValuePair<string, string>> GetPrivacyPolicyLink()
    {
        return m_PrivacyPolicyLinks;
    }

    /// <summary>
    /// Returns a default-constructed object for types not read from the settings file.
    /// </summary>
    public CompensationAds GetCompensationAds(CompensationAdsType type)
    {
        if (m_CompensationAds.ContainsKey(type))
        {
            return m_CompensationAds[type];
        }
        return new CompensationAds();
    }


    #endregion

    void Test()
    {

    }
}

// Keys of the setting table's platform_correction; Config.PLATFORM is one of these numbers.
public enum Platforms
{
	/// <summary>
	/// ANDROID has value 0 and IOS value 1; LoadSetting looks each member's name up in the file and
	/// fills both correction tables under its number.
	/// </summary>
	ANDROID,
	IOS
}

public enum LocalMailSendCase
{
	/// <summary>
	/// Each member's name is the first part of the local mail hash key; FindLocalMail uses STAGE
	/// for stage-number triggers and ACHIVES for achievement triggers.
	/// </summary>
	STAGE,
	ACHIVES
}

public enum NoneAreaItemKind
{
	/// <summary>
	/// The only key of m_rankingitem.
	/// </summary>
	RankingItem
}

// LoadScenario needs an episode entry for every member except NONE.
public enum EpisodeTypes
{
	/// <summary>
	/// NONE is skipped, so only the other members need entries in the episode section.
	/// </summary>
	NONE,
	EP_0001,
	EP_0002
}

// LoadBowlImage needs a bowl image entry for every member except NONE.
public enum ProductItems
{
	/// <summary>
	/// NONE is skipped by LoadBowlImage, so with this as the only member the product loop reads no
	/// entries and only the empty per-bowl lists are created.
	/// </summary>
	NONE
}

/// <summary>
/// An enum with no members; the InteriorItems overloads of GetItemInfo accept it.
/// </summary>
public enum InteriorItems
{
}

/// <summary>
/// An enum with no members; the achievement form of FindLocalMail takes it as the trigger, and a
/// value of it prints as its number in the hash string.
/// </summary>
public enum AchivementItems
{
}
