using SC.App;
using Target.App.Game.Views;
using SC.Sync;

namespace Assets.Target.App.Game.Systems.GameLobby
{
	class GameLobbySystem : BaseSystem
	{

		GameLobbyWindow mLobbyWindow;		

		public GameLobbySystem (SystemManager systemMgr) : base(systemMgr)
		{
		}

		public void ShowLobby() {
			if (mLobbyWindow == null) {
				mLobbyWindow = CreateView<GameLobbyWindow> ();
			}

			mLobbyWindow.Show ();
		}

		public void ShowChangeName() {
		}

		public void Match() {
		}
	}
}
