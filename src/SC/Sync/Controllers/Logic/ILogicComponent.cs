namespace SC.Sync.Controllers.Logic
{
	// A part of a logic object.
	public interface ILogicComponent
	{
	}
}
