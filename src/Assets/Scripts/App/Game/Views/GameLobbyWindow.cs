/*
 * Builds the game lobby screen. OnInitialize loads the lobby prefab from an asset bundle, clones
 * it into Root and caches references to its child objects by hierarchy path. OnInitializeComponent
 * then hides most top-level layers and takes the Button from the fight button. OnLoaded wires that
 * button to a handler and OnUnloaded clears it again. Pressing fight calls Match on the
 * BattleControllerSystem from the owner system's manager, and RefreshUI copies the session user's
 * nickname into the name text. The cached fields are the state shared by all these steps, so
 * OnInitialize must have filled them before the other methods run.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Target.App.Game.Systems.Battle;
using Assets.Target.App.Game.Systems.Session;
using SC.Basic.FixNum;
using SC.UnityExtention;
using SC.View;

namespace Target.App.Game.Views
{
    /// <summary>
    /// A UIView whose Root is the cloned lobby prefab. Every GameObject field below is a handle
    /// into that clone: it is filled in OnInitialize and stays null where its path was not found.
    /// </summary>
    public class GameLobbyWindow : UIView
    {
        /// <summary>
        /// Index 0 is the img_bg at the root, 1 the one under layer_resources and 2 the one under
        /// layer_selectRole.
        /// </summary>
        private GameObject[] _arr_img_bg = new GameObject[3];
        private GameObject _layer_user;
        /// <summary>
        /// Ten btn_bg handles: 0 is under layer_user and 1 under layer_trophy. 2 and 3 are under
        /// map slots pos_0 and pos_1. 4 to 9 are under role items item_0, item_1 and item_3 through
        /// item_6, because the lookups skip item_2.
        /// </summary>
        private GameObject[] _arr_btn_bg =new GameObject[10];
        private GameObject _txt_name;
        private GameObject _btn_FAQ;
        private GameObject _btn_Feedback;
        private GameObject _btn_FacebookLogin;
        private GameObject _layer_trophy;
        private GameObject _img_trophy;
        private GameObject _txt_trophy;
        private GameObject _layer_resources;
        private GameObject _img_mask;
        private GameObject _txt_mark;
        /// <summary>
        /// The coin image array has four slots but the coin text array has three. In both, index 0
        /// is under layer_resources and 1 and 2 are under pos_0 and pos_1; only the image array has
        /// a fourth entry, under layer_box/btn_unpack.
        /// </summary>
        private GameObject[] _arr_img_coin = new GameObject[4];
        private GameObject[] _arr_txt_coin = new GameObject[3];
        private GameObject _layer_switch;
        private GameObject _btn_matchMap;
        private GameObject _btn_selectRole;
        private GameObject[] _arr_img_box = new GameObject[2];
        private GameObject _img_tip;
        private GameObject _txt_tip;
        /// <summary>
        /// Index 0 is the hand under layer_switch/btn_selectRole and index 1 the one under
        /// layer_box/btn_unpack; _arr_img_hand holds the img_hand child of each, in the same order.
        /// </summary>
        private GameObject[] _arr_hand = new GameObject[2];
        private GameObject[] _arr_img_hand = new GameObject[2];
        private GameObject _layer_matchMap;
        private GameObject _layer_role;
        private GameObject _img_roleGround_light;
        private GameObject _img_roleGround;
        private GameObject _rimg_role;
        /// <summary>
        /// Index 0 is the lock on the role image, 1 and 2 are the locks on map slots pos_0 and
        /// pos_1, 3 and 4 are on role items item_0 and item_1, and 5 is on the unpack button in
        /// layer_box.
        /// </summary>
        private GameObject[] _arr_img_lock = new GameObject[6];
        private GameObject _img_icon;
        private GameObject _txt;
        private GameObject _btn_roleSwitch;
        private GameObject _btn_Arrow;
        private GameObject _btn_roleSwitch_light;
        private GameObject _dizuoguangquan;
        private GameObject _Plane;
        private GameObject _Image;
        private GameObject _layer_map;
        private GameObject _layer_mapPos;
        private GameObject _pos_0;
        private GameObject[] _arr_img_choose = new GameObject[2];
        /// <summary>
        /// Four entries, two per map slot. Even indices hold the text directly under pos_0 or
        /// pos_1, odd indices the copy under that slot's img_lock; _arr_txt_mapName uses the same
        /// layout.
        /// </summary>
        private GameObject[] _arr_txt_timeout = new GameObject[4];
        private GameObject[] _arr_txt_mapName = new GameObject[4];
        /// <summary>
        /// Index 0 belongs to slot pos_0 and index 1 to pos_1, and the Background, FillArea and
        /// Fill arrays below keep that pairing.
        /// </summary>
        private GameObject[] _arr_sl_coin = new GameObject[2];
        private GameObject[] _arr_Background = new GameObject[2];
        private GameObject[] _arr_FillArea=new GameObject[2];
        private GameObject[] _arr_Fill = new GameObject[2];
        private GameObject _pos_1;
        private GameObject _btn_fight;
        /// <summary>
        /// Button component of _btn_fight, taken once in OnInitializeComponent so that OnLoaded and
        /// OnUnloaded work on the same onClick event.
        /// </summary>
        private Button mBtnFight;
        private GameObject _layer_selectRole;
        private GameObject _sv_role;
        private GameObject _item_0;
        /// <summary>
        /// Only role items item_0 and item_1 get gray and upgrade handles: index 0 is item_0 and
        /// index 1 is item_1.
        /// </summary>
        private GameObject[] _arr_img_gray = new GameObject[2];
        private GameObject[] _arr_ani_upgrade = new GameObject[2];
        private GameObject _item_1;
        private GameObject _item_3;
        private GameObject _item_4;
        private GameObject _item_5;
        private GameObject _item_6;
        private GameObject _layer_box;
        private GameObject _btn_exclamation;
        private GameObject _btn_unpack;
        private GameObject _btn_unlock;
        private GameObject _txt_coin_unlock;
        private GameObject _txt_coin_lock;
        #region Unity lifecycle methods

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The asset name passed to LoadAsset is derived from this bundle path, so both must
            // name the same prefab.
            AssetPath = "gamelobbywindow/prefab/gamelobbywindow.assetbundle";
            var name = AssetPath.GetAssetNameFromBundleName();

            // The prefab is looked up in the ui manifest. A null result leaves Root unset, and the
            // check below then skips every lookup.
            var resource = SC.Basic.BundleResource.AssetLoader.LoadAsset<GameObject>(SC.Basic.BundleResource.ManifestType.ui, AssetPath, name);
            if (null != resource)
            {
                // Root is the clone, and every Find below searches under it.
                Root = resource.Clone();
            }

            // With no Root, all handles keep their default null. OnInitializeComponent, OnLoaded
            // and RefreshUI dereference them, so they depend on this load having succeeded.
            if (null == Root)
                return;

			// Each Find takes a path relative to Root, with '/' between levels. The ?. operator
			// turns a missing child into a null field instead of an exception.
			_arr_img_bg[0] = Root.transform.Find("img_bg")?.gameObject;
			_arr_img_bg[1] = Root.transform.Find("layer_resources/img_bg")?.gameObject;
			_arr_img_bg[2] = Root.transform.Find("layer_selectRole/img_bg")?.gameObject;
			_layer_user = Root.transform.Find("layer_user")?.gameObject;
			_arr_btn_bg[0] = Root.transform.Find("layer_user/btn_bg")?.gameObject;
			_arr_btn_bg[1] = Root.transform.Find("layer_trophy/btn_bg")?.gameObject;
			// Indices 2 and 3 point into the two map slots. The same pos_0/pos_1 split repeats in
			// the coin, lock, choose, timeout, mapName and slider arrays.
			_arr_btn_bg[2] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/btn_bg")?.gameObject;
			_arr_btn_bg[3] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/btn_bg")?.gameObject;
			_arr_btn_bg[4] = Root.transform.Find("layer_selectRole/sv_role/item_0/btn_bg")?.gameObject;
			_arr_btn_bg[5] = Root.transform.Find("layer_selectRole/sv_role/item_1/btn_bg")?.gameObject;
			_arr_btn_bg[6] = Root.transform.Find("layer_selectRole/sv_role/item_3/btn_bg")?.gameObject;
			_arr_btn_bg[7] = Root.transform.Find("layer_selectRole/sv_role/item_4/btn_bg")?.gameObject;
			_arr_btn_bg[8] = Root.transform.Find("layer_selectRole/sv_role/item_5/btn_bg")?.gameObject;
			_arr_btn_bg[9] = Root.transform.Find("layer_selectRole/sv_role/item_6/btn_bg")?.gameObject;
			_txt_name = Root.transform.Find("layer_user/txt_name")?.gameObject;
			_btn_FAQ = Root.transform.Find("layer_user/btn_FAQ")?.gameObject;
			_btn_Feedback = Root.transform.Find("layer_user/btn_Feedback")?.gameObject;
			_btn_FacebookLogin = Root.transform.Find("layer_user/btn_FacebookLogin")?.gameObject;
			_layer_trophy = Root.transform.Find("layer_trophy")?.gameObject;
			_img_trophy = Root.transform.Find("layer_trophy/img_trophy")?.gameObject;
			_txt_trophy = Root.transform.Find("layer_trophy/txt_trophy")?.gameObject;
			_layer_resources = Root.transform.Find("layer_resources")?.gameObject;
			_img_mask = Root.transform.Find("layer_resources/img_mask")?.gameObject;
			_txt_mark = Root.transform.Find("layer_resources/txt_mark")?.gameObject;
			_arr_img_coin[0] = Root.transform.Find("layer_resources/img_coin")?.gameObject;
			_arr_img_coin[1] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/img_coin")?.gameObject;
			_arr_img_coin[2] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/img_coin")?.gameObject;
			_arr_img_coin[3] = Root.transform.Find("layer_box/btn_unpack/img_coin")?.gameObject;
			_arr_txt_coin[0] = Root.transform.Find("layer_resources/txt_coin")?.gameObject;
			_arr_txt_coin[1] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/txt_coin")?.gameObject;
			_arr_txt_coin[2] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/txt_coin")?.gameObject;
			_layer_switch = Root.transform.Find("layer_switch")?.gameObject;
			_btn_matchMap = Root.transform.Find("layer_switch/btn_matchMap")?.gameObject;
			_btn_selectRole = Root.transform.Find("layer_switch/btn_selectRole")?.gameObject;
			_arr_img_box[0] = Root.transform.Find("layer_switch/btn_selectRole/img_box")?.gameObject;
			_arr_img_box[1] = Root.transform.Find("layer_box/img_box")?.gameObject;
			_img_tip = Root.transform.Find("layer_switch/btn_selectRole/img_tip")?.gameObject;
			_txt_tip = Root.transform.Find("layer_switch/btn_selectRole/img_tip/txt_tip")?.gameObject;
			_arr_hand[0] = Root.transform.Find("layer_switch/btn_selectRole/hand")?.gameObject;
			_arr_hand[1] = Root.transform.Find("layer_box/btn_unpack/hand")?.gameObject;
			_arr_img_hand[0] = Root.transform.Find("layer_switch/btn_selectRole/hand/img_hand")?.gameObject;
			_arr_img_hand[1] = Root.transform.Find("layer_box/btn_unpack/hand/img_hand")?.gameObject;
			_layer_matchMap = Root.transform.Find("layer_matchMap")?.gameObject;
			_layer_role = Root.transform.Find("layer_matchMap/layer_role")?.gameObject;
			_img_roleGround_light = Root.transform.Find("layer_matchMap/layer_role/img_roleGround_light")?.gameObject;
			_img_roleGround = Root.transform.Find("layer_matchMap/layer_role/img_roleGround")?.gameObject;
			_rimg_role = Root.transform.Find("layer_matchMap/layer_role/rimg_role")?.gameObject;
			_arr_img_lock[0] = Root.transform.Find("layer_matchMap/layer_role/rimg_role/img_lock")?.gameObject;
			_arr_img_lock[1] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/img_lock")?.gameObject;
			_arr_img_lock[2] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/img_lock")?.gameObject;
			_arr_img_lock[3] = Root.transform.Find("layer_selectRole/sv_role/item_0/img_lock")?.gameObject;
			_arr_img_lock[4] = Root.transform.Find("layer_selectRole/sv_role/item_1/img_lock")?.gameObject;
			_arr_img_lock[5] = Root.transform.Find("layer_box/btn_unpack/img_lock")?.gameObject;
			_img_icon = Root.transform.Find("layer_matchMap/layer_role/rimg_role/img_lock/img_icon")?.gameObject;
			_txt = Root.transform.Find("layer_matchMap/layer_role/rimg_role/img_lock/txt")?.gameObject;
			_btn_roleSwitch = Root.transform.Find("layer_matchMap/layer_role/btn_roleSwitch")?.gameObject;
			_btn_Arrow = Root.transform.Find("layer_matchMap/layer_role/btn_roleSwitch/btn_Arrow")?.gameObject;
			_btn_roleSwitch_light = Root.transform.Find("layer_matchMap/layer_role/btn_roleSwitch/btn_roleSwitch_light")?.gameObject;
			_dizuoguangquan = Root.transform.Find("layer_matchMap/layer_role/dizuoguangquan")?.gameObject;
			_Plane = Root.transform.Find("layer_matchMap/layer_role/Plane")?.gameObject;
			_Image = Root.transform.Find("layer_matchMap/layer_role/Image")?.gameObject;
			_layer_map = Root.transform.Find("layer_matchMap/layer_map")?.gameObject;
			_layer_mapPos = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos")?.gameObject;
			_pos_0 = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0")?.gameObject;
			_arr_img_choose[0] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/img_choose")?.gameObject;
			_arr_img_choose[1] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/img_choose")?.gameObject;
			_arr_txt_timeout[0] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/txt_timeout")?.gameObject;
			// Odd timeout and mapName indices are the copies nested under each slot's img_lock,
			// not the slot's own text.
			_arr_txt_timeout[1] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/img_lock/txt_timeout")?.gameObject;
			_arr_txt_timeout[2] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/txt_timeout")?.gameObject;
			_arr_txt_timeout[3] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/img_lock/txt_timeout")?.gameObject;
			_arr_txt_mapName[0] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/txt_mapName")?.gameObject;
			_arr_txt_mapName[1] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/img_lock/txt_mapName")?.gameObject;
			_arr_txt_mapName[2] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/txt_mapName")?.gameObject;
			_arr_txt_mapName[3] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/img_lock/txt_mapName")?.gameObject;
			_arr_sl_coin[0] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/sl_coin")?.gameObject;
			_arr_sl_coin[1] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/sl_coin")?.gameObject;
			_arr_Background[0] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/sl_coin/Background")?.gameObject;
			_arr_Background[1] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/sl_coin/Background")?.gameObject;
			// The child is named "Fill Area" with a space, so the path must keep the space or the
			// lookup returns null.
			_arr_FillArea[0] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/sl_coin/Fill Area")?.gameObject;
			_arr_FillArea[1] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/sl_coin/Fill Area")?.gameObject;
			_arr_Fill[0] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_0/sl_coin/Fill Area/Fill")?.gameObject;
			_arr_Fill[1] = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1/sl_coin/Fill Area/Fill")?.gameObject;
			_pos_1 = Root.transform.Find("layer_matchMap/layer_map/layer_mapPos/pos_1")?.gameObject;
			_btn_fight = Root.transform.Find("layer_matchMap/btn_fight")?.gameObject;
			_layer_selectRole = Root.transform.Find("layer_selectRole")?.gameObject;
			_sv_role = Root.transform.Find("layer_selectRole/sv_role")?.gameObject;
			_item_0 = Root.transform.Find("layer_selectRole/sv_role/item_0")?.gameObject;
			_arr_img_gray[0] = Root.transform.Find("layer_selectRole/sv_role/item_0/img_gray")?.gameObject;
			_arr_img_gray[1] = Root.transform.Find("layer_selectRole/sv_role/item_1/img_gray")?.gameObject;
			_arr_ani_upgrade[0] = Root.transform.Find("layer_selectRole/sv_role/item_0/ani_upgrade")?.gameObject;
			_arr_ani_upgrade[1] = Root.transform.Find("layer_selectRole/sv_role/item_1/ani_upgrade")?.gameObject;
			_item_1 = Root.transform.Find("layer_selectRole/sv_role/item_1")?.gameObject;
			_item_3 = Root.transform.Find("layer_selectRole/sv_role/item_3")?.gameObject;
			_item_4 = Root.transform.Find("layer_selectRole/sv_role/item_4")?.gameObject;
			_item_5 = Root.transform.Find("layer_selectRole/sv_role/item_5")?.gameObject;
			_item_6 = Root.transform.Find("layer_selectRole/sv_role/item_6")?.gameObject;
			_layer_box = Root.transform.Find("layer_box")?.gameObject;
			_btn_exclamation = Root.transform.Find("layer_box/btn_exclamation")?.gameObject;
			_btn_unpack = Root.transform.Find("layer_box/btn_unpack")?.gameObject;
			_btn_unlock = Root.transform.Find("layer_box/btn_unpack/btn_unlock")?.gameObject;
			_txt_coin_unlock = Root.transform.Find("layer_box/btn_unpack/txt_coin_unlock")?.gameObject;
			_txt_coin_lock = Root.transform.Find("layer_box/btn_unpack/txt_coin_lock")?.gameObject;
		}

        /// <summary>
        /// Starts the lobby with the user, trophy, resources, switch, selectRole and box layers
        /// hidden. layer_matchMap, which holds the fight button, is not touched here and keeps its
        /// prefab state. Any of these handles being null would throw here.
        /// </summary>
        protected override void OnInitializeComponent()
        {
            base.OnInitializeComponent();

			_layer_user.SetActive(false);
			_layer_trophy.SetActive(false);
			_layer_resources.SetActive(false);
			_layer_switch.SetActive(false);
			_layer_selectRole.SetActive(false);
			_layer_box.SetActive(false);

			mBtnFight = _btn_fight.GetComponent<Button>();
        }

        /// <summary>
        /// Subscribes the fight handler to the Button cached in OnInitializeComponent, so that
        /// method must have run first.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();

			mBtnFight.onClick.AddListener(onBtnFightClicked);
        }

        /// <summary>
        /// Looks up the BattleControllerSystem from the owner system's manager on every click
        /// rather than holding it in a field, then calls Match on it.
        /// </summary>
        private void onBtnFightClicked()
        {
            var controller = OwnerSystem.Manager.Acquire<BattleControllerSystem>();
            controller.Match();
        }

        /// <summary>
        /// Reads the current Nickname on each call and writes it to the Text on _txt_name, so it
        /// must be called again whenever the nickname changes.
        /// </summary>
        public void RefreshUI()
        {
            _txt_name.GetComponent<Text>().text = OwnerSystem.Manager.Acquire<SessionSystem>().User.Nickname;
        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded();

			// Clears every runtime listener on the fight button. A later OnLoaded then adds
			// onBtnFightClicked once instead of stacking a second copy.
			mBtnFight.onClick.RemoveAllListeners();
        }
        #endregion
    }
}
