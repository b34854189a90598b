/*
 * Defines actions that change their target at once, so Run returns true in every case. The hurt
 * action lowers the target's base health and gives the caster power per hit and per kill. The
 * override and modifier actions each wrap one change to the target's ability system. Painting
 * colours the map at the target location for the runner's faction and converts the result into
 * power.
 */
using Assets.Target.App.Game.Battle.Actors.Component;
using SC.AbilitySystem.Abilities;
using SC.AbilitySystem.Properties;
using SC.Basic.FixNum;
using SC.Sync.Plugins.Navmap;

namespace SC.AbilitySystem.Actions.InstantActions
{
	public class ApplyAbilityHurtAction : AbilityAction
	{
		private readonly AbilityInstance mAbility;
		private readonly Property.ModifiyOperation mOperation;
		private readonly Fix mDamage;
		private readonly Fix mPowerRegenByHurt;
		private readonly Fix mPowerRegenByKill;

		public ApplyAbilityHurtAction(AbilityInstance ability, Property.ModifiyOperation operation, Fix damage, Fix powerRegenByHurt, Fix powerRegenByKill)
		{
			mAbility = ability;
			mOperation = operation;
			mDamage = damage;
			mPowerRegenByHurt = powerRegenByHurt;
			mPowerRegenByKill = powerRegenByKill;
		}

		internal override bool Run(AbilitySystemComponent runner)
		{
			var target = Target.Unit.AbilitySystem;
			// A dead target takes no damage and gives no power, yet the action still counts as
			// done.
			if (target.IsOwnerDead)
			{
				return true;
			}
			var health = target.Properties[PropertyKey.Health];
			// Changes the base value and never lets it go below zero; e.g. ConstantSub 30 on 20
			// gives 0, and SubScale 0.25 on 80 gives 60.
			health.BaseValue = Fix.Max(Fix.Zero, Property.Apply(mOperation, health.BaseValue, mDamage));
			target.LastHitterAbility = mAbility;
			var caster = mAbility.Caster.AbilitySystem.Properties;
			// Given on each hit to a living target, including a hit that kills.
			caster.AddClamped(PropertyKey.Power, PropertyKey.MaxPower, mPowerRegenByHurt);
			if (health.BaseValue <= Fix.Zero)
			{
				target.Die();
				caster.AddClamped(PropertyKey.Power, PropertyKey.MaxPower, mPowerRegenByKill);
			}
			return true;
		}
	}

	public class ApplyAbilityOverrideAction : TargetUnitAction
	{
		/// <summary>
		/// Replaces any ability name already set for the trigger.
		/// </summary>
		public ApplyAbilityOverrideAction(AbilitySystemComponent.AbilityTiggerType trigger, string abilityName)
			: base(target => target.Overrides[trigger] = abilityName)
		{
		}
	}

	public class ClearAbilityOverrideAction : TargetUnitAction
	{
		public ClearAbilityOverrideAction(AbilitySystemComponent.AbilityTiggerType trigger)
			: base(target => target.Overrides.Remove(trigger))
		{
		}
	}

	public class ApplyPropertyModifierAction : TargetUnitAction
	{
		public ApplyPropertyModifierAction(string modifierName, Fix value)
			: base(target => target.ApplyModifier(modifierName, value))
		{
		}
	}

	public class ClearPropertyModifierAction : TargetUnitAction
	{
		public ClearPropertyModifierAction(string modifierName)
			: base(target => target.ClearModifier(modifierName))
		{
		}
	}

	public class PaintGroundAction : AbilityAction
	{
		private readonly int mPaintLevel;
		private readonly Fix mTileFactorScale;

		public PaintGroundAction(int paintLevel, Fix tileFactorScale)
		{
			mPaintLevel = paintLevel;
			mTileFactorScale = tileFactorScale;
		}

		internal override bool Run(AbilitySystemComponent runner)
		{
			int painted = Map.Instance.Paint(Target.Location, mPaintLevel, runner.Owner.Session.Faction);
			// e.g. a result of 4 with a scale of 0.5 adds 2 power, capped at MaxPower.
			runner.Properties.AddClamped(PropertyKey.Power, PropertyKey.MaxPower, Fix.Ratio(painted, 1) * mTileFactorScale);
			return true;
		}
	}
}
