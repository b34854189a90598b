/*
 * Runs the lockstep battle loop through SyncLogicContext. For each server turn it first gives the
 * turn to the turn data handler of every object, and only then ticks every object, so each tick
 * sees the turn already applied everywhere. A turn holds one InputData per player id, and each
 * handler keeps the previous turn next to the current one. The hash methods reduce an object's
 * transform, properties and battle state to ints.
 */
using System;
using System.Collections.Generic;
using Assets.Target.App.Game.Battle.Actors.Component;
using Assets.Target.Common.Controllers;
using SC.Basic.FixNum;
using SC.Sync.Data;

namespace SC.Sync.Controllers
{
	public interface IContentVarifiable
	{
	}

	public interface ISyncLogicProcessor
	{
	}

	// The inputs of one turn, by player session id.
	public class InputDataCollection
	{
		private readonly Dictionary<long, InputData> mInputs = new Dictionary<long, InputData>();

		public void Add(InputData data)
		{
			// A second input with the same ID replaces the first, so a turn holds at most one
			// input per player.
			mInputs[data.ID] = data;
		}

		public InputData GetDataByID(long id)
		{
			// An id with no input gives null rather than an exception.
			return mInputs.TryGetValue(id, out var data) ? data : null;
		}
	}

	// One turn from the battle server.
	public class SyncTurnData
	{
		public InputDataCollection Inputs { get; } = new InputDataCollection();
	}

	public class InputQueue
	{
		public event Action<GSGameInputPayload> OnPushLocalPayload;

		// What the server confirmed of this client's own input, in order.
		public List<GSGameInputPayload> ServerPayloads { get; } = new List<GSGameInputPayload>();

		public void PushServerPayload(GSGameInputPayload payload)
		{
			ServerPayloads.Add(payload);
		}
	}

	public abstract class AbsSyncTurnDataHandler
	{
		protected SyncTurnData PreviousTurnData { get; private set; }
		protected SyncTurnData TurnData { get; private set; }

		internal void ApplyTurn(SyncTurnData turn)
		{
			// The old current turn moves to PreviousTurnData before onTurnDataChanged runs, so the
			// override sees both turns. On the first turn, PreviousTurnData is null.
			PreviousTurnData = TurnData;
			TurnData = turn;
			onTurnDataChanged();
		}

		protected abstract void onTurnDataChanged();
	}

	// The battle world: its logic objects advance one logic frame per turn.
	public class SyncLogicContext
	{
		public SyncLogicContext(Fix logicFrameDuration)
		{
			LogicFrameDuration = logicFrameDuration;
		}

		public Fix LogicFrameDuration { get; private set; }
		public InputQueue InputQueue { get; } = new InputQueue();
		public List<LogicObject> Objects { get; } = new List<LogicObject>();
		public int Frame { get; private set; }

		public void AddObject(LogicObject logicObject)
		{
			// The context is set and the object is listed before Reset runs, so Reset can already
			// use both.
			logicObject.context = this;
			Objects.Add(logicObject);
			logicObject.Reset();
		}

		public void ApplyTurn(SyncTurnData turn)
		{
			foreach (var logicObject in Objects)
			{
				// Objects whose TurnDataHandler is null are skipped here, but they are still
				// ticked below.
				logicObject.TurnDataHandler?.ApplyTurn(turn);
			}
			foreach (var logicObject in Objects)
			{
				logicObject.TickLogicFrame(this);
			}
			// Frame counts applied turns, one logic frame per turn.
			Frame++;
		}
	}

	public abstract class LogicObject
	{
		public AbilitySystemComponent AbilitySystem { get; set; }
		public AbsSyncTurnDataHandler TurnDataHandler { get; protected set; }
		public FixVec2 Position { get; set; }
		public FixVec2 MoveForward { get; set; }
		public FixVec2 FaceForward { get; set; }
		public SyncLogicContext context { get; internal set; }

		public virtual void Reset()
		{
		}

		public void TickLogicFrame(SyncLogicContext context)
		{
			OnTickLogicFrame(context);
		}

		protected virtual void OnTickLogicFrame(SyncLogicContext context)
		{
		}

		public virtual int GetTransformHashCode()
		{
			// The multipliers 31 and 17 stop equal MoveForward and FaceForward values from
			// cancelling under XOR. With both hashes equal to h, h ^ h would be 0, while h*31 ^
			// h*17 generally is not.
			return Position.GetHashCode() ^ (MoveForward.GetHashCode() * 31) ^ (FaceForward.GetHashCode() * 17);
		}

		public virtual int GetPropertyHashCode()
		{
			return 0;
		}

		public virtual int GetBattleStateHashCode()
		{
			return 0;
		}
	}
}
