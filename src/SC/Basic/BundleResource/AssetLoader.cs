/*
 * LoadAsset opens StreamingAssets/<manifest>/<bundle>, takes one named asset and releases the
 * bundle again. Agent.Create uses it to instantiate a GameObject asset named after the bundle's
 * file name, puts the copy under a parent and adds the requested Agent type to it. The effects and
 * roles roots are created on first use.
 */
using System.IO;
using System.Linq;
using UnityEngine;

namespace SC.Basic.BundleResource
{
	public enum ManifestType
	{
		ui,
		effect,
		effects,
		hero,
	}

	// Loads an asset from a bundle of the given manifest (StreamingAssets/<manifest>/<bundle>).
	public static class AssetLoader
	{
		public static T LoadAsset<T>(ManifestType type, string bundleName, string assetName) where T : Object
		{
			// A null or empty bundle name gives null without touching the disk.
			if (string.IsNullOrEmpty(bundleName))
			{
				return null;
			}
			var bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, type.ToString(), bundleName));
			var asset = bundle?.LoadAsset<T>(assetName);
			bundle?.Unload(false);
			return asset;
		}
	}

	// An instance of a bundle's asset placed in the scene.
	public class Agent : MonoBehaviour
	{
		private static GameObject sEffects;
		private static GameObject sRoles;

		public static GameObject effects
		{
			// Unity's != treats a destroyed object as null, so a destroyed root is created again.
			get { return sEffects != null ? sEffects : sEffects = new GameObject("effects"); }
		}

		public static GameObject roles
		{
			get { return sRoles != null ? sRoles : sRoles = new GameObject("roles"); }
		}

		public static T Create<T>(ManifestType type, string bundleName, string name, GameObject parent, bool p4, int p5, float p6) where T : Agent, new()
		{
			// The asset carries the bundle's file name without its extension, so
			// "heroes/knight.assetbundle" loads "knight".
			var asset = AssetLoader.LoadAsset<GameObject>(type, bundleName, Path.GetFileNameWithoutExtension(bundleName ?? string.Empty));
			if (asset == null)
			{
				return null;
			}
			var instance = Object.Instantiate(asset);
			instance.name = name;
			// With false, the copy keeps its local position, rotation and scale under the new
			// parent.
			instance.transform.SetParent(parent.transform, false);
			return instance.AddComponent<T>();
		}

		public void Destroy()
		{
			Object.Destroy(gameObject);
		}

		public void Blend(GameObject go)
		{
			// The children are copied first because moving them changes the child list of go; go
			// itself stays where it is.
			foreach (Transform child in go.transform.Cast<Transform>().ToList())
			{
				child.SetParent(transform, false);
			}
		}
	}
}
