/*
 * Loads the dan_item prefab from the shared UI bundle, clones it as Root and fetches four children
 * by path. A failed load leaves Root and every field null.
 */
using SC.UnityExtention;
using SC.View;
using UnityEngine;

namespace Target.App.Game.Views
{
	public partial class dan_item : UIView
	{
		private UnityEngine.GameObject _locker;
		private UnityEngine.GameObject _icon;
		private UnityEngine.GameObject _item;
		private UnityEngine.GameObject _score;
		public dan_item() : base()
		{
		}
		protected override void OnInitialize()
		{
			base.OnInitialize();
			AssetPath = "uicommon/prefab/dan_item.assetbundle";
			var filename = AssetPath.GetAssetNameFromBundleName();
			var go = SC.Basic.BundleResource.AssetLoader.LoadAsset<GameObject>(SC.Basic.BundleResource.ManifestType.ui, AssetPath, filename);
			if(null != go)
			{
				Root = go.Clone(null);
			}
			if(null == Root)
			{
				return;
			}
			_locker =  Root.transform.Find("locker")?.gameObject ;
			// The path is relative to Root, so icon is found only while it stays a child of
			// locker.
			_icon =  Root.transform.Find("locker/icon")?.gameObject ;
			_item =  Root.transform.Find("item")?.gameObject ;
			_score =  Root.transform.Find("score")?.gameObject ;
			}
	}
}
