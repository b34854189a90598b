/*
 * Defines a hero's tuning numbers, a movement-speed buff and three abilities for the battle
 * ability system by overriding the definition hooks of BattleHeroConfigDefault. Named values are
 * registered first, and the abilities read them back by key, per level, when their handlers fire.
 * The basic attack and the trick's follow-up attack each launch a linear projectile that paints
 * the ground as it flies and hurts any unit it hits. Casting the trick applies the buff. The
 * buff's apply handler swaps the Attack trigger to the follow-up attack, and its unapply handler
 * restores it, so the follow-up runs through Attack only while the buff is on the unit.
 */
using System;
using Assets.Target.App.Game.Battle.Actors.Component;
using chameleon.sync.controllers.game.actors.role;
using SC.AbilitySystem.Abilities;
using SC.AbilitySystem.Actions;
using SC.AbilitySystem.Actions.InstantActions;
using SC.AbilitySystem.Actions.InstantActions.RenderActions;
using SC.AbilitySystem.Actions.NoneInstantActions;
using SC.AbilitySystem.Configs;
using SC.AbilitySystem.Properties;
using SC.AbilitySystem.Targets;
using SC.Basic.FixNum;

namespace Assets.Target.App.Game.Battle.Configs.Defines.Heros
{
    /// <summary>
    /// The enum members below, turned into strings with ToString, are the lookup keys for this
    /// hero's abilities, modifiers, effects and sounds, so renaming a member changes the key it
    /// registers or asks for.
    /// </summary>
    internal class BattleHeroConfig_Jack : BattleHeroConfigDefault
    {
        /// <summary>
        /// Passes "jack" to the base constructor and sets no other state here.
        /// </summary>
        public BattleHeroConfig_Jack()
            : base("jack")
        {
        }

        /// <summary>
        /// hero_jack_trick_attack is not returned by an ability slot hook. It is registered in
        /// onDefineAdditionalAbilities and named by the Attack override that jack_trick_buff
        /// applies.
        /// </summary>
        public enum AbilityNames
        {
            hero_jack_attack,
            hero_jack_trick_attack,
            hero_jack_trick,
        }

        /// <summary>
        /// The single modifier is defined in onDefinePropertyModifierConfigs and applied when the
        /// trick ability starts channeling.
        /// </summary>
        public enum ModifierNames
        {
            jack_trick_buff,
        }

        /// <summary>
        /// jack_attack is shown for the span of a basic attack cast, and jack_trick is shown while
        /// jack_trick_buff is applied.
        /// </summary>
        public enum EffectNames
        {
            jack_attack,
            jack_trick,
        }

        /// <summary>
        /// jack_attack is played and cleared by both the basic attack and the follow-up attack.
        /// </summary>
        public enum AudioNames
        {
            jack_move,
            jack_attack,
            jack_trick
        }

