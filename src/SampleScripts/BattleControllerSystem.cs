/*
 * Runs a networked battle. Match chains callbacks on the room agent so that connecting logs in,
 * logging in joins a room, and joining starts the battle. startBattle builds a fixed-step logic
 * context, adds a role and a render wrapper for each room user, and routes server "turn" messages
 * into the context. OnUpdate pumps the agent and ticks every render role each frame. QuitBattle
 * leaves the room, disconnects, replaces the agent with a fresh one and releases the render roles.
 */
using System.Collections.Generic;
using Assets.Target.App.Game.Modules;
using Assets.Target.Common.Controllers;
using chameleon.sync.controllers.game.actors.role;
using SC.App;
using SC.Basic.FixNum;
using SC.Sync.Controllers;
using SC.Sync.Data;
using SC.Sync.Plugins.Navmap;
using SC.View;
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
		/// <summary>
		/// The logic step is 1/15 second, passed to SyncLogicContext as an exact Fix ratio.
		/// </summary>
		const int LOGIC_FRAMES_PER_SECOND = 15;
		BattleRoomAgent mRoomAgent;
		SyncLogicContext mContext;
		List<RenderRole> mRenderRoles = new List<RenderRole> ();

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
			// The handlers are assigned rather than added, so a later Match replaces them. connect
			// is called last so that all three handlers are in place before the first state
			// change.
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
					startBattle ();
				}
			};
			mRoomAgent.connect (BattleRoomAgent.Host, BattleRoomAgent.Port);
		}

		public void QuitBattle(bool flag) {
			mRoomAgent.leaveRoom ();
			mRoomAgent.disconnect ();
			// A fresh agent means the next Match starts unconnected and with no handlers from the
			// old battle.
			mRoomAgent = new BattleRoomAgent ();
			mRenderRoles.ForEach (renderRole => renderRole.Display.Relese ());
			mRenderRoles.Clear ();
			// Battle returns null from here until startBattle runs again.
			mContext = null;
		}

		public SyncLogicContext Battle {
			get { return mContext; }
		}

		public List<RenderRole> RenderRoles {
			get { return mRenderRoles; }
		}

		protected override void OnUpdate(float delta) {
			mRoomAgent.Update (delta);
			foreach (var renderRole in mRenderRoles) {
				renderRole.TickRenderFrame (delta);
			}
		}

		// The battle: a jack for each user in the room (blue and red by seat), the windows that watch this
		// client's role, and the turns of the battle server applied to the world.
		private void startBattle() {
			new PaintManagerModule ();
			Map.Instance = Map.Load (Map.DEFAULT_MAP);
			mContext = new SyncLogicContext (Fix.Ratio (1, LOGIC_FRAMES_PER_SECOND));
			var users = mRoomAgent.RoomUsers;
			for (int seat = 0; seat < users.Count; seat++) {
				var flags = users [seat] == mRoomAgent.MySelf ? PlayerSession.Flag.Self : PlayerSession.Flag.None;
				var role = new LogicRole { HeroName = "jack" };
				// The team byte is 1 for even seats and 2 for odd seats: seat 0 gives 1, seat 1
				// gives 2 and seat 2 gives 1.
				role.Session = new PlayerSession (users [seat].Id, users [seat].Name, (byte)(seat % 2 + 1), flags);
				mContext.AddObject (role);
				mRenderRoles.Add (new RenderRole (role));
			}
			UIView.Create<DeathViewWindow> ().Hide ();
			UIView.Create<HurtStateWindow> ().Hide ();
			UIView.Create<Joystick> ();
			// The turn handler is set before the load report is sent, so turns sent in reply reach
			// onBattleMessage.
			mRoomAgent.ExtensionResponseEvent = onBattleMessage;
			RequestHelper.LoadedBattle (mRoomAgent.MySelf.Id);
		}

		private void onBattleMessage(string cmd, ISFSObject data) {
			if (cmd != "turn") {
				return;
			}
			var turn = new SyncTurnData ();
			var inputs = data.GetSFSObject ("inputs");
			foreach (var id in inputs.GetKeys ()) {
				var input = inputs.GetSFSObject (id);
				// Coordinates arrive as integers in thousandths. For example, mx = 1500 becomes
				// Fix.Ratio(1500, 1000), which is 1.5.
				var payload = new GSGameInputPayload ((InputButton)input.GetInt ("buttons"),
					new FixVec2 (Fix.Ratio (input.GetInt ("mx"), 1000), Fix.Ratio (input.GetInt ("my"), 1000)),
					new FixVec2 (Fix.Ratio (input.GetInt ("fx"), 1000), Fix.Ratio (input.GetInt ("fy"), 1000)));
				// Each key of "inputs" is a player id string parsed with long.Parse, which throws
				// FormatException on a non-numeric key.
				turn.Inputs.Add (new InputData (long.Parse (id), payload));
			}
			mContext.ApplyTurn (turn);
		}
	}
}
