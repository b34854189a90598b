/*
 * Runs the matchmaking screen: one lazily created instance loads the prefab, wires the quit
 * button, and offers setters for the status title and the player count. SetTitle also shows the
 * window, so SetUserCount both opens it and fills in "ready/total". Quitting sends a Battle
 * tracker event, asks the BattleControllerSystem module to quit the battle, and hides the window.
 * A callback given to SetMatchDoneCallback runs at most once, from OnHide, and unloading clears
 * the static instance so the next access creates a new window.
 */
using System;
using UnityEngine;
using SC.View;
using SC.UnityExtention;
using BundleResource = SC.Basic.BundleResource;
using UnityEngine.UI;
using SC;
using SC.Basic.Trackers;
using Assets.Target.App.Game.Systems.Battle;

namespace Target.App.Game.Views
{
    public class MatchWindow:UIView
    {
        GameObject _img_mask;//, img_mask;
        GameObject _img_bg;//, img_bg;
        GameObject _img_3v3;//, img_3v3;
        GameObject _txt_tip;//, txt_tip;
        GameObject _btn_quit;//, btn_quit;
        GameObject _txt_matchNum;//, txt_matchNum;
        Text m_txt_tip;
        Text m_txt_matchNum;
        Button m_btn_quit;
        /// <summary>
        /// Cleared after each call in OnHide, so it has to be set again for each match.
        /// </summary>
        private Action mOnMatchDone;

        #region singleton
        private static MatchWindow m_instance;
        public static MatchWindow Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = Create<MatchWindow>();
                }
                return m_instance;
            }
        }
        #endregion

        protected override void OnInitialize()
        {
                    base.OnInitialize();
            AssetPath = "matchwindow/prefab/matchwindow.assetbundle";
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
            _img_mask = Root.transform.Find( "img_mask" )?.gameObject;
            _img_bg = Root.transform.Find( "img_bg" )?.gameObject;
            _img_3v3 = Root.transform.Find( "img_3v3" )?.gameObject;
            _txt_tip = Root.transform.Find( "txt_tip" )?.gameObject;
            _btn_quit = Root.transform.Find( "btn_quit" )?.gameObject;
            _txt_matchNum = Root.transform.Find( "txt_matchNum" )?.gameObject;
        }

        protected override void OnInitializeComponent()
        {
            m_txt_tip = _txt_tip.GetComponent<Text>();
            m_txt_matchNum = _txt_matchNum.GetComponent<Text>();
			m_btn_quit = ListenButtonClick(_btn_quit, OnBtnQuitCkicked);
        }

        /// <summary>
        /// The tracker event is sent before the battle module is asked to quit; with no
        /// BattleControllerSystem registered the quit is skipped, but the window still hides.
        /// </summary>
        void OnBtnQuitCkicked()
        {
            SC.Basic.Trackers.GMTracker.Create(SC.Basic.Trackers.GMTracker.CategoryType.Battle)
                .AppendSegment(SC.Basic.Trackers.GMTracker.SEGMENT_BATTLE_PVP_INPUT_CLICK)
                    .AppendSegment("quitMatch")
                .Send();
            //取消匹配
            BattleControllerSystem bcm = SC.App.Module.FindModule<BattleControllerSystem>();
            if(bcm != null)
                bcm.QuitBattle(false);
            
            Hide();
        }

        /// <summary>
        /// Both labels start hidden on each show and come back only when a setter writes them; the
        /// quit button is visible only when no TutorialModule is registered.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            if(m_txt_tip != null)
                m_txt_tip.gameObject.SetActive(false);

            if(m_txt_matchNum != null)
                m_txt_matchNum.gameObject.SetActive(false);

            UT_Modules.TutorialModule autoMatchModule = SC.App.Module.FindModule<UT_Modules.TutorialModule>();
            m_btn_quit.gameObject.SetActive(autoMatchModule == null);
        }

        public void SetTitle(string title)
        {
            if (m_txt_tip != null)
            {
                m_txt_tip.gameObject.SetActive(true);
                m_txt_tip.text = title;
            }
            Show();
        }

        public void SetMatchDetail(string detail)
        {
            if (m_txt_matchNum != null)
            {
                m_txt_matchNum.gameObject.SetActive(true);
                m_txt_matchNum.text = detail;
            }
        }

        /// <summary>
        /// With ready 3 and total 6 the title becomes "Quick Matching" and the detail "3/6";
        /// nothing checks that ready is at most total.
        /// </summary>
        public void SetUserCount(int ready, int total)
        {
            SetTitle("Quick Matching");
            string numInfo = string.Format("{0}/{1}", ready, total);
            SetMatchDetail(numInfo);
        }

        public void SetMatchDoneCallback(Action callback)
        {
            this.mOnMatchDone = callback;
        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            Hide();
            MatchWindow.m_instance = null;
        }

        /// <summary>
        /// The callback is read and then cleared on each hide, so a later hide does nothing unless
        /// a new callback was set in between.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();

            if (mOnMatchDone != null)
                mOnMatchDone();
            mOnMatchDone = null;
        }
    }
}
