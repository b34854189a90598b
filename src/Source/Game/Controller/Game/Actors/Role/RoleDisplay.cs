/*
 * Renders a hero. Init builds a shared table mapping each RoleAnimState to the Animator hash of
 * its lower-case name, then runs the base initialize. That step looks up the hero config, loads
 * bone, skin and weapon bundles for the Default model, blends skin and weapon onto the bone and
 * clones the result as Root. Post-initialize names and parents Root, moves it to the "role" layer,
 * finds the Animator on "body" and creates the audio and effect players. After that, property
 * changes drive the transform and Animator parameters, AnimState plays animator states, and each
 * tick advances both players.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Assets.Plugins.MobaEditor.Scripts.Config;
using Assets.Target.App.Game.Modules;
using SC.App;
using Assets.Target.App.Game.Battle.Configs;
using SC.Basic.Logging;


namespace chameleon.sync.controllers.game.actors.role
{
    public class RoleDisplay : BaseDisplay
    {
        private RenderRole m_Owner;
        private string     m_HeroName;
        /// <summary>
        /// Static and built by the first Init, so every instance shares one table.
        /// </summary>
        private static Dictionary<RoleAnimState, int> AnimStateHashDict;

        public void Init(RenderRole owner, string heroName)
        {
            if (null == AnimStateHashDict)
            {
                AnimStateHashDict = new Dictionary<RoleAnimState, int>();
                foreach (RoleAnimState state in Enum.GetValues(typeof(RoleAnimState)))
                {
                    var key = state.ToString().ToLower(); // 目前动画状态都是小写,这里就直接转了
                    // For example, RoleAnimState.Born is hashed from the string "born".
                    var value = Animator.StringToHash(key);
                    AnimStateHashDict[state] = value;
                }
            }

            m_Owner = owner;
            m_HeroName = heroName;
            this.Initialize();
        }
        

        /// <summary>
        /// Found by hero name in OnInitialize and consulted later by PlayAudio and PlayEffect for
        /// hero-specific entries.
        /// </summary>
        private HeroConfig     m_HeroConfig;

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // inheirt methods
        private Transform       m_parent;
        protected override bool OnInitialize()
        {
            base.OnInitialize();

            // 初始化根目录，环境需要求
            m_parent = SC.Basic.BundleResource.Agent.roles.transform;
            // Used only to make the agent names unique: a fresh per-type id by default, or the
            // owner's session id when there is an owner.
            long id = SC.Basic.Config.TypedIDGenerator<RoleDisplay>.NextID;
            if (m_Owner != null)
            {
                id = (int)m_Owner.LogicBinding.Session.ID;
            }
            m_HeroConfig = HeroConfigManager.Instance.GetConfigByName(m_HeroName);
            // Without a config nothing is loaded, and the base capsule placeholder becomes Root.
            if (null == m_HeroConfig)
            {
                return false;
            }
            // If the config has no "Default" model, all three names stay empty and the loads below
            // are tried with empty bundle names.
            var boneAssetBundle = string.Empty;
            var skinAssetBundle = string.Empty;
            var weaponAssetBundle = string.Empty;
            if (m_HeroConfig.ModelDict.TryGetValue("Default", out ModelConfig modelConfig))
            {
                boneAssetBundle = modelConfig.BoneAssetBundleName;
                skinAssetBundle = modelConfig.SkinAssetBundleName;
                weaponAssetBundle = modelConfig.WeaponAssetBundleName;
            }

            var bone = SC.Basic.BundleResource.Agent.Create<SC.Basic.BundleResource.Agent>(
                            SC.Basic.BundleResource.ManifestType.hero,
                            boneAssetBundle,
                            $"bone_asset_{id}",
                            m_parent.gameObject,
                            true,
                            5,
                            10f);
            // Each failure destroys the agents already created before returning false, so no
            // partial model is left behind.
            if (null == bone)
            {
                return false;
            }

            var skin = SC.Basic.BundleResource.Agent.Create<SC.Basic.BundleResource.Agent>(
                            SC.Basic.BundleResource.ManifestType.hero,
                            skinAssetBundle,
                            $"skin_asset_{id}",
                            m_parent.gameObject,
                            true,
                            5,
                            10f);
            if (null == skin)
            {
                bone.Destroy();
                return false;
            }

            var weapon = SC.Basic.BundleResource.Agent.Create<SC.Basic.BundleResource.Agent>(
                            SC.Basic.BundleResource.ManifestType.hero,
                            weaponAssetBundle,
                            $"weapon_asset_{id}",
                            m_parent.gameObject,
                            true,
                            5,
                            10f);
            if (null == weapon)
            {
                bone.Destroy();
                skin.Destroy();
                return false;
            }

            // Skin and weapon are blended into the bone agent first, so the single cloned Root
            // carries all three; the three agents are destroyed once the copy exists.
            bone.Blend(skin.gameObject);
            bone.Blend(weapon.gameObject);

            // destroy last prefab
            if (null != Root)
            {
                GameObject.Destroy(Root);
            }
            Root = GameObject.Instantiate<GameObject>(bone.gameObject);
            bone.Destroy();
            skin.Destroy();
            weapon.Destroy();

            return true;
        }

        protected override void OnPostInitialize()
        {
            base.OnPostInitialize();
            var nickName = "Actor";
            if (null != m_Owner)
            {
                nickName = m_Owner.LogicBinding.Session.DisplayName;
            }
            this.Root.name = $"Role_{nickName}_{Root.GetInstanceID()}";
            this.Root.transform.SetParent(m_parent, false);

            // Moves the whole Root hierarchy to the "role" layer; if the project has no such
            // layer, nothing changes.
            this.AssignLayer("role");

            // Transform.Find with a plain name searches only direct children. The Animator is
            // therefore expected on a child named "body", with Root used instead after logging an
            // error.
            var body = Root.transform.Find("body");
            if (null == body)
            {
                SCLogger.LogError("body Transform of the role {0} could not be found", nickName);
                body = Root.transform;
            }
            m_Animator = body.GetComponent<Animator>();

            m_AudioPlayer = new AudioPlayer(SC.Basic.BundleResource.ManifestType.hero, body.gameObject, m_Owner);
            m_EffectPlayer = new EffectPlayer();
            // For an ownerless role, m_Owner?.LogicBinding passes null.
            m_EffectPlayer.Init(Root.transform, m_Owner?.LogicBinding);

            // apply scheme data
            if (null != m_Owner)
            {
                this.DisplayColorSchema = SC.App.Module.FindModule<PaintManagerModule>()?.GetColorSchema(this.m_Owner.LogicBinding.Session.Faction);
            }

        }

        protected override void OnRelese()
        {
            // Players are released here, before the base class destroys Root and its materials.
            m_Animator = null;
            if (null != m_AudioPlayer)
            {
                m_AudioPlayer.Release();
                m_AudioPlayer = null;
            }

            if (null != m_EffectPlayer)
            {
                m_EffectPlayer.Release();
                m_EffectPlayer = null;
            }

            base.OnRelese();
        }

        /// <summary>
        /// Toggles visibility without deactivating the GameObject, so the Animator and other
        /// components keep running.
        /// </summary>
        private void EnabledRenderer(bool enabled)
        {
            if (null != Renderers)
            {
                foreach (var target in Renderers)
                {
                    target.enabled = enabled;
                }
            }
        }

        private RoleAnimState m_AnimState;
        public  RoleAnimState AnimState
        {
            get { return m_AnimState; }
            set
            {
                if (m_AnimState == value)
                {
                    return;
                }

                m_AnimState = value;
                OnChangeAnimState(m_AnimState);
            }
        }

        /// <summary>
        /// If the Animator has a layer-0 state whose hash matches the lower-case state name, that
        /// state is played and nothing else happens. Otherwise Born shows all renderers, Death
        /// hides them, and any other state does nothing. For example, a model without a "death"
        /// state still disappears on Death.
        /// </summary>
        private void OnChangeAnimState(RoleAnimState state)
        {
            int layer = 0;
            if (AnimStateHashDict != null && null != m_Animator)
            {
                var statehash = AnimStateHashDict[state];
                if (m_Animator.HasState(layer, statehash))
                {
                    m_Animator.Play(statehash);
                    return;
                }
            }

            // 上述流程没有执行到return，那么自行判断动作状态
            switch (state)
            {
                case RoleAnimState.Born:
                    EnabledRenderer(true);
                    break;
                case RoleAnimState.Death:
                    EnabledRenderer(false);
                    break;
                default:
                    break;
            }
        }



        private Animator       m_Animator;
        private AudioPlayer    m_AudioPlayer;
        private EffectPlayer   m_EffectPlayer;
        public void PlayAudio(string audioName)
        {
            if (string.IsNullOrEmpty(audioName))
            {
                return;
            }
            // 检测英雄配置
            AudioConfig audioConfig = null;
            // Hero entries take precedence, because the common-config lookup runs only when the
            // hero lookup fails.
            if (m_HeroConfig.AudioDict.TryGetValue(audioName, out audioConfig)
                || HeroConfigManager.Instance.GetCommonConfig().AudioDict.TryGetValue(audioName, out audioConfig)
                )
            {
            }

            m_AudioPlayer.Play(audioConfig);
        }

        public void StopAudio(string audioName)
        {
            m_AudioPlayer.Stop(audioName);
        }

        /// <summary>
        /// A null list is ignored. Each non-empty name is resolved from the hero config first and
        /// then the common config, and played in list order.
        /// </summary>
        public void PlayEffect(List<string> effectList)
        {
            if (null == effectList)
            {
                return;
            }
            foreach (var effectName in effectList)
            {
                if (string.IsNullOrEmpty(effectName))
                {
                    continue;
                }
                EffectConfig effectConfig = null;
                if (m_HeroConfig.EffectDict.TryGetValue(effectName, out effectConfig)
                    || HeroConfigManager.Instance.GetCommonConfig().EffectDict.TryGetValue(effectName, out effectConfig)
                    )
                {
                }

                m_EffectPlayer.Play(effectConfig);
            }
        }

        public void StopEffect(string effectName)
        {
            m_EffectPlayer.Stop(effectName);
        }

        protected override void OnTickRenderFrame(float deltaTime)
        {
            // The base tick runs first, then the audio and effect players advance. Dirty
            // properties are applied afterwards in the post tick.
            base.OnTickRenderFrame(deltaTime);
            if (null != m_AudioPlayer)
            {
                m_AudioPlayer.OnTickRenderFrame(deltaTime);
            }

            if (null != m_EffectPlayer)
            {
                m_EffectPlayer.OnTickRenderFrame(deltaTime);
            }
        }

        private void SetAnimStateParamters_MoveActived()
        {
            // The Animator parameter "Moving" mirrors MoveActived; ?. skips it when no Animator
            // was found.
            m_Animator?.SetBool("Moving", MoveActived);
        }

        private void SetAnimStateParamters_Forward()
        {
            // Both directions are flattened onto the XZ plane and normalized. ForwardDot is the
            // cosine of the angle between them, and ForwardCross is the Y of their cross product,
            // whose sign tells which side the face direction lies on. For example, move (0,1) and
            // face (1,0) give dot 0 and cross y = 1·1 − 0·0 = 1. A zero vector normalizes to zero,
            // making both 0.
            var moveDir  = new Vector3(MoveForward.x, 0f, MoveForward.y);
            var faceDir  = new Vector3(FaceForward.x, 0f, FaceForward.y);

            moveDir.Normalize();
            faceDir.Normalize();

            var product  = Vector3.Dot(moveDir, faceDir);
            var outer    = Vector3.Cross(moveDir,   faceDir);
            
            m_Animator?.SetFloat("ForwardDot", product);
            m_Animator?.SetFloat("ForwardCross", outer.y);
        }



        protected override void OnPropertyChanged(PropertyType flag)
        {
            base.OnPropertyChanged(flag);

            if (  flag.HasFlag(PropertyType.Position)  // set the world position
               )
            {
                Root.transform.position = Position;
            }

            // Only pushed to the Animator when MoveActived actually changed since the last frame.
            if (flag.HasFlag(PropertyType.MoveActived))
            {
                this.SetAnimStateParamters_MoveActived();
            }

            var hasMoveForward = flag.HasFlag(PropertyType.MoveForward);
            var hasFaceForward = flag.HasFlag(PropertyType.FaceForward);

            // When only the move direction changed, Root faces it. Whenever the face direction
            // changed, alone or together with the move direction, Root faces the face direction,
            // so it takes priority.
            if (hasMoveForward && !hasFaceForward)
            {
                Root.transform.forward = new Vector3(MoveForward.x, 0f, MoveForward.y);
            }
            else if ((!hasMoveForward && hasFaceForward == true)  // 目标差值朝向
                    || (hasMoveForward && hasFaceForward == true) // 强制差值朝向
                    )
            {
                Root.transform.forward = new Vector3(FaceForward.x, 0f, FaceForward.y);
            }

            // The blend parameters depend on both directions, so they are recomputed when either
            // one changes.
            if (hasMoveForward || hasFaceForward)
            {
                this.SetAnimStateParamters_Forward();
            }
        }


        protected override void OnChangeDisplayColorSchema(DisplayColorSchema schema)
        {
            base.OnChangeDisplayColorSchema(schema);

            // Writes the schema's red, green and blue mask colours into _Color_R, _Color_G and
            // _Color_B on every material instance of every renderer. These instances come from
            // Renderer.materials and are destroyed by the base Relese.
            foreach (var target in Renderers)
            {
                if (null != target)
                {
                    foreach (var material in target.materials)
                    {
                        if (null != material)
                        {
                            material.SetColor("_Color_R", schema.RedMask);
                            material.SetColor("_Color_G", schema.GreenMask);
                            material.SetColor("_Color_B", schema.BlueMask);
                        }
                    }
                }
            }

        }

    }

}
