/*
 * Drives one master-mode stage icon on the stage ring. It picks the icon's Spine skin and looping
 * motion from the player's try and clear state. It adds a challenge marker, a star rank or a gift
 * marker as child objects, and tracks the icon's angle on the ring. InitMasterStageObj must run
 * first, because it caches the SkeletonAnimation and subscribes the completion handler that turns
 * a one-shot ON_START into a random ON loop.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

public class MasterStageObj : MonoBehaviour 
{
	/// <summary>
	/// One-based stage number; it is also the skin name and the key into the try, star and gift-box
	/// data.
	/// </summary>
	public int m_StageID;
	/// <summary>
	/// Angle on the ring; Rotation changes only this value, not the transform.
	/// </summary>
	public float m_Angle;	
	private bool m_IsClearMasterMode;

	private SkeletonAnimation m_IconAni;
	private MASTER_STAGE_ICON_MOTION m_CurMotion;

	/// <summary>
	/// A tried stage shows CHALLENGE plus a marker until master mode is cleared, then shows ON. An
	/// untried stage shows OFF when cleared or below cur_stage, and OFF_LOCK otherwise; for
	/// example, with cur_stage 3, untried stages 2 and 3 get OFF and OFF_LOCK. The try dictionary
	/// must contain m_StageID, or the lookup throws.
	/// </summary>
	public void InitMasterStageObj(int id, float angle, int cur_stage)
	{
		m_StageID = id +1;
		m_Angle = angle;
		this.name = "Stage_"+m_StageID;
		m_IconAni = this.gameObject.GetComponent<SkeletonAnimation>();	            
		m_IconAni.skeleton.SetSkin(m_StageID.ToString());
		m_IconAni.state.Complete += CompleteStageIconMotion;
		m_IsClearMasterMode = ModelManager.Instance.GetStageModel().GetMasterClear(GameExtern.Instance.AreaItem);
		
		UISprite stage_text = this.gameObject.GetComponentInChildren<UISprite>();
		Dictionary<int, bool> data = ModelManager.Instance.GetStageModel().GetMasterTryStage();
		if(data[m_StageID] == true)
		{
			if(!m_IsClearMasterMode)
			{
				// 마스터 도전 표시
				GameObject target = Instantiate(MyAssetBundle.LoadPrefab("customer", "Master_Prefab")) as GameObject;
				MyAssetBundle.ChangeShader(target);
				SkeletonAnimation[] animation = target.GetComponentsInChildren<SkeletonAnimation>();
				foreach (SkeletonAnimation tempAni in animation) {
						tempAni.state.SetAnimation(0, "idle", true);
						tempAni.GetComponent<MeshRenderer>().sortingOrder = 10;
				}
			
				target.transform.parent = this.gameObject.transform;
				target.transform.localPosition = new Vector3(150f, -70f, 0);
				target.transform.localScale = Vector3.one;
				SetStageIconMotion(MASTER_STAGE_ICON_MOTION.CHALLENGE);
			}
			else
			{
				SetStageIconMotion(MASTER_STAGE_ICON_MOTION.ON);
			}			
		}
		// 진행하지 않은 스테이지
		else
		{
			if(m_IsClearMasterMode)
			{
				SetStageIconMotion(MASTER_STAGE_ICON_MOTION.OFF);
			}
			else
			{
				if(m_StageID < cur_stage)
				{
					
					SetStageIconMotion(MASTER_STAGE_ICON_MOTION.OFF);
				}
				else
				{
					
					SetStageIconMotion(MASTER_STAGE_ICON_MOTION.OFF_LOCK);
				}
			}
		}		
		
		
		int star = ModelManager.Instance.GetStageModel().GetMasterStage(m_StageID).STAR;
		// A starred stage shows its rank sprite. Otherwise, while master mode is uncleared, a
		// stage with a gift box shows the gift animation.
		if(star > 0)
		{
			GameObject target = Instantiate(CircleManager.Instance.m_MasterStageStarPrefab) as GameObject;
			UISprite rank = target.GetComponentInChildren<UISprite>();
			rank.spriteName = "master_star_" + star;
			target.transform.parent = this.gameObject.transform;
			target.transform.localPosition = new Vector3(0f, 100f, 0);	
			target.transform.localScale = Vector3.one;
			target.GetComponent<UIPanel>().depth = 3;
		}		
		else
		{		
			if(!m_IsClearMasterMode)
			{
				if(CircleManager.Instance.m_MasterGiftBox[m_StageID] != StageGiftBox.NONE)
				{
					GameObject target = Instantiate(CircleManager.Instance.m_OpenEventPrefab) as GameObject;
					SkeletonAnimation ani = target.GetComponent<SkeletonAnimation>();
					ani.state.SetAnimation(0, "animation", true);
					ani.skeleton.SetSkin("master");
					target.transform.parent = this.gameObject.transform;
					target.transform.localPosition = new Vector3(0f, 80f, 0);	
					target.transform.localScale = Vector3.one;
				}
			}
		}
	}	
	
	public void Rotation(float angle, bool left)
	{
		if(left)
			m_Angle = m_Angle - angle;
		else
			m_Angle = m_Angle + angle;
	}

	public void ChallengeStageReset()
	{
		// Only icons in OFF play ON_START; locked and other icons stay as they are.
		if(m_CurMotion == MASTER_STAGE_ICON_MOTION.OFF)
			SetStageIconMotion(MASTER_STAGE_ICON_MOTION.ON_START);
	}
	

	private void SetStageIconMotion(MASTER_STAGE_ICON_MOTION motion)
	{
		// Resets to the setup pose so bones keyed by the previous animation don't carry over.
		m_IconAni.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		int rand;
		switch(m_CurMotion)
		{
		case MASTER_STAGE_ICON_MOTION.ON:
			// Integer Range excludes the upper bound, so this picks on_1, on_2 or on_3.
			rand = Random.Range(1, 4);
			m_IconAni.state.SetAnimation(0, "on_" + rand, true);
			break;
		case MASTER_STAGE_ICON_MOTION.OFF:
			m_IconAni.state.SetAnimation(0, "off", true);
			break;
		case MASTER_STAGE_ICON_MOTION.ON_START:
			m_IconAni.state.SetAnimation(0, "on_start", false);
			break;
		case MASTER_STAGE_ICON_MOTION.CHALLENGE:
			m_IconAni.state.SetAnimation(0, "challenge", true);
			break;
		case MASTER_STAGE_ICON_MOTION.OFF_LOCK:
			m_IconAni.state.SetAnimation(0, "off_lock", true);
			break;
		}
	}

	private void CompleteStageIconMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// Complete fires for looping animations each cycle too, but only ON_START moves on to ON.
		switch(m_CurMotion)
		{
		case MASTER_STAGE_ICON_MOTION.ON_START:
			SetStageIconMotion(MASTER_STAGE_ICON_MOTION.ON);
			break;
		}
	}
}

public enum MASTER_STAGE_ICON_MOTION
{
	ON,
	OFF,
	ON_START,
	CHALLENGE,
	OFF_LOCK
}
