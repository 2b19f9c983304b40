/*
 * Displays one king's profile picture and name, and can move the slot between three fixed
 * positions. SetFaceData fills or hides the face. ResetPos either snaps the slot to the position
 * and scale for m_nPosIndex or starts an animated move that Update completes. ResetPos also sets
 * the panels' drawing order so the front slot draws over the side slots.
 */
using UnityEngine;

public class RankingKingFaceSlot : MonoBehaviour
{
	private UISprite m_sprIcon = null;
	private UILabel m_labelName = null;

	/// <summary>
	/// Position and scale tables indexed by m_nPosIndex and filled in Awake. Index 0 is the front
	/// slot at full scale; indices 1 and 2 are the side slots at 0.8.
	/// </summary>
	private Vector3[] m_scales = new Vector3[3] { Vector3.zero, Vector3.zero, Vector3.zero };
	private Vector3[] m_postions = new Vector3[3] { Vector3.zero, Vector3.zero, Vector3.zero };

	/// <summary>
	/// Must stay within 0 to 2, the size of the tables, and must be set before ResetPos is called.
	/// </summary>
	public int m_nPosIndex = 0;
	private bool m_bMoveing = false;
	private float m_fNowMoveingStep = 0;

	private UIPanel m_panelBase = null;
	private UIPanel m_panelFace = null;

	// 이동시킬때 처음 위치.
	private Vector3 m_posMoveStart = Vector3.zero;
	private Vector3 m_scaleMoveStart = Vector3.zero;

	private string m_strName = string.Empty;

	// Use this for initialization
	void Awake()
	{
		// 2d 일때.
		m_scales[0] 	= new Vector3(1.0f, 1.0f, 1.0f);
		m_scales[1] 	= new Vector3(0.8f, 0.8f, 0.8f);
		m_scales[2] 	= new Vector3(0.8f, 0.8f, 0.8f);

		m_postions[0] 	= new Vector3(313f, -34.1f, +1f);
		m_postions[1] 	= new Vector3(-476.9f, 52, +1f);
		m_postions[2] 	= new Vector3(766.2f, 52, +1f);
	}

	void Start ()
	{
	
	}

	public void SetFaceData(int nPhotoIndex, string strName)
	{
		if (strName != null)
		{
			strName = Extern.EscapeUnicode(strName); // because of Nunito Font specifics
		}
		
		else
		{
			strName = string.Empty;
		}

		m_strName = strName;

		if (m_sprIcon == null)
		{
			m_sprIcon = transform.Find("FaceCtrl/PictureIcon").gameObject.GetComponent<UISprite>();
		}

		if (m_labelName == null)
		{
			m_labelName = transform.Find("Label_Stage_Num").gameObject.GetComponent<UILabel>();
			m_labelName.trueTypeFont = Config.Instance.FONT;
		}

		// A photo index of -1 marks an empty slot: the face and name are hidden and the label text
		// is cleared. Any other index picks the sprite by name; for example, 7 gives "profile_7".
		if (nPhotoIndex == -1)
		{
			m_sprIcon.gameObject.SetActive(false);
			m_labelName.text = string.Empty;

			transform.Find("FaceCtrl").gameObject.SetActive(false);
			m_labelName.gameObject.SetActive(false);
		}
		else
		{
			m_sprIcon.gameObject.SetActive(true);
			m_sprIcon.spriteName = "profile_" + nPhotoIndex;
			m_labelName.text = strName;

			transform.Find("FaceCtrl").gameObject.SetActive(true);
			m_labelName.gameObject.SetActive(true);
		}
	}

	void FixedUpdate()
	{
		// Because of Nunito Font specifics
		if (m_labelName != null)
		{
			
			// Marks the name label as changed on every fixed step while the label exists.
			m_labelName.MarkAsChanged();
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (m_bMoveing == true)
		{
			// Progress grows by three per second, so a move takes about a third of a second. The
			// step is clamped to 1 so the slot ends exactly on its target.
			m_fNowMoveingStep += Time.deltaTime * 3.0f;

			if (m_fNowMoveingStep >= 1.0f)
			{
				m_fNowMoveingStep = 1.0f;

				m_bMoveing = false;
			}

			// ResetPos captures the start values, but the target is read from the tables every
			// frame, so changing m_nPosIndex mid-move redirects the slot.
			transform.position = Vector3.Lerp(m_posMoveStart, m_postions[m_nPosIndex], m_fNowMoveingStep);
			transform.localScale = Vector3.Lerp(m_scaleMoveStart, m_scales[m_nPosIndex], m_fNowMoveingStep);
		}
	}

	public void ResetPos(bool bLeft, bool bFirst = false)
	{
		if (m_panelBase == null)
		{
			m_panelBase = this.gameObject.GetComponent<UIPanel>();
		}

		if (m_panelFace == null)
		{
			m_panelFace = transform.Find("FaceCtrl").gameObject.GetComponent<UIPanel>();
		}

		SpriteRenderer[] sprRenderers = this.gameObject.GetComponentsInChildren<SpriteRenderer>();

		// bFirst places the slot immediately. Otherwise the current world position and scale
		// become the start of a move that Update animates.
		if (bFirst == true)
		{
			transform.position 		= m_postions[m_nPosIndex];
			transform.localScale 	= m_scales[m_nPosIndex];
		}
		else
		{
			m_bMoveing = true;

			m_posMoveStart 			= transform.position;
			m_scaleMoveStart 		= transform.localScale;
			m_fNowMoveingStep		= 0.0f;
		}

		// The front slot (index 0) always draws on top at 32/33, and bLeft decides which side slot
		// takes the middle layer. With bLeft, index 2 uses 22/23 and index 1 uses 12/13; without
		// it, the two swap. The face panel always sits one order above its base panel.
		if (bLeft == true)
		{
			if (m_nPosIndex == 0)
			{
				m_panelBase.sortingOrder = 32;
				m_panelFace.sortingOrder = 33;
			}
			else if (m_nPosIndex == 1)
			{
				m_panelBase.sortingOrder = 12;
				m_panelFace.sortingOrder = 13;
			}
			else if (m_nPosIndex == 2)
			{
				m_panelBase.sortingOrder = 22;
				m_panelFace.sortingOrder = 23;
			}
		}
		else
		{
			if (m_nPosIndex == 0)
			{
				m_panelBase.sortingOrder = 32;
				m_panelFace.sortingOrder = 33;
			}
			else if (m_nPosIndex == 1)
			{
				m_panelBase.sortingOrder = 22;
				m_panelFace.sortingOrder = 23;
			}
			else if (m_nPosIndex == 2)
			{
				m_panelBase.sortingOrder = 12;
				m_panelFace.sortingOrder = 13;
			}
		}
	}
}
