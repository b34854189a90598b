/*
 * Shows a screen overlay, tinted in the local role's faction color, whose level follows that
 * role's health. After OnInitialize caches eleven overlay images from the prefab,
 * OnInitializeComponent groups them into three level lists, hides them all and subscribes OnUpdate
 * to every frame. Each frame, OnUpdate computes a health percent and either picks level 3, 2 or 1
 * or hides the window. ShowLevel then activates only that level's images and recolors them. The
 * lists and the cached PaintManagerModule are the state these steps share.
 */
using System.Collections.Generic;
using chameleon.sync.controllers.game.actors.role;
using SC.UnityExtention;
using Assets.Target.App.Game.Modules;
using SC.View;
using UniRx;
using UnityEngine;
using UnityEngine.UI;



namespace Target.App.Game.Views
{
	public class HurtStateWindow : UIView
    {
        private GameObject _Hurtstate_lv1_middle_up;
        private GameObject _Hurtstate_lv1_left;
        private GameObject _Hurtstate_lv1_right;
        private GameObject _Hurtstate_lv3_middle_up;
        private GameObject _Hurtstate_lv3_middle_down;
        private GameObject _Hurtstate_lv3_left;
        private GameObject _Hurtstate_lv3_right;
        private GameObject _Hurtstate_lv2_middle_up;
        private GameObject _Hurtstate_lv2_middle_down;
        private GameObject _Hurtstate_lv2_right;
        private GameObject _Hurtstate_lv2_left;


		/// <summary>
		/// Level 1 holds three images and levels 2 and 3 hold four each; getLevelItems maps a level
		/// number to one of these lists.
		/// </summary>
		protected List<GameObject> mHurt_lv1 = new List<GameObject>();
		protected List<GameObject> mHurt_lv2 = new List<GameObject>();
		protected List<GameObject> mHurt_lv3 = new List<GameObject>();
		
		/// <summary>
		/// Filled lazily by getPaintMgrModule on first use.
		/// </summary>
		private PaintManagerModule mPaintManagerModule;
        #region Unity lifecycle methods

        protected override void OnInitialize()
        {
            base.OnInitialize();

            AssetPath = "hurtstatewindow/prefab/hurtstatewindow.assetbundle";
            var name = AssetPath.GetAssetNameFromBundleName();

            var resource = SC.Basic.BundleResource.AssetLoader.LoadAsset<GameObject>(SC.Basic.BundleResource.ManifestType.ui, AssetPath, name);
            if (null != resource)
            {
                Root = resource.Clone();
            }

            if (null == Root)
                return;

			_Hurtstate_lv1_middle_up = Root.transform.Find("Hurtstate_lv1_middle_up")?.gameObject;
			_Hurtstate_lv1_left = Root.transform.Find("Hurtstate_lv1_left")?.gameObject;
			_Hurtstate_lv1_right = Root.transform.Find("Hurtstate_lv1_right")?.gameObject;
			_Hurtstate_lv3_middle_up = Root.transform.Find("Hurtstate_lv3_middle_up")?.gameObject;
			_Hurtstate_lv3_middle_down = Root.transform.Find("Hurtstate_lv3_middle_down")?.gameObject;
			_Hurtstate_lv3_left = Root.transform.Find("Hurtstate_lv3_left")?.gameObject;
			_Hurtstate_lv3_right = Root.transform.Find("Hurtstate_lv3_right")?.gameObject;
			_Hurtstate_lv2_middle_up = Root.transform.Find("Hurtstate_lv2_middle_up")?.gameObject;
			_Hurtstate_lv2_middle_down = Root.transform.Find("Hurtstate_lv2_middle_down")?.gameObject;
			_Hurtstate_lv2_right = Root.transform.Find("Hurtstate_lv2_right")?.gameObject;
			_Hurtstate_lv2_left = Root.transform.Find("Hurtstate_lv2_left")?.gameObject;
		}

