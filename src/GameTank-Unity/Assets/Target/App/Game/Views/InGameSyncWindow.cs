/*
 * Loads this window's prefab from the ui asset bundle, clones it into Root, and caches references
 * to its child objects by hierarchy path. All the work happens in OnInitialize: the bundle path
 * decides which prefab is loaded, the clone becomes Root, and every later lookup searches under
 * Root. Objects that share a leaf name under Skill1, Skill2 and JMove go into one array, and the
 * order of the Find calls fixes each slot. A child missing from the prefab leaves its field or
 * slot null instead of throwing.
 */
using UnityEngine;
using SC.View;
using SC.UnityExtention;
using BundleResource = SC.Basic.BundleResource;

namespace Target.App.Game.Views
{
    public class InGameSyncWindow:UIView
    {
        GameObject _Skill1;
        /// <summary>
        /// Each array is sized to exactly the number of slots assigned below; _arr_trick slot 0 is
        /// Skill1's trick and slot 1 is Skill2's.
        /// </summary>
        GameObject[] _arr_trick = new GameObject[2];
        GameObject[] _arr_mask = new GameObject[2];
        /// <summary>
        /// Four halos: slot 0 is Skill1/trick, 1 is Skill1/JFire, 2 is Skill2/trick and 3 is JMove;
        /// adding a fifth path needs a larger array, because writing slot 4 would throw
        /// IndexOutOfRangeException.
        /// </summary>
        GameObject[] _arr_halo = new GameObject[4];
        GameObject[] _arr_spray = new GameObject[2];
        GameObject[] _arr_shuiwen = new GameObject[2];
        GameObject[] _arr_highlight = new GameObject[2];
        GameObject[] _arr_fashedian = new GameObject[2];
        GameObject[] _arr_gaoliangbaodian = new GameObject[2];
        /// <summary>
        /// _arr_circulation and _arr_guangquan line up slot for slot: guangquan slot n is the child
        /// of circulation slot n, so slot 1 of each sits under Skill1/sneak.
        /// </summary>
        GameObject[] _arr_circulation = new GameObject[4];
        GameObject[] _arr_guangquan = new GameObject[4];
        GameObject[] _arr_sneak = new GameObject[2];
        GameObject _JFire;
        GameObject[] _arr_base = new GameObject[2];
        GameObject[] _arr_touch = new GameObject[2];
        GameObject _Skill2;
        GameObject _fire;
        GameObject _JMove;
        protected override void OnInitialize()
        {
                    base.OnInitialize();
            AssetPath = "ingamesyncwindow/prefab/ingamesyncwindow.assetbundle";
                // The asset name comes from the bundle path, so changing AssetPath also changes
                // which asset name LoadAsset asks for.
                string name = FileExtension.GetAssetNameFromBundleName(AssetPath);
                UnityEngine.GameObject asset = BundleResource.AssetLoader.LoadAsset<UnityEngine.GameObject>(BundleResource.ManifestType.ui, AssetPath, name);
                // A null load leaves Root unassigned here, so it keeps any earlier value; the next
                // check returns before any lookup when no Root exists, leaving every field null.
                if(null != asset)
                {
                	Root = GameObjectExtension.Clone(asset);
                }
                if(null == Root)
                {
                	return;
                }
            // Transform.Find follows a slash-separated path down from Root one name at a time, and
            // ?. turns a missing node into a null field.
            _Skill1 = Root.transform.Find( "Skill1" )?.gameObject;
            _arr_trick[ 0 ] = Root.transform.Find( "Skill1/trick" )?.gameObject;
            _arr_trick[ 1 ] = Root.transform.Find( "Skill2/trick" )?.gameObject;
            _arr_mask[ 0 ] = Root.transform.Find( "Skill1/trick/mask" )?.gameObject;
            _arr_mask[ 1 ] = Root.transform.Find( "Skill2/trick/mask" )?.gameObject;
            _arr_halo[ 0 ] = Root.transform.Find( "Skill1/trick/halo" )?.gameObject;
            _arr_halo[ 1 ] = Root.transform.Find( "Skill1/JFire/halo" )?.gameObject;
            _arr_halo[ 2 ] = Root.transform.Find( "Skill2/trick/halo" )?.gameObject;
            _arr_halo[ 3 ] = Root.transform.Find( "JMove/halo" )?.gameObject;
            _arr_spray[ 0 ] = Root.transform.Find( "Skill1/trick/spray" )?.gameObject;
            _arr_spray[ 1 ] = Root.transform.Find( "Skill2/trick/spray" )?.gameObject;
            // shuiwen sits under spray, so these slots match _arr_spray's: slot 0 under Skill1 and
            // slot 1 under Skill2.
            _arr_shuiwen[ 0 ] = Root.transform.Find( "Skill1/trick/spray/shuiwen" )?.gameObject;
            _arr_shuiwen[ 1 ] = Root.transform.Find( "Skill2/trick/spray/shuiwen" )?.gameObject;
            _arr_highlight[ 0 ] = Root.transform.Find( "Skill1/trick/highlight" )?.gameObject;
            _arr_highlight[ 1 ] = Root.transform.Find( "Skill2/trick/highlight" )?.gameObject;
            _arr_fashedian[ 0 ] = Root.transform.Find( "Skill1/trick/highlight/fashedian" )?.gameObject;
            _arr_fashedian[ 1 ] = Root.transform.Find( "Skill2/trick/highlight/fashedian" )?.gameObject;
            _arr_gaoliangbaodian[ 0 ] = Root.transform.Find( "Skill1/trick/highlight/gaoliangbaodian" )?.gameObject;
            _arr_gaoliangbaodian[ 1 ] = Root.transform.Find( "Skill2/trick/highlight/gaoliangbaodian" )?.gameObject;
            _arr_circulation[ 0 ] = Root.transform.Find( "Skill1/trick/circulation" )?.gameObject;
            _arr_circulation[ 1 ] = Root.transform.Find( "Skill1/sneak/circulation" )?.gameObject;
            _arr_circulation[ 2 ] = Root.transform.Find( "Skill2/trick/circulation" )?.gameObject;
            _arr_circulation[ 3 ] = Root.transform.Find( "Skill2/sneak/circulation" )?.gameObject;
            _arr_guangquan[ 0 ] = Root.transform.Find( "Skill1/trick/circulation/guangquan" )?.gameObject;
            _arr_guangquan[ 1 ] = Root.transform.Find( "Skill1/sneak/circulation/guangquan" )?.gameObject;
            _arr_guangquan[ 2 ] = Root.transform.Find( "Skill2/trick/circulation/guangquan" )?.gameObject;
            _arr_guangquan[ 3 ] = Root.transform.Find( "Skill2/sneak/circulation/guangquan" )?.gameObject;
            _arr_sneak[ 0 ] = Root.transform.Find( "Skill1/sneak" )?.gameObject;
            _arr_sneak[ 1 ] = Root.transform.Find( "Skill2/sneak" )?.gameObject;
            _JFire = Root.transform.Find( "Skill1/JFire" )?.gameObject;
            // _arr_base and _arr_touch put JFire in slot 0 and JMove in slot 1, the same order
            // halo slots 1 and 3 use.
            _arr_base[ 0 ] = Root.transform.Find( "Skill1/JFire/base" )?.gameObject;
            _arr_base[ 1 ] = Root.transform.Find( "JMove/base" )?.gameObject;
            _arr_touch[ 0 ] = Root.transform.Find( "Skill1/JFire/touch" )?.gameObject;
            _arr_touch[ 1 ] = Root.transform.Find( "JMove/touch" )?.gameObject;
            _Skill2 = Root.transform.Find( "Skill2" )?.gameObject;
            _fire = Root.transform.Find( "Skill2/fire" )?.gameObject;
            _JMove = Root.transform.Find( "JMove" )?.gameObject;
        }
    }
}
