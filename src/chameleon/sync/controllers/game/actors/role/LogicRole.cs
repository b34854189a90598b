/*
 * Represents one player's role in the synchronized logic. It owns its ability system, mover and
 * statistics components, binds to a player session, and turns per-turn input into movement state.
 * Each logic frame ticks the ability system before the mover, and the hash methods feed the
 * ability system's state into consistency checks.
 */
using SC.Sync.Controllers;
using SC.Sync.Data;
using Assets.Target.App.Game.Battle.Actors.Component;
using UnityEngine;
using SC.Basic.FixNum;

namespace chameleon.sync.controllers.game.actors.role
{
    public class LogicRole : LogicObject
    {
        private PlayerSession m_Session=null;
        public LogicRole()
        {
            // The ability system is created first because the statistics component subscribes to
            // its events in its own constructor.
            AbilitySystem = new AbilitySystemComponent(this);
            Mover = new LogicSimple2DMoverComponent(this);
            Statistician = new BattleStatisticsComponent(this);
        }
        /// <summary>
        /// The Session setter sets this whenever a session carrying the Self flag is assigned, so
        /// it refers to the latest such role; clearing the session does not reset it.
        /// </summary>
        public static LogicRole Self { get; private set; }
        public PlayerSession Session 
        {
            get 
            { 
                return m_Session; 
            }
            set 
            {
                // Assigning the same session again returns early, so QueryHeroConfig runs only
                // when the session changes to a non-null value.
                if (m_Session == value)
                    return;

                m_Session = value;

                if (m_Session == null)
                    return;

                AbilitySystem.QueryHeroConfig();

                if (m_Session.HasFlag(PlayerSession.Flag.Self))
                    LogicRole.Self = this;
            }
        }
        public string HeroName{get;set;}
        public bool MoveActived{get;private set;}       
        public LogicSimple2DMoverComponent Mover{get;set;}
        public BattleStatisticsComponent Statistician { get; set; }

        public override void Reset()
        {
            base.Reset();
            // A fresh turn data handler is built on every reset. Its constructor registers
            // operation types on Statistician, so Statistician must already exist; position and
            // both directions then return to the ability system's initial values.
            TurnDataHandler = new LogicRoleTurnDataHandler(this);
            Position=AbilitySystem.InitPosition;
            MoveForward=AbilitySystem.InitForward;
            FaceForward=AbilitySystem.InitForward;
        }

        protected override void OnTickLogicFrame(SyncLogicContext context)
        {
            // The ability system ticks before the mover, so movement reads the speed properties as
            // they stand after this frame's ability update.
            base.OnTickLogicFrame(context);
            AbilitySystem?.TickLogicFrame(context);
            Mover?.TickLogicFrame(context);
        }

		public override int GetTransformHashCode()
		{
			return base.GetTransformHashCode();
		}
		
		public override int GetPropertyHashCode()
		{
			int result = 0;
            if (AbilitySystem != null)
                result=AbilitySystem.Properties.GetContentHashCode();
			return result;
		}
		public override int GetBattleStateHashCode()
		{
			int result = 0;
            if (AbilitySystem != null)
                result^= AbilitySystem.GetContentHashCode();
			return result;
		}

        public void SetInput(bool moveIsActive, FixVec2 moveForward, FixVec2 faceForward)
        {
            // An input with both vectors zero leaves MoveActived and both forwards unchanged.
            if (FixHelper.ToNoneFix(moveForward)==Vector2.zero&&FixHelper.ToNoneFix(faceForward)==Vector2.zero)
                return;

            bool cannotMove = false;
            if (AbilitySystem.IsOwnerDead)
                cannotMove = true;

            if (AbilitySystem.States.HasState(SC.AbilitySystem.States.StateType.ChannelLock))
                cannotMove = true;
 
            if (cannotMove)
            {
                MoveActived = false;
                return;
            }

            // When moving, FaceForward copies the move direction, so the faceForward argument only
            // matters to the zero check above. When not moving, both forwards keep their previous
            // values.
            MoveActived = moveIsActive;
            if (MoveActived)
            {
                MoveForward = moveForward;
                FaceForward = MoveForward;
            }
        }
    }
}
