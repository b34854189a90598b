/*
 * Turns render requests into state on the target's ability system. Each effect or sound action
 * appends a RenderCommand of its kind and name, and the animation actions set or clear a single
 * override.
 */
using Assets.Target.App.Game.Battle.Actors.Component;
using Assets.Target.App.Game.Battle.Configs;

namespace SC.AbilitySystem.Actions.InstantActions.RenderActions
{
	// The render actions record on their unit what its display must play or stop.
	public abstract class RenderCommandAction : TargetUnitAction
	{
		/// <summary>
		/// Commands are appended, so repeated plays of one name each add a command.
		/// </summary>
		protected RenderCommandAction(RenderCommand.Kind kind, string name)
			: base(target => target.RenderCommands.Add(new RenderCommand(kind, name)))
		{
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

	public class ApplyAnimOverrideAction : TargetUnitAction
	{
		public ApplyAnimOverrideAction(RoleAnimState state)
			: base(target => target.AnimOverride = state)
		{
		}
	}

	public class ClearAnimOverrideAction : TargetUnitAction
	{
		/// <summary>
		/// Clears only when the override still holds this state; e.g. clearing Fire while Trick is
		/// set leaves Trick.
		/// </summary>
		public ClearAnimOverrideAction(RoleAnimState state)
			: base(target => target.AnimOverride = target.AnimOverride == state ? null : target.AnimOverride)
		{
		}
	}
}
