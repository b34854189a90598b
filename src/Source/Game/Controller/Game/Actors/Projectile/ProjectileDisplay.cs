/*
 * Renders a projectile. Init stores the owner and bundle path, creates an effect player and runs
 * the base initialize, which clones the projectile prefab from the hero manifest under the shared
 * roles root. With no bundle path, the base capsule placeholder becomes Root but is hidden, and
 * the effect player is given the roles root instead of the model. Position and move-direction
 * changes are written to Root's transform, and the owner's faction colour tints every renderer.
 */
using UnityEngine;
using chameleon.sync.controllers.game.actors.role;
using SC.App;
using Assets.Target.App.Game.Modules;

namespace chameleon.sync.controllers.game.actors.projectile
{
    public class ProjectileDisplay : BaseDisplay
    {
        // 初始化传入参数
        public LogicRole               Owner       { get; private set; }                            // 产生的对象
        private string                 m_bundlePath;                                                // 特效表现资源路径
        private Transform              m_parent;
        /// <summary>
        /// Only stored here; Relese resets it to 0.
        /// </summary>
        public float                   Radius           { get; set; } = 0f;                                         // 半径,模型radius
        private EffectPlayer           m_effectPlayer;                                              // 特效播放器

        public void Init(LogicRole owner, string bundlePath)
        {
            this.Owner       = owner;
            m_bundlePath     = bundlePath;
            // Created before Initialize because OnPostInitialize initializes it.
            m_effectPlayer   = new EffectPlayer();
            this.Initialize();
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // inheirt methods
        protected override bool OnInitialize()
        {
            base.OnInitialize();
            m_parent = SC.Basic.BundleResource.Agent.roles.transform;
            if (string.IsNullOrEmpty(m_bundlePath))
            {
                // 投射物品播放的时候还需要通过m_effectPlayer播放投射物品音效以及计时，那么所以这里不需要使用默认的占位符号就算是资源没有加载出来
                return false;
            }
            else
            {
                // The owner's display name only tags the loaded asset; without an owner it is
                // "ownerless".
                var nickName = "ownerless";
                if (null != Owner)
                {
                    nickName = Owner.Session.DisplayName;
                }

                // load from assetbundle
                var agent = SC.Basic.BundleResource.Agent.Create<SC.Basic.BundleResource.Agent>(
                                SC.Basic.BundleResource.ManifestType.hero,
                                m_bundlePath,
                                $"Projectile_Asset_{nickName}",
                                m_parent.gameObject,
                                true,
                                5,
                                10f);
                if (null == agent)
                {
                    // 自动回退到占位符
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
        }

        protected override void OnPostInitialize()
        {
            base.OnPostInitialize();
            var nickName = "ownerless";
            if (null != Owner)
            {
                nickName = Owner.Session.DisplayName;
            }
            this.Root.name = $"Projectile_{nickName}_{Root.GetInstanceID()}";
            this.Root.transform.SetParent(m_parent, false);

            if (string.IsNullOrEmpty(m_bundlePath))
            {
                // 当资源没有时是设置的占位符，因此需要在这里隐藏显示，用于特效播放器
                this.Root.SetActive(false);
                // Effects for the hidden placeholder are given the roles root, not the invisible
                // capsule.
                m_effectPlayer.Init(m_parent, this.Owner);
            }
            else
            {
                m_effectPlayer.Init(Root.transform, this.Owner);
            }
            // apply scheme data
            if (null != Owner)
            {
                // No faction inversion is applied here, unlike effects with InvertColor.
                this.DisplayColorSchema = SC.App.Module.FindModule<PaintManagerModule>()?.GetColorSchema(this.Owner.Session.Faction);
            }
        }

        /// <summary>
        /// The effect player is released before the base class destroys Root, which it may have
        /// been initialized with.
        /// </summary>
        protected override void OnRelese()
        {
            this.Owner = null;
            m_bundlePath = string.Empty;
            this.Radius = 0f;
            if (null != m_effectPlayer)
            {
                m_effectPlayer.Release();
                m_effectPlayer = null;
            }
            base.OnRelese();
        }

        protected override void OnPropertyChanged(PropertyType flag)
        {
            base.OnPropertyChanged(flag);
            if (  flag.HasFlag(PropertyType.Position)  // set the world position
               )
            {
                Root.transform.position = Position;
            }

            if ( flag.HasFlag(PropertyType.MoveForward)
               && MoveForward != Vector2.zero
               ) // 例子投射物品肯定是有方向的，当没有方向的时候，设置方向为0，为非法
            {
                // The 2D direction maps x to world X and y to world Z, so (0, 1) faces +Z.
                Root.transform.forward = new Vector3(MoveForward.x, 0f, MoveForward.y);
            }
        }

        protected override void OnChangeDisplayColorSchema(DisplayColorSchema schema)
        {
            base.OnChangeDisplayColorSchema(schema);

            // Renderer.material creates one instance per renderer; the base Relese destroys these
            // instances through Renderers.
            foreach (var target in Renderers)
            {
                if (null != target)
                {
                    target.material.color = schema.Effect;
                }
            }
        }
    }
}
