/*
 * Loads the in-game UI prefab, clones it into Root, and caches its Panel, the timer and score
 * backgrounds under it, and their Text children; lookups run only once Root exists, and a missing
 * child leaves its field null.
 */
using UnityEngine;
using SC.View;
using SC.UnityExtention;
using BundleResource = SC.Basic.BundleResource;

namespace Target.App.Game.Views
{
    public class InGameUIWindow:UIView
    {
        GameObject _Panel;//, Panel;
        GameObject _ImageTimerBg;//, Panel, ImageTimerBg;
        /// <summary>
        /// Slot 0 is the timer's Text (Panel/ImageTimerBg/Text) and slot 1 is the score's Text
        /// (Panel/ImageScoreBg/Text), in the order the Find calls assign them.
        /// </summary>
        GameObject[] _arr_Text = new GameObject[2];//, Panel, ImageTimerBg, Text;, Panel, ImageScoreBg, Text;
        GameObject _ImageScoreBg;//, Panel, ImageScoreBg;
        protected override void OnInitialize()
        {
                    base.OnInitialize();
            AssetPath = "ingameuiwindow/prefab/ingameuiwindow.assetbundle";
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
            _Panel = Root.transform.Find( "Panel" )?.gameObject;
            _ImageTimerBg = Root.transform.Find( "Panel/ImageTimerBg" )?.gameObject;
            _arr_Text[ 0 ] = Root.transform.Find( "Panel/ImageTimerBg/Text" )?.gameObject;
            _arr_Text[ 1 ] = Root.transform.Find( "Panel/ImageScoreBg/Text" )?.gameObject;
            _ImageScoreBg = Root.transform.Find( "Panel/ImageScoreBg" )?.gameObject;
        }
    }
}
