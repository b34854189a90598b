using SC.App;
using SC.Basic.Logging;
using SC.Network;
using Sfs2X.Entities.Data;
using Assets.Target.App.Game.Systems.Session;
using Target.App.Game.Views;
using com.chameleon.moba.entitys;

namespace Assets.Target.App.Game.Systems.Battle
{
	class BattleControllerSystem : BaseSystem
	{
		BattleRoomAgent mRoomAgent;

		public BattleControllerSystem (SystemManager systemMgr) : base(systemMgr)
		{
			mRoomAgent = new BattleRoomAgent ();
		}

		public BattleRoomAgent RoomAgent {
			get {
				return mRoomAgent;
			}
		}	

		public void Match() {
			MatchWindow.Instance.Show ();
			MatchWindow.Instance.SetUserCount (0, BattleRoomAgent.ROOM_SIZE);
			mRoomAgent.NetworkClientStateChanged = (oldState, newState) => {
				if (newState == NetworkClientState.Connected) {
					var user = Manager.Acquire<SessionSystem> ().User;
					mRoomAgent.login (BattleRoomAgent.ZONE, user.UserID.ToString (), user.Nickname, new SFSObject ());
				}
			};
			mRoomAgent.LoginStateChanged = (oldState, newState) => {
				if (newState == UserLoginState.Logined) {
					mRoomAgent.joinRoom ();
				}
			};
			mRoomAgent.RoomStateChanged = (oldState, newState) => {
				if (newState == RoomState.Joined) {
					MatchWindow.Instance.SetUserCount (mRoomAgent.UserCount, BattleRoomAgent.ROOM_SIZE);
					MatchWindow.Instance.Hide ();
				}
			};
			mRoomAgent.connect (BattleRoomAgent.Host, BattleRoomAgent.Port);
		}

		public void QuitBattle(bool flag) {
			mRoomAgent.leaveRoom ();
			mRoomAgent.disconnect ();
			mRoomAgent = new BattleRoomAgent ();
		}

		protected override void OnUpdate(float delta) {
			mRoomAgent.Update (delta);
		}
	}
}
