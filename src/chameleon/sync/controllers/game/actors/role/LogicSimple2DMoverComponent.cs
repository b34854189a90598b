/*
 * Moves the owning role on a fixed-point 2D map each logic frame while its move flag is set. Each
 * step follows the move direction at a speed scaled by two ability properties and the frame
 * duration. If the step's end point is blocked, the component tries sliding along the horizontal
 * axis and then the vertical axis, and the position changes only when one of these end points is
 * free. GetContentHashCode combines the owner's position and both directions into one value for
 * consistency checks.
 */
using SC.App;
using SC.AbilitySystem.Configs;
using SC.AbilitySystem.Properties;
using SC.AbilitySystem.States;
using SC.Basic;
using SC.Basic.BundleResource;
using SC.Basic.FixNum;
using SC.Sync.Controllers;
using SC.Sync.Controllers.Logic;
using SC.Sync.Data;
using UnityEngine;
using SC.Sync.Plugins.Navmap;
using Assets.Target.App.Game.Battle.Actors.Component;
using Assets.Target.App.Game.Battle;
namespace chameleon.sync.controllers.game.actors.role
{
    /// <summary>
    /// 简单的（8方向+碰撞）的2D移动组件
    /// </summary>
    public class LogicSimple2DMoverComponent : ILogicComponent, IContentVarifiable, SC.Sync.Controllers.ISyncLogicProcessor
    {
        public LogicSimple2DMoverComponent(LogicRole owner)
        {
            Owner = owner;

        }
        /// <summary>
        /// 模块持有者
        /// </summary>
        public LogicRole Owner { get; private set; }
        public int GetContentHashCode()
        {
            int hashCode = 0;
            hashCode ^= Owner.Position.GetHashCode();

            hashCode ^= Owner.MoveForward.GetHashCode();

            hashCode ^= Owner.FaceForward.GetHashCode();

            return hashCode;
        }
       

        public void TickLogicFrame(SyncLogicContext context)
        {
            if (Owner == null)
                return;

            if (Owner.MoveActived)
            {
                Fix moveSpeed = Owner.AbilitySystem.Properties[PropertyKey.MoveSpeed].Value;
                Fix factionMoveScale=Owner.AbilitySystem.Properties[PropertyKey.MoveSpeedFactionScale].Value;
                FixVec2 moveTargetPosition;
                // A result of zero means every candidate end point was blocked, so the position
                // stays as it was.
                int moveResult= MoveStep(Owner.Position, Owner.MoveForward, context.LogicFrameDuration, moveSpeed, factionMoveScale, out moveTargetPosition);
                //成功移动
                if (moveResult > 0)
                    Owner.Position = moveTargetPosition;
            }            
        }


        /// <summary>
        /// 移动一遍，返回状态，int
        /// 0：方向被完全挡住，没有移动；
        /// 1：成功完全按照方向和幅度移动；
        /// 2：仅向水平或垂直某一方向移动成功；
        /// </summary>
        /// <param name="forward">移动方向</param>
        public static int MoveStep(FixVec2 startPosition, FixVec2 forward, Fix fixTime, Fix moveSpeed, Fix moveSpeedFactionScale, out FixVec2 endPosition)
        {
            // For example, speed 5, scale 1 and a frame of 0.1 give a distance of 0.5; a forward
            // of (0.6, 0.8) then aims at start plus (0.3, 0.4).
            Fix moveDistance = moveSpeed * moveSpeedFactionScale * fixTime;

            FixVec2 targetPosition = startPosition + forward * moveDistance;

            bool isSliding = false;

            bool hitSth = Map.Instance.IsBlocked(targetPosition);
            //撞墙状态下，优先横向方向移动：检查横向
            if (hitSth)
            {
                isSliding = true;

                // Each component is reduced to its sign, so a slide uses the full move distance
                // along one axis. In the example above, a blocked diagonal tries start plus (0.5,
                // 0) and then start plus (0, 0.5).
                FixVec2 realForward = new FixVec2(forward.X > Fix.Zero ? Fix.One : forward.X < Fix.Zero ? -Fix.One : Fix.Zero, forward.Y > Fix.Zero ? Fix.One : forward.Y < Fix.Zero ? -Fix.One : Fix.Zero);

                forward = new FixVec2(realForward.X, Fix.Zero);
                targetPosition = startPosition + forward * moveDistance;
                hitSth = Map.Instance.IsBlocked(targetPosition);

                //横向成功 使用横向
                if (hitSth)
                {
                    //横向失败 使用纵向
                    forward = new FixVec2(Fix.Zero, realForward.Y);
                    targetPosition = startPosition + forward * moveDistance;
                    hitSth = Map.Instance.IsBlocked(targetPosition);
                }
            }

            // On a zero result, endPosition still holds the last blocked candidate, which
            // TickLogicFrame discards.
            endPosition = targetPosition;

            if (hitSth)
                return 0;

            return isSliding? 2:1;
        }
    }

}
