using System.Collections.Generic;
using System.Linq;
using Assets.Target.App.Game.Battle.Actors.Component;
using SC.AbilitySystem.Targets;
using SC.Sync.Controllers;

namespace SC.AbilitySystem.Actions
{
	// Something an ability does to its target.
	public abstract class AbilityAction
	{
		public RuntimeTarget Target { get; } = new RuntimeTarget();

		// Runs the action for the unit whose runner runs it; false when it goes on over the next frames.
		internal abstract bool Run(AbilitySystemComponent runner);

		// Advances an action that goes on; false when it has ended.
		internal virtual bool Tick(AbilitySystemComponent runner, SyncLogicContext context)
		{
			return false;
		}
	}

	public class ActionRunner
	{
		private readonly AbilitySystemComponent mOwner;

		public ActionRunner(AbilitySystemComponent owner)
		{
			mOwner = owner;
		}

		// The actions that go on over several frames (the projectiles in flight).
		public List<AbilityAction> Running { get; } = new List<AbilityAction>();

		public void RunAction(AbilityAction action)
		{
			if (!action.Run(mOwner))
			{
				Running.Add(action);
			}
		}

		internal void Tick(SyncLogicContext context)
		{
			foreach (var action in Running.ToList())
			{
				if (!action.Tick(mOwner, context))
				{
					Running.Remove(action);
				}
			}
		}
	}
}

namespace SC.AbilitySystem.Actions.InstantActions
{
	using chameleon.sync.controllers.game.actors.role;
	using SC.AbilitySystem.Abilities;
	using SC.AbilitySystem.Properties;
	using SC.Basic.FixNum;
	using SC.Sync.Plugins.Navmap;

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
			if (target.IsOwnerDead)
			{
				return true;
			}
			var health = target.Properties[PropertyKey.Health];
			health.BaseValue = Fix.Max(Fix.Zero, Property.Apply(mOperation, health.BaseValue, mDamage));
			target.LastHitterAbility = mAbility;
			var caster = mAbility.Caster.AbilitySystem.Properties;
			caster.AddClamped(PropertyKey.Power, PropertyKey.MaxPower, mPowerRegenByHurt);
			if (health.BaseValue <= Fix.Zero)
			{
				target.Die();
				caster.AddClamped(PropertyKey.Power, PropertyKey.MaxPower, mPowerRegenByKill);
			}
			return true;
		}
	}

	public class ApplyAbilityOverrideAction : AbilityAction
	{
		private readonly AbilitySystemComponent.AbilityTiggerType mTrigger;
		private readonly string mAbilityName;

		public ApplyAbilityOverrideAction(AbilitySystemComponent.AbilityTiggerType trigger, string abilityName)
		{
			mTrigger = trigger;
			mAbilityName = abilityName;
		}

		internal override bool Run(AbilitySystemComponent runner)
		{
			Target.Unit.AbilitySystem.Overrides[mTrigger] = mAbilityName;
			return true;
		}
	}

	public class ClearAbilityOverrideAction : AbilityAction
	{
		private readonly AbilitySystemComponent.AbilityTiggerType mTrigger;

		public ClearAbilityOverrideAction(AbilitySystemComponent.AbilityTiggerType trigger)
		{
			mTrigger = trigger;
		}

		internal override bool Run(AbilitySystemComponent runner)
		{
			Target.Unit.AbilitySystem.Overrides.Remove(mTrigger);
			return true;
		}
	}

	public class ApplyPropertyModifierAction : AbilityAction
	{
		private readonly string mModifierName;
		private readonly Fix mValue;

		public ApplyPropertyModifierAction(string modifierName, Fix value)
		{
			mModifierName = modifierName;
			mValue = value;
		}

		internal override bool Run(AbilitySystemComponent runner)
		{
			Target.Unit.AbilitySystem.ApplyModifier(mModifierName, mValue);
			return true;
		}
	}

	public class ClearPropertyModifierAction : AbilityAction
	{
		private readonly string mModifierName;

		public ClearPropertyModifierAction(string modifierName)
		{
			mModifierName = modifierName;
		}

		internal override bool Run(AbilitySystemComponent runner)
		{
			Target.Unit.AbilitySystem.ClearModifier(mModifierName);
			return true;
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
			runner.Properties.AddClamped(PropertyKey.Power, PropertyKey.MaxPower, Fix.Ratio(painted, 1) * mTileFactorScale);
			return true;
		}
	}
}

namespace SC.AbilitySystem.Actions.InstantActions.RenderActions
{
	using Assets.Target.App.Game.Battle.Configs;

