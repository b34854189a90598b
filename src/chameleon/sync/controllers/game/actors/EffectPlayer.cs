/*
 * Keeps the effect displays owned by one role. Play creates, initializes and starts an
 * EffectDisplay from a config and adds it to the list. Stop only marks matching displays as
 * stopped, and OnTickRenderFrame later releases and drops the stopped ones while ticking the rest.
 * Init must run before any other call because it creates both collections. Release stops and
 * releases every display still held, then nulls the collections and references.
 */
using Assets.target.app.main;
using Assets.Target.App.Game.Battle;
using SC.App;
using SC.AbilitySystem.Configs;
using SC.AbilitySystem.Properties;
using SC.AbilitySystem.States;
using SC.Basic;
using SC.Basic.BundleResource;
using SC.Basic.FixNum;
using SC.Sync.Controllers;
using SC.Sync.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SC.Sync.Controllers.Logic;
using SC.AbilitySystem.Events;
using SC.Sync.Plugins.Navmap;
using chameleon.sync.controllers.game.actors.role;
 using Assets.Plugins.MobaEditor.Scripts.Config;

namespace chameleon.sync.controllers.game.actors
{
    /// <summary>
    /// 播放和管理EffectDisplay对象的播放器
    /// </summary>
    public class EffectPlayer
    {
        // 待机更新的EffectDisplay列表
        private List<EffectDisplay> m_effectList;
        // 等待删除的EffectDisplay队列
        private Queue<EffectDisplay> m_removeQueue;

        // EffectDisplay的父节点
        private Transform m_parent;

        // 该特效播放器的拥有者
        private LogicRole m_owner;

        // 构
        public EffectPlayer()
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="parent">effect的root的父节点</param>
        /// <param name="owner">播放器拥有者</param>
        public void Init(Transform parent, LogicRole owner)
        {
            m_parent = parent;
            m_owner = owner;

            // Both collections are created here rather than in the constructor, so Play, Stop and
            // OnTickRenderFrame can only use them after Init.
            m_effectList = new List<EffectDisplay>();
            m_removeQueue = new Queue<EffectDisplay>();
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Release()
        {
            if (m_removeQueue != null)
            {
                m_removeQueue.Clear();
                m_removeQueue = null;
            }

            if (m_effectList != null)
            {
                // Every remaining display is stopped and released directly here, since the remove
                // queue has already been discarded above.
                foreach (EffectDisplay effect in m_effectList)
                {
                    effect.Stop();
                    effect.Relese();
                }
                m_effectList.Clear();
                m_effectList = null;
            }

            m_parent = null;
            m_owner = null;
        }

        /// <summary>
        /// 根据EffectConfig播放一个EffectDisplay
        /// 并根据配置的播放模式, 执行相应的替换或添加显示操作
        /// </summary>
        public void Play(EffectConfig config)
        {
            if (config == null)
            {
                return;
            }

            // Only two modes change the flow; any other mode falls through and adds a new display
            // even if one with the same name is already playing.
            switch (config.PlayMode)
            {
                case EffectPlayMode.ReplaceByNewName:
                    {
                        // Stopped displays stay in the list until the next OnTickRenderFrame
                        // removes them, so the old and new display of the same name can coexist
                        // until that tick.
                        Stop(config.Name);
                    }
                    break;
                case EffectPlayMode.CheckNameBeforePlay:
                    {
                        // A display that was stopped but not yet removed by a tick still matches
                        // here, so it blocks a replay under the same name.
                        foreach (EffectDisplay existEffect in m_effectList)
                        {
                            if (existEffect.Config.Name == config.Name)
                            {
                                return;
                            }
                        }
                    }
                    break;
            }

            EffectDisplay effectDisplay = new EffectDisplay();
            effectDisplay.Init(m_parent, m_owner, config);

            effectDisplay.Play();
            m_effectList.Add(effectDisplay);
        }

        /// <summary>
        /// 停止一个EffectDisplay, 一经停止将由系统自动销毁释放
        /// </summary>
        public void Stop(string configName)
        {
            if (string.IsNullOrEmpty(configName))
            {
                return;
            }

            // Every display with a matching name is stopped, not just the first one found.
            foreach (EffectDisplay effectItem in m_effectList)
            {
                if (effectItem.Config.Name == configName)
                {
                    effectItem.Stop();
                }
            }
        }

        /// <summary>
        /// 每帧更新一次注册在播放器里的EffectDisplay对象
        /// </summary>
        public void OnTickRenderFrame(float deltaTime)
        {
            // Stopped displays are collected in the queue instead of being removed inside the
            // foreach, because changing a List while enumerating it throws
            // InvalidOperationException. A display whose IsStop becomes true only after it was
            // checked in this pass is removed on the next call.
            foreach (EffectDisplay effectItem in m_effectList)
            {
                if (effectItem.IsStop)
                {
                    // 放入等待删除的EffectDisplay队列
                    m_removeQueue.Enqueue(effectItem);
                }
                else
                {
                    effectItem.TickRenderFrame(deltaTime);
                }
            }

            // Each queued display is released before it leaves the list, and the queue is empty
            // again at the end of every tick.
            while (m_removeQueue.Count > 0)
            {
                EffectDisplay removeEffect = m_removeQueue.Dequeue();
                removeEffect.Relese();
                m_effectList.Remove(removeEffect);
            }
        }
    }
}