        /// <summary>
        /// Calls the base hook first, then registers this hero's values under ValueNames keys,
        /// which the ability handlers later read with GetNamedValues or GetNamedValueByLevel.
        /// </summary>
        protected override void onDefineNamedValues()
        {
            base.onDefineNamedValues();

            this.CreateNamedValue(ValueNames.hero_hp_max.ToString(), 100f);
            this.CreateNamedValue(ValueNames.hero_power_max.ToString(), 200f);
            this.CreateNamedValue(ValueNames.hero_attack_projectile_damage.ToString(), 40f);

            // Growth comes from role grow entry 1. LifeGrowMaxLevel sizes all three arrays, so
            // power and attack growth are sampled over the same number of levels as life.
            var upgrade = UT_Data.DRoleGrow.GetRoleGrow(1);
            int maxLevel = upgrade.LifeGrowMaxLevel;
            float hp_base = upgrade.GetLifeGrow(1);
            float power_base = upgrade.GetPowerGrow(1);
            float armor_base = upgrade.GetAttackGrow(1);
            // Each array holds offsets from level 1, not absolute values: index i-1 stores the
            // level-i value minus the level-1 value, so index 0 is always 0. For example, if
            // GetLifeGrow(1) is 500 and GetLifeGrow(3) is 560, life_grows[2] is 60. A maxLevel of
            // 0 leaves the arrays empty and skips the loop, and a negative one makes array
            // creation throw.
            float[] life_grows = new float[maxLevel];
            float[] power_grows = new float[maxLevel];
            float[] armor_grows = new float[maxLevel];
            for (int i = 1; i <= maxLevel; i++)
            {
                life_grows[i - 1] = upgrade.GetLifeGrow(i) - hp_base;
                power_grows[i - 1] = upgrade.GetPowerGrow(i) - power_base;
                armor_grows[i - 1] = upgrade.GetAttackGrow(i) - armor_base;
            }

            // The attack-grow offsets are stored under the projectile damage grow key, beside the
            // flat base damage of 40 registered above.
            this.CreateNamedValue(ValueNames.hero_hp_grow.ToString(), life_grows);
            this.CreateNamedValue(ValueNames.hero_power_grow.ToString(), power_grows);
            this.CreateNamedValue(ValueNames.hero_attack_projectile_damage_grow.ToString(), armor_grows);

            this.CreateNamedValue(ValueNames.hero_attack_cooldown.ToString(), 0.8f);
            this.CreateNamedValue(ValueNames.hero_attack_spell_time.ToString(), 1.0f);
            // The basic attack's mana cost depends on the sync client version: 0 from version 3 on
            // and 14 below it. The attack ability reads this key for its Cost.
            if (SC.Sync.SyncConfig.SYNC_CLIENT_VERSION >= 3)
            {
                this.CreateNamedValue(ValueNames.hero_attack_mana_cost.ToString(), 0f);
            }
            else
            {
                this.CreateNamedValue(ValueNames.hero_attack_mana_cost.ToString(), 14f);
            }

            // Basic attack projectile values, read per level by the attack handlers. Speed 30 and
            // range 8 go to the projectile constructor, radius 1.8 and interval 0.01 become its
            // Radius and ThinkIterval, paint level 7 is cast to int for PaintGroundAction, and the
            // 0.6 speed drop is the value of the slow applied while attacking.
            this.CreateNamedValue(ValueNames.hero_attack_projectile_speed.ToString(), 30f);
            this.CreateNamedValue(ValueNames.hero_attack_projectile_range.ToString(), 8f);
            this.CreateNamedValue(ValueNames.hero_attack_projectile_collier_radius.ToString(), 1.8f);
            this.CreateNamedValue(ValueNames.hero_attack_projectile_think_interval.ToString(), 0.01f);
            this.CreateNamedValue(ValueNames.hero_attack_projectile_paint_level.ToString(), 7f);
            this.CreateNamedValue(ValueNames.hero_attack_speed_drop.ToString(), 0.6f);
            this.CreateNamedValue(ValueNames.hero_power_regen_by_attack_hurt.ToString(), 1f);
            this.CreateNamedValue(ValueNames.hero_attack_power_regen_by_kill.ToString(), 40f);
            this.CreateNamedValue(ValueNames.hero_power_regen_by_trick_hurt.ToString(), 40f);
            // The tile factor scale is stored as the one-element array {2}. The basic attack
            // passes it to PaintGroundAction, while the follow-up attack passes zero instead.
            this.CreateNamedValue(ValueNames.hero_power_regen_tile_factor_scale.ToString()).Content.Set(new float[] { 2f });
            this.CreateNamedValue(ValueNames.hero_power_regen_by_attack_hurt.ToString()).Content.Set(new float[] { 1f });
            this.CreateNamedValue(ValueNames.hero_power_regen_by_trick_hurt.ToString()).Content.Set(new float[] { 0f });
            this.CreateNamedValue(ValueNames.hero_attack_power_regen_by_kill.ToString()).Content.Set(new float[] { 30f });

            // The trick's cost of 200 is charged against Power and equals the power max of 200 set
            // above. Its cooldown is 3 and its spell time is 2.5.
            this.CreateNamedValue(ValueNames.hero_trick_cooldown.ToString(), 3f);
            this.CreateNamedValue(ValueNames.hero_trick_spell_time.ToString(), 2.5f);
            this.CreateNamedValue(ValueNames.hero_trick_power_cost.ToString(), 200f);
            // Follow-up attack values: a shorter cooldown and spell time than the basic attack, no
            // mana cost, a faster and longer projectile (speed 60, range 10), paint level 5, the
            // same 0.6 slow, and a flat damage of 100.
            this.CreateNamedValue(ValueNames.hero_trick_attack_cooldown.ToString(), 0.4f);
            this.CreateNamedValue(ValueNames.hero_trick_attack_spelltime.ToString(), 0.5f);
            this.CreateNamedValue(ValueNames.hero_trick_attack_manacost.ToString(), 0f);
            this.CreateNamedValue(ValueNames.hero_trick_attack_projectile_speed.ToString(), 60f);
            this.CreateNamedValue(ValueNames.hero_trick_attack_projectile_range.ToString(), 10f);
            this.CreateNamedValue(ValueNames.hero_trick_attack_projectile_collier_radius.ToString(), 1.8f);
            this.CreateNamedValue(ValueNames.hero_trick_attack_projectile_think_interval.ToString(), 0.01f);
            this.CreateNamedValue(ValueNames.hero_trick_attack_projectile_paint_level.ToString(), 5f);
            this.CreateNamedValue(ValueNames.hero_trick_attack_speed_drop.ToString(), 0.6f);
            this.CreateNamedValue(ValueNames.hero_trick_attack_projectile_damage.ToString(), 100f);
        }

