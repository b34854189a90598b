/*
 * Loads the loading screen prefab and caches its children by path, then OnInitializeComponent
 * pulls the Slider and Text components that the public setters write to. OnInitialize must have
 * found slider_progress and txt_version first, because OnInitializeComponent calls methods on
 * those fields directly. Callers then drive the screen through SetProgressValue and SetVersion.
 */
using UnityEngine;
using SC.View;
using SC.UnityExtention;
using BundleResource = SC.Basic.BundleResource;
using UnityEngine.UI;
namespace Target.App.Game.Views
{
    public class LoadingWindow:UIView
    {
        GameObject _loadingWindow_Background;//, loadingWindow_Background;
        GameObject _loadingWindow_man;//, loadingWindow_man;
        GameObject _loadingWindow_logo;//, loadingWindow_logo;
        GameObject _ButtonNormal;//, ButtonNormal;
        /// <summary>
        /// Slot 0 is ButtonNormal/Text, 1 is ButtonTest/Text and 2 is slider_progress/Text.
        /// </summary>
        GameObject[] _arr_Text = new GameObject[3];//, ButtonNormal, Text;, ButtonTest, Text;, slider_progress, Text;
        GameObject _ButtonTest;//, ButtonTest;
        GameObject _img_progress_border;//, img_progress_border;
        GameObject _img_progress_content;//, img_progress_content;
        GameObject _slider_progress;//, slider_progress;
        GameObject _Background;//, slider_progress, Background;
        /// <summary>
        /// The prefab child is named "Fill Area" with a space, so the Find path below has to keep
        /// it.
        /// </summary>
        GameObject _FillArea;//, slider_progress, Fill Area;
        GameObject _Fill;//, slider_progress, Fill Area, Fill;
        GameObject _txt_version;//, txt_version;
        protected Slider mSliderProgress;
        protected Text mTextProgress;
        private Text mTextVersion;
        protected override void OnInitialize()
        {
                    base.OnInitialize();
            AssetPath = "loadingwindow/prefab/loadingwindow.assetbundle";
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
            _loadingWindow_Background = Root.transform.Find( "loadingWindow_Background" )?.gameObject;
            _loadingWindow_man = Root.transform.Find( "loadingWindow_man" )?.gameObject;
            _loadingWindow_logo = Root.transform.Find( "loadingWindow_logo" )?.gameObject;
            _ButtonNormal = Root.transform.Find( "ButtonNormal" )?.gameObject;
            _arr_Text[ 0 ] = Root.transform.Find( "ButtonNormal/Text" )?.gameObject;
            _arr_Text[ 1 ] = Root.transform.Find( "ButtonTest/Text" )?.gameObject;
            _arr_Text[ 2 ] = Root.transform.Find( "slider_progress/Text" )?.gameObject;
            _ButtonTest = Root.transform.Find( "ButtonTest" )?.gameObject;
            _img_progress_border = Root.transform.Find( "img_progress_border" )?.gameObject;
            _img_progress_content = Root.transform.Find( "img_progress_content" )?.gameObject;
            _slider_progress = Root.transform.Find( "slider_progress" )?.gameObject;
            _Background = Root.transform.Find( "slider_progress/Background" )?.gameObject;
            _FillArea = Root.transform.Find( "slider_progress/Fill Area" )?.gameObject;
            _Fill = Root.transform.Find( "slider_progress/Fill Area/Fill" )?.gameObject;
            _txt_version = Root.transform.Find( "txt_version" )?.gameObject;
        }
        
        /// <summary>
        /// Depends on the fields set in OnInitialize: a null _slider_progress or _txt_version makes
        /// GetComponent throw a NullReferenceException. The progress label is found by the path
        /// "Text" relative to the slider, and both buttons are turned off whatever state the prefab
        /// had.
        /// </summary>
        protected override void OnInitializeComponent()
        {
        	base.OnInitializeComponent();
        	
            mSliderProgress = _slider_progress.GetComponent<Slider>();
            mTextProgress = _slider_progress.GetComponentByPath< Text >("Text");
            
            mTextVersion = _txt_version.GetComponent<Text>();
			_ButtonTest.SetActive(false);
			_ButtonNormal.SetActive(false);
        }
        protected override void OnLoaded()
        {
            base.OnLoaded ();

        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded ();
        }

        /// <summary>
        /// val is a fraction. The slider takes it as is, and Unity's Slider clamps to its own
        /// range. The label shows val times 100 rounded up: 0.421 gives 42.1, then 43, shown as
        /// "43%". The label is not clamped, so 1.5 shows "150%".
        /// </summary>
        public void SetProgressValue(float val)
        {
            mSliderProgress.value = val;
            mTextProgress.text = string.Format("{0}%",Mathf.CeilToInt(val * 100));
        }
        
        /// <summary>
        /// A null version formats as an empty string, so the label reads just "ver:".
        /// </summary>
        public void SetVersion(string version)
        {
        	mTextVersion.text = string.Format("ver:{0}",version);
        }
    }
}
