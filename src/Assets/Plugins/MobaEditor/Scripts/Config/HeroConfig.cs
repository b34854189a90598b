/*
 * Reads hero render data from JSON files into HeroConfig objects and caches them per hero name.
 * HeroConfigManager.Instance is the shared entry point. GetConfigByName builds a path under the
 * streaming assets folder, deserializes the whole file, and keeps the result so later calls return
 * the same object. That object's dictionaries map names to model, audio and effect entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Assets.Plugins.MobaEditor.Scripts.Config
{
	public enum EffectBindType
	{
		Once,
		Always,
	}

	public enum EffectPlayMode
	{
		ReplaceByNewName,
		CheckNameBeforePlay,
	}

	public class ModelConfig
	{
		public string BoneAssetBundleName { get; set; }
		public string SkinAssetBundleName { get; set; }
		public string WeaponAssetBundleName { get; set; }
	}

	public class AudioConfig
	{
		public string Name { get; set; }
		public string Clip { get; set; }
	}

	public class EffectConfig
	{
		public string Name { get; set; }
		public string AssetBundleName { get; set; }
		public string BindTarget { get; set; }
		public bool InvertColor { get; set; }
		public float Duration { get; set; }
		public EffectBindType BindType { get; set; }
		public EffectPlayMode PlayMode { get; set; }
		public Vector3 PositionOffset { get; set; }
		public Vector3 RotateOffset { get; set; }
	}

	// A hero's render data: its models, effects and sounds by name.
	public class HeroConfig
	{
		public Dictionary<string, ModelConfig> ModelDict { get; set; } = new Dictionary<string, ModelConfig>();
		public Dictionary<string, AudioConfig> AudioDict { get; set; } = new Dictionary<string, AudioConfig>();
		public Dictionary<string, EffectConfig> EffectDict { get; set; } = new Dictionary<string, EffectConfig>();
	}

	// Reads the heroes' data files (StreamingAssets/heroes/<name>.json; "common" holds what all heroes share).
	public class HeroConfigManager
	{
		/// <summary>
		/// IncludeFields lets the Vector3 offsets be read, since x, y and z are fields; the
		/// converter lets files give enums by member name.
		/// </summary>
		private static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
		private readonly Dictionary<string, HeroConfig> mConfigs = new Dictionary<string, HeroConfig>();

		public static HeroConfigManager Instance { get; } = new HeroConfigManager();

		public HeroConfig GetConfigByName(string name)
		{
			// A null name is keyed as the empty string, and any name already looked up is answered
			// from the cache without reading the disk again.
			if (!mConfigs.TryGetValue(name ?? string.Empty, out var config))
			{
				var path = Path.Combine(Application.streamingAssetsPath, "heroes", name + ".json");
				// A missing file gives null, and that null is cached too.
				config = File.Exists(path) ? JsonSerializer.Deserialize<HeroConfig>(File.ReadAllText(path), sOptions) : null;
				mConfigs[name ?? string.Empty] = config;
			}
			return config;
		}

		public HeroConfig GetCommonConfig()
		{
			return GetConfigByName("common");
		}
	}
}
