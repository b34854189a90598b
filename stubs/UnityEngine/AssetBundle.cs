// Stand-in for Unity's AssetBundle: a bundle file here is a plain view file, one node a line:
// "path/of/child" or "path/of/child : Component Component". Its asset is a GameObject tree of those nodes,
// or an AudioClip of the asset's name (a sound's bundle is a blank placeholder). As in Unity, a bundle
// that is loaded can't be loaded again until it is unloaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly HashSet<string> sLoaded = new HashSet<string>();
        private string[] mLines;
        private string mPath;

        public static AssetBundle LoadFromFile(string path)
        {
            var fullPath = Path.GetFullPath(path);
            if (!File.Exists(path) || !sLoaded.Add(fullPath))
            {
                return null;
            }
            return new AssetBundle { mLines = File.ReadAllLines(path), name = Path.GetFileName(path), mPath = fullPath };
        }

        /// <summary>
        /// The argument is ignored; in Unity, true also destroys the assets loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            sLoaded.Remove(mPath);
        }

        /// <summary>
        /// Any name yields an asset here; Unity returns null for a name the bundle doesn't hold.
        /// </summary>
        public T LoadAsset<T>(string assetName) where T : Object
        {
            if (typeof(T) == typeof(AudioClip))
            {
                return new AudioClip { name = assetName } as T;
            }
            var root = new GameObject(assetName);
            GameObject.SetRoot(root, false);
            foreach (var line in mLines.Where(l => l.Trim().Length > 0))
            {
                var parts = line.Split(" : ");
                var node = root.transform;
                foreach (var segment in parts[0].Trim().Split('/'))
                {
                    var child = node.Find(segment);
                    if (child == null)
                    {
                        child = new GameObject(segment).transform;
                        child.SetParent(node, false);
                    }
                    node = child;
                }
                if (parts.Length > 1)
                {
                    foreach (var componentName in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var type = typeof(AssetBundle).Assembly.GetTypes().First(t => t.Name == componentName && typeof(Component).IsAssignableFrom(t));
                        node.gameObject.AddComponent(type);
                    }
                }
            }
            return root as T;
        }
    }
}
