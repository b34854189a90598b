/*
 * Gives each faction byte a display colour and a colour schema built from it, cached per faction.
 * Being a Module, it can be found by type through Module.FindModule.
 */
using System.Collections.Generic;
using chameleon.sync.controllers.game.actors;
using com.chameleon.moba.entitys;
using UnityEngine;

namespace Assets.Target.App.Game.Modules
{
	// The factions' colours in the battle.
	public class PaintManagerModule : SC.App.Module
	{
		private readonly Dictionary<byte, DisplayColorSchema> mSchemas = new Dictionary<byte, DisplayColorSchema>();

		public Color GetFactionColor(byte faction)
		{
			switch ((Faction)faction)
			{
				case Faction.Blue:
					return new Color(0.2f, 0.5f, 1f);
				case Faction.Red:
					return new Color(1f, 0.3f, 0.3f);
				default:
					return new Color(1f, 1f, 1f);
			}
		}

		public DisplayColorSchema GetColorSchema(byte faction)
		{
			if (!mSchemas.TryGetValue(faction, out var schema))
			{
				var color = GetFactionColor(faction);
				// The third colour is the faction colour at half brightness; e.g. red (1, 0.3,
				// 0.3) gives (0.5, 0.15, 0.15).
				mSchemas[faction] = schema = new DisplayColorSchema(color, color, new Color(color.r * 0.5f, color.g * 0.5f, color.b * 0.5f), new Color(1f, 1f, 1f));
			}
			return schema;
		}
	}
}
