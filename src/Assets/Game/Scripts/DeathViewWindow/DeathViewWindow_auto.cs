/*
 * Loads the death view prefab from its UI bundle, clones it as Root and finds RebornTimmer, Killer
 * and their Text children by path. If loading fails, Root and every field stay null.
 */
using SC.UnityExtention;
using SC.View;
using UnityEngine;

namespace Target.App.Game.Views
{
	public partial class DeathViewWindow : UIView
	{
		private GameObject _RebornTimmer;
		private GameObject _Killer;
		/// <summary>
		/// Slot 0 holds RebornTimmer/Text and slot 1 holds Killer/Text.
		/// </summary>
		private GameObject[] _arr_Text = new GameObject[2];
		public DeathViewWindow() : base()
		{
		}
		protected override void OnInitialize()
		{
			base.OnInitialize();
			AssetPath = "deathviewwindow/prefab/deathviewwindow.assetbundle";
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
			_RebornTimmer =  Root.transform.Find("RebornTimmer")?.gameObject ;
			_arr_Text[0]=  Root.transform.Find("RebornTimmer/Text")?.gameObject ;
			_arr_Text[1]=  Root.transform.Find("Killer/Text")?.gameObject ;
			_Killer =  Root.transform.Find("Killer")?.gameObject ;
			}
	}
}
