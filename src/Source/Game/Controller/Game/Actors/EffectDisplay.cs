/*
 * Plays one configured visual effect. Init stores the bind parent, owner and config, then runs the
 * base initialize, which clones the effect prefab from an asset bundle under the shared effects
 * root. It then gathers the particle systems and animations, resolves an optional bind point,
 * applies the owner's faction colours and hides the effect. Play shows it and starts a timer of
 * Config.Duration. Each render tick may follow the bind point and, once the timer ends, calls
 * Stop, which hides the effect and sets IsStop; Play can then start it again.
 */
using Assets.Target.App.Game.Modules;
using Assets.Target.Common.Tools;
using com.chameleon.moba.entitys;
using System.Collections.Generic;

using Assets.Plugins.MobaEditor.Scripts.Config;
using UnityEngine;
using chameleon.sync.controllers.game.actors.role;
using UT_Core;
using SC.Basic.Logging;
using SC.App;

namespace chameleon.sync.controllers.game.actors
{
    public class EffectDisplay:BaseDisplay
    {
        private Transform       m_displayParent;
        private Transform       m_bindParent;
        private Transform       m_BindTarget;
        private LogicRole       m_Owner;
        public  EffectConfig    Config { get; private set; }

        private List<ParticleSystem>    m_ParticleSystemArray;
        private List<Animation>         m_AnimationArray;
        /// <summary>
        /// Set by Stop and cleared by Play; while it is set, render ticks do nothing.
        /// </summary>
        private bool                    m_IsComplete;
        /// <summary>
        /// Started by Play with Config.Duration. Its running and ended states drive Play's repeat
        /// guard and the automatic Stop in OnTickRenderFrame.
        /// </summary>
        private FiniteTime              m_Duration;
        public bool IsStop { get; private set; }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // public methods

        public void Init(Transform bindParent, LogicRole owner, EffectConfig config)
        {
            // The lists and the timer must exist before Initialize, because OnPostInitialize fills
            // the lists and later Play calls use the timer.
            m_bindParent                = bindParent;
            m_Owner                     = owner;
            Config                      = config;
            m_ParticleSystemArray       = new List<ParticleSystem>();
            m_AnimationArray            = new List<Animation>();
            m_Duration                  = new FiniteTime();
            this.Initialize();
        }


        protected override bool OnInitialize()
        {
            base.OnInitialize();

            // 根节点
            m_displayParent = SC.Basic.BundleResource.Agent.effects.transform;

            // The manifest type depends on DebugToggles.UseMobaEditor. The loaded agent is cloned
            // into Root and then destroyed, so Root is an independent copy.
            var agent = SC.Basic.BundleResource.Agent.Create<SC.Basic.BundleResource.Agent>(
                DebugToggles.UseMobaEditor ? SC.Basic.BundleResource.ManifestType.effects : SC.Basic.BundleResource.ManifestType.effect,
                Config.AssetBundleName,
                $"effect_asset_{Config.Name}",
                m_displayParent.gameObject,
                true,
                5,
                10f);
            if (null == agent)
            {
                SCLogger.LogError("{0} 资源不存在", Config.AssetBundleName);
                // Returning false makes the base class use a capsule placeholder as Root.
                // IsInitialized then stays false, so Play, Stop and the tick all return early.
                return false;
            }

            // destroy last prefab
            if (null != Root)
            {
                GameObject.Destroy(Root);
            }
            Root = GameObject.Instantiate<GameObject>(agent.gameObject);
            agent.Destroy();

            return true;
        }

        protected override void OnPostInitialize()
        {
            base.OnPostInitialize();

            var nickName = "ownerless";
            if (null != m_Owner)
            {
                nickName = m_Owner.Session.DisplayName;
            }
            this.Root.name = $"Effect_{nickName}_{Root.GetInstanceID()}";
            this.Root.transform.SetParent(m_displayParent, false);

            // These list overloads fill the lists created in Init.
            this.Root.GetComponentsInChildren<ParticleSystem>(m_ParticleSystemArray);
            this.Root.GetComponentsInChildren<Animation>(m_AnimationArray);

            // find effect bind point
            if (!string.IsNullOrEmpty(Config.BindTarget))
            {
                // Case-insensitive search under the bind parent given to Init. If nothing matches,
                // m_BindTarget stays null and the effect keeps the position it was given.
                m_BindTarget = EffectHelper.FindChildByName(m_bindParent, Config.BindTarget);
            }

            // apply scheme data
            if (null != m_Owner)
            {
                // With InvertColor, Red and Blue swap, so a Red owner's effect takes the Blue
                // schema. Any other faction maps to None.
                var faction = Config.InvertColor ? InvertFaction(m_Owner.Session.Faction) : m_Owner.Session.Faction;
                this.DisplayColorSchema = SC.App.Module.FindModule<PaintManagerModule>()?.GetColorSchema(faction);
            }

            // 初始化的时候是不播放的
            this.Root.SetActive(false);
        }

