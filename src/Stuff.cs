using UnityEngine;
using Spine.Unity;

/// <summary>
/// An ingredient (or a machine's product) the player drags in a stage. The object is named by its
/// id ("S_3001"), which the drag code and the machines read back (exact name checks and
/// Enum.Parse), so Init renames the "(Clone)". A tk2d stuff shows m_On while held and m_Off when
/// put back; a Spine stuff shows its skin.
/// </summary>
public class Stuff : MonoBehaviour
{
	public StuffInfo m_StuffInfo = null;
	public STUFF_TYPE m_Type = STUFF_TYPE.TK2DSPRITE;
	public string m_On = string.Empty;
	public string m_Off = string.Empty;
	// Slot of the stuff in its shop's row; -1 when it has none.
	public int m_Index = -1;

	/// <summary>
	/// The image follows the info: "S_3001_2" put back, "S_3001_2_on" held.
	/// </summary>
	public void InitStuff(StuffInfo info)
	{
		m_StuffInfo = info;
		name = info.ID.ToString();

		m_Off = info.Image;
		m_On = info.Image + "_on";

		SetImage(info.Image, m_Off);
	}

	/// <summary>
	/// A product placed on its machine at pos (local): skin is the Spine skin, image the tk2d
	/// sprite, shown both held and put back.
	/// </summary>
	public void InitStuffWithImageName(StuffInfo info, Vector3 pos, string skin, string image)
	{
		m_StuffInfo = info;
		name = info.ID.ToString();
		gameObject.transform.localPosition = pos;

		m_Off = image;
		m_On = image;

		SetImage(skin, image);
	}

	// A stuff with a tk2d sprite on itself is a sprite stuff (the drag code swaps that sprite);
	// any other is drawn by a Spine skeleton.
	private void SetImage(string skin, string image)
	{
		tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
		if (sprite != null)
		{
			m_Type = STUFF_TYPE.TK2DSPRITE;
			sprite.SetSprite(image);
			return;
		}

		m_Type = STUFF_TYPE.SPINE;
		SkeletonAnimation ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		if (ani != null)
		{
			ani.skeleton.SetSkin(skin);
			ani.skeleton.SetSlotsToSetupPose();
		}
	}
}
