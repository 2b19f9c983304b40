/*
 * Wraps AssetBundleManagerEx so that callers pass bare bundle names, which are normalised to
 * lowercase plus ".unity3d". The init coroutine fetches the size info file and then loads the
 * platform folder bundle. Existence checks, downloads and unloads all forward the normalised name.
 * The Load helpers fetch the loaded node and pull a typed asset out of its bundle, and the shader
 * helpers reassign shaders on renderers of chosen component types.
 */
using UnityEngine;
using System.Collections;

public class MyAssetBundle : MonoBehaviour
{
	/// <summary>
	/// The two steps run in order, and func is called only after both have finished.
	/// </summary>
	public IEnumerator InitMyAssetBundle(System.Action func)
	{
		yield return AssetBundleManagerEx.GetClass().DownloadForAssetBundleFileSizeInfo("AssetBundleFileSizeInfo.info");
		yield return AssetBundleManagerEx.GetClass().LoadAssetBundle(Network.Instance.GetFolderWithPlatform(), null, true);

		if (func != null)
		{
			func();
		}
	}

	public static bool ExistMyAssetBundle(string bundle_name)
	{
		// For example, "Ranking" becomes "ranking.unity3d".
		bundle_name = bundle_name.ToLower();
		bundle_name += ".unity3d";

		return AssetBundleManagerEx.GetClass().CheckCachingAssetBundle(bundle_name);
	}

	public IEnumerator DownloadAssetBundle(string bundle_name, System.Action func)
	{
		bundle_name = bundle_name.ToLower();
		bundle_name += ".unity3d";
		// The completion callback is passed on to the manager's load rather than called here.
		yield return AssetBundleManagerEx.GetClass().LoadAssetBundle(bundle_name, func, false);
	}

	public static void UnloadAssetBundle(string bundle_name)
	{
		bundle_name = bundle_name.ToLower();
		bundle_name += ".unity3d";

		AssetBundleManagerEx.GetClass().UnloadAssetBundle(bundle_name);
	}

	//プレハブを返す
	public static GameObject LoadPrefab(string bundle_name, string asset_name)
	{

		bundle_name = bundle_name.ToLower();
		bundle_name += ".unity3d";

		// A missing node gives null instead of a lookup on its bundle.
		AssetBundleNode node = AssetBundleManagerEx.GetClass().GetAssetBundleNode(bundle_name);
		if (node == null)
			return null;
		// The "as" cast yields null when the asset is absent or of another type.
		GameObject obj = node.m_assetBundle.LoadAsset(asset_name, typeof(GameObject)) as GameObject;
		return (obj);
	}

	//テキストを返す
	public static string LoadText(string bundle_name, string asset_name)
	{
		bundle_name = bundle_name.ToLower();
		bundle_name += ".unity3d";

		AssetBundleNode node = AssetBundleManagerEx.GetClass().GetAssetBundleNode(bundle_name);
		// Precondition: the bundle is already loaded and holds a TextAsset with this name, because
		// the node and the asset are used without a null check.
		TextAsset obj = node.m_assetBundle.LoadAsset(asset_name, typeof(TextAsset)) as TextAsset;
		return (obj.ToString());
	}

	//スプライトを返す
	public static Sprite LoadSprite(string bundle_name, string asset_name)
	{
		bundle_name = bundle_name.ToLower();
		bundle_name += ".unity3d";

		AssetBundleNode node = AssetBundleManagerEx.GetClass().GetAssetBundleNode(bundle_name);
		// Same precondition as LoadText: the node is read without a null check.
		Sprite sp = node.m_assetBundle.LoadAsset(asset_name, typeof(Sprite)) as Sprite;
		return (sp);
	}

	//テクスチャを返す
	public static Texture LoadTexture(string bundle_name, string asset_name)
	{
		bundle_name = bundle_name.ToLower();
		bundle_name += ".unity3d";

		AssetBundleNode node = AssetBundleManagerEx.GetClass().GetAssetBundleNode(bundle_name);
		if (node == null)
			return null;
		Texture t = node.m_assetBundle.LoadAsset(asset_name, typeof(Texture)) as Texture;
		return (t);
	}

	//アトラスを返す
	public static UIAtlas LoadAtlas(string bundle_name, string asset_name)
	{
		bundle_name = bundle_name.ToLower();
		bundle_name += ".unity3d";

		AssetBundleNode node = AssetBundleManagerEx.GetClass().GetAssetBundleNode(bundle_name);
		if (node == null)
			return null;
		UIAtlas atlas = null;
		// The atlas is loaded as a GameObject carrying a UIAtlas component. The result is null
		// when either the object or the component is absent.
		GameObject load_obj = node.m_assetBundle.LoadAsset<GameObject>(asset_name);
		if (load_obj != null)
		{
			atlas = load_obj.GetComponent<UIAtlas>();
		}
		return atlas;
	}

	//シェーダー変更
	public static void ChangeShader(GameObject obj)
	{
		// sharedMaterial is changed, so each new shader applies to every object using that
		// material, not just the children of obj.
		tk2dSprite[] tk2dSprite = obj.GetComponentsInChildren<tk2dSprite>();
		foreach (tk2dSprite spr in tk2dSprite)
		{
			Renderer _renderer = spr.GetComponent<Renderer>();
			_renderer.sharedMaterial.shader = Shader.Find("tk2d/BlendVertexColor");
		}
		SpriteRenderer[] sprite = obj.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer spr in sprite)
		{
			Renderer _renderer = spr.GetComponent<Renderer>();
			_renderer.sharedMaterial.shader = Shader.Find("Mobile/Particles/Alpha Blended");
		}

		Spine.Unity.SkeletonAnimation[] skelton = obj.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>();
		foreach (Spine.Unity.SkeletonAnimation spr in skelton)
		{
			Renderer _renderer = spr.GetComponent<Renderer>();
			_renderer.sharedMaterial.shader = Shader.Find("Spine/Skeleton");
		}

		// Emitters get the additive particle shader here, while ChangeFxEffectShaderBlack gives
		// them the alpha-blended one.
		EllipsoidParticleEmitter[] emitter = obj.GetComponentsInChildren<EllipsoidParticleEmitter>();
		foreach (EllipsoidParticleEmitter spr in emitter)
		{
			Renderer _renderer = spr.GetComponent<Renderer>();
			_renderer.sharedMaterial.shader = Shader.Find("Mobile/Particles/Additive");
		}
	}

	//エフェクトのシェーダー変更
	public static void ChangeFxEffectShaderBlack(GameObject obj)
	{
		EllipsoidParticleEmitter[] emitter = obj.GetComponentsInChildren<EllipsoidParticleEmitter>();
		foreach (EllipsoidParticleEmitter spr in emitter)
		{
			Renderer _renderer = spr.GetComponent<Renderer>();
			_renderer.sharedMaterial.shader = Shader.Find("Mobile/Particles/Alpha Blended");
		}
	}

	public static void CleanCache()
	{
		Caching.ClearCache();
	}
}