        byte InvertFaction(byte faction)
        {
            switch ((Faction)faction)
            {
                case Faction.Red:
                    return (byte)Faction.Blue;
                case Faction.Blue:
                    return (byte)Faction.Red;
                default:
                    return (byte)Faction.None;
            }
        }

        protected override void OnRelese()
        {
            // Drops the config and component lists before the base class destroys the material
            // instances and Root.
            Config = null;
            m_ParticleSystemArray?.Clear();
            m_ParticleSystemArray = null;

            m_AnimationArray?.Clear();
            m_AnimationArray = null;

            base.OnRelese();
        }

        public void Play()
        {
            if (!IsInitialized)
            {
                return;
            }
            // A running timer means the effect is already playing, so repeat calls are ignored.
            // Stop, including the automatic one when the duration ends, stops the timer.
            if (m_Duration.isRunning)
            {
                return;
            }

            // 复位状态
            IsStop = false;
            m_IsComplete = false;
            m_Duration.Start(Config.Duration);

            // Once mode snaps to the bind point a single time here, adding the configured position
            // and Euler-angle offsets. Always mode repeats this on every tick instead.
            if (null != m_BindTarget 
                && Config.BindType == EffectBindType.Once
                )
            {
                this.Root.transform.position = m_BindTarget.position + Config.PositionOffset;
                this.Root.transform.eulerAngles = m_BindTarget.eulerAngles + Config.RotateOffset;
            }

            // Root is activated before the particle systems and animations are told to play, so
            // they start on an active hierarchy.
            this.Root.SetActive(true);

            foreach (var ps in m_ParticleSystemArray)
            {
                ps.Play();
            }

            foreach (var ac in m_AnimationArray)
            {
                ac.Play();
            }
        }

        public void Stop()
        {
            if (!IsInitialized)
            {
                return;
            }
            // Stop has no running check, so calling it again just repeats the hide. IsStop is set
            // last, after everything is hidden.
            foreach (var ps in m_ParticleSystemArray)
            {
                ps.Stop();
            }

            foreach (var ac in m_AnimationArray)
            {
                ac.Stop();
            }

            this.Root.SetActive(false);
            m_IsComplete = true;
            m_Duration.Stop();

            IsStop = true;
        }

        protected override void OnTickRenderFrame(float deltaTime)
        {
            base.OnTickRenderFrame(deltaTime);

            if (!IsInitialized)
            {
                return;
            }
            if (m_IsComplete)
            {
                return;
            }
            // Following is skipped on the tick where the timer has ended, because that tick stops
            // the effect instead.
            if (m_Duration.isRunning
                && !m_Duration.isEnd
                && null != m_BindTarget
                && Config.BindType == EffectBindType.Always
                )
            {
                this.Root.transform.position = m_BindTarget.position + Config.PositionOffset;
                this.Root.transform.eulerAngles = m_BindTarget.eulerAngles + Config.RotateOffset;
            }

            if (m_Duration.isRunning && m_Duration.isEnd)
            {
                Stop();
            }

        }

        protected override void OnChangeDisplayColorSchema(DisplayColorSchema schema)
        {
            base.OnChangeDisplayColorSchema(schema);

            // Each particle renderer's materials and the particle start colour are tinted with
            // schema.Effect. The material copies created by reading r.materials belong to
            // renderers already in Renderers, so the base Relese destroys them.
            foreach (var target in m_ParticleSystemArray)
            {
                var r = target.GetComponent<Renderer>();
                if (null != r)
                {
                    foreach (var material in r.materials)
                    {
                        if (null != material)
                        {
                            material.color = schema.Effect;
                        }
                    }
                }

                // main is a module handle struct, and assigning startColor through it writes
                // straight to the particle system.
                var main = target.main;
                main.startColor = schema.Effect;
            }

            // Trails are looked up again here rather than cached; both ends get the same colour,
            // so they show no gradient.
            var trails = this.Root.transform.GetComponentsInChildren<TrailRenderer>();
            foreach (var trail in trails)
            {
                trail.startColor = schema.Effect;
                trail.endColor = schema.Effect;
            }
        }

    }
}
