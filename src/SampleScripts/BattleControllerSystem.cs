using SC.App;
using SC.Basic.Cryption;
using SC.Basic.Logging;
using SC.Network;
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
		}
	}
}
