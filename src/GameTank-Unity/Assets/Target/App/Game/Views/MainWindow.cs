/*
 * Loads the main window prefab, clones it into Root, and caches a Menu group with Connect, Login
 * and Update entries and a Skills group with two skill entries. Each lookup searches under Root by
 * slash path, and a missing child leaves its field null.
 */
using UnityEngine;
using SC.View;
using SC.UnityExtention;
using BundleResource = SC.Basic.BundleResource;

namespace Target.App.Game.Views
{
    public class MainWindow:UIView
    {
        GameObject _Menu;//, Menu;
        GameObject _Connect;//, Menu, Connect;
        /// <summary>
        /// Slot 0 holds Menu/Connect/Text, 1 holds Menu/Login/Text and 2 holds Menu/Update/Text;
        /// the slot follows the order of the Find calls below, not the order the fields are
        /// declared.
        /// </summary>
        GameObject[] _arr_Text = new GameObject[3];//, Menu, Connect, Text;, Menu, Login, Text;, Menu, Update, Text;
        GameObject _Login;//, Menu, Login;
        GameObject _Update;//, Menu, Update;
        GameObject _Skills;//, Skills;
        GameObject _skill1;//, Skills, skill1;
        GameObject _skill2;//, Skills, skill2;
        protected override void OnInitialize()
        {
                    base.OnInitialize();
            AssetPath = "mainwindow/prefab/mainwindow.assetbundle";
                string name = FileExtension.GetAssetNameFromBundleName(AssetPath);
                UnityEngine.GameObject asset = BundleResource.AssetLoader.LoadAsset<UnityEngine.GameObject>(BundleResource.ManifestType.ui, AssetPath, name);
                if(null != asset)
                {
                	Root = GameObjectExtension.Clone(asset);
                }
                if(null == Root)
                {
                	return;
                }
            _Menu = Root.transform.Find( "Menu" )?.gameObject;
            _Connect = Root.transform.Find( "Menu/Connect" )?.gameObject;
            _arr_Text[ 0 ] = Root.transform.Find( "Menu/Connect/Text" )?.gameObject;
            _arr_Text[ 1 ] = Root.transform.Find( "Menu/Login/Text" )?.gameObject;
            _arr_Text[ 2 ] = Root.transform.Find( "Menu/Update/Text" )?.gameObject;
            _Login = Root.transform.Find( "Menu/Login" )?.gameObject;
            _Update = Root.transform.Find( "Menu/Update" )?.gameObject;
            _Skills = Root.transform.Find( "Skills" )?.gameObject;
            _skill1 = Root.transform.Find( "Skills/skill1" )?.gameObject;
            _skill2 = Root.transform.Find( "Skills/skill2" )?.gameObject;
        }
    }
}
