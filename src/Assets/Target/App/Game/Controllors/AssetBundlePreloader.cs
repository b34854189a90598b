/*
 * Steps through every .assetbundle file under StreamingAssets/ui, one per Update. BeginLoad lists
 * them as relative paths with forward slashes, in ordinal order, and resets the counters. Each
 * Update then loads one bundle, releases it, counts it and raises AssetBundleLoadedEvent, so
 * LoadedCount against Count shows the progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SC.Basic.BundleResource;
using UnityEngine;

namespace Assets.Target.App.Game.Controllors
{
	// Loads the ui bundles before the game starts, one per Update.
	public class AssetBundlePreloader
	{
		private static AssetBundlePreloader sSingleton;
		private readonly Queue<string> mPending = new Queue<string>();

		public static AssetBundlePreloader singleton
		{
			get { return sSingleton ?? (sSingleton = new AssetBundlePreloader()); }
		}

		public event Action<AssetBundlePreloader, ManifestType, string> AssetBundleLoadedEvent;

		public int LoadedCount { get; private set; }
		public int Count { get; private set; }

		public void BeginLoad()
		{
			var root = Path.Combine(Application.streamingAssetsPath, ManifestType.ui.ToString());
			var bundles = Directory.GetFiles(root, "*.assetbundle", SearchOption.AllDirectories)
				.Select(path => Path.GetRelativePath(root, path).Replace('\\', '/'))
				.OrderBy(name => name, StringComparer.Ordinal);
			// Calling BeginLoad again drops what was pending and starts from zero.
			mPending.Clear();
			foreach (var bundle in bundles)
			{
				mPending.Enqueue(bundle);
			}
			LoadedCount = 0;
			Count = mPending.Count;
		}

		public void Update()
		{
			if (mPending.Count == 0)
			{
				return;
			}
			var bundleName = mPending.Dequeue();
			// Unload(false) releases the bundle right after loading it. A file that fails to load
			// gives null and still counts as loaded.
			AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, ManifestType.ui.ToString(), bundleName))?.Unload(false);
			LoadedCount++;
			AssetBundleLoadedEvent?.Invoke(this, ManifestType.ui, bundleName);
		}
	}
}
