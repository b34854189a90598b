using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Assets.Target.App.Game.Systems.Camera;
using chameleon;
using chameleon.entitys;
using chameleon.events.network;
using chameleon.sync.entitys.protocol;
using chameleon.sync.entitys.stat;
using chameleon.sync.events.game.local;
using chameleon.sync.events.game.network.m2c;
using chameleon.sync.events.game.network.m2c.monster;
using chameleon.sync.events.game.network.m2c.role;
using chameleon.sync.events.game.network.m2c.self_role;
using chameleon.sync.events.login.network;
using chameleon.sync.views.camera;
using SC.Basic.EventBus;
using SC.Basic.EventBus.Core;
using SC.Basic.FixNum;
using SC.Basic.FSM;
using SC.Component;
using SC.Common.Language;
using SC.Editor.UI;
using SC.Model;
using SC.Report;
using SC.Unity.Update;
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
			_bar_progress = Root.transform.Find("go_bag/bar_progress")?.gameObject;
		}
        #endregion
    }
}
