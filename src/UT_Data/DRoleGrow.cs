/*
 * Parses the table once, on first use, and keeps it for the process. Each GetRoleGrow call filters
 * the table to one role's rows and indexes them by level, so each getter reads one column of that
 * level's row.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UT_Data
{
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
			// Role and level are the first two floats cast to int. Two rows with the same role and
			// level make ToDictionary throw.
			return new DRoleGrow(sTable.Where(row => (int)row[0] == roleId).ToDictionary(row => (int)row[1]));
		}

		/// <summary>
		/// This is the highest level listed, or 0 for a role with no rows. For example, levels 1 to
		/// 10 give 10.
		/// </summary>
		public int LifeGrowMaxLevel { get { return mLevels.Count == 0 ? 0 : mLevels.Keys.Max(); } }

		public float GetLifeGrow(int level)
		{
			// A level with no row throws KeyNotFoundException.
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
}
