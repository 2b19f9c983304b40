using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// Norma, the player's chef, as a Spine character ("Norma_Prefab" of the customer bundle) wearing
/// the player's costumes. GameExtern keeps one for the popups (ShowNorma under a popup, HideNorma
/// when it closes; the one character is reused); the stage menu makes its own in the world
/// (CreateSkin, ShowWorldNorma). DIR.LEFT shows her on the left side facing right, DIR.RIGHT on
/// the right side turned round.
/// </summary>
public class NormaSkinManager : MonoBehaviour
{
	private const string NORMA_BUNDLE = "customer";
	private const string NORMA_PREFAB = "Norma_Prefab";

	// The four costume parts in the order they are put on.
	private static readonly CostumeParts[] PARTS = new CostumeParts[] {
		CostumeParts.DRESS, CostumeParts.HAIR, CostumeParts.EYE, CostumeParts.DOLL };

	private GameObject m_Norma = null;
	private SkeletonAnimation m_Ani = null;
	private Vector3 m_OrgScale = Vector3.one;
	// The local z of each child of the character as made, for ChangeZorder.
	private float[] m_OrgChildZ = new float[0];
	private string[] m_Wear = new string[PARTS.Length];
	private bool m_bLoop = false;

	/// <summary>
	/// Shows Norma at pos (local to parent) drawn at sorting_order, and returns her; null when
	/// her prefab cannot be loaded (the customer bundle is not loaded yet).
	/// </summary>
	public GameObject ShowNorma(Vector3 pos, DIR dir, int sorting_order, Transform parent)
	{
		CreateSkin(pos, dir, sorting_order, parent);
		return m_Norma;
	}

	/// <summary>
	/// Makes the character once (wearing the worn costumes) and places it under parent.
	/// </summary>
	public void CreateSkin(Vector3 pos, DIR dir, int sorting_order, Transform parent)
	{
		if (m_Norma == null)
		{
			GameObject prefab = MyAssetBundle.LoadPrefab(NORMA_BUNDLE, NORMA_PREFAB);
			if (prefab == null)
			{
				return;
			}

			m_Norma = Instantiate(prefab) as GameObject;
			MyAssetBundle.ChangeShader(m_Norma);
			m_Norma.name = "Norma";
			m_Norma.transform.parent = gameObject.transform;
			m_OrgScale = prefab.transform.localScale;

			Transform tr = m_Norma.transform;
			m_OrgChildZ = new float[tr.childCount];
			for (int i = 0; i < tr.childCount; ++i)
			{
				m_OrgChildZ[i] = tr.GetChild(i).localPosition.z;
			}

			m_Ani = m_Norma.GetComponentInChildren<SkeletonAnimation>();
			m_Ani.state.Complete += EndNormaMotion;
		}

		WearCostume();
		Place(pos, m_OrgScale, dir, sorting_order, parent);
	}

	/// <summary>
	/// Norma in a world scene at pos with scale; a null parent keeps her where CreateSkin put
	/// her.
	/// </summary>
	public void ShowWorldNorma(Vector3 pos, Vector3 scale, DIR dir, int sorting_order, Transform parent)
	{
		if (m_Norma == null)
		{
			CreateSkin(pos, dir, sorting_order, parent != null ? parent : gameObject.transform);
			if (m_Norma == null)
			{
				return;
			}
		}

		Place(pos, scale, dir, sorting_order, parent);
	}

	/// <summary>
	/// Plays the motion's animation; a motion that does not loop goes back to the idle when it
	/// ends. NONE keeps what plays.
	/// </summary>
	public void SetNormaMotion(NORMA_MOTION motion, bool loop = false)
	{
		if (m_Ani == null)
		{
			return;
		}

		string ani = GetMotionName(motion);
		if (ani == null)
		{
			return;
		}

		m_bLoop = loop;
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.SetAnimation(0, ani, loop);
	}

	/// <summary>
	/// Takes Norma off the popup she was shown on and keeps her hidden for the next one.
	/// </summary>
	public void HideNorma()
	{
		if (m_Norma == null)
		{
			return;
		}

		m_Norma.SetActive(false);
		m_Norma.transform.parent = gameObject.transform;
	}

