// Stand-in for Unity's built-in components (camera, renderers, colliders, audio, animation) and the 2D point test.
using System.Linq;

namespace UnityEngine
{
	// The main camera maps screen to world one to one.
	public class Camera : Behaviour
	{
		public float aspect = 16f / 9f;
		public float depth;

		public static Camera main
		{
			get
			{
				var cams = Engine.LiveComponents(true).OfType<Camera>().Where(c => c.enabled).ToList();
				// With no camera tagged MainCamera this returns the first enabled camera; Unity
				// returns null.
				return cams.FirstOrDefault(c => c.tag == "MainCamera") ?? cams.FirstOrDefault();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
		public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		/// <summary>
		/// The two materials are unrelated: setting sharedMaterial leaves material as it was,
		/// unlike Unity, where material is a copy made from sharedMaterial.
		/// </summary>
		public Material material = new Material(Shader.Find("Sprites/Default"));
		public Material sharedMaterial = new Material(Shader.Find("Sprites/Default"));
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal virtual bool OverlapPoint(Vector2 p) { return false; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public bool isTrigger;

		internal override bool OverlapPoint(Vector2 p)
		{
			Vector3 c = transform.position + (Vector3)offset;
			Vector3 s = transform.lossyScale;
			// Rotation is ignored here; Unity tests the rotated box.
			return Mathf.Abs(p.x - c.x) <= Mathf.Abs(size.x * s.x) / 2f && Mathf.Abs(p.y - c.y) <= Mathf.Abs(size.y * s.y) / 2f;
		}
	}

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public float gravityScale = 1f;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Transform transform { get { return collider?.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		// A ray with no direction is a point test: the nearest active collider whose box holds the point.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return new RaycastHit2D { collider = OverlapPoint(origin) };
		}

		public static Collider2D OverlapPoint(Vector2 point)
		{
			return Engine.LiveComponents(true).OfType<Collider2D>()
				.Where(c => c.enabled && c.OverlapPoint(point))
				.OrderBy(c => c.transform.position.z).ThenByDescending(c => c.GetInstanceID()).FirstOrDefault();
		}
	}

	public static class LayerMask
	{
		static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "NGUI" };
		public static int NameToLayer(string layerName) { return System.Array.IndexOf(s_Layers, layerName); }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop is called, where Unity clears it when a non-looping clip
		/// ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = clip != null; }
	}

	public class Animation : Behaviour
	{
		public string playing;
		public bool Play() { return true; }
		public bool Play(string animation) { playing = animation; return true; }
	}

	public class EllipsoidParticleEmitter : Component
	{
	}
}
