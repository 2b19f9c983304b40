/*
 * Fills one ranking row from plain values. Child widgets are found by path on the first call and
 * cached in fields, then the icon, rank, name, medal count and medal sprite are set. The same slot
 * can therefore be refilled for another entry by calling InitData again.
 */
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// ランキングスロット管理クラス
/// </summary>
public class RankingTopInfoRankingSlot : MonoBehaviour {

    /// <summary>現在のエリア</summary>
    [HideInInspector]
    public AreaItems            m_nowAreaType;

    private UISprite            m_sprProfileIcon;
    private UISprite            m_sprRankerIcon;
    private UILabel             m_labelRankingNum;
    private UILabel             m_labelUserName;
    private UILabel             m_labelMedalCount;

	public void InitData(int nProfileIconIndex,int nRankingNum,string strUserName,int nMedalCount)
    {
        // A null name becomes empty so the label shows nothing; a non-null name passes through
        // Extern.EscapeUnicode first.
        if (strUserName != null)
        {
            strUserName =Extern.EscapeUnicode(strUserName);
            
        }
        else
        {
            strUserName = string.Empty;
        }


        if (m_sprProfileIcon == null)
        {
            m_sprProfileIcon = transform.Find("FaceCtrl/PictureIcon").gameObject.GetComponent<UISprite>();
        }

        if (m_sprRankerIcon == null)
        {
            m_sprRankerIcon = transform.Find("Sprite_Ranker_Icon").gameObject.GetComponent<UISprite>();
        }

        if (m_labelRankingNum == null)
        {
            // The font is assigned only when the label is first found, so later calls keep
            // whichever font was set then.
            m_labelRankingNum = transform.Find("Label_Ranking_Num").gameObject.GetComponent<UILabel>();
            m_labelRankingNum.trueTypeFont = Config.Instance.FONT;
        }
        if (m_labelUserName == null)
        {
            m_labelUserName = transform.Find("Label_user_name").gameObject.GetComponent<UILabel>();
            m_labelUserName.trueTypeFont = Config.Instance.FONT;
        }

        if (m_labelMedalCount == null)
        {
            m_labelMedalCount = transform.Find("Label_Medal_Count").gameObject.GetComponent<UILabel>();
        }

        //プロフィールアイコン
        m_sprProfileIcon.spriteName = "profile_" + nProfileIconIndex.ToString();

        //ランキング番号(ランクインアイコン+ランクインしてない場合はハイフン)
        if (nRankingNum == 0)
        {
            //圏外
            m_labelRankingNum.gameObject.SetActive(true);
            // Rank 0 means the player is outside the ranking: the text label shows a hyphen and
            // the ranker icon is hidden.
            m_sprRankerIcon.gameObject.SetActive(false);
            m_labelRankingNum.text = "-";
        }
        else if (nRankingNum < 4)
        {
            //ランクイン
            m_labelRankingNum.gameObject.SetActive(false);
            // Any nonzero rank below 4 uses a sprite instead of text, so rank 2 selects
            // profile_rank2.
            m_sprRankerIcon.gameObject.SetActive(true);
            m_sprRankerIcon.spriteName = "profile_rank" + nRankingNum.ToString();
        }
        else
        {
            //表示のみ
            m_labelRankingNum.gameObject.SetActive(true);
            // Ranks of 4 and above are shown as plain digits in the label.
            m_sprRankerIcon.gameObject.SetActive(false);
            m_labelRankingNum.text = nRankingNum.ToString();
        }

        //名前      
        m_labelUserName.text = strUserName;
        

        //メダル枚数
        m_labelMedalCount.text = Extern.GetByTheThousands(nMedalCount);

        //メダルスプライト
        UISprite sprTemp = transform.Find("Sprite_Ranking_Medal").gameObject.GetComponent<UISprite>();
        // Only A_1001 uses profile_medal; every other area value gets reward_icon_1.
        if (m_nowAreaType == AreaItems.A_1001)
        {
            //通常エリア
            sprTemp.spriteName = "profile_medal";
        }
        else
        {
            //インターンエリア
            sprTemp.spriteName = "reward_icon_1";
        }
        // Resizes the widget to the native size of whichever sprite was just picked.
        sprTemp.MakePixelPerfect();
    }
}
