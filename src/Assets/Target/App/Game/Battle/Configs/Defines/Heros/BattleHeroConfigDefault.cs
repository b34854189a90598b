/*
 * Builds each hero's battle config once and finds it by hero name. The first GetConfig scans this
 * assembly for concrete subclasses, creates each one and runs define. Its hooks fill named values,
 * then modifier configs, then the attack, trick and extra abilities. The results are kept in a
 * static dictionary keyed by HeroName. Subclasses register entries through the protected Create
 * helpers, and the Get methods read them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SC.AbilitySystem.Configs;
using SC.AbilitySystem.Properties;
using SC.Basic.FixNum;

namespace Assets.Target.App.Game.Battle.Configs.Defines.Heros
{
	// A hero's battle config: its named values, modifier configs and abilities, defined once by its hooks.
	internal abstract class BattleHeroConfigDefault
	{
		/// <summary>
		/// Null until the first GetConfig builds it.
		/// </summary>
		private static Dictionary<string, BattleHeroConfigDefault> sConfigs;
		private readonly Dictionary<string, NamedValue> mNamedValues = new Dictionary<string, NamedValue>();
		private readonly Dictionary<string, PropertyModifierCfg> mModifierConfigs = new Dictionary<string, PropertyModifierCfg>();
		private readonly Dictionary<string, AbilityCfg> mAbilities = new Dictionary<string, AbilityCfg>();

		public enum ModifierNames
		{
			movespeed_sub_scale_autohold,
		}

		/// <summary>
		/// Each member's ToString is a NamedValue key; the base defines only the mana and move
		/// speed ones, so the rest read as empty or zero until a subclass creates them.
		/// </summary>
		public enum ValueNames
		{
			hero_hp_max,
			hero_power_max,
			hero_mana_max,
			hero_move_speed,
			hero_move_speed_max,
			hero_move_speed_min,
			hero_attack_projectile_damage,
			hero_hp_grow,
			hero_power_grow,
			hero_attack_projectile_damage_grow,
			hero_attack_cooldown,
			hero_attack_spell_time,
			hero_attack_mana_cost,
			hero_attack_projectile_speed,
			hero_attack_projectile_range,
			hero_attack_projectile_collier_radius,
			hero_attack_projectile_think_interval,
			hero_attack_projectile_paint_level,
			hero_attack_speed_drop,
			hero_power_regen_by_attack_hurt,
			hero_attack_power_regen_by_kill,
			hero_power_regen_by_trick_hurt,
			hero_power_regen_tile_factor_scale,
			hero_trick_cooldown,
			hero_trick_spell_time,
			hero_trick_power_cost,
			hero_trick_attack_cooldown,
			hero_trick_attack_spelltime,
			hero_trick_attack_manacost,
			hero_trick_attack_projectile_speed,
			hero_trick_attack_projectile_range,
			hero_trick_attack_projectile_collier_radius,
			hero_trick_attack_projectile_think_interval,
			hero_trick_attack_projectile_paint_level,
			hero_trick_attack_speed_drop,
			hero_trick_attack_projectile_damage,
		}

		protected BattleHeroConfigDefault(string heroName)
		{
			HeroName = heroName;
		}

		public string HeroName { get; private set; }
		public AbilityCfg AttackAbility { get; private set; }
		public AbilityCfg TrickAbility { get; private set; }

		// The config of every hero, found by its name.
		public static BattleHeroConfigDefault GetConfig(string heroName)
		{
			// ToDictionary throws when two subclasses share a HeroName, and Activator throws for
			// one without a public parameterless constructor; in either case sConfigs stays null,
			// so the next call scans again.
			if (sConfigs == null)
			{
				sConfigs = typeof(BattleHeroConfigDefault).Assembly.GetTypes()
					.Where(type => type.IsSubclassOf(typeof(BattleHeroConfigDefault)) && !type.IsAbstract)
					.Select(type => ((BattleHeroConfigDefault)Activator.CreateInstance(type)).define())
					.ToDictionary(config => config.HeroName);
			}
			// An unknown name gives null.
			return sConfigs.TryGetValue(heroName, out var config) ? config : null;
		}

		private BattleHeroConfigDefault define()
		{
			// Values and modifier configs exist before the ability hooks run, so those hooks can
			// read values by level.
			onDefineNamedValues();
			onDefinePropertyModifierConfigs();
			AttackAbility = onDefineAttackAbility();
			TrickAbility = onDefineTrickAbility();
			onDefineAdditionalAbilities();
			return this;
		}

		public AbilityCfg GetAbilityConfig(string name)
		{
			return mAbilities.TryGetValue(name, out var ability) ? ability : null;
		}

		public PropertyModifierCfg GetModifierConfig(string name)
		{
			// Unlike GetAbilityConfig, an unknown name throws KeyNotFoundException instead of
			// giving null.
			return mModifierConfigs[name];
		}

		protected virtual void onDefineNamedValues()
		{
			// A subclass may call the base and then create one of these names again to replace its
			// values, since CreateNamedValue reuses the entry.
			CreateNamedValue(ValueNames.hero_mana_max.ToString(), 100f);
			CreateNamedValue(ValueNames.hero_move_speed.ToString(), 5f);
			CreateNamedValue(ValueNames.hero_move_speed_max.ToString(), 10f);
			CreateNamedValue(ValueNames.hero_move_speed_min.ToString(), 1f);
		}

		protected virtual void onDefinePropertyModifierConfigs()
		{
			// Scales move speed down by the modifier's value and keeps it between the MinMoveSpeed
			// and MaxMoveSpeed properties; e.g. 0.5 on a speed of 5 gives 2.5.
			var autohold = CreatePropertyModifierConfigByName(ModifierNames.movespeed_sub_scale_autohold.ToString());
			autohold.Operation = Property.ModifiyOperation.SubScale;
			autohold.TargetKey = PropertyKey.MoveSpeed;
			autohold.MaxProtectorTargetKey = PropertyKey.MaxMoveSpeed;
			autohold.MinProtectorTargetKey = PropertyKey.MinMoveSpeed;
		}

		protected virtual void onDefineAdditionalAbilities()
		{
		}

		protected abstract AbilityCfg onDefineAttackAbility();

		protected abstract AbilityCfg onDefineTrickAbility();

		// The value held under the name, or a new one; given values replace its content.
		protected NamedValue CreateNamedValue(string name, params float[] values)
		{
			if (!mNamedValues.TryGetValue(name, out var namedValue))
			{
				mNamedValues[name] = namedValue = new NamedValue();
			}
			// With no values the entry is left as it is, so a call with only a name just makes
			// sure it exists; a new one reads as zero.
			if (values.Length > 0)
			{
				namedValue.Content.Set(values);
			}
			return namedValue;
		}

		protected internal float[] GetNamedValues(string name)
		{
			return mNamedValues.TryGetValue(name, out var namedValue) ? namedValue.Content.Values : new float[0];
		}

		protected internal Fix GetNamedValueByLevel(string name, int level)
		{
			return mNamedValues.TryGetValue(name, out var namedValue) ? namedValue.Content.Get(level) : Fix.Zero;
		}

		protected AbilityCfg CreateAbilityConfigByName(string name)
		{
			// A second call with the same name replaces the earlier entry.
			return mAbilities[name] = new AbilityCfg(name);
		}

		protected PropertyModifierCfg CreatePropertyModifierConfigByName(string name)
		{
			return mModifierConfigs[name] = new PropertyModifierCfg(name);
		}
	}
}
