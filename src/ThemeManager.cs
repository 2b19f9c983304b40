/*
 * Runs the restaurant scene for the current area: Start reads GameExtern's AreaItem, adds the
 * matching shop component to this same GameObject, initialises it and records that object in
 * m_ObjShop. The appetizer flow starts with CreateAppetizerEffect, which fixes a start point and
 * plays an item effect. After the effect's delay, ShowAppetizer creates the item under UI Root and
 * sends it along a Bezier curve to the area's end point, and DestroyBezier then tells the shop to
 * add the appetizer. GetAppetizerCount and GetAppetizerEndPos switch on the same area value as
 * Start, so all three switches must stay in step when an area is added.
 */
using UnityEngine;
using System;

/// <summary>
/// æڈŒ€ٌپ[ƒ‚پ[ƒVƒ‡ƒ“
/// </summary>
public enum BACK_MOTION
{
	DOOR_UP,
	STOP
};

/// <summary>
/// ƒeپ[ƒ}ƒV[ƒ““à‚جƒIƒuƒWƒFƒNƒg‚ًٹا—‌
/// </summary>
public class ThemeManager : MonoBehaviour
{
	/// <summary>
	/// Filled lazily by Instance and cleared in OnDestroy, so a later access looks the manager up
	/// again instead of keeping a destroyed one.
	/// </summary>
	private static ThemeManager _instance = null;
	public GameObject m_ObjShop;
	public CoffeeShop m_CoffeeShop;
	public PastaShop m_PastaShop;
	public GrillShop m_GrillShop;
	public SushiShop m_SushiShop;
	public DonutShop m_DonutShop;
    public ChineseShop m_ChineseShop;
	public CurryShop m_CurryShop;
	public MexicanShop m_MexicanShop;
	public RamenShop m_RamenShop;
    public KoreanShop m_KoreanShop;
    public IcecreamShop m_IcecreamShop;
    public BurgerShop m_BurgerShop;
	public SpanishShop m_SpanishShop;
	public SeaFoodShop m_SeaFoodShop;
    public VietnamShop m_VietnamShop;
	public PizzaShop m_PizzaShop;
    public BakeryShop m_BakeryShop;
    public PanCakeShop m_PanCakeShop;

    /// <summary>
    /// Shared between CreateAppetizerEffect and the delayed ShowAppetizer; a second call before the
    /// delay runs out overwrites the point the pending ShowAppetizer will use.
    /// </summary>
    private Vector3 m_AppetizerPos;

