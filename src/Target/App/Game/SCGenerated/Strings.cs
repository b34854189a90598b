/*
 * Loads the texts once, on the first property read. Any id the file lacks returns the id itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Target.App.Game.SCGenerated
{
	// The game's texts, read from StreamingAssets/strings.txt ("ID=text" lines).
	public static class Strings
	{
		private static Dictionary<string, string> sTexts;

		public static string ID_34 { get { return get("ID_34"); } }
		public static string ID_38 { get { return get("ID_38"); } }

		private static string get(string id)
		{
			if (sTexts == null)
			{
				// Splitting at the first '=' only keeps any later '=' in the text. Lines without
				// '=' are dropped, and a repeated id makes ToDictionary throw.
				sTexts = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "strings.txt"))
					.Select(line => line.Split('=', 2))
					.Where(parts => parts.Length == 2)
					.ToDictionary(parts => parts[0].Trim(), parts => parts[1].Trim());
			}
			return sTexts.TryGetValue(id, out var text) ? text : id;
		}
	}
}
