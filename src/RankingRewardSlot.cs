/*
 * Fills one row of the ranking reward list: a rank caption and up to two reward icons with counts.
 * Child components are looked up on the first InitData call and kept, so the same slot can be
 * refilled by calling InitData again.
 */
using UnityEngine;


public class RankingRewardSlot : MonoBehaviour {

	UILabel  m_labelTopRankingNum = null;
	UILabel  m_labelRankingNum    = null;

	UISprite m_sprRewardIcon_1 = null;
	UILabel  m_labelRewardCount_1 = null;

	UISprite m_sprRewardIcon_2 = null;
	UILabel  m_labelRewardCount_2 = null;
	

	/// <summary>
	/// Top rankers use the separate top label and full-size icons. Other rows use the normal label
	/// with icons scaled to 0.9, and a rank of 0 shows "TOP Other" instead of a number.
	/// </summary>
	public void InitData( bool bTopRanker, int nRankingNum, int nRewardType_1, int nRewardCount_1, int nRewardType_2, int nRewardCount_2 ) {

		if( m_labelTopRankingNum == null ) {
			m_labelTopRankingNum = this.transform.Find("Label_Top_Ranking_Num").gameObject.GetComponent<UILabel>();
			// Only the top-rank label is given the configured font here.
			m_labelTopRankingNum.trueTypeFont = Config.Instance.FONT;
		}

		if( m_labelRankingNum == null ) {
			m_labelRankingNum = this.transform.Find("Label_Ranking_Num").gameObject.GetComponent<UILabel>();
		}

		if( m_sprRewardIcon_1 == null ) {
			m_sprRewardIcon_1 = this.transform.Find("Sprite_icon_1").gameObject.GetComponent<UISprite>();
		}

		if( m_labelRewardCount_1 == null ) {
			m_labelRewardCount_1 = this.transform.Find("Sprite_icon_1/Label_Count").gameObject.GetComponent<UILabel>();
		}

		if( m_sprRewardIcon_2 == null ) {
			m_sprRewardIcon_2 = this.transform.Find("Sprite_icon_2").gameObject.GetComponent<UISprite>();
		}

		if( m_labelRewardCount_2 == null ) {
			m_labelRewardCount_2 = this.transform.Find("Sprite_icon_2/Label_Count").gameObject.GetComponent<UILabel>();
		}

		if( bTopRanker == true ) {
			m_labelRankingNum.gameObject.SetActive( false );
			m_labelTopRankingNum.gameObject.SetActive( true );
			
			m_labelTopRankingNum.text = "TOP " + Extern.GetByTheThousands( nRankingNum );
			m_sprRewardIcon_1.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
			m_sprRewardIcon_2.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		}
		else {
			m_labelTopRankingNum.gameObject.SetActive( false );
			m_labelRankingNum.gameObject.SetActive( true );
			
			if( nRankingNum == 0 ) {
				m_labelRankingNum.text = "TOP Other";
			}
			else {
				m_labelRankingNum.text = "TOP " + Extern.GetByTheThousands( nRankingNum );
			}

			m_sprRewardIcon_1.transform.localScale = new Vector3( 0.9f, 0.9f, 0.9f );
			m_sprRewardIcon_2.transform.localScale = new Vector3( 0.9f, 0.9f, 0.9f );
		}

		// A count of zero or less hides that icon and leaves its previous sprite and count
		// unchanged. Otherwise the sprite name is built from the type, so type 3 gives
		// "reward_icon_3".
		if( nRewardCount_1 <= 0 ) {
			m_sprRewardIcon_1.gameObject.SetActive( false );
		}
		else {
			m_sprRewardIcon_1.gameObject.SetActive( true );
			m_sprRewardIcon_1.spriteName  = "reward_icon_" + nRewardType_1.ToString();
			m_labelRewardCount_1.text = Extern.GetByTheThousands( nRewardCount_1 );
		}

		
		if( nRewardCount_2 <= 0 ) {
			m_sprRewardIcon_2.gameObject.SetActive( false );
		}
		else {
			m_sprRewardIcon_2.gameObject.SetActive( true );
			m_sprRewardIcon_2.spriteName  = "reward_icon_" + nRewardType_2.ToString();
			m_labelRewardCount_2.text = Extern.GetByTheThousands( nRewardCount_2 );
		}
	}
}
