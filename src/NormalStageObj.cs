using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

/// <summary>
/// One normal stage's icon on the stage ring ("Prefabs/CircleStage/NormalStage"), the sibling of
/// MasterStageObj. Cleared stages show on, the stage to try next shows the challenge, later
/// stages show locked. Above it: its stars once it has any; otherwise what the stage opens (a
/// stuff, a guest or an event gift box) and a friend's photo that reached it.
/// </summary>
public class NormalStageObj : MonoBehaviour
{
	enum NORMAL_STAGE_ICON_MOTION
	{
		ON,
		CHALLENGE,
		OFF_LOCK
	}

	public int m_StageID;
	public float m_Angle;

	private SkeletonAnimation m_IconAni;
	private NORMAL_STAGE_ICON_MOTION m_CurMotion;
	private GameObject m_PointHand = null;

	/// <summary>
	/// id is zero-based and becomes a one-based stage number, for example id 0 becomes "Stage_1"
	/// with skin "1". cur_stage is the stage the player may try.
	/// </summary>
	public void InitNormalStageObj(int id, float angle, int cur_stage)
	{
		m_StageID = id + 1;
		m_Angle = angle;
		this.name = "Stage_" + m_StageID;
		m_IconAni = this.gameObject.GetComponent<SkeletonAnimation>();
		m_IconAni.skeleton.SetSkin(m_StageID.ToString());

		if (m_StageID < cur_stage)
		{
			SetStageIconMotion(NORMAL_STAGE_ICON_MOTION.ON);
		}
		else if (m_StageID == cur_stage)
		{
			SetStageIconMotion(NORMAL_STAGE_ICON_MOTION.CHALLENGE);
		}
		else
		{
			SetStageIconMotion(NORMAL_STAGE_ICON_MOTION.OFF_LOCK);
		}

		int star = ModelManager.Instance.GetStageModel().GetNormalStage(m_StageID).STAR;
		if (star > 0)
		{
			GameObject target = Instantiate(CircleManager.Instance.m_NormalStageStarPrefab) as GameObject;
			UISprite rank = target.GetComponentInChildren<UISprite>();
			// The sprite name follows the star count, for example 2 stars gives "normal_star_2".
			rank.spriteName = "normal_star_" + star;
			target.transform.parent = this.gameObject.transform;
			target.transform.localPosition = new Vector3(0f, 100f, 0);
			target.transform.localScale = Vector3.one;
			target.GetComponent<UIPanel>().depth = 3;
		}
		else
		{
			CreateStageOpen();
		}

		CreateFriendPhoto();
	}

	/// <summary>
	/// What clearing the stage before opens here: a stuff or a guest shows its icon, an event its
	/// gift box.
	/// </summary>
	private void CreateStageOpen()
	{
		Dictionary<int, StageOpen> openDic = CircleManager.Instance.m_StageOpenDic;
		if (!openDic.ContainsKey(m_StageID))
		{
			return;
		}

		StageOpen open = openDic[m_StageID];
		switch (open.Type)
		{
			case STAGE_OPEN_TYPE.STUFF:
			case STAGE_OPEN_TYPE.CUSTOMER:
				{
					GameObject target = Instantiate(CircleManager.Instance.m_OpenGoodsPrefab) as GameObject;
					UISprite icon = target.GetComponentInChildren<UISprite>();
					// The icon is named by the id, for example "S_3004" or "C_0005".
					icon.spriteName = open.ID;
					target.transform.parent = this.gameObject.transform;
					target.transform.localPosition = new Vector3(0f, 80f, 0);
					target.transform.localScale = Vector3.one;
				}
				break;
			case STAGE_OPEN_TYPE.EVENT:
				{
					GameObject target = Instantiate(CircleManager.Instance.m_OpenEventPrefab) as GameObject;
					SkeletonAnimation ani = target.GetComponent<SkeletonAnimation>();
					ani.state.SetAnimation(0, "animation", true);
					ani.skeleton.SetSkin("normal");
					target.transform.parent = this.gameObject.transform;
					target.transform.localPosition = new Vector3(0f, 80f, 0);
					target.transform.localScale = Vector3.one;
				}
				break;
		}
	}

	/// <summary>
	/// A friend who reached this stage (logged-in players only) shows on the icon's "Friend"
	/// child, its photo loaded from its url.
	/// </summary>
	private void CreateFriendPhoto()
	{
		Dictionary<int, string> pictureDic = CircleManager.Instance.m_PictureDic;
		if (!pictureDic.ContainsKey(m_StageID))
		{
			return;
		}

		Transform friend = this.gameObject.transform.Find("Friend");
		friend.gameObject.SetActive(true);
		UITexture texture = friend.GetComponentInChildren<UITexture>();
		Photo photo = friend.gameObject.AddComponent<Photo>();
		photo.SetInfoFromUrl(pictureDic[m_StageID], texture, this.gameObject.layer);
	}

	/// <summary>
	/// m_Angle is only bookkept here; a left turn subtracts and a right turn adds.
	/// </summary>
	public void Rotation(float angle, bool left)
	{
		if (left)
			m_Angle = m_Angle - angle;
		else
			m_Angle = m_Angle + angle;
	}

	/// <summary>
	/// The tutorial hand pointing at this stage (first area only); shown once.
	/// </summary>
	public void ShowPointHand()
	{
		if (m_PointHand != null)
		{
			return;
		}

		m_PointHand = Instantiate(Resources.Load("Prefabs/Tutorial/PointHand")) as GameObject;
		m_PointHand.transform.parent = this.gameObject.transform;
		m_PointHand.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
		m_PointHand.transform.localPosition = new Vector3(0f, 0f, -10f);
		m_PointHand.layer = this.gameObject.layer;
	}

	public void DeletePointHand()
	{
		if (m_PointHand != null)
		{
			Destroy(m_PointHand);
			m_PointHand = null;
		}
	}

	private void SetStageIconMotion(NORMAL_STAGE_ICON_MOTION motion)
	{
		// Resets the skeleton to its setup pose so bones left over from the previous animation do
		// not carry into the new one.
		m_IconAni.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		switch (m_CurMotion)
		{
			case NORMAL_STAGE_ICON_MOTION.ON:
				// Random.Range with int arguments excludes the upper bound, so this picks "on_1" to
				// "on_3".
				int rand = Random.Range(1, 4);
				m_IconAni.state.SetAnimation(0, "on_" + rand, true);
				break;
			case NORMAL_STAGE_ICON_MOTION.CHALLENGE:
				m_IconAni.state.SetAnimation(0, "challenge", true);
				break;
			case NORMAL_STAGE_ICON_MOTION.OFF_LOCK:
				m_IconAni.state.SetAnimation(0, "off_lock", true);
				break;
		}
	}
}
