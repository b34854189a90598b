/*
 * Carries one player's input: a flag set of pressed buttons and fixed-point move and face
 * directions. None is a shared instance holding no buttons and zero vectors.
 */
using SC.Basic.FixNum;

namespace Assets.Target.Common.Controllers
{
	[System.Flags]
	public enum InputButton
	{
		None = 0,
		Fire = 1,
		Sneak = 2,
		Trick = 4,
		Move = 8,
	}

	public enum InputButtonState
	{
		None,
		Clicked,
	}

	// A player's input: the buttons held down and the move and face directions.
	public class GSGameInputPayload
	{
		public static readonly GSGameInputPayload None = new GSGameInputPayload(InputButton.None, new FixVec2(), new FixVec2());

		public GSGameInputPayload(InputButton clickedButtons, FixVec2 moveForward, FixVec2 faceForward)
		{
			ClickedButtons = clickedButtons;
			MoveForward = moveForward;
			FaceForward = faceForward;
		}

		public InputButton ClickedButtons { get; private set; }
		public FixVec2 MoveForward { get; private set; }
		public FixVec2 FaceForward { get; private set; }

		public InputButtonState GetButtonState(InputButton button)
		{
			// Every bit of the asked mask must be set; e.g. Fire|Trick with only Fire held gives
			// None, and asking for None gives Clicked.
			return (ClickedButtons & button) == button ? InputButtonState.Clicked : InputButtonState.None;
		}
	}
}
