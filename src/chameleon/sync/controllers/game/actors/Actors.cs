/*
 * DisplayColorSchema only holds a faction's four colours. AudioPlayer gives each sound name its
 * own AudioSource on the body, created and loaded on the first Play and reused afterwards; Stop
 * and Release act only on the sources created that way.
 */
using System.Collections.Generic;
using Assets.Plugins.MobaEditor.Scripts.Config;
using chameleon.sync.controllers.game.actors.role;
using SC.Basic.BundleResource;
using SC.UnityExtention;
using UnityEngine;

namespace chameleon.sync.controllers.game.actors
{
	// The colours a faction's displays are drawn in.
	public class DisplayColorSchema
	{
		public DisplayColorSchema(Color effect, Color redMask, Color greenMask, Color blueMask)
		{
			Effect = effect;
			RedMask = redMask;
			GreenMask = greenMask;
			BlueMask = blueMask;
		}

		public Color Effect { get; private set; }
		public Color RedMask { get; private set; }
		public Color GreenMask { get; private set; }
		public Color BlueMask { get; private set; }
	}

	// Plays a role's sounds on its body, one AudioSource per sound name, each clip loaded from its bundle.
	public class AudioPlayer
	{
		private readonly Dictionary<string, AudioSource> mSources = new Dictionary<string, AudioSource>();
		private readonly ManifestType mType;
		private GameObject mBody;

		public AudioPlayer(ManifestType type, GameObject go, RenderRole owner)
		{
			mType = type;
			mBody = go;
		}

		public void Play(AudioConfig config)
		{
			if (config == null)
			{
				return;
			}
			// The clip is loaded only on the first Play of a name, so a later config with the same
			// name but another Clip still plays the first clip.
			if (!mSources.TryGetValue(config.Name, out var source))
			{
				mSources[config.Name] = source = mBody.AddComponent<AudioSource>();
				source.clip = AssetLoader.LoadAsset<AudioClip>(mType, config.Clip, config.Clip.GetAssetNameFromBundleName());
			}
			// Playing a source that is already playing starts it again from the beginning.
			source.Play();
		}

		public void Stop(string audioName)
		{
			// A name that was never played is ignored.
			if (mSources.TryGetValue(audioName, out var source))
			{
				source.Stop();
			}
		}

		public void Release()
		{
			foreach (var source in mSources.Values)
			{
				source.Stop();
				// Unity destroys the component at the end of the frame; the dictionary is emptied
				// at once.
				Object.Destroy(source);
			}
			mSources.Clear();
			mBody = null;
		}

		public void OnTickRenderFrame(float deltaTime)
		{
		}
	}
}
