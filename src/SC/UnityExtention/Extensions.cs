/*
 * Extension helpers around Unity objects and the host. Bundle paths give asset names, GameObjects
 * are cloned or searched by child path, and device info comes from the runtime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace SC.UnityExtention
{
	public static class FileExtension
	{
		// "window/prefab/window.assetbundle" -> "window"
		public static string GetAssetNameFromBundleName(this string bundleName)
		{
			return Path.GetFileNameWithoutExtension(bundleName);
		}
	}

	public static class GameObjectExtension
	{
		public static GameObject Clone(this GameObject go, object parent = null)
		{
			var copy = UnityEngine.Object.Instantiate(go);
			// parent may be a Transform or a GameObject. Anything else, or null, leaves the clone
			// at the scene root.
			var parentTransform = parent as Transform ?? (parent as GameObject)?.transform;
			if (parentTransform != null)
			{
				// false keeps the clone's local position, rotation and scale instead of preserving
				// its world placement.
				copy.transform.SetParent(parentTransform, false);
			}
			return copy;
		}

		public static T GetComponentByPath<T>(this GameObject go, string path, bool flag = false)
		{
			// Find takes a slash-separated path below this object. If nothing is found, the method
			// returns the default of T, which is null for component types.
			var node = go.transform.Find(path);
			return node == null ? default(T) : node.gameObject.GetComponent<T>();
		}
	}

	public static class DeviceExtension
	{
		public static Dictionary<string, string> GetDeviceInfo()
		{
			return new Dictionary<string, string>
			{
				{ "os", RuntimeInformation.OSDescription },
				{ "model", Environment.MachineName },
			};
		}
	}
}
