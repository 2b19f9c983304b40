/*
 * Builds the world map for whichever world GameSetting selects. It loads walkable tile positions,
 * picks which guest characters to show, instantiates shops and decorations from Resources, and
 * starts the background music. InitWorldObjectManager must run first, because it fills the tile
 * list, the star positions and m_QuestCharDic; LoadWorldChar then loads a prefab for each chosen
 * guest and spawns it. GetStartTile, GetMoveTile and GetWorldPos hand out tiles from the shared
 * list and mark them occupied or free. Collecting daily income goes through the server, and the
 * reply shows a coin effect on the shop, records a quest trigger and forwards it with
 * SendTriggerPacket.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class WorldObjectManager : MonoBehaviour {
	/// <summary>
	/// Distance in world units within which GetMoveTile counts an empty tile as a reachable next
	/// step.
	/// </summary>
	private const int TILE_RADIUS = 250;
	/// <summary>
	/// Number of guests SetWorldChar aims for in the first world; InitWorldObjectManager also uses
	/// it as the last area number (1 to 12) for first-world shops.
	/// </summary>
	private const int MAX_FIRST_WORLD_CHAR = 12;
	/// <summary>
	/// Number of guests SetWorldChar aims for in the second world; CreateLasVegasAddObj also uses
	/// it as its first prefab index.
	/// </summary>
	private const int MAX_SECOND_WORLD_CHAR = 10;
	private const int MAX_SHOP = 12;

	/// <summary>
	/// Shops keyed by area. Areas whose theme is closed get a placeholder object and no entry here,
	/// so a lookup by area can miss.
	/// </summary>
	private Dictionary<AreaItems, WorldShop> m_WorldShopDic = new Dictionary<AreaItems, WorldShop>();
	/// <summary>
	/// Fixed star-icon positions, filled once by SetWorldStarPos; filling it a second time would
	/// throw on the duplicate Add calls.
	/// </summary>
	private Dictionary<AreaItems, Vector3> m_WorldStarPosDic = new Dictionary<AreaItems, Vector3>();
	static private WorldObjectManager _instance = null;
	/// <summary>
	/// Tiles in the order they appear in the decrypted data file; callers hold indices into this
	/// list, so its order must not change after loading.
	/// </summary>
	private List<WorldTile> m_WorldTileList = new List<WorldTile>();
	private Dictionary<GuestItems, GameObject> m_WorldCharPrefabsDic = new Dictionary<GuestItems, GameObject>();
	/// <summary>
	/// Guests chosen for this world and their quest status; SetWorldChar fills it and LoadWorldChar
	/// spawns from it.
	/// </summary>
	private Dictionary<GuestItems, GuestQuestStatus> m_QuestCharDic = new Dictionary<GuestItems, GuestQuestStatus>();
	/// <summary>
	/// Spawned characters by guest id; CreateWorldChar and AddWorldChar add entries,
	/// DeleteWorldChar removes them.
	/// </summary>
	private Dictionary<GuestItems, WorldChar> m_WorldCharDic = new Dictionary<GuestItems, WorldChar>();
	private FacebookBench m_Bench;
	private LuckMan m_LuckMan;
	private Sound m_WorldBgm;
	/// <summary>
	/// True while a daily income request is in flight; SendDailyInComePacket returns early while it
	/// is set, and RecvDailyInComePacket clears it.
	/// </summary>
	public bool	m_SendPacket;
	/// <summary>
	/// Area of the pending income request, read by the reply to find the shop and the content name
	/// for the analytics event.
	/// </summary>
	private AreaItems m_IncomeArea;
	private RankingBoard m_RankingBoard;



	/// <summary>
	/// Lazily finds an existing component in the scene, or creates a new GameObject carrying one,
	/// then caches it until OnDestroy clears the cache.
	/// </summary>
	public static WorldObjectManager Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(WorldObjectManager)) as WorldObjectManager;
				if(_instance == null) {
					GameObject go = new GameObject("WorldObjectManager");
					_instance = go.AddComponent(typeof(WorldObjectManager)) as WorldObjectManager;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Lets callers test for an instance without the Instance getter creating one as a side effect.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if(_instance == null)
		{
			return false;
		}
		return true;
	}

	void OnDestroy() {
		// Clearing the cache makes the next Instance access search or create again instead of
		// returning a destroyed object.
		_instance = null;
	}

	public void PauseSound() {
		if(m_WorldBgm) {
			m_WorldBgm.Pause();
		}
	}

	/// <summary>
	/// When a track exists, it resumes only if the Music setting is 1. When no track exists yet, it
	/// starts the world's looping track without checking that setting.
	/// </summary>
	public void ResumeSound() {
		if(m_WorldBgm) {
			if( GameSetting.Instance.Music == 1) {
				m_WorldBgm.Resume();
			}
		}
		else {
			if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
				m_WorldBgm = Sound.Play(SND.WORLD_MAP_SND, true, false);
			}
			else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
				m_WorldBgm = Sound.Play(SND.WORLD_2_BGM_SND, true, false);
			}
		}
	}

	/// <summary>
	/// Order matters: the tiles, star positions and guest selection are set up as data first (no
	/// guests are spawned here), then shops, then decorations, and finally the music.
	/// </summary>
	public void InitWorldObjectManager() {
		SetWorldTile();
		SetWorldStarPos();
		SetWorldChar();

		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			for(int i = 1; i <= MAX_FIRST_WORLD_CHAR; i++) {
				// Enum.Parse on a numeric string returns the AreaItems value whose underlying
				// integer equals i.
				AreaItems area = (AreaItems)System.Enum.Parse(typeof(AreaItems), (i).ToString() );
				int theme = GameExtern.Instance.GetThemeStar(area);
				// The shop's grade comes from the sales group for the area's current theme star.
				// With no matching group, for example a theme star of 2 and no group for it, the
				// shop is created with 0.
				AreaAutoSales data = JsonParse.Instance.GetItemInfo(area).GetSalesGroup(theme);
				if(data == null) {
					CreateWorldShop(area, 0);
				}
				else {
					CreateWorldShop(area, data.Grade);
				}
			}
			CreateFirstWorld_Winter();
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			// Second-world areas run from 13 up to ThemaSeq.Count inclusive; with a count of 18
			// that is areas 13 to 18, and with a count below 13 no shop is created.
			for(int i = 13; i <= GameExtern.Instance.ThemaSeq.Count; i++) {
				AreaItems area = (AreaItems)System.Enum.Parse(typeof(AreaItems), (i).ToString() );
				int theme = GameExtern.Instance.GetThemeStar(area);
				AreaAutoSales data = JsonParse.Instance.GetItemInfo(area).GetSalesGroup(theme);
				if(data == null) {
					CreateWorldShop(area, 0);
				}
				else {
					CreateWorldShop(area, data.Grade);
				}
			}
			CreateUpdateThemaObj();
			CreateLasVegasObj();
			CreateLasVegasAddObj();
			CreateSecondWorld_Winter();
			CreateWorldFerriswheel();
		}

		// These objects are created in both worlds; each picks its own prefab from CurWorld.
		CreateLimousine();
		CreateLuckBall();
		CreateBeautySalon();
		CreateNeonSign();

		CreateDailyRewardObj();

		CreateRankingBoard();

		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			CreateSign();
			CreateWorldWaste();
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			CreateTree();
		}

		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			m_WorldBgm = Sound.Play(SND.WORLD_MAP_SND, true, false);
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			m_WorldBgm = Sound.Play(SND.WORLD_2_BGM_SND, true, false);
		}

		if(RankingEvent.Instance.OpenAreaID != null) {
			for(int i = 0; i < RankingEvent.Instance.OpenAreaID.Count; ++i) {
				AreaItems openArea = RankingEvent.Instance.OpenAreaID[i];
				int star = ModelManager.Instance.GetStageModel().GetAreaStars(openArea);
			}
		}
	}

	void CreateFirstWorld_Winter() {
		// Only runs during the "christmas" world event. It loads WinterObj_1 to WinterObj_9 and
		// skips any that are missing.
		if( JsonParse.Instance.IsWorldEvent( "christmas" ) == false ) {
			return;
		}

		for(int i = 1; i <= 9; i++) {
			GameObject Prefab = (GameObject)Resources.Load("World/WinterObj_" + (i));
			if(Prefab != null) {

				GameObject obj = Object.Instantiate(Prefab) as GameObject;
				WinterObj item = obj.AddComponent<WinterObj>();
				item.InitWinterObj();
			}
		}
    }

	void CreateSecondWorld_Winter() {
		if( JsonParse.Instance.IsWorldEvent( "christmas" ) == false ) {
			return;
		}

		string[] Cat = new string[] {
			"WinterObj_2",
			"WinterObj_3",
			"WinterObj_6",
			"WinterObj_7",
			"WinterObj_9"
		};

		// Pos[i] belongs to Cat[i], so the two arrays must stay the same length and the same
		// order.
		Vector3[] Pos = new Vector3[] {
			new Vector3(1790, -833, -160),
			new Vector3(1436, -819, -160),
			new Vector3(-135, -712, -150),
			new Vector3(401, -185, -5),
			new Vector3(1603, -769, -150)
		};

		for(int i = 0; i < Cat.Length; i++) {
			GameObject Prefab = (GameObject)Resources.Load("World/" + (Cat[i]));
			if(Prefab != null) {

				GameObject obj = Object.Instantiate(Prefab) as GameObject;
				WinterObj item = obj.AddComponent<WinterObj>();
				item.InitWinterObj();
				obj.transform.localPosition = Pos[i];
			}
		}
    }

    void CreateLasVegasObj() {
		// Loads WorldObj_1 to WorldObj_9 and skips any index with no prefab.
		for(int i = 1; i <= 9; i++) {
			GameObject Prefab = (GameObject)Resources.Load("World/WorldObj_" + (i));
			if(Prefab != null) {

				GameObject obj = Object.Instantiate(Prefab) as GameObject;
				LasvegasObj item = obj.AddComponent<LasvegasObj>();
				item.InitLasvegasObj();
			}
		}
    }

    void CreateLasVegasAddObj() {
		// Continues the WorldObj numbering from 10 through 16, seven indices in all, with a
		// different component type; missing prefabs are skipped.
		for(int i = MAX_SECOND_WORLD_CHAR; i <= 16; i++) {
			GameObject Prefab = (GameObject)Resources.Load("World/WorldObj_" + (i));
			if(Prefab != null) {
				GameObject obj = Object.Instantiate(Prefab) as GameObject;
				LasvegasAddObj item = obj.AddComponent<LasvegasAddObj>();
				item.InitLasvegasAddObj();
			}
		}
    }

    void CreateBirthDayObj() {
		// Loads Birth_1 to Birth_4 and passes each index to the object's init so it knows which
		// one it is.
		for(int i = 1; i <= 4; i++) {
			GameObject Prefab = (GameObject)Resources.Load("BirthDay/Birth_" + (i));
			if(Prefab != null) {
				GameObject obj = Object.Instantiate(Prefab) as GameObject;
				BirthDayObj item = obj.AddComponent<BirthDayObj>();
				item.InitBirthDayObj(i);
			}
		}
    }

	void CreateWorldFerriswheel() {
		GameObject Prefab = (GameObject)Resources.Load("World/WorldFerriswheel");

		Spine.Unity.SkeletonAnimation ferriswheel;

		// The prefab is used without a null check. The animation is reset by clearing track 0 and
		// restoring the setup pose, then "roof" is played once without looping.
		GameObject obj = Object.Instantiate(Prefab) as GameObject;
		ferriswheel = obj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		ferriswheel.state.ClearTrack(0);
		ferriswheel.skeleton.SetToSetupPose();
		ferriswheel.state.SetAnimation(0, "roof", false);
	}

    void SetWorldChar() {
        // Guests with NotEnought quests are added first, then those with Complete quests.
        // Dictionary.Add throws if one guest shows up in both lists.
        List<GuestQuestStruct> qList = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.NotEnought);

        for (int i = 0; i < qList.Count; i++)
        {
            GuestItems gItem = JsonParse.Instance.GetGuestByQuestID(qList[i].ID);

            m_QuestCharDic.Add(gItem, qList[i].Status);
        }

        List<GuestQuestStruct> qList1 = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.Complete);
        for (int i = 0; i < qList1.Count; i++)
        {
            GuestItems gItem = JsonParse.Instance.GetGuestByQuestID(qList1[i].ID);

            m_QuestCharDic.Add(gItem, qList1[i].Status);
        }

        //퀘스트가 없는 애덜도 풀로 돌림
        List<GuestItems> ableChar = new List<GuestItems>();
        // Pool of guests that may appear without a quest to fill the remaining slots.
        ableChar.Add(GuestItems.C_0001);
        ableChar.Add(GuestItems.C_0002);
        ableChar.Add(GuestItems.C_0003);
        ableChar.Add(GuestItems.C_0004);
        ableChar.Add(GuestItems.C_0005);
        ableChar.Add(GuestItems.C_0006);
        ableChar.Add(GuestItems.C_0007);

		int maxChar = 0;
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			maxChar = MAX_FIRST_WORLD_CHAR;
		} 
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			maxChar = MAX_SECOND_WORLD_CHAR;
		}

        // Example: first world, 3 quest guests, so 12 - 3 = 9 slots. Only 7 pool guests exist, so
        // the loop ends when the pool runs out. If quest guests already exceed the maximum, the
        // value is negative, the loop exits at once, and every quest guest is kept.
        int remainChar = maxChar - m_QuestCharDic.Count;

        while(true)
        {
            if(remainChar <= 0)
            {
                break;
            }

            if(ableChar.Count <= 0)
            {
                break;
            }

            // Each draw removes the candidate, so no guest is picked twice; a guest already
            // present for a quest is skipped without using up a slot.
            int rand = Random.Range(0, ableChar.Count);
            GuestItems id1 = ableChar[rand];

            ableChar.Remove(id1);
            if (m_QuestCharDic.ContainsKey(id1))
                continue;
            m_QuestCharDic.Add(id1, GuestQuestStatus.NoQuest);

            --remainChar;
        }
    }

    void CreateWorldChar(GuestItems id, GuestQuestStatus status)
    {
        // Needs LoadWorldChar to have loaded this id's prefab first; the indexer throws
        // KeyNotFoundException otherwise, and the later Add throws if the id was already spawned.
        GameObject obj = Object.Instantiate(m_WorldCharPrefabsDic[id])as GameObject;

        WorldChar wChar = obj.AddComponent<WorldChar>();
        wChar.InitWorldChar(id, status);

        m_WorldCharDic.Add(id, wChar);
    }

    public void AddWorldChar(GuestItems id, GuestQuestStatus status)
    {
        // Loads the guest's prefab from the "customer" bundle by id name. If it is missing,
        // nothing spawns, but the quest button is still refreshed.
        GameObject charPrefabs = MyAssetBundle.LoadPrefab("customer", id + "_Prefab");

        if (charPrefabs != null)
        {
            GameObject obj = Object.Instantiate(charPrefabs)as GameObject;
            MyAssetBundle.ChangeShader(obj);
            obj.transform.localScale = new Vector3(0.33f, 0.33f, 1.0f);
            WorldChar wChar = obj.AddComponent<WorldChar>();

            // The character is initialised and registered only when this id has no spawned entry
            // yet.
            if (m_WorldCharDic.ContainsKey(id) == false)
            {
                wChar.InitWorldChar(id, status);
                m_WorldCharDic.Add(id, wChar);
            }
        }
        
        //퀘스트 진행 상황을 표시해줌
        if (WorldMenuUI.IsCreatedInstance())
        {
            WorldMenuUI.Instance.UpdateQuestBtn();
        }
    }
        
    public void CompleteQuestIcon(GuestItems id)
    {
        if (m_WorldCharDic.ContainsKey(id))
        {
            m_WorldCharDic[id].SetQuestIconMotion(QUEST_ICON_MOTION.COMPLETE);
        }
    }

    public void DeleteWorldChar(GuestItems id)
    {
        if (m_WorldCharDic.ContainsKey(id))
        {
            // The character removes itself first; Remove on an absent key is a no-op, so an
            // unknown id does nothing.
            m_WorldCharDic[id].DeleteChar();
        }

        m_WorldCharDic.Remove(id);
    }

    public void LoadWorldChar()
    {
        // Two passes: every prefab is loaded first, then each is instantiated. The shader change
        // and the 0.33 scale are applied to the loaded prefab asset itself, so the instances made
        // in CreateWorldChar inherit them.
        foreach (KeyValuePair<GuestItems, GuestQuestStatus> pair in m_QuestCharDic)
        {
            GameObject charPrefabs = MyAssetBundle.LoadPrefab("customer", pair.Key + "_Prefab");
            MyAssetBundle.ChangeShader(charPrefabs);
            charPrefabs.transform.localScale = new Vector3(0.33f, 0.33f, 1.0f);
            m_WorldCharPrefabsDic.Add(pair.Key, charPrefabs);
        }

        foreach (KeyValuePair<GuestItems, GuestQuestStatus> pair in m_QuestCharDic)
        {
            CreateWorldChar(pair.Key, pair.Value);
        }
    }

    void SetWorldTile()
    {
        TextAsset res = null;
        if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
            res = (TextAsset)Resources.Load("Data/FirstWorldCharPos");
        }
        else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
            res = (TextAsset)Resources.Load("Data/SecondWorldCharPos");
        }
        
        // The text asset is decrypted with the save key and IV, then parsed as a JSON array whose
        // elements hold pos.x, pos.y and pos.z; every tile starts out empty.
        string decrypted_res = Crypt.DecryptRJ256FromKey(res.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV);
        JSONNode parse = JSONNode.Parse(decrypted_res);

        for (int i = 0; i < parse.Count; i++)
        {
            Vector3 pos = new Vector3(parse[i]["pos"]["x"].AsFloat, parse[i]["pos"]["y"].AsFloat, parse[i]["pos"]["z"].AsFloat);
            WorldTile tile = new WorldTile(pos, true);
            m_WorldTileList.Add(tile);
        }
    }

    public int GetStartTile()
    {
        while (true)
        {
            // Integer Random.Range excludes its upper bound, so indices 0 to Count-2 are drawn.
            // The loop retries until it hits an empty tile and does not mark it occupied;
            // GetWorldPos does that.
            int rand = Random.Range(0, m_WorldTileList.Count - 1);

            if (m_WorldTileList[rand].GetEmpty())
            {
                return rand;
            }
        }
    }

    /// <summary>
    /// Returns a random empty tile within TILE_RADIUS of pos, or -1. Example: with pos at the
    /// origin, a tile at (200,100,0) lies about 223.6 away and qualifies, while one at (300,0,0)
    /// does not.
    /// </summary>
    public int GetMoveTile(int curIdx, Vector3 pos)
    {
        List<int> fList = new List<int>();
        Dictionary<int, WorldTile> fMap = new Dictionary<int, WorldTile>();
        for (int i = 0; i < m_WorldTileList.Count; i++)
        {
            if (m_WorldTileList[i].GetEmpty() == false)
            {
                continue;
            }

            float dis = Vector3.Distance(pos, m_WorldTileList[i].GetPos());
            if (dis < TILE_RADIUS)
            {
                fList.Add(i);
            }
        }

        if (fList.Count <= 0)
        {
            return -1;
        }

        int rand = Random.Range(0, fList.Count);
        // The current tile is freed only once a destination exists; on -1 it stays occupied. The
        // chosen tile is not marked here, so the caller must call GetWorldPos on it.
        m_WorldTileList[curIdx].SetEmpty(true);
        return fList[rand];
    }

    public Vector3 GetWorldPos(int idx)
    {
        // Reading a position also claims the tile, which keeps other characters from picking it.
        m_WorldTileList[idx].SetEmpty(false);
        return m_WorldTileList[idx].GetPos();
    }

    void SetWorldStarPos()
    {
        // Star-icon offsets for 18 fixed areas, A_0001 to A_0018.
        m_WorldStarPosDic.Add(AreaItems.A_0003, new Vector3(39,256,-1));
        m_WorldStarPosDic.Add(AreaItems.A_0004, new Vector3(-25,235,-1));
        m_WorldStarPosDic.Add(AreaItems.A_0001, new Vector3(-22,166,-1));
        m_WorldStarPosDic.Add(AreaItems.A_0002, new Vector3(-6,208,-1));
        m_WorldStarPosDic.Add(AreaItems.A_0005, new Vector3(133,162,-1));
        m_WorldStarPosDic.Add(AreaItems.A_0006, new Vector3(-91,242,-1));
        m_WorldStarPosDic.Add(AreaItems.A_0007, new Vector3(-30,269,-1));
        m_WorldStarPosDic.Add(AreaItems.A_0008, new Vector3(62, 271, -1));
        m_WorldStarPosDic.Add(AreaItems.A_0009, new Vector3(-31, 241, -1));
        m_WorldStarPosDic.Add(AreaItems.A_0010, new Vector3(-67, 257, -1));
        m_WorldStarPosDic.Add(AreaItems.A_0011, new Vector3(-22, 257, -1));
        m_WorldStarPosDic.Add(AreaItems.A_0012, new Vector3(-9, 227, -1));
        m_WorldStarPosDic.Add(AreaItems.A_0013, new Vector3(77, 318, -1));
        m_WorldStarPosDic.Add(AreaItems.A_0014, new Vector3(23, 238, -1));
        m_WorldStarPosDic.Add(AreaItems.A_0015, new Vector3(0, 211, -1));
        m_WorldStarPosDic.Add(AreaItems.A_0016, new Vector3(9, 223, -1));
        m_WorldStarPosDic.Add(AreaItems.A_0017, new Vector3(81, 224, -1));
        m_WorldStarPosDic.Add(AreaItems.A_0018, new Vector3(60, 165, -1));
    }

    public Vector3 GetWorldStarPos(AreaItems area)
    {
        if (m_WorldStarPosDic.ContainsKey(area))
        {
            return m_WorldStarPosDic[area];
        }
        // Areas with no entry get Vector3.zero rather than an exception.
        return Vector3.zero;
    }

    void CreateWorldShop(AreaItems item, int star) {
    	// The star argument is the sales grade from InitWorldObjectManager. The prefab is loaded
    	// in both branches because a closed theme still needs its position for the placeholder.
    	GameObject Prefab = (GameObject)Resources.Load("World/Shop_" + item.ToString());	
		//팀 업데이트 중이면 Prefab이 따로 있다
		if( JsonParse.Instance.IsCloseTheme( item ) ) {
			CreateWorldUpdateShop( Prefab.transform.localPosition );
		}
		else {
			GameObject obj = Object.Instantiate(Prefab) as GameObject;
			WorldShop shop = obj.AddComponent<WorldShop>();
			shop.InitWorldShop(item, star);
			m_WorldShopDic.Add(item, shop);
		}
    }

	//팀 업데이트 중일때, 아무것도 주문할 수 없다
	void CreateWorldUpdateShop( Vector3 pos ) {
		GameObject Prefab = (GameObject)Resources.Load("World/Update_Theme_Empty");
		GameObject obj = Object.Instantiate(Prefab) as GameObject;
		obj.transform.localPosition = pos;
		// The placeholder is rotated 180 degrees about Y and takes the shop prefab's local
		// position.
		obj.transform.localRotation = Quaternion.Euler(0, 180, 0);
		MyAssetBundle.ChangeShader(obj);
	}

	//빈 간판이 나옴
	void CreateUpdateThemaObj() {
		// Places two empty signboards at fixed second-world coordinates.
		GameObject Prefab = (GameObject)Resources.Load("World/Update_Theme_Empty");

		Vector3[] prefabPos = new Vector3[]{
			new Vector3(2284, -147, -4),
			new Vector3(2583, -232, -5)
		};

		for(int i = 0; i < prefabPos.Length; i++) {
			GameObject obj = Object.Instantiate(Prefab) as GameObject;
			obj.transform.localPosition = prefabPos[i];
		}
	}

    void CreateLimousine()
    {
        GameObject Prefab = (GameObject)Resources.Load("World/Limousine");

        GameObject obj = Object.Instantiate(Prefab) as GameObject;
        Limousine limousine = obj.AddComponent<Limousine>();
        limousine.InitLimousine();
    }

    public void AreaBuy(AreaItems item)
    {
        // Areas without a registered shop, including closed themes, are ignored.
        if (m_WorldShopDic.ContainsKey(item))
        {
			m_WorldShopDic[item].BuyShop();
        }
    }

	void CreateNeonSign() {
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			// The first world gets NeonSign_0 and NeonSign_1, each initialised with its index; the
			// second world gets a single billboard initialised with 0.
			for(int i = 0; i < 2; i++) {
				GameObject Prefab = (GameObject)Resources.Load("World/NeonSign_" + i);
				GameObject obj = Object.Instantiate(Prefab) as GameObject;
				NeonSign sign = obj.AddComponent<NeonSign>();
				sign.InitNeonSign(i);
			}
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			//2번째 맵 빌보드
			GameObject Prefab = (GameObject)Resources.Load("World/World2_Tv");
			GameObject obj = Object.Instantiate(Prefab) as GameObject;
			NeonSign sign = obj.AddComponent<NeonSign>();
			sign.InitNeonSign(0);
		}
	}

	void CreateSign()
	{
		GameObject Prefab = (GameObject)Resources.Load("World/Sign_3");

        GameObject obj = Object.Instantiate(Prefab) as GameObject;
        Sign sign = obj.AddComponent<Sign>();
        sign.InitSign(3);
	}

	void CreateDailyRewardObj(){
		GameObject Prefab = null;

		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			Prefab = (GameObject)Resources.Load("World/DailyReward");
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			Prefab = (GameObject)Resources.Load("World/DailyReward_2");
		}

		GameObject obj = Object.Instantiate(Prefab) as GameObject;

		// The bench is kept so ChangeFacebookBenchMotion can drive it later; that method assumes
		// this one has already run.
		m_Bench = obj.AddComponent<FacebookBench>();
		m_Bench.InitFacebookBench();

	}

	public void ChangeFacebookBenchMotion(BENCH_MOTION motion) {
		m_Bench.SetFacebookBenchMotion(motion);
	}

	void CreateLuckBall() {
		GameObject Prefab = null;

		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			Prefab = (GameObject)Resources.Load("World/LuckBall");
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			Prefab = (GameObject)Resources.Load("World/LuckBall_2");
		}

		GameObject obj = Object.Instantiate(Prefab) as GameObject;

		// The component is kept in m_LuckMan after initialisation.
		m_LuckMan = obj.AddComponent<LuckMan>();
		m_LuckMan.InitLuckMan();
	}

	public void CreateDog() {
		GameObject Prefab = MyAssetBundle.LoadPrefab("customer", "Dog_Prefab");
		
		GameObject obj = Object.Instantiate(Prefab) as GameObject;
		MyAssetBundle.ChangeShader(obj);
		Dog m_dog = obj.AddComponent<Dog>();

		m_dog.InitDog();
	}

	public void CreateWorldLooloo() {
		GameObject looloo = Object.Instantiate(Resources.Load("World/Looloo_Prefab")) as GameObject;

		Looloo m_looloo = looloo.AddComponent<Looloo>();
		m_looloo.InitWorldLooloo();
	}

	void CreateBeautySalon() {
		GameObject Prefab = null;

		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			Prefab = (GameObject)Resources.Load("World/BeautySalon");
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			Prefab = (GameObject)Resources.Load("World/BeautySalon_2");
		}

		GameObject obj = Object.Instantiate(Prefab) as GameObject;
		BeautySalon m_beautySalon = obj.AddComponent<BeautySalon>();

		m_beautySalon.InitBeautySalon();
	}

	void CreateWorldWaste() {
		GameObject Prefab = (GameObject)Resources.Load("World/WorldWaste");

		GameObject obj = Object.Instantiate(Prefab) as GameObject;
		WorldWaste worldWaste = obj.AddComponent<WorldWaste>();

		worldWaste.InitWorldWaste();
	}

	void CreateRankingBoard() {
		GameObject Prefab = (GameObject)Resources.Load("World/RankingBoard");

		GameObject obj = Object.Instantiate(Prefab) as GameObject;
		m_RankingBoard = obj.AddComponent<RankingBoard>();

		m_RankingBoard.InitRankingBoard();
	}

	public void UpdateRankingBoard() {
		// Needs CreateRankingBoard to have run, since m_RankingBoard is only set there.
		m_RankingBoard.UpdateState(true);
	}

	void CreateTree() {
		GameObject Prefab = (GameObject)Resources.Load("World/Tree");

		GameObject obj = Object.Instantiate(Prefab) as GameObject;
		obj.transform.localPosition = new Vector3(-1005, -321, -90);
	}

	/// <summary>
	/// Shows a world's tutorial at most once. When the flag is unset and the world's starter area
	/// has no stars, it sets and saves the flag, starts the tutorial and returns true. If the
	/// player already has stars there, the flag stays unset and the check repeats on later calls.
	/// </summary>
	public bool CheckTutorial() {
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			if(GameSetting.Instance.ShowFirstTutorial == false) {
				int star = GameExtern.Instance.GetThemeStar(AreaItems.A_0003);
				if(star <= 0) {
					
					GameSetting.Instance.ShowFirstTutorial = true;
					GameSetting.Instance.SaveSetting();

					UITutorialManager.Instance.InitUITutorialManager("World", false);
					return true;
				}
			}
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			if(GameSetting.Instance.ShowSecondTutorial == false) {
				int star = GameExtern.Instance.GetThemeStar(AreaItems.A_0013);
				if(star <= 0) {
					
					GameSetting.Instance.ShowSecondTutorial = true;
					GameSetting.Instance.SaveSetting();

					UITutorialManager.Instance.InitUITutorialManager("World2", false);
					return true;
				}
			}
		}
		
		return false;
	}

	public void SendDailyInComePacket(AreaItems area) {

		// Only one income request may be pending; repeated taps are dropped until the reply
		// arrives.
		if(m_SendPacket) return;

		m_IncomeArea = area;
		m_SendPacket = true;
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(),	"session_key");
		request.JsonInsertString(area.ToString(), "area_id");
		request.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");
		// The reply callback is attached before the request is queued.
		request.DoneFun += RecvDailyInComePacket;
		request.m_nCmd = Cmds.DAILY_INCOME;
		VirtualServer.Instance.PushPacket(request);

	}

	// 일일 수입 보상 받기
	void RecvDailyInComePacket(JSONNode response, Errors error)
	{
		// Cleared on both success and error so another collection can be tried.
		m_SendPacket = false;
		if(error != Errors.NONE)
		{
			GameExtern.OkBox(error.ToString(), null);
		}
		else
		{
			// 코인 갱신
			UserMoneyUI.Instance.UpdateUserMoney(true);

			// 추가된 코인 받기
			int coin = response["user"]["add_coin"].AsInt;
			
			// 코인 이펙트 디즈플레이
			m_WorldShopDic[m_IncomeArea].CreateInComeEffect(coin);
			
			// 퀘스트 트리거, 코인 저장
			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_2002, coin);

			// The earned coins are first recorded as a trigger for guest C_2002, then every
			// pending trigger is sent.
			SendTriggerPacket();

			GameAnalyticsManager.Instance.GAMoenyGetLog ("restaurant top conys", "RestaurantConys", "Conys", coin);

			// Analytics record for stage revenue: only GainCoin and Content vary from call to
			// call, and the other keys are sent with fixed values.
			Dictionary<string, object> dic = new Dictionary<string, object>();

			dic.Clear ();
			dic.Add ("LogNo", "30109");
			dic.Add ("UseCoin", 0);
			dic.Add ("GainCoin", coin);
			dic.Add ("GainpCoin", 0);
			dic.Add ("UseGem", 0);
			dic.Add ("GainGem", 0);
			dic.Add ("GainpGem", 0);
			dic.Add ("UseVitamin", "0");
			dic.Add ("GainVitamin", 0);
			dic.Add ("GainpVitamin", 0);
			dic.Add ("GainTiara", 0);
			dic.Add ("GainpTiara", 0);
			dic.Add ("UseTiara", 0);
			dic.Add ("GainTicket", 0);
			dic.Add ("UseTicket", 0);
			dic.Add ("BeforeHair", "");
			dic.Add ("BeforeEye", "");
			dic.Add ("BeforeBody", "");
			dic.Add ("BeforeShoulder", "");
			dic.Add ("MailSender", "");
			dic.Add ("MailMessage", "");
			dic.Add ("Content", KochavaManager.Instance.GetContentName(m_IncomeArea) );
			dic.Add ("Product_ID", "");
			dic.Add ("Result", 0);
			dic.Add ("ETC", "");
			
			KochavaManager.Instance.SendEvent ("Get Stage Revenue", dic);
		}
	}

	public void SendTriggerPacket() {
		// Sends the accumulated quest triggers; an empty trigger string means nothing is sent.
		string triggerString = ModelManager.Instance.GetGuestQuestManager().GetTriggerString();
		if(triggerString.Length == 0) {
			return;
		}

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), 	"session_key");
		request.JsonInsertString(triggerString,	"trigger");
		request.DoneFun += RecvTriggerPacket;
		request.m_nCmd = Cmds.QUEST_TRIGGER;
		VirtualServer.Instance.PushPacket(request);
	}

   	void RecvTriggerPacket(JSONNode response, Errors error)
	{
		// Errors are ignored. On success, each returned quest id is parsed by name into
		// GuestQuestItems, which throws on an unknown name, and the quest popup opens with those
		// quests as NotEnought.
		if(error == Errors.NONE)
		{
			//퀘스트 UI
			if(response["quest"].Count > 0) {
				List<GuestQuestItems> qList = new List<GuestQuestItems>();
				for(int i = 0; i < response["quest"].Count; ++i) {
					qList.Add( (GuestQuestItems) System.Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value) );
				}

				QuestPopupManager.Instance.InitQuestManager(qList, GuestQuestStatus.NotEnought, true);
			}
		}
	}
}
