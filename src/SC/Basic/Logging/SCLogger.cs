/*
 * Writes every message to standard error as "[LEVEL] text" at one of three levels. CriticalEvent
 * is a layer over Log: it puts its event type in brackets ahead of the text and adds "begin" or
 * "end" for a step that spans time.
 */
using System;

namespace SC.Basic.Logging
{
	public static class SCLogger
	{
		public static void Log(string format, params object[] args)
		{
			write("LOG", format, args);
		}

		public static void LogWarning(string format, params object[] args)
		{
			write("WARNING", format, args);
		}

		public static void LogError(string format, params object[] args)
		{
			write("ERROR", format, args);
		}

		public static void LogError(Exception e)
		{
			write("ERROR", "{0}", new object[] { e });
		}

		private static void write(string level, string format, object[] args)
		{
			// With no arguments the format is written as it is, so braces in a plain message are
			// not parsed. For example, Log("a {b}") prints "[LOG] a {b}" and does not throw.
			Console.Error.WriteLine("[{0}] {1}", level, args.Length == 0 ? format : string.Format(format, args));
		}
	}

	public enum CriticalEventType
	{
		Error,
		Network,
		SFSClient,
	}

	// The trail of the important steps (connects, requests), written to the log.
	public static class CriticalEvent
	{
		public static void Trace(CriticalEventType type, string message)
		{
			SCLogger.Log("[{0}] {1}", type, message);
		}

		public static void Begin(CriticalEventType type, string message)
		{
			SCLogger.Log("[{0}] begin {1}", type, message);
		}

		public static void End(CriticalEventType type, string message)
		{
			SCLogger.Log("[{0}] end {1}", type, message);
		}
	}
}