	/// <summary>
	/// Removes Norma and this manager (the title does it before a new login).
	/// </summary>
	public void DeleteNorma()
	{
		if (m_Norma != null)
		{
			Destroy(m_Norma);
			m_Norma = null;
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Puts costume on part (a costume id is a skin of Norma's skeleton) and shows it.
	/// </summary>
	public void ChangeSkin(CostumeParts part, string costume)
	{
		for (int i = 0; i < PARTS.Length; ++i)
		{
			if (PARTS[i] == part)
			{
				m_Wear[i] = costume;
			}
		}
		ApplySkin();
	}

	/// <summary>
	/// Turned round (DIR.RIGHT) the character's depth is mirrored, so the parts drawn in front of
	/// her body stay in front: each child's local z is negated.
	/// </summary>
	public void ChangeZorder(DIR dir)
	{
		if (m_Norma == null)
		{
			return;
		}

		Transform tr = m_Norma.transform;
		for (int i = 0; i < tr.childCount && i < m_OrgChildZ.Length; ++i)
		{
			Transform child = tr.GetChild(i);
			Vector3 pos = child.localPosition;
			pos.z = (dir == DIR.RIGHT) ? -m_OrgChildZ[i] : m_OrgChildZ[i];
			child.localPosition = pos;
		}
	}

	private void Place(Vector3 pos, Vector3 scale, DIR dir, int sorting_order, Transform parent)
	{
		if (parent != null)
		{
			m_Norma.transform.parent = parent;
			SetLayer(m_Norma.transform, parent.gameObject.layer);
		}

		m_Norma.transform.localPosition = pos;
		m_Norma.transform.localScale = scale;
		m_Norma.transform.localRotation = (dir == DIR.RIGHT) ? Quaternion.Euler(0, 180, 0) : Quaternion.Euler(0, 0, 0);
		ChangeZorder(dir);

		MeshRenderer[] renderers = m_Norma.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer renderer in renderers)
		{
			renderer.sortingOrder = sorting_order;
		}

		m_Norma.SetActive(true);
	}

	// The camera of the parent's layer (NGUI under "UI Root") draws her.
	private void SetLayer(Transform tr, int layer)
	{
		tr.gameObject.layer = layer;
		for (int i = 0; i < tr.childCount; ++i)
		{
			SetLayer(tr.GetChild(i), layer);
		}
	}

	// The costumes the player wears (CostumeData), read again each time she is shown.
	private void WearCostume()
	{
		CostumeData costume = ModelManager.Instance.GetCostumeData();
		for (int i = 0; i < PARTS.Length; ++i)
		{
			m_Wear[i] = costume.GetWear(PARTS[i]).ID;
		}
		ApplySkin();
	}

	// Each part's skin is put on in turn; a skin replaces only the attachments it has, so the
	// later parts go over the dress.
	private void ApplySkin()
	{
		if (m_Ani == null)
		{
			return;
		}

		for (int i = 0; i < m_Wear.Length; ++i)
		{
			if (!string.IsNullOrEmpty(m_Wear[i]))
			{
				m_Ani.skeleton.SetSkin(m_Wear[i]);
			}
		}
	}

	private string GetMotionName(NORMA_MOTION motion)
	{
		switch (motion)
		{
			case NORMA_MOTION.IDLE:			return "idle";
			case NORMA_MOTION.HELLO:		return "hello";
			case NORMA_MOTION.REFER_0:		return "refer_0";
			case NORMA_MOTION.STAR_1:		return "star_1";
			case NORMA_MOTION.STAR_2:		return "star_2";
			case NORMA_MOTION.STAR_3:		return "star_3";
			case NORMA_MOTION.FAIL:			return "fail";
			case NORMA_MOTION.ANGRY:		return "angry";
			case NORMA_MOTION.CRY:			return "cry";
			case NORMA_MOTION.POKERFACE:	return "pokerface";
			case NORMA_MOTION.SURSPISE:		return "surprised";
		}
		return null;
	}

	private void EndNormaMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		if (m_bLoop)
		{
			return;
		}

		m_bLoop = true;
		m_Ani.state.SetAnimation(0, "idle", true);
	}
}