	public static ThemeManager Instance
	{
		get
		{
			// Looks for an existing manager first and only then creates a GameObject named
			// ThemeManager with a fresh component.
			if(_instance == null)
			{
				_instance = (ThemeManager)FindObjectOfType(typeof(ThemeManager));
				if(_instance == null)
				{
					GameObject singleton = new GameObject("ThemeManager");
					_instance = (ThemeManager)singleton.AddComponent(typeof(ThemeManager));
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// ‰Šú‰»ˆ—
	/// </summary>
	void Awake()
	{
		// Unloads assets no longer referenced and forces a garbage collection before Start builds
		// the shop.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect();
	}

	void Start()
	{
		// ƒAƒGƒٹƒA”شچ†‚إƒNƒ‰ƒX‚ًگ؛’è
		switch (GameExtern.Instance.AreaItem)
		{
		// Each case adds the shop to this GameObject, so m_ObjShop ends up as this manager's own
		// object; an area with no case leaves m_ObjShop and the shop fields as they were.
		case AreaItems.A_0001:      // ƒRپ[ƒqپ[ƒVƒ‡ƒbƒv
			m_CoffeeShop = gameObject.AddComponent(typeof(CoffeeShop)) as CoffeeShop;
			m_CoffeeShop.InitCoffeeShop ();
			m_ObjShop = m_CoffeeShop.gameObject;
			break;
		case AreaItems.A_0002:      // ƒpƒXƒ^پ[ƒNƒ‰ƒX
			m_PastaShop = gameObject.AddComponent(typeof(PastaShop)) as PastaShop;
			m_PastaShop.InitPastaShop ();
			m_ObjShop = m_PastaShop.gameObject;
			break;
		case AreaItems.A_0003:      // ƒOƒٹƒ‹
			m_GrillShop = gameObject.AddComponent(typeof(GrillShop)) as GrillShop;
			m_GrillShop.InitGrillShop ();
			m_ObjShop = m_GrillShop.gameObject;
			break;
		case AreaItems.A_0004:      // ‚¨ڈHژه‚³‚ñ
			m_SushiShop = gameObject.AddComponent(typeof(SushiShop)) as SushiShop;
			m_SushiShop.InitSushiShop ();
			m_ObjShop = m_SushiShop.gameObject;
			break;
		case AreaItems.A_0005:      // ƒhپ[ƒiƒcƒVƒ‡ƒbƒv
			m_DonutShop = gameObject.AddComponent(typeof(DonutShop)) as DonutShop;
			m_DonutShop.InitDonutShop ();
			m_ObjShop = m_DonutShop.gameObject;
			break;
		case AreaItems.A_0006:      // ’†‰î—¿—‚إ
			m_ChineseShop = gameObject.AddComponent(typeof(ChineseShop)) as ChineseShop;
			m_ChineseShop.InitChineseShop();
			m_ObjShop = m_ChineseShop.gameObject;
			break;
		case AreaItems.A_0007:      // ƒJƒŒپ[ژƒbƒv
			m_CurryShop = gameObject.AddComponent(typeof(CurryShop)) as CurryShop;
			m_CurryShop.InitCurryShop();
			m_ObjShop = m_CurryShop.gameObject;
			break;
		case AreaItems.A_0008:      // ƒپƒLƒVƒJƒ“
			m_MexicanShop = gameObject.AddComponent(typeof(MexicanShop)) as MexicanShop;
			m_MexicanShop.InitMexicanShop ();
			m_ObjShop = m_MexicanShop.gameObject;
			break;
		case AreaItems.A_0009:      // ƒ‰پ[ƒپƒ“‰®
			m_RamenShop = gameObject.AddComponent(typeof(RamenShop)) as RamenShop;
			m_RamenShop.InitRamenShop ();
			m_ObjShop = m_RamenShop.gameObject;
            break;
        case AreaItems.A_0010:      // ŒؤگFƒŒƒXƒgƒ‰ƒ“
            m_KoreanShop = gameObject.AddComponent(typeof(KoreanShop)) as KoreanShop;
            m_KoreanShop.InitKoreanShop();
            m_ObjShop = m_KoreanShop.gameObject;
            break;
        case AreaItems.A_0011:       // ƒAƒCƒXƒNƒٹپ[ƒ€ƒVƒ‡ƒbƒv
            m_IcecreamShop = gameObject.AddComponent(typeof(IcecreamShop)) as IcecreamShop;
            m_IcecreamShop.InitIcecreamShop();
            m_ObjShop = m_IcecreamShop.gameObject;
            break;
        case AreaItems.A_0012:       // ƒoپ[ƒKپ[ƒVƒ‡ƒbƒv
            m_BurgerShop = gameObject.AddComponent(typeof(BurgerShop)) as BurgerShop;
            m_BurgerShop.InitBurgerShop();
            m_ObjShop = m_BurgerShop.gameObject;
            break;
        case AreaItems.A_0013:       // ƒXƒyƒCƒ“—قƒŒƒXƒgƒ‰ƒ“
            m_SpanishShop = gameObject.AddComponent(typeof(SpanishShop)) as SpanishShop;
            m_SpanishShop.InitSpanishShop();
            m_ObjShop = m_SpanishShop.gameObject;
            break;
        case AreaItems.A_0014:       // Œ»’خپEƒVپ[ƒtپ[ƒht
            m_SeaFoodShop = gameObject.AddComponent(typeof(SeaFoodShop)) as SeaFoodShop;
            m_SeaFoodShop.InitSeaFoodShop();
            m_ObjShop = m_SeaFoodShop.gameObject;
            break;
        case AreaItems.A_0015:       // ƒxƒgƒiƒ€—قƒŒƒXƒgƒ‰ƒ“
            m_VietnamShop = gameObject.AddComponent(typeof(VietnamShop)) as VietnamShop;
            m_VietnamShop.InitVietnamShop();
            m_ObjShop = m_VietnamShop.gameObject;
            break;
        case AreaItems.A_0016:      // ƒxƒCƒJƒٹپ[ƒVƒ‡ƒbƒv
            m_BakeryShop = gameObject.AddComponent(typeof(BakeryShop)) as BakeryShop;
            m_BakeryShop.InitBakeryShop();
            m_ObjShop = m_BakeryShop.gameObject;
            break;
        case AreaItems.A_0017:   // ƒsƒUپ[Œ`
            m_PizzaShop = gameObject.AddComponent(typeof(PizzaShop)) as PizzaShop;
            m_PizzaShop.InitPizzaShop();
            m_ObjShop = m_PizzaShop.gameObject;
            break;
        case AreaItems.A_0018:  // ƒpƒ“ƒPپ[ƒLƒVƒ‡ƒbƒv
            m_PanCakeShop = gameObject.AddComponent(typeof(PanCakeShop)) as PanCakeShop;
            m_PanCakeShop.InitPanCakeShop();
            m_ObjShop = m_PanCakeShop.gameObject;
            break;

        default:
			break;
		}
	}

	void Update()
	{
	}

	/// <summary>
	/// “Œپ—ک‚جƒIƒuƒWƒFƒNƒg’ا‰پ
	/// </summary>
	public void CheckImageShot()
	{
		// Only the grill and sushi shops show an image shot; Unity's object truth test skips shop
		// fields that were never filled.
		if (m_GrillShop)
		{
			m_GrillShop.ShowImageShot ();
		}
		if (m_SushiShop)
		{
			m_SushiShop.ShowImageShot ();
		}
	}	

    /// <summary>
    /// ’ˆêƒxƒWƒFƒGƒtƒFƒNƒg‚ج¶¬پi’ٌ”z‚µ‚½‰ژ‚ً“Œپ‰ژ‚جŒû“Œپ’‚ÉژوŒüٹضŒW‚©‚¶‚ؤ‚¢‚é‚©‚çپj
    /// </summary>
    /// <param name="pos">’‚‚ئ‚ج‹——£</param>
    public void CreateAppetizerEffect(Vector3 pos, int chair_id, bool master = false)
    {
        // Master placement sits 226 above pos; for pos (100, 50) it gives (100, 276, -300).
        if (master)
        {
            m_AppetizerPos = new Vector3(pos.x, pos.y + 226, -300f);
        }
        else
        {
            // Other seats sit 330 above pos, shifted 80 right on even chair ids and 80 left on odd
            // ones: pos (100, 50) with chair 3 gives (20, 380, -300).
            if (chair_id % 2 == 0)
            {
                m_AppetizerPos = new Vector3(pos.x + 80f, pos.y + 330f, -300f);
            }
            else
            {
                m_AppetizerPos = new Vector3(pos.x - 80f, pos.y + 330f, -300f);
            }
        }
        // The value ShowItemEffect returns is used as the Invoke delay in seconds, after which
        // ShowAppetizer runs by name.
        float addtime = GameManager.Instance.ShowItemEffect(m_AppetizerPos, "dessert");
        Invoke("ShowAppetizer", addtime);
    }

    private void ShowAppetizer()
    {
        GameObject uiRoot = GameObject.Find("UI Root");
        // The item prefab B_ITEM is loaded from the asset bundle that GetAreaString picks for the
        // current area.
        GameObject main = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_ITEM");

        GameObject obj = GameObject.Instantiate(main) as GameObject;
        obj.layer = uiRoot.layer;
        // Parenting under UI Root with its layer and unit scale puts the item in UI space, so
        // m_AppetizerPos is read as a local UI position.
        obj.transform.parent = uiRoot.transform;
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        obj.transform.localPosition = m_AppetizerPos;

        GameObject objBezier = new GameObject("Bezier");
        Bezier scBezier = objBezier.AddComponent<Bezier>();

        Vector2 start = new Vector2(obj.transform.localPosition.x, obj.transform.localPosition.y);
        Vector2 end = GetAppetizerEndPos();
        // The control point keeps the start's x and sits half the vertical distance below the
        // start: start (20, 380) with end (250, -335) gives 715 / 2 = 357.5, so top is (20, 22.5).
        Vector2 top = new Vector2(obj.transform.localPosition.x, obj.transform.localPosition.y - Math.Abs(start.y - end.y)/2);

        scBezier.InitBezier(gameObject, obj, start, top, end, 0.02f, false, true);
    }

    public int GetAppetizerCount()
    {
        // Delegates to the shop field Start filled for the same area, so it must be called after
        // Start; an area with no case returns 0.
        int count = 0;
        switch (GameExtern.Instance.AreaItem)
        {
        case AreaItems.A_0001:      // ƒRپ[ƒqپ[ƒVƒ‡ƒbƒv
            count += m_CoffeeShop.GetAppetizerCount();
            break;
        case AreaItems.A_0002:      // ƒpƒXƒ^پ[ƒNƒ‰ƒX
            count += m_PastaShop.GetAppetizerCount();
            break;
        case AreaItems.A_0003:      // ƒOƒٹƒ‹
            count += m_GrillShop.GetAppetizerCount();
            break;
        case AreaItems.A_0004:      // ‚¨ڈHژه‚³‚ñ
            count += m_SushiShop.GetAppetizerCount();
            break;
        case AreaItems.A_0005:      // ƒhپ[ƒiƒcƒVƒ‡ƒbƒv
            count += m_DonutShop.GetAppetizerCount();
            break;
        case AreaItems.A_0006:      // ’†‰î—¿—‚إ
            count += m_ChineseShop.GetAppetizerCount();
            break;
        case AreaItems.A_0007:      // ƒJƒŒپ[ژƒbƒv
            count += m_CurryShop.GetAppetizerCount();
            break;
        case AreaItems.A_0008:      // ƒپƒLƒVƒJƒ“
            count += m_MexicanShop.GetAppetizerCount();
            break;
        case AreaItems.A_0009:      // ƒ‰پ[ƒپƒ“‰®
            count += m_RamenShop.GetAppetizerCount();
            break;
        case AreaItems.A_0010:      // ŒؤگFƒŒƒXƒgƒ‰ƒ“
            count += m_KoreanShop.GetAppetizerCount();
            break;
        case AreaItems.A_0011:      // ƒAƒCƒXƒNƒٹپ[ƒ€ƒVƒ‡ƒbƒv
            count += m_IcecreamShop.GetAppetizerCount();
            break;
        case AreaItems.A_0012:      // ƒoپ[ƒKپ[ƒVƒ‡ƒbƒv
            count += m_BurgerShop.GetAppetizerCount();
            break;
        case AreaItems.A_0013:      // ƒXƒyƒCƒ“—قƒŒƒXƒgƒ‰ƒ“
            count += m_SpanishShop.GetAppetizerCount();
            break;
        case AreaItems.A_0014:      // Œ»’خپEƒVپ[ƒtپ[ƒht
            count += m_SeaFoodShop.GetAppetizerCount();
            break;
        case AreaItems.A_0015:      // ƒxƒgƒiƒ€—قƒŒƒXƒgƒ‰ƒ“
            count += m_VietnamShop.GetAppetizerCount();
            break;
        case AreaItems.A_0016:      // ƒxƒCƒJƒٹپ[ƒVƒ‡ƒbƒv
            count += m_BakeryShop.GetAppetizerCount();
            break;
        case AreaItems.A_0017:      // ƒsƒUپ[Œ`
            count += m_PizzaShop.GetAppetizerCount();
            break;
        case AreaItems.A_0018:  // ƒpƒ“ƒPپ[ƒLƒVƒ‡ƒbƒv
            count += m_PanCakeShop.GetAppetizerCount();
            break;
        default:
            break;
        }
        return count;
    }

    public Vector2 GetAppetizerEndPos()
    {
        Vector2 pos = Vector2.zero;
        switch (GameExtern.Instance.AreaItem)
        {
            case AreaItems.A_0001:      // ƒRپ[ƒqپ[ƒVƒ‡ƒbƒv
                // End points are fixed local UI coordinates per area, matching the UI Root space
                // the item is placed in by ShowAppetizer.
                pos = new Vector2(250f, -335f);
                break;
            case AreaItems.A_0002:      // ƒpƒXƒ^پ[ƒNƒ‰ƒX
                pos = new Vector2(-14f, -474f);
                break;
            case AreaItems.A_0003:      // ƒOƒٹƒ‹
                pos = new Vector2(297f, -496f);
                break;
            case AreaItems.A_0004:      // ‚¨ڈHژه‚³‚ñ
                pos = new Vector2(217f, -438f);
                break;
            case AreaItems.A_0005:      // ƒhپ[ƒiƒcƒVƒ‡ƒbƒv
                pos = new Vector2(-111f, -506f);
                break;
            case AreaItems.A_0006:      // ’†‰î—¿—‚إ
                pos = new Vector2(652f, -495f);
                break;
            case AreaItems.A_0007:      // ƒJƒŒپ[ژƒbƒv
                pos = new Vector2(327f, -456f);
                break;
            case AreaItems.A_0008:      // ƒپƒLƒVƒJƒ“
                pos = new Vector2(671f, -509f);
                break;
            case AreaItems.A_0009:      // ƒ‰پ[ƒپƒ“‰®
                pos = new Vector2(30f, -470f);
                break;
            case AreaItems.A_0010:      // ŒؤگFƒŒƒXƒgƒ‰ƒ“
                pos = new Vector2(-120f, -466f);
                break;
            case AreaItems.A_0011:      // ƒAƒCƒXƒNƒٹپ[ƒ€ƒVƒ‡ƒbƒv
                pos = new Vector2(-380f, -322f);
                break;
            case AreaItems.A_0012:      // ƒoپ[ƒKپ[ƒVƒ‡ƒbƒv
                pos = new Vector2(-388f, -484f);
                break;
            case AreaItems.A_0013:      // ƒXƒyƒCƒ“—قƒŒƒXƒgƒ‰ƒ“
                pos = new Vector2(335f, -428f);
                break;
            case AreaItems.A_0014:      // Œ»’خپEƒVپ[ƒtپ[ƒht
                pos = new Vector2(-333f, -316f);
                break;
            case AreaItems.A_0015:      // ƒxƒgƒiƒ€—قƒŒƒXƒgƒ‰ƒ“
                pos = new Vector2(502f, -456f);
                break;
            case AreaItems.A_0016:      // ƒxƒCƒJƒٹپ[ƒVƒ‡ƒbƒv
                pos = new Vector2(-124f, -454f);
                break;
            case AreaItems.A_0017:      // ƒsƒUپ[Œ`
                pos = new Vector2(15f, -455f);
                break;
            case AreaItems.A_0018:  // ƒpƒ“ƒPپ[ƒLƒVƒ‡ƒbƒv
                pos = new Vector2(-702f, -393f);
                break;

            default:
                break;
        }

        // Areas with no case fall through with Vector2.zero as the end point.
        return pos;
    }

    public void DoneBezierCurve(GameObject obj)
    {
    }

    public void DestroyBezier()
    {
        // SendMessage calls AddAppetizer on the components of m_ObjShop's GameObject, which Start
        // made this manager's own object, so the active shop receives it.
        ThemeManager.Instance.m_ObjShop.SendMessage("AddAppetizer");
    }
}
