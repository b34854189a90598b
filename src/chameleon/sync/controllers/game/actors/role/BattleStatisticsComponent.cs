/*
 * Counts deaths and kills for a role and how often each registered input button changed state, and
 * produces short dot-separated dumps plus a hash for consistency checks. Kill and death counters
 * are updated from the ability system's unit-dead event. Operation counters are filled by the turn
 * data handler, which must register each operation type before recording it.
 */
using Assets.Target.App.Game.Battle.Actors.Component;
using SC.AbilitySystem.Configs;
using SC.AbilitySystem.Events;
using SC.Sync.Controllers;
using SC.Sync.Controllers.Logic;
using SC.Sync.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace chameleon.sync.controllers.game.actors.role
{
    /// <summary>
    /// 角色战斗统计模块
    /// </summary>
    public class BattleStatisticsComponent : ILogicComponent, IContentVarifiable, SC.Sync.Controllers.ISyncLogicProcessor
    {
        public BattleStatisticsComponent(LogicRole owner)
        {
            Owner = owner;
            // The subscription goes through Owner.AbilitySystem, so the owner must have created
            // its ability system before this component.
            Owner.AbilitySystem.Events.OnUnitDead += Events_OnUnitDead;
        }

        /// <summary>
        /// 模块持有者
        /// </summary>
        public LogicRole Owner { get; private set; }

        /// <summary>
        /// 玩家死亡次数
        /// </summary>
        public int DeathCount { get; private set; }
        /// <summary>
        /// A键击杀数量
        /// </summary>
        public int AttKillCount { get; private set; }
        /// <summary>
        /// J键击杀数量
        /// </summary>
        public int SkillKillCount { get; private set; }

        private SortedDictionary<int,int> mOperationCounters=new SortedDictionary<int,int>();
        public void RegisterUserOperation(int opType)
        {
            // Dictionary.Add throws ArgumentException if the same operation type is registered
            // twice.
            mOperationCounters.Add(opType,0);
        }

        public void RecordUserOperationIncrease(int type)
        {
            // Types that were never registered are ignored rather than added.
            if (mOperationCounters.ContainsKey(type))
            mOperationCounters[type]=mOperationCounters[type]+1;
        }

        private void Events_OnUnitDead(LogicRole unit)
        {
            if (unit == null)
                return;

            // 作为死亡单位记死亡
            unit.Statistician.DeathCount++;

            // The death is counted before this check, so a unit with no recorded last-hitting
            // ability still gains a death but credits no kill.
            if (unit.AbilitySystem.LastHitterAbility == null)
                return;

            AbilityCfg cfg = unit.AbilitySystem.LastHitterAbility.Config;

            // The kill goes to the caster of the last-hitting ability, chosen by the property that
            // ability spends: Mana credits AttKillCount, Power credits SkillKillCount, and any
            // other property credits nothing.
            switch (cfg.CostTargetPropery)
            {
                case SC.AbilitySystem.Properties.PropertyKey.Mana:
                    unit.AbilitySystem.LastHitterAbility.Caster.Statistician.AttKillCount++;
                    break;
                case SC.AbilitySystem.Properties.PropertyKey.Power:
                    unit.AbilitySystem.LastHitterAbility.Caster.Statistician.SkillKillCount++;
                    break;

            }
        }

        public void TickLogicFrame(SyncLogicContext context)
        {
        }

        public string KDShortDump()
        {
            // For example, 3 attack kills, 1 skill kill and 2 deaths give "3.1.2".
            return string.Format("{0}.{1}.{2}",AttKillCount, SkillKillCount, DeathCount);
        }

        public string OperationShortDump()
        {
            bool first = true;
            StringBuilder builder = new StringBuilder();
            // SortedDictionary enumerates in ascending key order, so the values appear in
            // operation-type order; counts 4, 0 and 7 give "4.0.7", and with nothing registered
            // the result is an empty string.
            foreach (var item in mOperationCounters)
            {
                if (first)
                {
                    builder.Append(item.Value);
                    first = false;
                }
                else
                {
                    builder.AppendFormat(".{0}", item.Value);
                }
            }
            return builder.ToString();
        }

        public int GetContentHashCode()
        {
            // int.GetHashCode returns the value itself, so this is the XOR of the three counters,
            // e.g. 2 ^ 1 ^ 0 = 3. The operation counters do not enter the hash.
            int result = 0;

            result ^= DeathCount.GetHashCode();
            result ^= AttKillCount.GetHashCode();
            result ^= SkillKillCount.GetHashCode();

            return result;
        }
    }
}
