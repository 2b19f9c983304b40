// Stand-in for spine-unity's SkeletonAnimation (namespace Spine.Unity): a component that owns a Skeleton and an AnimationState and advances it each frame.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour
	{
		// Serialized settings (a view may set them): the animation and skin to start with, and the
		// animations' lengths ("name" or "name=seconds"; an unlisted animation lasts defaultDuration).
		public string _animationName;
		public bool loop;
		public float timeScale = 1f;
		public string initialSkinName;
		public float defaultDuration = 1f;
		public string[] animations;

		Skeleton m_Skeleton;
		AnimationState m_State;
		int m_InitializedFor; // instance id the runtime objects were made for (a copied component makes its own)

		public bool valid { get { return m_State != null && m_InitializedFor == GetInstanceID(); } }

		public AnimationState state { get { Initialize(false); return m_State; } }
		public Skeleton skeleton { get { Initialize(false); return m_Skeleton; } }
		public Skeleton Skeleton { get { return skeleton; } }

		// The animation on track 0; setting it starts that animation with `loop` (or clears the track).
		public string AnimationName
		{
			get
			{
				if (!valid) return _animationName;
				TrackEntry e = m_State.GetCurrent(0);
				return e == null ? null : e.Animation.name;
			}
			set
			{
				if (!valid) { _animationName = value; Initialize(false); return; }
				if (value == AnimationName) return;
				_animationName = value;
				if (string.IsNullOrEmpty(value)) m_State.ClearTrack(0);
				else m_State.SetAnimation(0, value, loop);
			}
		}

		public void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			m_InitializedFor = GetInstanceID();
			var data = new SkeletonData(defaultDuration, animations);
			m_Skeleton = new Skeleton(data);
			if (!string.IsNullOrEmpty(initialSkinName)) m_Skeleton.SetSkin(initialSkinName);
			m_State = new AnimationState(data);
			if (!string.IsNullOrEmpty(_animationName)) m_State.SetAnimation(0, _animationName, loop);
		}

		void Awake()
		{
			// Spine draws through a MeshRenderer on the same object.
			MeshRenderer r = GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();
			if (r.sharedMaterial == null) r.sharedMaterial = r.material ?? new Material(Shader.Find("Spine/Skeleton"));
			Initialize(false);
		}

		void Update()
		{
			if (!valid) return;
			m_State.Update(Time.deltaTime * timeScale);
		}
	}
}

// The game imports this namespace (an examples folder of spine-unity) but uses nothing from it.
namespace Spine.Unity.Examples
{
	internal static class ExamplesNamespace { }
}