        /// <summary>
        /// Defines jack_trick_buff as a passive AddScale modifier on MoveSpeed, with MaxMoveSpeed
        /// and MinMoveSpeed as its protector keys and a duration of Fix.Ratio(5, 1), that is 5.
        /// </summary>
        protected override void onDefinePropertyModifierConfigs()
        {
            base.onDefinePropertyModifierConfigs();

            var trickBuff = this.CreatePropertyModifierConfigByName(ModifierNames.jack_trick_buff.ToString());
            trickBuff.Operation = Property.ModifiyOperation.AddScale;
            trickBuff.TargetKey = PropertyKey.MoveSpeed;
            trickBuff.MaxProtectorTargetKey = PropertyKey.MaxMoveSpeed;
            trickBuff.MinProtectorTargetKey = PropertyKey.MinMoveSpeed;
            trickBuff.Duration = Fix.Ratio(5, 1);
            trickBuff.Passive = true;
            trickBuff.UnapplyWhenRemove = true;

            // OnApply and OnUnApply mirror each other. Apply shows the jack_trick effect and
            // overrides the owner's Attack trigger with hero_jack_trick_attack. Unapply clears
            // that effect and the Attack override. Both act on modifier.Owner, the unit carrying
            // the buff.
            trickBuff.OnApply = modifier =>
            {
                var effect = new ApplyEffectAction(EffectNames.jack_trick.ToString());
                effect.Target.Type = RuntimeTargetType.Unit;
                effect.Target.Unit = modifier.Owner;
                modifier.Owner.AbilitySystem.Actions.RunAction(effect);

                var abilityOverride = new ApplyAbilityOverrideAction(AbilitySystemComponent.AbilityTiggerType.Attack, AbilityNames.hero_jack_trick_attack.ToString());
                abilityOverride.Target.Type = RuntimeTargetType.Unit;
                abilityOverride.Target.Unit = modifier.Owner;
                modifier.Owner.AbilitySystem.Actions.RunAction(abilityOverride);

            };
            trickBuff.OnUnApply = modifier =>
            {
                var effect = new ClearEffectAction(EffectNames.jack_trick.ToString());
                effect.Target.Type = RuntimeTargetType.Unit;
                effect.Target.Unit = modifier.Owner;
                modifier.Owner.AbilitySystem.Actions.RunAction(effect);

                var clearAbilityOverrideAction = new ClearAbilityOverrideAction(AbilitySystemComponent.AbilityTiggerType.Attack);
                clearAbilityOverrideAction.Target.Type = RuntimeTargetType.Unit;
                clearAbilityOverrideAction.Target.Unit = modifier.Owner;
                modifier.Owner.AbilitySystem.Actions.RunAction(clearAbilityOverrideAction);
            };
        }

