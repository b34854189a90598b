/*
 * Loads the window prefab from its UI asset bundle, clones it as Root and looks up its named
 * children by hierarchy path. If the asset fails to load, Root stays null and the method returns
 * before any lookup, so every child field stays null. A single missing path yields null only for
 * that one field.
 */
using SC.UnityExtention;
using SC.View;
using UnityEngine;

namespace Target.App.Game.Views
{
	public partial class ChangeNicknameWindow : UIView
	{
		private UnityEngine.GameObject _img_mask;
		private UnityEngine.GameObject _img_background;
		private UnityEngine.GameObject _text_title;
		private UnityEngine.GameObject _text_content;
		/// <summary>
		/// _input_name, _btn_ok and _btn_cancel are the objects the other part turns into the
		/// InputField and the two listened buttons.
		/// </summary>
		private UnityEngine.GameObject _input_name;
		private UnityEngine.GameObject _Placeholder;
		private UnityEngine.GameObject _btn_ok;
		private UnityEngine.GameObject _btn_cancel;
		/// <summary>
		/// Holds the Text children of input_name, btn_ok and btn_cancel, in that order.
		/// </summary>
		private GameObject[] _arr_Text = new GameObject[3];
		public ChangeNicknameWindow() : base()
		{
		}
		protected override void OnInitialize()
		{
			base.OnInitialize();
			AssetPath = "changenicknamewindow/prefab/changenicknamewindow.assetbundle";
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
			_img_mask =  Root.transform.Find("img_mask")?.gameObject ;
			_img_background =  Root.transform.Find("img_background")?.gameObject ;
			_text_title =  Root.transform.Find("text_title")?.gameObject ;
			_text_content =  Root.transform.Find("text_content")?.gameObject ;
			_input_name =  Root.transform.Find("input_name")?.gameObject ;
			_Placeholder =  Root.transform.Find("input_name/Placeholder")?.gameObject ;
			_arr_Text[0]=  Root.transform.Find("input_name/Text")?.gameObject ;
			_arr_Text[1]=  Root.transform.Find("btn_ok/Text")?.gameObject ;
			_arr_Text[2]=  Root.transform.Find("btn_cancel/Text")?.gameObject ;
			_btn_ok =  Root.transform.Find("btn_ok")?.gameObject ;
			_btn_cancel =  Root.transform.Find("btn_cancel")?.gameObject ;
			}
	}
}
