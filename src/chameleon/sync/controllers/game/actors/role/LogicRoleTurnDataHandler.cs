/*
 * Turns each turn's synchronized input for one role into actions. When the turn data changes, it
 * takes this role's payload from the previous and the current turn, casts or stops abilities for
 * each mapped button, counts button state changes in the role's statistics, and passes movement
 * input to LogicRole.SetInput. Nothing happens until the role has a session. For the local
 * player's role, the new payload is also pushed into the context's input queue as a server
 * payload.
 */
using SC.Sync.Controllers;
using SC.App;
using SC.Sync.Data;
using UnityEngine;
using Assets.Target.Common.Controllers;
using Assets.Target.App.Game.Battle.Actors.Component;
using System.Collections.Generic;
using SC.Basic.FixNum;
using UniRx;
using SC.Sync.Plugins.Navmap;
using SC.AbilitySystem.States;
using UT_Modules;

namespace chameleon.sync.controllers.game.actors.role
{
    public class LogicRoleTurnDataHandler : SC.Sync.Controllers.AbsSyncTurnDataHandler
    {
        LogicRole m_target;
        /// <summary>
        /// Only these three buttons trigger abilities; other buttons visited by the loops are still
        /// counted as operations but cast nothing.
        /// </summary>
        Dictionary<InputButton, AbilitySystemComponent.AbilityTiggerType> Button_to_AbilityTrigger_Mapping = new Dictionary<InputButton, AbilitySystemComponent.AbilityTiggerType> { { InputButton.Fire, AbilitySystemComponent.AbilityTiggerType.Attack }, { InputButton.Sneak, AbilitySystemComponent.AbilityTiggerType.Sneak }, { InputButton.Trick, AbilitySystemComponent.AbilityTiggerType.Trick } };
        private TutorialModule mTutorialModule;

        public LogicRoleTurnDataHandler(LogicRole target)
        {
            m_target = target;
            // Starts at Trick and halves the enum value until it falls below Fire, treating
            // InputButton as bit flags. The recording loop walks the same buttons, so every button
            // it counts is registered here first.
            for (InputButton button = InputButton.Trick; button >= InputButton.Fire; button = (InputButton)((int)button >> 1))
            {
                m_target.Statistician.RegisterUserOperation((int)button);
            }
            mTutorialModule = Module.FindModule<TutorialModule>();
        }

        protected override void onTurnDataChanged()
        {
            if (m_target.Session == null)
                return;

            GSGameInputPayload oldPayload = null;
            GSGameInputPayload newPayload = null;

            if (PreviousTurnData != null)
            {
                InputData inputData = PreviousTurnData.Inputs.GetDataByID(m_target.Session.ID);
                if (inputData != null && inputData.Payload != null)
                {
                    oldPayload = inputData.Payload as GSGameInputPayload;
                }
            }
            if (TurnData != null)
            {
                InputData inputData = TurnData.Inputs.GetDataByID(m_target.Session.ID);
                if (inputData != null && inputData.Payload != null)
                {
                    newPayload = inputData.Payload as GSGameInputPayload;
                }
            }
            // A missing previous payload is replaced by GSGameInputPayload.None so every button
            // can still be compared. A missing new payload ends processing, which leaves abilities
            // and movement as the last received input set them.
            if (oldPayload == null)
            {
                oldPayload = GSGameInputPayload.None;
            }
            if (newPayload == null)
            {
                return;
            }

            onInputPayloadChanged(oldPayload, newPayload);
        }

        public static bool IsMoveButtonActivied(GSGameInputPayload payload)
        {
            if (payload == null)
                return false;

            // Only the Clicked state counts as moving; None and any other state return false.
            switch (payload.GetButtonState(InputButton.Move))
            {            
                case InputButtonState.None:
                    {
                        return false;
                    }
                
                case InputButtonState.Clicked:
                {
                    return true;
                }
            }

            return false;
        }

        void onInputPayloadChanged(GSGameInputPayload oldPayload, GSGameInputPayload newPayload)
        {
            if (newPayload == null)
                return;

            bool isSelf = m_target.Session.HasFlag(PlayerSession.Flag.Self);

            if(isSelf)
            {
                m_target.context.InputQueue.PushServerPayload(newPayload);
            }

            bool moveIsActive = IsMoveButtonActivied(newPayload);

            InputButton clickedButton = newPayload.ClickedButtons;

            bool isONeClicked=false;
            // Buttons are tested from Trick downward, and only the first clicked mapped button
            // casts; every other mapped button, including later clicked ones, is stopped. For
            // example, with Fire and Trick both clicked, the Trick trigger casts and the Attack
            // trigger is stopped.
            for (InputButton button = InputButton.Trick; button >= InputButton.Fire; button = (InputButton)((int)button >> 1))
            {
                AbilitySystemComponent.AbilityTiggerType tiggerType = AbilitySystemComponent.AbilityTiggerType.None;
                if (Button_to_AbilityTrigger_Mapping.TryGetValue(button, out tiggerType))
                {
                    if (!isONeClicked&&clickedButton.HasFlag(button))
                    {
                        isONeClicked=true;
                        m_target.AbilitySystem.CastAbilityByTigger(tiggerType, false);
                    }
                    else
                    {
                        m_target.AbilitySystem.StopAbilityByTigger(tiggerType);
                    }                  
                }

                //记录操作状态
                if (oldPayload.GetButtonState(button) != newPayload.GetButtonState(button))
                {
                    // Any change of state counts, so a press and its later release give two
                    // increments.
                    m_target.Statistician.RecordUserOperationIncrease((int)button);
                }
            }
            // Movement is applied after the ability loop using the new payload's vectors, subject
            // to the dead and channel-lock checks in SetInput.
            m_target.SetInput(moveIsActive,newPayload.MoveForward,newPayload.FaceForward);
        }
    }
}
