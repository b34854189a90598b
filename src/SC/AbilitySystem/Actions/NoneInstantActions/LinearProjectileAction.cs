/*
 * Run fixes the flight direction once and returns false, so ActionRunner keeps the projectile and
 * ticks it every logic frame. Tick stores up frame time and moves in fixed steps of ThinkIterval
 * until something is hit or the range is used up.
 */
using System.Linq;
using Assets.Target.App.Game.Battle.Actors.Component;
using chameleon.sync.controllers.game.actors.role;
using SC.AbilitySystem.Abilities;
using SC.Basic.FixNum;
using SC.Sync.Controllers;

namespace SC.AbilitySystem.Actions.NoneInstantActions
{
	// A projectile flying from its start along the caster's facing, up to its range.
	public class LinearProjectileAction : AbilityAction
	{
		private readonly AbilityInstance mAbility;
		private readonly Fix mSpeed;
		private readonly Fix mRange;
		private FixVec2 mDirection;
		private Fix mTravelled;
		private Fix mThinkTime;

		public LinearProjectileAction(AbilityInstance ability, string bundlePath, Fix speed, FixVec2 start, Fix range)
		{
			mAbility = ability;
			BundlePath = bundlePath;
			mSpeed = speed;
			Position = start;
			mRange = range;
		}

		public string BundlePath { get; private set; }
		public FixVec2 Position { get; private set; }
		public FixVec2 Direction { get { return mDirection; } }
		public Fix ThinkIterval { get; set; }
		public Fix Radius { get; set; }

		internal override bool Run(AbilitySystemComponent runner)
		{
			var facing = mAbility.Caster.FaceForward;
			var length = facing.Magnitude;
			// Facing (3, 4) has length 5 and gives the direction (0.6, 0.8); a zero facing flies
			// along +X.
			mDirection = length > Fix.Zero ? new FixVec2(facing.X / length, facing.Y / length) : new FixVec2(Fix.One, Fix.Zero);
			return false;
		}

		// Moves one think interval at a time: each step thinks, then looks for a living enemy within Radius.
		internal override bool Tick(AbilitySystemComponent runner, SyncLogicContext context)
		{
			var handlers = mAbility.Config.EventHandlers;
			mThinkTime += context.LogicFrameDuration;
			// With 0.1 frames and a 0.05 interval, each frame takes two steps; with a speed of 10,
			// each step covers 0.5.
			while (mThinkTime >= ThinkIterval && mTravelled < mRange)
			{
				mThinkTime -= ThinkIterval;
				// The last step is clipped to the range: with a range of 3 and 2.8 travelled, the
				// step is 0.2 instead of 0.5.
				var step = Fix.Min(mSpeed * ThinkIterval, mRange - mTravelled);
				mTravelled += step;
				Position = Position + mDirection * step;
				handlers.OnProjectileThink?.Invoke(mAbility, Position);
				// The first living role of another faction within Radius, in the order of
				// context.Objects, is the one hit.
				var hit = context.Objects.OfType<LogicRole>().FirstOrDefault(role =>
					role.Session.Faction != mAbility.Caster.Session.Faction
					&& !role.AbilitySystem.IsOwnerDead
					&& (role.Position - Position).Magnitude <= Radius);
				if (hit != null)
				{
					handlers.OnProjectileHit?.Invoke(mAbility, hit, Position);
					// A hit ends the action at once, and any time still stored up is discarded.
					return false;
				}
			}
			// Reaching the full range ends the flight without OnProjectileHit.
			return mTravelled < mRange;
		}
	}
}
