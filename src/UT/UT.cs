using System;

namespace UT_Modules
{
	// The tutorial's automatic match; nothing in this client loads it.
	public class TutorialModule : SC.App.Module
	{
	}
}

namespace UT_Windows
{
	// The unpack-box window named by UnpackBoxModule's attribute.
	public class UnpackBoxWindow
	{
	}
}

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
