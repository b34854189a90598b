namespace UT_Modules
{
	// The tutorial's automatic match; nothing in this client loads it.
	public class TutorialModule : SC.App.Module
	{
	}
}
