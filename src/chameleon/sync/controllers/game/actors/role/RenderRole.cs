/*
 * Every render frame copies the bound logic role's position, directions and move flag onto its
 * display, mapping the logic x/y plane onto Unity's ground plane. It plays the render commands
 * queued by the ability system and empties that queue. It then keeps one projectile display per
 * running linear projectile action, releasing the displays of actions that have finished.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Target.App.Game.Battle.Actors.Component;
using Assets.Target.App.Game.Battle.Configs;
using chameleon.sync.controllers.game.actors.projectile;
using SC.AbilitySystem.Actions.NoneInstantActions;
using SC.Basic.FixNum;
using UnityEngine;

namespace chameleon.sync.controllers.game.actors.role
{
	// The render side of a logic role: each frame its display follows the logic.
	public class RenderRole
	{
		private readonly Dictionary<LinearProjectileAction, ProjectileDisplay> mProjectiles = new Dictionary<LinearProjectileAction, ProjectileDisplay>();

		public RenderRole(LogicRole logicBinding)
		{
			LogicBinding = logicBinding;
			Display = new RoleDisplay();
			Display.Init(this, logicBinding.HeroName);
			Display.AnimState = RoleAnimState.Born;
		}

		public LogicRole LogicBinding { get; private set; }
		public RoleDisplay Display { get; private set; }
		public IEnumerable<ProjectileDisplay> Projectiles { get { return mProjectiles.Values; } }

		public void TickRenderFrame(float deltaTime)
		{
			var logic = LogicBinding;
			Display.Position = toWorld(logic.Position);
			Display.MoveForward = FixHelper.ToNoneFix(logic.MoveForward);
			Display.FaceForward = FixHelper.ToNoneFix(logic.FaceForward);
			Display.MoveActived = logic.MoveActived;
			// Death takes priority over any animation override. With neither, the state falls back
			// to Born.
			Display.AnimState = logic.AbilitySystem.IsOwnerDead ? RoleAnimState.Death : logic.AbilitySystem.AnimOverride ?? RoleAnimState.Born;
			foreach (var command in logic.AbilitySystem.RenderCommands)
			{
				switch (command.Type)
				{
					case RenderCommand.Kind.PlayEffect:
						Display.PlayEffect(new List<string> { command.Name });
						break;
					case RenderCommand.Kind.StopEffect:
						Display.StopEffect(command.Name);
						break;
					case RenderCommand.Kind.PlaySound:
						Display.PlayAudio(command.Name);
						break;
					// Any command kind other than the three above stops the sound of that name.
					default:
						Display.StopAudio(command.Name);
						break;
				}
			}
			// Clearing after the loop makes each queued command play once. Commands left in the
			// list would be replayed every frame.
			logic.AbilitySystem.RenderCommands.Clear();
			tickProjectiles(deltaTime);
			Display.TickRenderFrame(deltaTime);
		}

		private void tickProjectiles(float deltaTime)
		{
			var flying = LogicBinding.AbilitySystem.Actions.Running.OfType<LinearProjectileAction>().ToList();
			// ToList copies the ended keys first, because removing from mProjectiles while
			// enumerating its keys would throw.
			foreach (var ended in mProjectiles.Keys.Except(flying).ToList())
			{
				mProjectiles[ended].Relese();
				mProjectiles.Remove(ended);
			}
			foreach (var projectile in flying)
			{
				if (!mProjectiles.TryGetValue(projectile, out var display))
				{
					// A display is created only the first time an action object is seen, and it
					// stays keyed by that object until the action stops running.
					mProjectiles[projectile] = display = new ProjectileDisplay();
					display.Init(LogicBinding, projectile.BundlePath);
				}
				display.Position = toWorld(projectile.Position);
				display.MoveForward = FixHelper.ToNoneFix(projectile.Direction);
				display.TickRenderFrame(deltaTime);
			}
		}

		private static Vector3 toWorld(FixVec2 position)
		{
			// Logic y becomes Unity z at height 0; for example, (3, 5) maps to (3, 0, 5).
			return new Vector3((float)position.X, 0f, (float)position.Y);
		}
	}
}
