using System.Collections.Generic;
using SC.Basic.Logging;

namespace SC.Basic.Trackers
{
	// An analytics event built from segments; Send writes it to the log (no analytics service here).
	public class GMTracker
	{
		public const string SEGMENT_BATTLE_PVP_INPUT_CLICK = "battle_pvp_input_click";

		private readonly List<string> mSegments = new List<string>();

		public enum CategoryType
		{
			Battle,
		}

		public static GMTracker Create(CategoryType category)
		{
			var tracker = new GMTracker();
			tracker.mSegments.Add(category.ToString());
			return tracker;
		}

		public GMTracker AppendSegment(string segment)
		{
			mSegments.Add(segment);
			return this;
		}

		public void Send()
		{
			SCLogger.Log("track:{0}", string.Join(".", mSegments));
		}
	}
}