	// The render actions record on their unit what its display must play or stop.
	public abstract class RenderCommandAction : AbilityAction
	{
		private readonly RenderCommand.Kind mKind;
		private readonly string mName;

		protected RenderCommandAction(RenderCommand.Kind kind, string name)
		{
			mKind = kind;
			mName = name;
		}

		internal override bool Run(AbilitySystemComponent runner)
		{
			Target.Unit.AbilitySystem.RenderCommands.Add(new RenderCommand(mKind, mName));
			return true;
		}
	}

	public class ApplyEffectAction : RenderCommandAction
	{
		public ApplyEffectAction(string effectName) : base(RenderCommand.Kind.PlayEffect, effectName)
		{
		}
	}

	public class ClearEffectAction : RenderCommandAction
	{
		public ClearEffectAction(string effectName) : base(RenderCommand.Kind.StopEffect, effectName)
		{
		}
	}

	public class PlaySoundAction : RenderCommandAction
	{
		public PlaySoundAction(string audioName) : base(RenderCommand.Kind.PlaySound, audioName)
		{
		}
	}

	public class ClearSoundAction : RenderCommandAction
	{
		public ClearSoundAction(string audioName) : base(RenderCommand.Kind.StopSound, audioName)
		{
		}
	}

	public class ApplyAnimOverrideAction : AbilityAction
	{
		private readonly RoleAnimState mState;

		public ApplyAnimOverrideAction(RoleAnimState state)
		{
			mState = state;
		}

		internal override bool Run(AbilitySystemComponent runner)
		{
			Target.Unit.AbilitySystem.AnimOverride = mState;
			return true;
		}
	}

	public class ClearAnimOverrideAction : AbilityAction
	{
		private readonly RoleAnimState mState;

		public ClearAnimOverrideAction(RoleAnimState state)
		{
			mState = state;
		}

		internal override bool Run(AbilitySystemComponent runner)
		{
			if (Target.Unit.AbilitySystem.AnimOverride == mState)
			{
				Target.Unit.AbilitySystem.AnimOverride = null;
			}
			return true;
		}
	}
}

namespace SC.AbilitySystem.Actions.NoneInstantActions
{
	using chameleon.sync.controllers.game.actors.role;
	using SC.AbilitySystem.Abilities;
	using SC.Basic.FixNum;

	// A projectile flying from its start along the caster's facing, up to its range.
	public class LinearProjectileAction : AbilityAction
	{
		private readonly AbilityInstance mAbility;
		private readonly Fix mSpeed;
		private readonly Fix mRange;
		private FixVec2 mDirection;
		private Fix mTravelled;
		private Fix mThinkTime;

		public LinearProjectileAction(AbilityInstance ability, string bundlePath, Fix speed, FixVec2 target, Fix range)
		{
			mAbility = ability;
			BundlePath = bundlePath;
			mSpeed = speed;
			Position = target;
			mRange = range;
		}

		public string BundlePath { get; private set; }
		public FixVec2 Position { get; private set; }
		public FixVec2 Direction { get { return mDirection; } }
		public LogicRole Caster { get { return mAbility.Caster; } }
		public Fix ThinkIterval { get; set; }
		public Fix Radius { get; set; }

		internal override bool Run(AbilitySystemComponent runner)
		{
			var facing = mAbility.Caster.FaceForward;
			var length = facing.Magnitude;
			mDirection = length > Fix.Zero ? new FixVec2(facing.X / length, facing.Y / length) : new FixVec2(Fix.One, Fix.Zero);
			return false;
		}

		// Moves one think interval at a time: each step thinks, then looks for a living enemy within Radius.
		internal override bool Tick(AbilitySystemComponent runner, SyncLogicContext context)
		{
			var handlers = mAbility.Config.EventHandlers;
			mThinkTime += context.LogicFrameDuration;
			while (mThinkTime >= ThinkIterval && mTravelled < mRange)
			{
				mThinkTime -= ThinkIterval;
				var step = Fix.Min(mSpeed * ThinkIterval, mRange - mTravelled);
				mTravelled += step;
				Position = Position + mDirection * step;
				handlers.OnProjectileThink?.Invoke(mAbility, Position);
				var hit = context.Objects.OfType<LogicRole>().FirstOrDefault(role =>
					role.Session.Faction != mAbility.Caster.Session.Faction
					&& !role.AbilitySystem.IsOwnerDead
					&& (role.Position - Position).Magnitude <= Radius);
				if (hit != null)
				{
					handlers.OnProjectileHit?.Invoke(mAbility, hit, Position);
					return false;
				}
			}
			return mTravelled < mRange;
		}
	}
}
