/*
 * Loads the joystick prefab from the shared uicommon bundle, caches its touch, base and halo
 * children, and keeps a static list of loaded joysticks so they can be hidden or shown together.
 * OnLoaded adds an instance and OnUnloaded removes it, so CloseAll and OpenAll reach only
 * joysticks between those two calls.
 */
using System.Collections.Generic;
using UnityEngine;
using SC.View;
using SC.UnityExtention;
using BundleResource = SC.Basic.BundleResource;

namespace Target.App.Game.Views
{
    public class Joystick:UIView
    {
        GameObject _touch;//, touch;
        GameObject _base;//, base;
        GameObject _halo;//, halo;
        protected override void OnInitialize()
        {
                    base.OnInitialize();
            AssetPath = "uicommon/prefab/joystick.assetbundle";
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
            _touch = Root.transform.Find( "touch" )?.gameObject;
            _base = Root.transform.Find( "base" )?.gameObject;
            _halo = Root.transform.Find( "halo" )?.gameObject;
        }

        /// <summary>
        /// Shared by every Joystick; List.Add does not check for duplicates and Remove drops only
        /// the first match, so an instance loaded twice without an unload stays listed after one
        /// unload.
        /// </summary>
        private static readonly List<Joystick> sOpened = new List<Joystick>();

        protected override void OnLoaded()
        {
            base.OnLoaded();
            sOpened.Add(this);
        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            sOpened.Remove(this);
        }

        public static void CloseAll()
        {
            sOpened.ForEach(joystick => joystick.Hide());
        }

        public static void OpenAll()
        {
            sOpened.ForEach(joystick => joystick.Show());
        }
    }
}
