/*
 * Records which states a unit holds and answers whether one is held.
 */
using System.Collections.Generic;

namespace SC.AbilitySystem.States
{
	public enum StateType
	{
		ChannelLock,
	}

	public class StateCollection
	{
		private readonly HashSet<StateType> mStates = new HashSet<StateType>();

		public bool HasState(StateType state)
		{
			return mStates.Contains(state);
		}
	}
}
