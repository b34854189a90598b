/*
 * Defines outgoing battle messages. Each setter writes one typed field into the message's
 * SFSObject under a fixed key, and encode returns that object.
 */
using com.chameleon.moba.data;

namespace com.chameleon.moba.entitys
{
	/// <summary>
	/// Values 1 and 2 are the faction bytes that Map reads as blue and red.
	/// </summary>
	public enum Faction : byte
	{
		None = 0,
		Blue = 1,
		Red = 2,
	}

	public class c2c_BattleLoaded : AbsMessage
	{
		public void setPlayerid(int playerid)
		{
			mData.PutInt("playerid", playerid);
		}
	}

	public class Req_BattleReport : AbsMessage
	{
		public void setPlayerid(int playerid)
		{
			mData.PutInt("playerid", playerid);
		}

		public void setOwner(float owner)
		{
			mData.PutFloat("owner", owner);
		}

		public void setEnemy(float enemy)
		{
			mData.PutFloat("enemy", enemy);
		}

		public void setNetmin(int v)
		{
			mData.PutInt("netmin", v);
		}

		public void setNetmax(int v)
		{
			mData.PutInt("netmax", v);
		}

		public void setNetavg(int v)
		{
			mData.PutInt("netavg", v);
		}
	}
}
