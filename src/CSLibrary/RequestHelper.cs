/*
 * Static helpers that send battle-room requests through the shared BattleRoomAgent singleton. One
 * reports that a player finished loading, and the other reports owner and enemy values plus
 * network delay figures.
 */
using SC.Network;
using com.chameleon.moba.entitys;

public static class RequestHelper
{
	public static void LoadedBattle(int playerId) {
		c2c_BattleLoaded req = new c2c_BattleLoaded ();
		req.setPlayerid (playerId);
		BattleRoomAgent.singleton.sendRequest<c2c_BattleLoaded> (req);
	}

	public static void ReportBattle(int playerId, float owner, float enemy) {
		Req_BattleReport req = new Req_BattleReport ();

		req.setPlayerid (playerId);
		req.setOwner (owner);
		req.setEnemy (enemy);

		// The delay fields are set only when the agent has a statistic, and the int casts truncate
		// Min, Max and Avg toward zero.
		if (BattleRoomAgent.singleton.Statistic != null) {
			req.setNetmin ((int)BattleRoomAgent.singleton.Statistic.DelayStatistic.Min);
			req.setNetmax ((int)BattleRoomAgent.singleton.Statistic.DelayStatistic.Max);
			req.setNetavg ((int)BattleRoomAgent.singleton.Statistic.DelayStatistic.Avg);
		}

		BattleRoomAgent.singleton.sendRequest<Req_BattleReport> (req);
	}
}