        /// <summary>
        /// Builds the basic attack as a no-target ability paid from Mana. Its cooldown, spell time
        /// and cost are set from the whole named-value arrays rather than from a single level.
        /// </summary>
        protected override AbilityCfg onDefineAttackAbility()
        {
            var ability = this.CreateAbilityConfigByName(AbilityNames.hero_jack_attack.ToString());
            ability.Cooldown.Set(this.GetNamedValues(ValueNames.hero_attack_cooldown.ToString()));
            ability.SpellTime.Set(this.GetNamedValues(ValueNames.hero_attack_spell_time.ToString()));
            ability.Cost.Set(this.GetNamedValues(ValueNames.hero_attack_mana_cost.ToString()));
            ability.CostTargetPropery = PropertyKey.Mana;
            ability.Behavior = AbilityBehavior.NoTarget;

            // At channel start the projectile is launched from the caster's position with a
            // runtime target type of None. The slow modifier, Fire animation override, jack_attack
            // effect and jack_attack sound started here are all undone in OnAbilityFinish.
            ability.EventHandlers.OnChannelStart = action =>
            {
                var projectile = new LinearProjectileAction(action, "jack/prefab/projectile.assetbundle", this.GetNamedValueByLevel(ValueNames.hero_attack_projectile_speed.ToString(), action.Level), action.Caster.Position, this.GetNamedValueByLevel(ValueNames.hero_attack_projectile_range.ToString(), action.Level));
                projectile.Target.Type = RuntimeTargetType.None;
                projectile.ThinkIterval = this.GetNamedValueByLevel(ValueNames.hero_attack_projectile_think_interval.ToString(), action.Level);
                projectile.Radius = this.GetNamedValueByLevel(ValueNames.hero_attack_projectile_collier_radius.ToString(), action.Level);
                action.Caster.AbilitySystem.Actions.RunAction(projectile);

                var modifier = new ApplyPropertyModifierAction(BattleHeroConfigDefault.ModifierNames.movespeed_sub_scale_autohold.ToString(), this.GetNamedValueByLevel(ValueNames.hero_attack_speed_drop.ToString(), action.Level));
                modifier.Target.Type = RuntimeTargetType.Unit;
                modifier.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(modifier);

                var animOverrideAction = new ApplyAnimOverrideAction(RoleAnimState.Fire);
                animOverrideAction.Target.Type = RuntimeTargetType.Unit;
                animOverrideAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(animOverrideAction);

                var effectAction = new ApplyEffectAction(EffectNames.jack_attack.ToString());
                effectAction.Target.Type = RuntimeTargetType.Unit;
                effectAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(effectAction);

                var soundAction = new PlaySoundAction(AudioNames.jack_attack.ToString());
                soundAction.Target.Type = RuntimeTargetType.Unit;
                soundAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(soundAction);
            };
            // On each projectile think, the ground at the reported location is painted with the
            // int paint level (7) and the tile factor scale for the cast level.
            ability.EventHandlers.OnProjectileThink = (action, location) =>
            {
                var paint = new PaintGroundAction((int)this.GetNamedValueByLevel(ValueNames.hero_attack_projectile_paint_level.ToString(), action.Level), this.GetNamedValueByLevel(ValueNames.hero_power_regen_tile_factor_scale.ToString(), action.Level));
                paint.Target.Location = location;
                paint.Target.Type = RuntimeTargetType.Location;
                action.Caster.AbilitySystem.Actions.RunAction(paint);
            };
            // A hit with a null target does nothing. Damage is the base damage read at level 1
            // plus the caster's current ArmorAttackBonus, applied as ConstantSub: a base of 40
            // with a bonus of 10 gives 50. The hurt action runs on the target's own action system
            // and carries the power regen values for the hit and for a kill.
            ability.EventHandlers.OnProjectileHit = (action, target, location) =>
            {
                if (target != null)
                {
                    var damage = this.GetNamedValueByLevel(ValueNames.hero_attack_projectile_damage.ToString(), 1);
                    var damageBonus = action.Caster.AbilitySystem.Properties[PropertyKey.ArmorAttackBonus].Value;
                    var damageValue = damage + damageBonus;
                    var hurt = new ApplyAbilityHurtAction(action, Property.ModifiyOperation.ConstantSub, damageValue, this.GetNamedValueByLevel(ValueNames.hero_power_regen_by_attack_hurt.ToString(), action.Level), this.GetNamedValueByLevel(ValueNames.hero_attack_power_regen_by_kill.ToString(), action.Level));
                    hurt.Target.Unit = target;
                    hurt.Target.Type = RuntimeTargetType.Unit;
                    target.AbilitySystem.Actions.RunAction(hurt);
                }
            };

            // The interrupted flag is not checked, so every end of the cast removes the slow, Fire
            // override, effect and sound that OnChannelStart added.
            ability.EventHandlers.OnAbilityFinish = (action, interrupted) =>
            {
                var clearAction = new ClearPropertyModifierAction(BattleHeroConfigDefault.ModifierNames.movespeed_sub_scale_autohold.ToString());
                clearAction.Target.Type = RuntimeTargetType.Unit;
                clearAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(clearAction);

                var animOverrideAction = new ClearAnimOverrideAction(RoleAnimState.Fire);
                animOverrideAction.Target.Type = RuntimeTargetType.Unit;
                animOverrideAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(animOverrideAction);

                var effectAction = new ClearEffectAction(EffectNames.jack_attack.ToString());
                effectAction.Target.Type = RuntimeTargetType.Unit;
                effectAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(effectAction);

                var soundAction = new ClearSoundAction(AudioNames.jack_attack.ToString());
                soundAction.Target.Type = RuntimeTargetType.Unit;
                soundAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(soundAction);
            };

            return ability;
        }

