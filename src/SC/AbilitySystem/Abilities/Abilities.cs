/*
 * Holds one cast's config, caster, level and remaining spell time.
 */
using chameleon.sync.controllers.game.actors.role;
using SC.AbilitySystem.Configs;
using SC.Basic.FixNum;

namespace SC.AbilitySystem.Abilities
{
	public enum AbilityBehavior
	{
		NoTarget,
	}

	// One cast of an ability by its caster.
	public class AbilityInstance
	{
		public AbilityInstance(AbilityCfg config, LogicRole caster, int level)
		{
			Config = config;
			Caster = caster;
			Level = level;
			// Starts at the config's value for this level; e.g. with values [0.5, 0.4], level 3
			// takes the last one, 0.4.
			RemainingSpellTime = config.SpellTime.Get(level);
		}

		public AbilityCfg Config { get; private set; }
		public LogicRole Caster { get; private set; }
		public int Level { get; private set; }
		public Fix RemainingSpellTime { get; set; }
	}
}
