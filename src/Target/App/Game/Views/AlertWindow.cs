/*
 * OnInitialize loads the alert prefab and clones it as Root, and Create then wires up the content
 * text, the button label and the click. ShowAlert sets the text and the callback before showing
 * the window.
 */
using System;
using SC.UnityExtention;
using SC.View;
using UnityEngine;
using UnityEngine.UI;

namespace Target.App.Game.Views
{
	// A message with one positive button; the click calls back and closes the alert.
	public class AlertWindow : UIView
	{
		private Text mTextContent;
		private Text mTextPositive;
		private Action<AlertButton> mOnAction;

		public enum AlertButton
		{
			Positive,
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			AssetPath = "uicommon/prefab/alertwindow.assetbundle";
			// The asset name is the bundle's file name without its extension, here "alertwindow".
			var go = SC.Basic.BundleResource.AssetLoader.LoadAsset<GameObject>(SC.Basic.BundleResource.ManifestType.ui, AssetPath, AssetPath.GetAssetNameFromBundleName());
			if (null != go)
			{
				Root = go.Clone(null);
			}
		}

		protected override void OnInitializeComponent()
		{
			base.OnInitializeComponent();
			mTextContent = Root.GetComponentByPath<Text>("txt_content");
			mTextPositive = Root.GetComponentByPath<Text>("btn_positive/Text");
			ListenButtonClick(Root.transform.Find("btn_positive").gameObject, OnBtnPositiveClick);
		}

		public void SetButtonText(AlertButton button, string text)
		{
			// The button argument is not read, so every call sets the positive button's label.
			mTextPositive.text = text;
		}

		public void ShowAlert(string text, Action<AlertButton> onAction)
		{
			mTextContent.text = text;
			mOnAction = onAction;
			Show();
		}

		private void OnBtnPositiveClick()
		{
			mOnAction?.Invoke(AlertButton.Positive);
			// The callback runs before Close, while the window still exists. After Close, Root is
			// destroyed.
			Close();
		}
	}
}
