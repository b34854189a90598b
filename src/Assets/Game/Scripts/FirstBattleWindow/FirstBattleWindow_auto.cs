/*
 * Loads the first-battle window prefab from its UI bundle, clones it as Root and caches fourteen
 * children found by hierarchy path. If the asset is missing, the method returns early and every
 * field stays null. A single path that does not exist gives null for just that field, so renaming
 * a node in the prefab breaks only that one lookup, with no error raised.
 */
using SC.UnityExtention;
using SC.View;
using UnityEngine;

namespace Target.App.Game.Views
{
	public partial class FirstBattleWindow : UIView
	{
		private UnityEngine.GameObject _backgroundCirle;
		private UnityEngine.GameObject _mianbanWindow;
		private UnityEngine.GameObject _N_diban;
		private UnityEngine.GameObject _N_chatu;
		private UnityEngine.GameObject _Text_1;
		private UnityEngine.GameObject _N_wanfa;
		private UnityEngine.GameObject _Text_Top_1;
		private UnityEngine.GameObject _Text_Top_2;
		private UnityEngine.GameObject _Text_2;
		private UnityEngine.GameObject _Text_11;
		private UnityEngine.GameObject _btn_play;
		private UnityEngine.GameObject _Text_button;
		private UnityEngine.GameObject _hand;
		private UnityEngine.GameObject _img_hand;
		public FirstBattleWindow() : base()
		{
		}
		protected override void OnInitialize()
		{
			base.OnInitialize();
			AssetPath = "firstbattlewindow/prefab/firstbattlewindow.assetbundle";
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
			_backgroundCirle =  Root.transform.Find("backgroundCirle")?.gameObject ;
			_mianbanWindow =  Root.transform.Find("mianbanWindow")?.gameObject ;
			// Every child from here through Text_11 sits under mianbanWindow, so moving that panel
			// in the prefab changes all of these paths.
			_N_diban =  Root.transform.Find("mianbanWindow/N_diban")?.gameObject ;
			_N_chatu =  Root.transform.Find("mianbanWindow/N_chatu")?.gameObject ;
			_Text_1 =  Root.transform.Find("mianbanWindow/Text_1")?.gameObject ;
			_N_wanfa =  Root.transform.Find("mianbanWindow/N_wanfa")?.gameObject ;
			_Text_Top_1 =  Root.transform.Find("mianbanWindow/Text_Top_1")?.gameObject ;
			_Text_Top_2 =  Root.transform.Find("mianbanWindow/Text_Top_2")?.gameObject ;
			_Text_2 =  Root.transform.Find("mianbanWindow/Text_2")?.gameObject ;
			// The field name drops the space and parentheses of the node "Text_1 (1)", which is a
			// separate node from Text_1.
			_Text_11 =  Root.transform.Find("mianbanWindow/Text_1 (1)")?.gameObject ;
			_btn_play =  Root.transform.Find("btn_play")?.gameObject ;
			_Text_button =  Root.transform.Find("btn_play/Text_button")?.gameObject ;
			_hand =  Root.transform.Find("btn_play/hand")?.gameObject ;
			// img_hand is found two levels below btn_play, under hand.
			_img_hand =  Root.transform.Find("btn_play/hand/img_hand")?.gameObject ;
			}
	}
}
