/*
 * Holds a role's combat state: base properties, states, events, the action runner, cooldowns keyed
 * by ability name and the abilities being channelled, keyed by trigger. QueryHeroConfig has to run
 * first, because it loads mConfig, sets the level-one base values and records the attack and trick
 * abilities, and GetAbility and ApplyModifier read mConfig. CastAbilityByTigger pays the cost,
 * starts the cooldown, registers the channel and fires OnChannelStart. TickLogicFrame then counts
 * down modifiers, cooldowns and channels once per logic frame, ends expired channels and ticks the
 * running actions. GetContentHashCode folds the death flag, cooldowns and channel times into one
 * number.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Target.App.Game.Battle.Configs;
using Assets.Target.App.Game.Battle.Configs.Defines.Heros;
using chameleon.sync.controllers.game.actors.role;
using SC.AbilitySystem.Abilities;
using SC.AbilitySystem.Actions;
using SC.AbilitySystem.Configs;
using SC.AbilitySystem.Events;
using SC.AbilitySystem.Properties;
using SC.AbilitySystem.States;
using SC.Basic.FixNum;
using SC.Sync.Controllers;
using SC.Sync.Plugins.Navmap;

namespace Assets.Target.App.Game.Battle.Actors.Component
{
	// What a render-side display must play or stop for its unit.
	public class RenderCommand
	{
		public enum Kind
		{
			PlayEffect,
			StopEffect,
			PlaySound,
			StopSound,
		}

		public RenderCommand(Kind type, string name)
		{
			Type = type;
			Name = name;
		}

		public Kind Type { get; private set; }
		public string Name { get; private set; }
	}

	// A role's abilities, properties and modifiers, driven by its hero config.
	public class AbilitySystemComponent
	{
		public enum AbilityTiggerType
		{
			None,
			Attack,
			Sneak,
			Trick,
		}

		private readonly Dictionary<AbilityTiggerType, AbilityCfg> mAbilities = new Dictionary<AbilityTiggerType, AbilityCfg>();
		private readonly Dictionary<string, Fix> mCooldowns = new Dictionary<string, Fix>();
		private readonly Dictionary<AbilityTiggerType, AbilityInstance> mChannelling = new Dictionary<AbilityTiggerType, AbilityInstance>();
		private BattleHeroConfigDefault mConfig;

		public AbilitySystemComponent(LogicRole owner)
		{
			Owner = owner;
			Actions = new ActionRunner(this);
		}

		public LogicRole Owner { get; private set; }
		public PropertyCollection Properties { get; } = new PropertyCollection();
		public StateCollection States { get; } = new StateCollection();
		public AbilityEvents Events { get; } = new AbilityEvents();
		public ActionRunner Actions { get; private set; }
		public AbilityInstance LastHitterAbility { get; internal set; }
		public bool IsOwnerDead { get; private set; }
		public Dictionary<AbilityTiggerType, string> Overrides { get; } = new Dictionary<AbilityTiggerType, string>();
		public List<RenderCommand> RenderCommands { get; } = new List<RenderCommand>();
		public RoleAnimState? AnimOverride { get; set; }

		public FixVec2 InitPosition
		{
			// Map.Instance loads the default map on first use; the spawn depends only on the
			// owner's faction.
			get { return Map.Instance.GetSpawnPosition(Owner.Session.Faction); }
		}

		public FixVec2 InitForward
		{
			get { return Map.Instance.GetSpawnForward(Owner.Session.Faction); }
		}

		public void QueryHeroConfig()
		{
			mConfig = BattleHeroConfigDefault.GetConfig(Owner.HeroName);
			// Maximum health is the level-one maximum plus one level-one growth step, so a maximum
			// of 100 with a growth of 10 gives 110.
			Properties[PropertyKey.MaxHealth].BaseValue = levelOneValue(BattleHeroConfigDefault.ValueNames.hero_hp_max) + levelOneValue(BattleHeroConfigDefault.ValueNames.hero_hp_grow);
			// Health and mana start full and power starts empty.
			Properties[PropertyKey.Health].BaseValue = Properties[PropertyKey.MaxHealth].BaseValue;
			Properties[PropertyKey.MaxPower].BaseValue = levelOneValue(BattleHeroConfigDefault.ValueNames.hero_power_max) + levelOneValue(BattleHeroConfigDefault.ValueNames.hero_power_grow);
			Properties[PropertyKey.Power].BaseValue = Fix.Zero;
			Properties[PropertyKey.MaxMana].BaseValue = levelOneValue(BattleHeroConfigDefault.ValueNames.hero_mana_max);
			Properties[PropertyKey.Mana].BaseValue = Properties[PropertyKey.MaxMana].BaseValue;
			Properties[PropertyKey.MoveSpeed].BaseValue = levelOneValue(BattleHeroConfigDefault.ValueNames.hero_move_speed);
			Properties[PropertyKey.MaxMoveSpeed].BaseValue = levelOneValue(BattleHeroConfigDefault.ValueNames.hero_move_speed_max);
			Properties[PropertyKey.MinMoveSpeed].BaseValue = levelOneValue(BattleHeroConfigDefault.ValueNames.hero_move_speed_min);
			Properties[PropertyKey.MoveSpeedFactionScale].BaseValue = Fix.One;
			Properties[PropertyKey.ArmorAttackBonus].BaseValue = levelOneValue(BattleHeroConfigDefault.ValueNames.hero_attack_projectile_damage_grow);
			// Only Attack and Trick get abilities here, so Sneak and None cast nothing unless
			// Overrides names one.
			mAbilities[AbilityTiggerType.Attack] = mConfig.AttackAbility;
			mAbilities[AbilityTiggerType.Trick] = mConfig.TrickAbility;
		}

		private Fix levelOneValue(BattleHeroConfigDefault.ValueNames name)
		{
			// Every value is read at level 1; no other level is used in this class.
			return mConfig.GetNamedValueByLevel(name.ToString(), 1);
		}

		// The ability a trigger casts now: its override, else the hero's own.
		public AbilityCfg GetAbility(AbilityTiggerType trigger)
		{
			if (Overrides.TryGetValue(trigger, out var name))
			{
				// An override is looked up by name in the hero config on every call, and it wins
				// over the recorded ability.
				return mConfig.GetAbilityConfig(name);
			}
			return mAbilities.TryGetValue(trigger, out var ability) ? ability : null;
		}

		public Fix GetCooldown(string abilityName)
		{
			return mCooldowns.TryGetValue(abilityName, out var left) ? left : Fix.Zero;
		}

		public bool IsChannelling(AbilityTiggerType trigger)
		{
			return mChannelling.ContainsKey(trigger);
		}

		public void CastAbilityByTigger(AbilityTiggerType trigger, bool flag)
		{
			var ability = GetAbility(trigger);
			// A cast is ignored when there is no ability, the owner is dead, this trigger is
			// already channelling or the cooldown has not reached zero.
			if (ability == null || IsOwnerDead || mChannelling.ContainsKey(trigger) || GetCooldown(ability.Name) > Fix.Zero)
			{
				return;
			}
			var cost = ability.Cost.Get(1);
			var costProperty = Properties[ability.CostTargetPropery];
			// The check and the payment use BaseValue. With 30 mana and a cost of 40 the method
			// returns and leaves nothing changed: no cooldown, no channel.
			if (costProperty.BaseValue < cost)
			{
				return;
			}
			costProperty.BaseValue = costProperty.BaseValue - cost;
			mCooldowns[ability.Name] = ability.Cooldown.Get(1);
			var instance = new AbilityInstance(ability, Owner, 1);
			// While this entry exists, the same trigger cannot cast again, until a tick ends it or
			// StopAbilityByTigger is called.
			mChannelling[trigger] = instance;
			ability.EventHandlers.OnChannelStart?.Invoke(instance);
		}

		public void StopAbilityByTigger(AbilityTiggerType trigger)
		{
			if (mChannelling.TryGetValue(trigger, out var instance))
			{
				// The entry is removed before the handler runs, so IsChannelling already reports
				// false inside it; true marks an early stop.
				mChannelling.Remove(trigger);
				instance.Config.EventHandlers.OnAbilityFinish?.Invoke(instance, true);
			}
		}

		public void ApplyModifier(string name, Fix value)
		{
			// Only one modifier per config name is kept; the old one gets OnUnApply when its
			// config asks for it.
			ClearModifier(name);
			var modifier = new PropertyModifier(mConfig.GetModifierConfig(name), Owner, value);
			Properties.Modifiers.Add(modifier);
			modifier.Config.OnApply?.Invoke(modifier);
		}

		public void ClearModifier(string name)
		{
			// The matches are copied first, so removing them doesn't disturb the sequence being
			// enumerated.
			foreach (var modifier in Properties.Modifiers.Where(m => m.Config.Name == name).ToList())
			{
				Properties.Modifiers.Remove(modifier);
				if (modifier.Config.UnapplyWhenRemove)
				{
					modifier.Config.OnUnApply?.Invoke(modifier);
				}
			}
		}

		internal void Die()
		{
			IsOwnerDead = true;
			Events.RaiseUnitDead(Owner);
		}

		public void TickLogicFrame(SyncLogicContext context)
		{
			var delta = context.LogicFrameDuration;
			// Only modifiers with a positive Duration expire; the others stay until ClearModifier
			// is called.
			foreach (var modifier in Properties.Modifiers.Where(m => m.Config.Duration > Fix.Zero).ToList())
			{
				modifier.Remaining -= delta;
				if (modifier.Remaining <= Fix.Zero)
				{
					ClearModifier(modifier.Config.Name);
				}
			}
			foreach (var name in mCooldowns.Keys.ToList())
			{
				// The value is clamped at zero, so 0.05 left with a 0.1 frame gives 0. The entry
				// stays in the dictionary and still feeds the hash.
				mCooldowns[name] = Fix.Max(Fix.Zero, mCooldowns[name] - delta);
			}
			foreach (var pair in mChannelling.ToList())
			{
				pair.Value.RemainingSpellTime -= delta;
				if (pair.Value.RemainingSpellTime <= Fix.Zero)
				{
					mChannelling.Remove(pair.Key);
					// False marks a natural end, unlike the true sent by StopAbilityByTigger.
					pair.Value.Config.EventHandlers.OnAbilityFinish?.Invoke(pair.Value, false);
				}
			}
			// Actions are ticked after the channels of this frame have ended.
			Actions.Tick(context);
		}

		public int GetContentHashCode()
		{
			int hash = IsOwnerDead ? 1 : 0;
			// Ordinal key order keeps the hash independent of the order in which the dictionary
			// entries were inserted.
			foreach (var pair in mCooldowns.OrderBy(p => p.Key, System.StringComparer.Ordinal))
			{
				hash = unchecked(hash * 31 + pair.Value.GetHashCode());
			}
			foreach (var pair in mChannelling.OrderBy(p => p.Key))
			{
				hash = unchecked(hash * 31 + pair.Value.RemainingSpellTime.GetHashCode());
			}
			return hash;
		}
	}
}
