using UnityEngine;

/// <summary>
/// Strip under the start and result popups in master mode: it shows the gift box that the current
/// master stage carries (gem, coin or tiara). Call Init once, then Release to tear down both the
/// view and this object.
/// </summary>
public class MasterModeRewardInfo : MonoBehaviour
{
	private static MasterModeRewardInfo _instance = null;
	public static MasterModeRewardInfo Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(MasterModeRewardInfo)) as MasterModeRewardInfo;

				if (!_instance)
				{
					GameObject obj = new GameObject("MasterModeRewardInfo");
					_instance = obj.AddComponent(typeof(MasterModeRewardInfo)) as MasterModeRewardInfo;
				}
			}
			return _instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		if (_instance == null)
		{
			return false;
		}
		return true;
	}

	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	//---------------------------------------------------------
	GameObject objPrefab;
	UILabel labelExplain;
	UISprite sprRewardIcon;

	/// <summary>
	/// The view is placed under Parent at LocalPosition, like the friend score strip of the
	/// normal mode.
	/// </summary>
	public void Init(Transform Parent, Vector3 LocalPosition)
	{
		CreatePopup(Parent, LocalPosition);

		StageGiftBox gift = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).EventType;

		MoneyTypes reward = MoneyTypes.None;
		switch (gift)
		{
			case StageGiftBox.GB_0001:
				reward = MoneyTypes.Gem;
				break;
			case StageGiftBox.GB_0002:
				reward = MoneyTypes.Coin;
				break;
			case StageGiftBox.GB_0005:
				reward = MoneyTypes.Tiara;
				break;
		}

		if (reward == MoneyTypes.None)
		{
			if (sprRewardIcon != null)
				sprRewardIcon.gameObject.SetActive(false);
			labelExplain.text = Extern.GetMsg("MASTER_MODE_REWARD_NONE");
		}
		else
		{
			// The same icon names as the daily reward cells, e.g. "icon_1_on".
			if (sprRewardIcon != null)
				sprRewardIcon.spriteName = "icon_" + (int)reward + "_on";
			labelExplain.text = Extern.GetMsg("MASTER_MODE_REWARD_INFO");
		}
	}

	private void CreatePopup(Transform Parent, Vector3 LocalPosition)
	{
		objPrefab = Instantiate(Resources.Load("Over100/StageUI/MasterModeRewardInfo")) as GameObject;
		objPrefab.transform.parent = Parent;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		objPrefab.transform.localPosition = LocalPosition;

		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.name.Equals("Explain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				labelExplain = label;
				labelExplain.text = string.Empty;
			}
		}

		UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in sprites)
		{
			if (sprite.name.Equals("RewardIcon"))
			{
				sprRewardIcon = sprite;
			}
		}
	}

	public void Release()
	{
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
