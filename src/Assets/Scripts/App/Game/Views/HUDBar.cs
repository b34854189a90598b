/*
 * Loads the HUD bar prefab from the uicommon bundle, clones it into Root and caches handles to its
 * title, hp, mp and pp bars and texts, and its prompt and bag objects. No method here reads the
 * handles afterward. Each lookup is a path relative to Root.
 */
using UnityEngine;
using UnityEngine.UI;
using chameleon;
using SC.Basic.FixNum;
using SC.UnityExtention;
using SC.View;

namespace Target.App.Game.Views
{
    public class HUDBar : UIView
    {
        private GameObject _txt_title;
        private GameObject _bar_hp;
        private GameObject _bar_mp;
        private GameObject _bar_pp;
        private GameObject _txt_hp;
        private GameObject _txt_mp;
        private GameObject _txt_pp;
        private GameObject _go_prompt;
        private GameObject _go_bag;
        private GameObject _bar_progress;

        #region Unity lifecycle methods

        protected override void OnInitialize()
        {
            base.OnInitialize();

            AssetPath = "uicommon/prefab/hudbar.assetbundle";
            var name = AssetPath.GetAssetNameFromBundleName();

            var resource = SC.Basic.BundleResource.AssetLoader.LoadAsset<GameObject>(SC.Basic.BundleResource.ManifestType.ui, AssetPath, name);
            if (null != resource)
            {
                Root = resource.Clone();
            }

            // If the prefab failed to load, Root stays null and all ten handles keep their default
            // null.
            if (null == Root)
                return;

			_txt_title = Root.transform.Find("txt_title")?.gameObject;
			_bar_hp = Root.transform.Find("bar_hp")?.gameObject;
			_bar_mp = Root.transform.Find("bar_mp")?.gameObject;
			_bar_pp = Root.transform.Find("bar_pp")?.gameObject;
			_txt_hp = Root.transform.Find("txt_hp")?.gameObject;
			_txt_mp = Root.transform.Find("txt_mp")?.gameObject;
			_txt_pp = Root.transform.Find("txt_pp")?.gameObject;
			_go_prompt = Root.transform.Find("go_prompt")?.gameObject;
			_go_bag = Root.transform.Find("go_bag")?.gameObject;
			// bar_progress is nested inside go_bag, so its path goes through that child.
			_bar_progress = Root.transform.Find("go_bag/bar_progress")?.gameObject;
		}
        #endregion
    }
}
