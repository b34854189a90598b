/*
 * Loads the lag window prefab, clones it into Root, and caches its one child named wait; when no
 * Root results, the method returns before the lookup and the field stays null.
 */
using UnityEngine;
using SC.View;
using SC.UnityExtention;
using BundleResource = SC.Basic.BundleResource;

namespace Target.App.Game.Views
{
    public class LagWindow:UIView
    {
        GameObject _wait;//, wait;
        protected override void OnInitialize()
        {
                    base.OnInitialize();
            AssetPath = "lagwindow/prefab/lagwindow.assetbundle";
                string name = FileExtension.GetAssetNameFromBundleName(AssetPath);
                UnityEngine.GameObject asset = BundleResource.AssetLoader.LoadAsset<UnityEngine.GameObject>(BundleResource.ManifestType.ui, AssetPath, name);
                if(null != asset)
                {
                	Root = GameObjectExtension.Clone(asset);
                }
                if(null == Root)
                {
                	return;
                }
            _wait = Root.transform.Find( "wait" )?.gameObject;
        }
    }
}
