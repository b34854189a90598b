/*
 * The lobby entry point. It shows the lobby window, which is created once and then reused, opens a
 * nickname window, and forwards Match to the battle controller system.
 */
using SC.App;
using Assets.Target.App.Game.Systems.Battle;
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

		public GameLobbyWindow targetWindow {
			get { return mLobbyWindow; }
		}

		public void ShowChangeName() {
			// A new window is created on each call, and no reference to it is kept.
			CreateView<ChangeNicknameWindow> ();
		}

		public void Match() {
			Manager.Acquire<BattleControllerSystem> ().Match ();
		}
	}
}
