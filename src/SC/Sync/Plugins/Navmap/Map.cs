using System.IO;
using System.Linq;
using SC.Basic.FixNum;
using UnityEngine;

namespace SC.Sync.Plugins.Navmap
{
	// The battle map: a grid of one-unit tiles read from a map file ('#' wall, '.' floor, 'B'/'R' the blue
	// and red spawns; the first line is row y = 0). Floor tiles carry the faction that painted them.
	public class Map
	{
		public const string DEFAULT_MAP = "maps/battle_map.txt";

		private static Map sInstance;
		private readonly string[] mRows;
		private readonly byte[,] mPaint;

		private Map(string[] rows)
		{
			mRows = rows;
			mPaint = new byte[Width, Height];
		}

		public static Map Instance
		{
			get { return sInstance ?? (sInstance = Load(DEFAULT_MAP)); }
			set { sInstance = value; }
		}

		public static Map Load(string mapFile)
		{
			var rows = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, mapFile)).Where(row => row.Length > 0).ToArray();
			return new Map(rows);
		}

		public int Width { get { return mRows[0].Length; } }
		public int Height { get { return mRows.Length; } }

		public bool IsBlocked(FixVec2 position)
		{
			int x = tile(position.X), y = tile(position.Y);
			return x < 0 || y < 0 || x >= Width || y >= Height || mRows[y][x] == '#';
		}

		// The spawn of a faction (1 blue, 2 red) at its tile's centre, facing the other side of the map.
		public FixVec2 GetSpawnPosition(byte faction)
		{
			char mark = faction == 1 ? 'B' : 'R';
			int y = System.Array.FindIndex(mRows, row => row.IndexOf(mark) >= 0);
			int x = mRows[y].IndexOf(mark);
			return new FixVec2(Fix.Ratio(2 * x + 1, 2), Fix.Ratio(2 * y + 1, 2));
		}

		public FixVec2 GetSpawnForward(byte faction)
		{
			return new FixVec2(faction == 1 ? Fix.One : -Fix.One, Fix.Zero);
		}

		public byte GetPaint(int x, int y)
		{
			return mPaint[x, y];
		}

		// Paints the floor tiles within `level` tiles of the location; returns how many changed colour.
		public int Paint(FixVec2 location, int level, byte faction)
		{
			int cx = tile(location.X), cy = tile(location.Y), painted = 0;
			for (int x = cx - level; x <= cx + level; x++)
			{
				for (int y = cy - level; y <= cy + level; y++)
				{
					bool inside = (x - cx) * (x - cx) + (y - cy) * (y - cy) <= level * level;
					if (inside && x >= 0 && y >= 0 && x < Width && y < Height && mRows[y][x] != '#' && mPaint[x, y] != faction)
					{
						mPaint[x, y] = faction;
						painted++;
					}
				}
			}
			return painted;
		}

		private static int tile(Fix value)
		{
			return (int)(value.Raw >> Fix.FRACTION_BITS);
		}
	}
}
