/*
 * Loads the message box prefab from the shared uicommon bundle, clones it into Root, and caches
 * its UICamera and EventSystem children, both found under Root; when no Root results, the method
 * returns and both fields stay null.
 */
using UnityEngine;
using SC.View;
using SC.UnityExtention;
using BundleResource = SC.Basic.BundleResource;

namespace Target.App.Game.Views
{
    public class MessageBoxWindow:UIView
    {
        GameObject _UICamera;//, UICamera;
        GameObject _EventSystem;//, EventSystem;
        protected override void OnInitialize()
        {
                    base.OnInitialize();
            AssetPath = "uicommon/prefab/messageboxwindow.assetbundle";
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
            _UICamera = Root.transform.Find( "UICamera" )?.gameObject;
            _EventSystem = Root.transform.Find( "EventSystem" )?.gameObject;
        }
    }
}
