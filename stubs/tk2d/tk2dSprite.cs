// Stand-in for 2D Toolkit's tk2dSprite: a sprite that holds which sprite of its collection it shows, its colour and scale.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	// The art is missing, so any sprite name is accepted and simply held.
	public string spriteName;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public void SetSprite(string newSpriteName) { spriteName = newSpriteName; }

	void Awake()
	{
		// tk2d draws through a MeshRenderer on the same object.
		MeshRenderer r = GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();
		if (r.sharedMaterial == null) r.sharedMaterial = r.material ?? new Material(Shader.Find("tk2d/BlendVertexColor"));
	}
}