        /// <summary>
        /// Builds the trick as a no-target ability paid from Power. Its lasting effect comes from
        /// jack_trick_buff rather than from its own handlers.
        /// </summary>
        protected override AbilityCfg onDefineTrickAbility()
        {
            var ability = this.CreateAbilityConfigByName(AbilityNames.hero_jack_trick.ToString());
            ability.Cooldown.Set(this.GetNamedValues(ValueNames.hero_trick_cooldown.ToString()));
            ability.SpellTime.Set(this.GetNamedValues(ValueNames.hero_trick_spell_time.ToString()));
            ability.Cost.Set(this.GetNamedValues(ValueNames.hero_trick_power_cost.ToString()));
            ability.CostTargetPropery = PropertyKey.Power;
            ability.Behavior = AbilityBehavior.NoTarget;
            ability.EventHandlers.OnChannelStart = action =>
            {
                var animOverrideAction = new ApplyAnimOverrideAction(RoleAnimState.Trick);
                animOverrideAction.Target.Type = RuntimeTargetType.Unit;
                animOverrideAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(animOverrideAction);

                // The buff is applied with a value of Fix.Zero. Its duration and the Attack
                // override come from the jack_trick_buff config, not from this action.
                var trickBuff = new ApplyPropertyModifierAction(ModifierNames.jack_trick_buff.ToString(), Fix.Zero);
                trickBuff.Target.Type = RuntimeTargetType.Unit;
                trickBuff.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(trickBuff);

                var soundAction = new PlaySoundAction(AudioNames.jack_trick.ToString());
                soundAction.Target.Type = RuntimeTargetType.Unit;
                soundAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(soundAction);
            };
            // Only the trick sound is cleared when the cast finishes. The buff is not cleared
            // here, so it stays on the caster after the trick's cast ends.
            ability.EventHandlers.OnAbilityFinish = (action, interrupted) =>
            {
                var soundAction = new ClearSoundAction(AudioNames.jack_trick.ToString());
                soundAction.Target.Type = RuntimeTargetType.Unit;
                soundAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(soundAction);
            };
            return ability;
        }

