/*
 * Holds an action's target: a type plus a unit and a location.
 */
using chameleon.sync.controllers.game.actors.role;
using SC.Basic.FixNum;

namespace SC.AbilitySystem.Targets
{
	public enum RuntimeTargetType
	{
		None,
		Unit,
		Location,
	}

	public class RuntimeTarget
	{
		public RuntimeTargetType Type { get; set; }
		public LogicRole Unit { get; set; }
		public FixVec2 Location { get; set; }
	}
}
