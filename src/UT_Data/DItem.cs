using System;

namespace UT_Data
{
	public class DItem
	{
		// The kinds of prize the game server sends.
		public enum ItemType
		{
			none,
			score,
			rainbow,
			role,
		}

		public static ItemType String2ItemType(string s)
		{
			return Enum.TryParse(s, out ItemType type) ? type : ItemType.none;
		}
	}
}
