/// <summary>
/// The four rewarded ads, each read into a CompensationAds row.
/// </summary>
public enum CompensationAdsType
{
	AD_Vitamin_SHOP,
	AD_Tiara_SHOP,
	AD_Willy_FREE,
	AD_Looloo_FREE
}
