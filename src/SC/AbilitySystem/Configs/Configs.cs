/*
 * Holds the data that configures abilities and property modifiers. LevelValues stores floats and
 * converts the chosen one to Fix on each lookup. AbilityCfg groups cooldown, spell time and cost
 * tables with callbacks. PropertyModifierCfg names the property a modifier changes, the operation
 * and the bounding properties. PropertyModifier joins one config with a unit, a value and the time
 * left, started from the config's Duration.
 */
using System;
using System.Linq;
using chameleon.sync.controllers.game.actors.role;
using SC.AbilitySystem.Abilities;
using SC.AbilitySystem.Properties;
using SC.Basic.FixNum;

namespace SC.AbilitySystem.Configs
{
	// A value per level; the last one serves the levels above it.
	public class LevelValues
	{
		public float[] Values { get; private set; } = new float[0];

		public void Set(float[] values)
		{
			// Copies the array, so later changes to the caller's array don't reach the stored
			// values.
			Values = values.ToArray();
		}

		public Fix Get(int level)
		{
			// Levels below 1 read the first value; e.g. with [10, 20, 30], level 0 gives 10, level
			// 2 gives 20, level 5 gives 30, and an empty table gives zero.
			return Values.Length == 0 ? Fix.Zero : Fix.FromFloat(Values[Math.Min(Math.Max(level, 1), Values.Length) - 1]);
		}
	}

	public class NamedValue
	{
		public LevelValues Content { get; } = new LevelValues();
	}

	/// <summary>
	/// All four callbacks are null until a config sets them.
	/// </summary>
	public class AbilityEventHandlers
	{
		public Action<AbilityInstance> OnChannelStart { get; set; }
		public Action<AbilityInstance, FixVec2> OnProjectileThink { get; set; }
		public Action<AbilityInstance, LogicRole, FixVec2> OnProjectileHit { get; set; }
		public Action<AbilityInstance, bool> OnAbilityFinish { get; set; }
	}

	public class AbilityCfg
	{
		public AbilityCfg(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public LevelValues Cooldown { get; } = new LevelValues();
		public LevelValues SpellTime { get; } = new LevelValues();
		public LevelValues Cost { get; } = new LevelValues();
		public PropertyKey CostTargetPropery { get; set; }
		public AbilityBehavior Behavior { get; set; }
		public AbilityEventHandlers EventHandlers { get; } = new AbilityEventHandlers();
	}

	public class PropertyModifierCfg
	{
		public PropertyModifierCfg(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public Property.ModifiyOperation Operation { get; set; }
		public PropertyKey TargetKey { get; set; }
		public PropertyKey MaxProtectorTargetKey { get; set; }
		public PropertyKey MinProtectorTargetKey { get; set; }
		// How long the modifier stays; zero: until it is cleared.
		public Fix Duration { get; set; }
		public bool Passive { get; set; }
		public bool UnapplyWhenRemove { get; set; }
		public Action<PropertyModifier> OnApply { get; set; }
		public Action<PropertyModifier> OnUnApply { get; set; }
	}

	// A modifier config in force on a unit, with its value and the time it has left.
	public class PropertyModifier
	{
		public PropertyModifier(PropertyModifierCfg config, LogicRole owner, Fix value)
		{
			Config = config;
			Owner = owner;
			Value = value;
			Remaining = config.Duration;
		}

		public PropertyModifierCfg Config { get; private set; }
		public LogicRole Owner { get; private set; }
		public Fix Value { get; private set; }
		public Fix Remaining { get; set; }
	}
}
