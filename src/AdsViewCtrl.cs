/*
 * Drives a rewarded-ad button that stays disabled and dimmed while a cooldown runs and becomes
 * clickable when it ends. CreateClass instantiates the prefab, Start caches the button, label and
 * collider, and InitData must then supply the ad type and user data before FixedUpdate starts
 * polling the cooldown. A click shows a rewarded ad through UnityAdsManager. The reward callback
 * plays the money effect, calls the caller's callback and restarts the polling.
 */
using UnityEngine;

public class AdsViewCtrl : MonoBehaviour
{
    private UIPanel 	m_basePanel;
    private UIButton 	m_btnView;
    private UILabel 	m_labelCoolTimeInfo;

    private CompensationAdsType   m_AdsType;
    private CommonMoneyFxCtrl 	m_fxCtrl;
	private BoxCollider 		m_colliderForBtn;
    private UserData 			m_userData;
	private System.DateTime 	m_coolTime;
    /// <summary>
    /// Gates ProcCoolTime; it stays false until InitData, so FixedUpdate does nothing before user
    /// data is set.
    /// </summary>
    private bool m_bCheckCoolTime = false;

    /// <summary>
    /// True from the click until either the reward callback or the end callback arrives.
    /// </summary>
    public bool m_bPlayingAds = false;

    private System.Action 		m_callbackForReward = null;

    public static AdsViewCtrl CreateClass(Transform parent, int sortOrder, int depth, int nType)
    {
        AdsViewCtrl viewCtrl_ = null;
        // The prefab path ends in the type number, so nType 2 loads AdsViewCtrl_2 from Resources.
        GameObject adsContainer_ = Resources.Load("Over100/WorldUI/AdsViewCtrl_" + nType) as GameObject;
        GameObject adsObject_ = GameObject.Instantiate<GameObject>(adsContainer_, parent);
        adsObject_.transform.localScale = new Vector3(1f, 1f);

        viewCtrl_ = adsObject_.GetComponent<AdsViewCtrl>();
        UIPanel panel_ = adsObject_.GetComponent<UIPanel>();
        // Sort order and depth are applied only when the prefab root carries a UIPanel.
        if (panel_ != null)
        {
            panel_.sortingOrder = sortOrder;
            panel_.depth = depth;
        }
        return viewCtrl_;
    }

    private void Start()
    {
		m_fxCtrl = this.gameObject.AddComponent<CommonMoneyFxCtrl>();
        m_basePanel 		= GetComponent<UIPanel>();

		m_btnView 			= transform.Find("btn_View").gameObject.GetComponent<UIButton>();
		m_labelCoolTimeInfo = transform.Find("btn_View/Label").gameObject.GetComponent<UILabel>();
		m_labelCoolTimeInfo.trueTypeFont = Config.Instance.FONT;

		m_btnView.onClick.Add(new EventDelegate(OnBtnView));


		m_colliderForBtn = m_btnView.gameObject.GetComponent<BoxCollider>();
    }

	public void InitData(CompensationAdsType adsType, System.Action callbackForReward = null)
    {
        m_bCheckCoolTime = true;

        m_AdsType = adsType;

		m_userData = ModelManager.Instance.GetUserData ();

        m_callbackForReward = callbackForReward;
    }

    private void FixedUpdate()
    {
        ProcCoolTime();
    }

    private void ProcCoolTime()
    {
        if (m_bCheckCoolTime == false) return;

        // The cooldown ends at the stored ad time plus CoolMins, so a stored time of 10:00 with
        // CoolMins 30 unlocks the button at 10:30.
        m_coolTime = m_userData.GetCompensationAdsTime(m_AdsType);
        m_coolTime = m_coolTime.AddMinutes(JsonParse.Instance.GetCompensationAds(m_AdsType).CoolMins);
        if (m_coolTime <= Extern.GetCurTime())
        {
            m_colliderForBtn.enabled  = true;
            m_basePanel.alpha 		  = 1f;
            if (JsonParse.Instance.GetCompensationAds(m_AdsType).Reward.Type == MoneyTypes.None)
                m_labelCoolTimeInfo.text      = "FREE";
            else
                m_labelCoolTimeInfo.text = "FREE + " + UtilityEx.SetCountComma(JsonParse.Instance.GetCompensationAds(m_AdsType).Reward.Value);

            // Once the button is ready, polling stops, so the label and collider stay as set until
            // OnAdsReward turns polling back on.
            m_bCheckCoolTime = false;
        }
        else
        {
            m_colliderForBtn.enabled 	= false;
            m_basePanel.alpha 			= 0.65f;

            string textTime = string.Empty;
            System.TimeSpan remainTime_ = m_coolTime - Extern.GetCurTime();
            // Whole minutes are truncated and Seconds is the leftover part, so 125 seconds left
            // shows "2m 5s" and 45 seconds shows only "45s".
            if ((int)remainTime_.TotalMinutes >= 1)
                textTime += ((int)remainTime_.TotalMinutes).ToString() + "m ";
            textTime += remainTime_.Seconds.ToString() + "s";
            m_labelCoolTimeInfo.text = textTime;
            m_bCheckCoolTime = true;
        }
    }

    private void OnBtnView()
    {
        m_bPlayingAds = true;
		UnityAdsManager.Instance.ShowRewardedAdForCompensation(m_AdsType, OnAdsReward, OnAdsEnd);
    }

    public void OnAdsReward(SimpleJSON.JSONNode response)
    {
        m_bPlayingAds = false;
        // Re-enabling polling makes the next FixedUpdate reread the stored ad time and redraw the
        // button.
        m_bCheckCoolTime = true;

        m_fxCtrl.SetRewardInfo(response);
        m_fxCtrl.RunRewardEffect();

		if (m_callbackForReward != null)
		{
			m_callbackForReward.Invoke ();
		}
    }

    public void OnAdsEnd()
    {
        m_bPlayingAds = false;
    }

}
