/*
 * Subscribes to the owner's input queue OnPushLocalPayload event on construction. Release must be
 * called to detach that handler, because the event keeps a reference to this component until then.
 */
using Assets.Target.App.Game.Battle.Actors.Component;
using Assets.Target.Common.Controllers;
using SC.App;
using SC.Basic;
using SC.Basic.FixNum;
using SC.Sync.Controllers.Logic;
using UnityEngine;

namespace chameleon.sync.controllers.game.actors.role
{
    public class AbilityPreviewComponent
    {
        public AbilityPreviewComponent(LogicRole logicBinder)
        {
            LogicBinder = logicBinder;
            LogicBinder.context.InputQueue.OnPushLocalPayload += OnPushLocalPayload;
        }
        public LogicRole LogicBinder { get; private set; }
        public void Release()
        {
            LogicBinder.context.InputQueue.OnPushLocalPayload -= OnPushLocalPayload;

            LogicBinder = null;
        }

        void OnPushLocalPayload(GSGameInputPayload payload)
        {

        }
    }


}