        /// <summary>
        /// Builds the level lists from the handles set in OnInitialize. The every-frame
        /// subscription to OnUpdate is kept in Disposables.
        /// </summary>
        protected override void OnInitializeComponent()
        {


			mHurt_lv1.Add(_Hurtstate_lv1_middle_up);
			mHurt_lv1.Add(_Hurtstate_lv1_left);
			mHurt_lv1.Add(_Hurtstate_lv1_right);

			mHurt_lv2.Add(_Hurtstate_lv2_middle_up);
			mHurt_lv2.Add(_Hurtstate_lv2_middle_down);
			mHurt_lv2.Add(_Hurtstate_lv2_left);
			mHurt_lv2.Add(_Hurtstate_lv2_right);

			mHurt_lv3.Add(_Hurtstate_lv3_middle_up);
			mHurt_lv3.Add(_Hurtstate_lv3_middle_down);
			mHurt_lv3.Add(_Hurtstate_lv3_left);
			mHurt_lv3.Add(_Hurtstate_lv3_right);

			setAllLevelDisable();

			Disposables.Add(Observable.EveryUpdate().Subscribe(OnUpdate));
		}

		protected void setAllLevelDisable()
		{
			setLevelActive(1, false);
			setLevelActive(2, false);
			setLevelActive(3, false);
		}

		/// <summary>
		/// Any level other than 1, 2 or 3 falls through and returns the fresh empty list, so
		/// setLevelActive and changeLevelColor do nothing for it.
		/// </summary>
		protected List<GameObject> getLevelItems(int level)
		{
			List<GameObject> items = new List<GameObject>();
			switch (level)
			{
				case 1:
					items = mHurt_lv1;
					break;
				case 2:
					items = mHurt_lv2;
					break;
				case 3:
					items = mHurt_lv3;
					break;
			}
			return items;
		}

		protected void setLevelActive(int level, bool enable)
		{
			foreach (GameObject item in getLevelItems(level))
			{
				item.SetActive(enable);
			}
		}

		#region Pubilc API
		/// <summary>
		/// Clears all levels first so only the chosen one stays visible. OnUpdate calls this every
		/// frame, so the images are reset and recolored on each call.
		/// </summary>
		public void ShowLevel(int level, Color color)
		{
			setAllLevelDisable();
			setLevelActive(level, true);
			changeLevelColor(level, color);
			Show();
		}
		#endregion
		protected void changeLevelColor(int level, Color color)
		{
			foreach (GameObject item in getLevelItems(level))
			{
				// Each overlay item needs an Image component to carry the tint.
				Image img = item.GetComponent<Image>();
				img.color = color;
			}
		}

		protected PaintManagerModule getPaintMgrModule()
		{
			if (mPaintManagerModule == null)
			{
				mPaintManagerModule = SC.App.Module.FindModule<PaintManagerModule>();
			}
			return mPaintManagerModule;
		}
		protected void OnUpdate(long frameCount)
		{
			// The null check goes through getPaintMgrModule, which also assigns
			// mPaintManagerModule, so the direct field use below reads the cached module.
			if (LogicRole.Self != null && getPaintMgrModule() != null)
			{
				// Any faction byte other than Blue's is treated as Red.
				var  roleFaction = (LogicRole.Self.Session.Faction == (byte)com.chameleon.moba.entitys.Faction.Blue ? 
								com.chameleon.moba.entitys.Faction.Blue : com.chameleon.moba.entitys.Faction.Red);
				var color = mPaintManagerModule.GetFactionColor((byte)roleFaction);
				// Alpha is forced to 0.55 so the faction tint stays partly transparent.
				color.a = 0.55f;
				var healthRatio = LogicRole.Self.AbilitySystem.Properties[SC.AbilitySystem.Properties.PropertyKey.Health].Value
											/
				LogicRole.Self.AbilitySystem.Properties[SC.AbilitySystem.Properties.PropertyKey.MaxHealth].Value;
						
				var percent = (float)(healthRatio * SC.Basic.FixNum.Fix.Ratio(100, 1));
				// For example, a percent of 25 shows level 3, 50 shows level 2, 90 shows level 1,
				// and 99 or more hides the window.
				if (percent < 30)
				{
					ShowLevel(3, color);		
				}						
				else if (percent < 80)
				{
					ShowLevel(2, color);
				}
				else if (percent < 99)
				{
					ShowLevel(1, color);
				}
				else
				{
					Hide();					
				}			
			}
		}
        #endregion
    }
}
