using System;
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

	// An action that changes its target unit's ability system at once.
	public abstract class TargetUnitAction : AbilityAction
	{
		private readonly Action<AbilitySystemComponent> mChange;

		protected TargetUnitAction(Action<AbilitySystemComponent> change)
		{
			mChange = change;
		}

		internal override bool Run(AbilitySystemComponent runner)
		{
			mChange(Target.Unit.AbilitySystem);
			return true;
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
