/*
 * Declares the client, login and room state enums and keeps per-session traffic counters.
 * NetworkStatistic counts messages by name and passes each lag to a DelayStatistic. Reset replaces
 * the dictionaries and the DelayStatistic rather than clearing them, so an object read before a
 * reset keeps its old counts. BattleRoomAgent reads its host and port from the environment once
 * per process, and the most recently constructed agent becomes the static singleton.
 */
using System.Collections.Generic;
using Assets.Target.App.Game.Systems.Net;
using com.chameleon.moba.data;

namespace SC.Network
{
	public enum NetworkClientState
	{
		None,
		Connecting,
		Connected,
		Disconnecting,
	}

	public enum UserLoginState
	{
		None,
		LoginPending,
		Logined,
		LogoutPending,
	}

	public enum RoomState
	{
		None,
		Joining,
		Joined,
		Leaving,
	}

	public enum EntityChangedEventType
	{
		Added,
		Removed,
		Changed,
	}

	// Min, max and average of the lags measured since the last reset, in milliseconds.
	public class DelayStatistic
	{
		private long mTotal;

		public float Min { get; private set; }
		public float Max { get; private set; }
		/// <summary>
		/// The long total is divided by the count as a float, and the result is 0 when there are no
		/// samples. For example, lags 40, 50 and 61 give 151 / 3 ≈ 50.33.
		/// </summary>
		public float Avg { get { return Count == 0 ? 0f : (float)mTotal / Count; } }
		public int Count { get; private set; }

		internal void Add(int lag)
		{
			// When Count is 0 the first lag sets both Min and Max. Without that, the starting 0
			// would stay the minimum: for lags 40 and 50, Min would read 0.
			Min = Count == 0 || lag < Min ? lag : Min;
			Max = Count == 0 || lag > Max ? lag : Max;
			mTotal += lag;
			Count++;
		}
	}

	// Messages sent and received by name, the lags, and the time they were counted over.
	public class NetworkStatistic
	{
		public NetworkStatistic()
		{
			Reset();
		}

		public Dictionary<string, int> Sent { get; private set; }
		public Dictionary<string, int> Received { get; private set; }
		public DelayStatistic DelayStatistic { get; private set; }
		public float Duration { get; private set; }

		public void SendMsg(string name)
		{
			// TryGetValue leaves count at 0 for a new name, so the first message of a name stores
			// 1.
			Sent.TryGetValue(name, out var count);
			Sent[name] = count + 1;
		}

		public void RecieveMsg(string name)
		{
			Received.TryGetValue(name, out var count);
			Received[name] = count + 1;
		}

		public void UpdateDelay(int lag)
		{
			DelayStatistic.Add(lag);
		}

		public void Reset()
		{
			Sent = new Dictionary<string, int>();
			Received = new Dictionary<string, int>();
			DelayStatistic = new DelayStatistic();
			Duration = 0f;
		}

		public void Update(float delta)
		{
			Duration += delta;
		}
	}

	// The battle room's SmartFox connection.
	public class BattleRoomAgent : SFSClient
	{
		// Where the battle server listens: this machine (the SFS_HOST and SFS_PORT settings).
		public static string Host = System.Environment.GetEnvironmentVariable("SFS_HOST") ?? "127.0.0.1";
		/// <summary>
		/// An unset or non-numeric SFS_PORT falls back to 9933.
		/// </summary>
		public static int Port = int.TryParse(System.Environment.GetEnvironmentVariable("SFS_PORT"), out var port) ? port : 9933;
		public const string ZONE = "BattleZone";
		public const int ROOM_SIZE = 2;

		public BattleRoomAgent()
		{
			// Each new agent replaces the previous one as the singleton.
			singleton = this;
		}

		public static BattleRoomAgent singleton { get; private set; }

		public void sendRequest<T>(T request) where T : AbsMessage
		{
			postQuest(request);
		}
	}
}
