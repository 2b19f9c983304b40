using UnityEngine;

using Spine;
using Spine.Unity;

/// <summary>
/// Willy, the dog on the world map ("Dog_Prefab" of the customer bundle). It idles; a tap opens
/// the dog popup, where the player feeds it.
/// </summary>
public class Dog : MonoBehaviour
{
	enum WORLD_DOG_MOTION
	{
		IDLE_0,
		IDLE_1
	}

	SkeletonAnimation m_Ani;
	WORLD_DOG_MOTION m_CurMotion;
	Vector3 m_ClickPos;

	void Update()
	{
		if (UICamera.Raycast(Input.mousePosition))
			return;

		if (!WorldManager.Instance.m_bEnableClick)
			return;

		if (PopupUIManager.Instance.IsShowPopup())
			return;

		if (Input.GetMouseButtonDown(0))
		{
			// The press position is kept so the release can tell a tap from a drag.
			m_ClickPos = Input.mousePosition;
		}
		if (Input.GetMouseButtonUp(0))
		{
			Vector3 mousePosition = Input.mousePosition;
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit_2d = Physics2D.Raycast(worldPos, Vector2.zero);
			if (hit_2d.collider != null && gameObject == hit_2d.collider.gameObject)
			{
				float distance = Vector3.Distance(m_ClickPos, mousePosition);
				// Press and release must be within 20 units; a longer move counts as a drag.
				if (distance <= 20f)
				{
					ClickDog();
				}
			}
		}
	}

	/// <summary>
	/// The dog sits by the bench of the current world, at a third of its popup size.
	/// </summary>
	public void InitDog()
	{
		name = "Dog";
		if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			gameObject.transform.position = new Vector3(-600f, -700f, -101f);
		}
		else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			gameObject.transform.position = new Vector3(-700f, -500f, -101f);
		}
		gameObject.transform.localScale = new Vector3(0.33f, 0.33f, 1f);

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndDogMotion;

		SetDogMotion(WORLD_DOG_MOTION.IDLE_1);
	}

	void SetDogMotion(WORLD_DOG_MOTION motion)
	{
		m_CurMotion = motion;

		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
			case WORLD_DOG_MOTION.IDLE_0:
				m_Ani.state.SetAnimation(0, "idle", false);
				break;
			case WORLD_DOG_MOTION.IDLE_1:
				m_Ani.state.SetAnimation(0, "idle2", false);
				break;
		}
	}

	/// <summary>
	/// The same idle cycle as in the dog popup: after "idle", 70 of 100 picks replay it and 30
	/// play "idle2", which always returns to "idle".
	/// </summary>
	void EndDogMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
			case WORLD_DOG_MOTION.IDLE_0:
				if (Random.Range(0, 100) < 70)
				{
					SetDogMotion(WORLD_DOG_MOTION.IDLE_0);
				}
				else
				{
					SetDogMotion(WORLD_DOG_MOTION.IDLE_1);
				}
				break;
			case WORLD_DOG_MOTION.IDLE_1:
				SetDogMotion(WORLD_DOG_MOTION.IDLE_0);
				break;
		}
	}

	void ClickDog()
	{
		if (UITutorialManager.Instance.m_IsTutorial)
			return;

		DogPopup.Instance.Init();
	}
}