        /// <summary>
        /// Registers hero_jack_trick_attack after the base additional abilities. Nothing is
        /// returned to a slot; the Attack override applied by jack_trick_buff names this ability.
        /// </summary>
        protected override void onDefineAdditionalAbilities()
        {
            base.onDefineAdditionalAbilities();

            var ability = this.CreateAbilityConfigByName(AbilityNames.hero_jack_trick_attack.ToString());
            ability.Cooldown.Set(this.GetNamedValues(ValueNames.hero_trick_attack_cooldown.ToString()));
            ability.SpellTime.Set(this.GetNamedValues(ValueNames.hero_trick_attack_spelltime.ToString()));
            ability.Cost.Set(this.GetNamedValues(ValueNames.hero_trick_attack_manacost.ToString()));
            ability.CostTargetPropery = PropertyKey.Mana;
            ability.Behavior = AbilityBehavior.NoTarget;

            ability.EventHandlers.OnChannelStart = action =>
            {
                // The projectile starts one unit ahead of the caster along FaceForward, not at the
                // caster's position as in the basic attack.
                var target = action.Caster.Position + action.Caster.FaceForward * Fix.One;
                var projectile = new LinearProjectileAction(action, "jack/prefab/projectile.assetbundle", this.GetNamedValueByLevel(ValueNames.hero_trick_attack_projectile_speed.ToString(), action.Level), target, this.GetNamedValueByLevel(ValueNames.hero_trick_attack_projectile_range.ToString(), action.Level));
                projectile.Target.Type = RuntimeTargetType.None;
                projectile.ThinkIterval = this.GetNamedValueByLevel(ValueNames.hero_trick_attack_projectile_think_interval.ToString(), action.Level);
                projectile.Radius = this.GetNamedValueByLevel(ValueNames.hero_trick_attack_projectile_collier_radius.ToString(), action.Level);
                action.Caster.AbilitySystem.Actions.RunAction(projectile);

                var modifier = new ApplyPropertyModifierAction(BattleHeroConfigDefault.ModifierNames.movespeed_sub_scale_autohold.ToString(), this.GetNamedValueByLevel(ValueNames.hero_trick_attack_speed_drop.ToString(), action.Level));
                modifier.Target.Type = RuntimeTargetType.Unit;
                modifier.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(modifier);

                var animOverrideAction = new ApplyAnimOverrideAction(RoleAnimState.Fire);
                animOverrideAction.Target.Type = RuntimeTargetType.Unit;
                animOverrideAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(animOverrideAction);

                var soundAction = new PlaySoundAction(AudioNames.jack_attack.ToString());
                soundAction.Target.Type = RuntimeTargetType.Unit;
                soundAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(soundAction);
            };

            // Paints with paint level 5 and a tile factor scale of zero, unlike the basic attack,
            // which passes its scale value.
            ability.EventHandlers.OnProjectileThink = (action, location) =>
            {
                var paint = new PaintGroundAction((int)this.GetNamedValueByLevel(ValueNames.hero_trick_attack_projectile_paint_level.ToString(), action.Level), Fix.Zero);
                paint.Target.Location = location;
                paint.Target.Type = RuntimeTargetType.Location;
                action.Caster.AbilitySystem.Actions.RunAction(paint);
            };

            // A hit with a null target does nothing. Damage is the trick-attack value of 100 read
            // at the cast level, with no ArmorAttackBonus added. Hit regen comes from
            // hero_power_regen_by_trick_hurt, and kill regen reuses the basic attack's kill value.
            ability.EventHandlers.OnProjectileHit = (action, target, location) =>
            {
                if (target != null)
                {
                    var hurt = new ApplyAbilityHurtAction(action, Property.ModifiyOperation.ConstantSub, this.GetNamedValueByLevel(ValueNames.hero_trick_attack_projectile_damage.ToString(), action.Level), this.GetNamedValueByLevel(ValueNames.hero_power_regen_by_trick_hurt.ToString(), action.Level), this.GetNamedValueByLevel(ValueNames.hero_attack_power_regen_by_kill.ToString(), action.Level));
                    hurt.Target.Unit = target;
                    hurt.Target.Type = RuntimeTargetType.Unit;
                    target.AbilitySystem.Actions.RunAction(hurt);
                }
            };

            // Mirrors the follow-up's channel start by clearing the slow, the Fire override and
            // the jack_attack sound. No effect is cleared because the follow-up applies none.
            ability.EventHandlers.OnAbilityFinish = (action, interrupted) =>
            {
                var clearAction = new ClearPropertyModifierAction(BattleHeroConfigDefault.ModifierNames.movespeed_sub_scale_autohold.ToString());
                clearAction.Target.Type = RuntimeTargetType.Unit;
                clearAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(clearAction);

                var animOverrideAction = new ClearAnimOverrideAction(RoleAnimState.Fire);
                animOverrideAction.Target.Type = RuntimeTargetType.Unit;
                animOverrideAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(animOverrideAction);

                var soundAction = new ClearSoundAction(AudioNames.jack_attack.ToString());
                soundAction.Target.Type = RuntimeTargetType.Unit;
                soundAction.Target.Unit = action.Caster;
                action.Caster.AbilitySystem.Actions.RunAction(soundAction);
            };
        }
    }
}
