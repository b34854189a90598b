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
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;

	// A role's growth by level, from the role grow table (StreamingAssets/data/role_grow.txt:
	// "roleid level life power attack" a line).
	public class DRoleGrow
	{
		private static List<float[]> sTable;
		private readonly Dictionary<int, float[]> mLevels;

		private DRoleGrow(Dictionary<int, float[]> levels)
		{
			mLevels = levels;
		}

		public static DRoleGrow GetRoleGrow(int roleId)
		{
			if (sTable == null)
			{
				sTable = File.ReadAllLines(Path.Combine(UnityEngine.Application.streamingAssetsPath, "data", "role_grow.txt"))
					.Where(line => line.Length > 0 && !line.StartsWith("#"))
					.Select(line => line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray())
					.ToList();
			}
			return new DRoleGrow(sTable.Where(row => (int)row[0] == roleId).ToDictionary(row => (int)row[1]));
		}

		public int LifeGrowMaxLevel { get { return mLevels.Count == 0 ? 0 : mLevels.Keys.Max(); } }

		public float GetLifeGrow(int level)
		{
			return mLevels[level][2];
		}

		public float GetPowerGrow(int level)
		{
			return mLevels[level][3];
		}

		public float GetAttackGrow(int level)
		{
			return mLevels[level][4];
		}
	}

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

namespace UT_Core
{
	using UnityEngine;

	// A span of game time.
	public class FiniteTime
	{
		private float mStart;
		private float mDuration;

		public bool isRunning { get; private set; }
		public bool isEnd { get { return isRunning && Time.time - mStart >= mDuration; } }

		public void Start(float duration)
		{
			mStart = Time.time;
			mDuration = duration;
			isRunning = true;
		}

		public void Stop()
		{
			isRunning = false;
		}
	}
}
