/*
 * Shows a five-second respawn countdown when the local role dies. OnInitializeComponent subscribes
 * OnUpdate to every frame. On a death seen while the view is not enabled, OnUpdate calls
 * showDeathView, which records the end time, fills in the killer's name and shows the window.
 * Later frames count down to that end time and hide the view at zero. OnShow and OnHide close and
 * reopen all joysticks.
 */
using chameleon.sync.controllers.game.actors.role;
using SC.UnityExtention;
using SFSLitJson;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Target.App.Game.Views
{
    public partial class DeathViewWindow
    {
        protected Text mRebornTimmer = null;
        protected Text mKiller = null;

        protected float mStartTime = 0f;
        protected float mEndTime = 0f;

        

        protected override void OnInitializeComponent()
        {
            base.OnInitializeComponent();

            mRebornTimmer = _RebornTimmer.GetComponentByPath<Text>("Text",false);
            mKiller = _Killer.GetComponentByPath<Text>("Text", false);

            this.Disposables.Add(UniRx.Observable.EveryUpdate().Subscribe(OnUpdate));

        }

        protected override void OnShow()
        {
            base.OnShow();
            Joystick.CloseAll();
        }

        protected override void OnHide()
        {
            base.OnHide();
            Joystick.OpenAll();
        }

        public bool IsEnabled { get; protected set; }
        

        public void setTimmerText(float lastSec)
        {
            if (null != mRebornTimmer)
            {
                // Ceiling rounds partial seconds up, so 4.2 s left shows "5" and 0.3 s shows "1".
                // "0" appears only from the explicit zero call.
                mRebornTimmer.text = string.Format("{0}", (int)Math.Ceiling(lastSec));
            }
        }

        public void setKillerText(string killerName)
        {
            if (null != mKiller)
            {
                mKiller.text = string.Format("Killed by:{0}", killerName);
                mKiller.gameObject.SetActive(true);
            }
        }

        protected void OnUpdate(Int64 frameCount)
        {
            if (LogicRole.Self != null)
            {
                
                // The IsEnabled check keeps the countdown from restarting every frame while the
                // role stays dead. With no last hitter, the killer name stays empty.
                if (!IsEnabled && LogicRole.Self.AbilitySystem.IsOwnerDead)
                {
                    string killer = string.Empty;
                    if(LogicRole.Self.AbilitySystem.LastHitterAbility != null)
                    {
                        killer = LogicRole.Self.AbilitySystem.LastHitterAbility.Caster.Session.DisplayName;
                    }

                    showDeathView(5.0f,killer);
                }
            }
            if (!IsEnabled)
            {
                return;
            }
            // This is unscaled real time, so Time.timeScale neither slows nor pauses the
            // countdown.
            float current = Time.realtimeSinceStartup;
           
            if (current <= mEndTime)
            {
                setTimmerText(mEndTime - current);
            }
            else
            {
                setTimmerText(0.0f);
                Hide();
                // Clearing this lets a role that is still dead on the next frame start a new
                // countdown.
                IsEnabled = false;
            }
        }

        private void showDeathView(float duration, string killer)
        {
            IsEnabled = true;
            mStartTime = Time.realtimeSinceStartup;
            mEndTime = mStartTime + duration;
            setKillerText(killer);
            setTimmerText(duration);
            Show();
        }

    }
}
