/*
 * Publishes unit deaths to subscribers; raising it with none does nothing.
 */
using System;
using chameleon.sync.controllers.game.actors.role;

namespace SC.AbilitySystem.Events
{
	public class AbilityEvents
	{
		public event Action<LogicRole> OnUnitDead;

		internal void RaiseUnitDead(LogicRole unit)
		{
			OnUnitDead?.Invoke(unit);
		}
	}
}
