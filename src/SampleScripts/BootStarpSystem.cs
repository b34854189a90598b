/*
 * A boot step whose Launch hands control to the login system and shows its loading screen.
 */
using Assets.Target.App.Game.Systems.Login;
using SC.App;

namespace Assets.Target.App.Game.Systems.BootStarp
{	
	public class BootStarpSystem : BaseSystem
	{		
		public BootStarpSystem (SystemManager systemMgr) : base(systemMgr)
		{}

		public void Launch() {

			LoginSystem loginSystem = Manager.Acquire<LoginSystem>();
			loginSystem.ShowLoading();
		}
	}
}
