/*
 * Keeps a count of wood pieces, starting from the slot level of M_17004, and shows a sprite chosen
 * by that count. Each allowed click with a positive count asks the pizza shop for a wood stuff
 * object and decrements the count. A "fail" result from that object gives the piece back.
 */
using UnityEngine;
using Spine;

public class Wood : MonoBehaviour
{
    tk2dSprite m_Spr;

    byte[] _count;
    int m_Count { get { return (MemEnc.GetInt(_count)); } set { _count = MemEnc.SetInt(value); } }
    
    public void InitWoodUI()
    {
        gameObject.transform.localPosition = new Vector3(450.9866f, -444.6566f, -170.0f);
        gameObject.name = "UI_S_17058";
        m_Spr = gameObject.GetComponentInChildren<tk2dSprite>();
        MyAssetBundle.ChangeShader(gameObject);
        m_Count = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_17004.ToString()); // 시작갯수
        UpdateSprite();
    }
    void UpdateSprite()
    {
        // A sprite named for every count the value can reach must exist, for example
        // "UI_S_17058_0".
        m_Spr.SetSprite("UI_S_17058_" + m_Count);
    }
    public void ClickWoodUI()
    {
        if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
        {
            return;
        }
        // At zero the click does nothing.
        if (m_Count <= 0)
            return;
        GameObject goods = ThemeManager.Instance.m_PizzaShop.CreateStuffFromWoodUI(StuffItems.S_17058);
        MyCallBack call = goods.AddComponent<MyCallBack>();
        call.SetCallBack(CallbackWoodUI);
        m_Count--;
        UpdateSprite();
    }    
    void CallbackWoodUI(string str)
    {
        // Only "fail" returns the piece; any other result keeps the decrement.
        if(str.Equals("fail"))
        {
            ++m_Count;
            UpdateSprite();
        }
    }

}
