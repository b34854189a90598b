/*
 * Holds a player's fixed session data and one player's input for one turn. The session flags form
 * a bit set that HasFlag tests.
 */
using System;

namespace SC.Sync.Data
{
	// A player in the battle.
	public class PlayerSession
	{
		[Flags]
		public enum Flag
		{
			None = 0,
			Self = 1,
		}

		private readonly Flag mFlags;

		public PlayerSession(long id, string displayName, byte faction, Flag flags)
		{
			ID = id;
			DisplayName = displayName;
			Faction = faction;
			mFlags = flags;
		}

		public long ID { get; private set; }
		public string DisplayName { get; private set; }
		public byte Faction { get; private set; }

		public bool HasFlag(Flag flag)
		{
			// Every bit of the requested flag must be set. HasFlag(Flag.None) is always true,
			// because anything & 0 equals 0.
			return (mFlags & flag) == flag;
		}
	}

	// One player's input in a turn.
	public class InputData
	{
		public InputData(long id, object payload)
		{
			ID = id;
			Payload = payload;
		}

		public long ID { get; private set; }
		public object Payload { get; private set; }
	}
}
