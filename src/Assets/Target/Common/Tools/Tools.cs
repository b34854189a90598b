/*
 * Reads debug switches from environment variables once, when the class is first used, and adds up
 * elapsed time per profiler sample. Each switch is true only when its variable is exactly "1".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SC.Basic.Logging;

namespace Assets.Target.Common.Tools
{
	// Switches for debug output and tools (the DEBUG_NET, DEBUG_NET_DATA and USE_MOBA_EDITOR settings).
	public static class DebugToggles
	{
		public static bool NetLogEnabled { get; } = Environment.GetEnvironmentVariable("DEBUG_NET") == "1";
		public static bool NetDataLogEnabled { get; } = Environment.GetEnvironmentVariable("DEBUG_NET_DATA") == "1";
		public static bool UseMobaEditor { get; } = Environment.GetEnvironmentVariable("USE_MOBA_EDITOR") == "1";
	}

	// Times named samples by category.
	public class SmartProfiler
	{
		private readonly Dictionary<string, Stopwatch> mRunning = new Dictionary<string, Stopwatch>();

		public enum Category
		{
			Network,
		}

		public static SmartProfiler Instance { get; } = new SmartProfiler();

		public Dictionary<string, TimeSpan> Totals { get; } = new Dictionary<string, TimeSpan>();

		public void BeginSample(Category category, string name)
		{
			// Beginning a sample that is already running restarts its stopwatch.
			mRunning[category + "/" + name] = Stopwatch.StartNew();
		}

		public void EndSample(Category category, string name)
		{
			var key = category + "/" + name;
			// An end without a matching begin does nothing; matched pairs add up, e.g. 3 ms and 5
			// ms under Network/recv total 8 ms.
			if (mRunning.Remove(key, out var watch))
			{
				Totals.TryGetValue(key, out var total);
				Totals[key] = total + watch.Elapsed;
			}
		}
	}
}
