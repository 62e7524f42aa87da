// Stand-in for Rewired's Behavior Designer integration (Rewired.Integration.BehaviorDesigner): the task bases the game's Rewired tasks derive from (player, action, axis-compare, input-behavior, controller and action-element-map tasks) and the Rewired shared variables.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BD = BehaviorDesigner.Runtime;
using BDTasks = BehaviorDesigner.Runtime.Tasks;

namespace Rewired.Integration.BehaviorDesigner
{
    /// <summary>Holds any Rewired object (a Player, a Controller, an ActionElementMap, ...) in a shared variable.</summary>
    public sealed class RewiredObject
    {
        public RewiredObject() { }
        public RewiredObject(object obj) { this.obj = obj; }
        public object obj { get; set; }
        public T Get<T>() where T : class { return obj as T; }
    }

    public class SharedRewiredObject : BD.SharedVariable<RewiredObject>
    {
        public static implicit operator SharedRewiredObject(RewiredObject value) { return new SharedRewiredObject { mValue = value }; }
    }

    /// <summary>A list of Rewired objects; starts empty.</summary>
    public class SharedRewiredObjectList : BD.SharedVariable<List<object>>
    {
        public SharedRewiredObjectList() { mValue = new List<object>(); }
        public static implicit operator SharedRewiredObjectList(List<object> value) { return new SharedRewiredObjectList { mValue = value }; }
    }

    static class RewiredTasks
    {
        /// <summary>The player with that id; any id below 0 (or 9999999) is the System player.</summary>
        public static Player PlayerFor(BD.SharedInt playerId)
        {
            if (!ReInput.isReady) return null;
            int id = playerId != null ? playerId.Value : 0;
            return id < 0 || id == ReInput.SystemPlayerId ? ReInput.players.SystemPlayer : ReInput.players.GetPlayer(id);
        }
    }

    /// <summary>A conditional about one Rewired player: fails when the player does not exist, otherwise runs DoUpdate.</summary>
    public abstract class RewiredPlayerBDConditional : BDTasks.Conditional
    {
        [BDTasks.Tooltip("The Rewired Player Id. To use the System Player, enter any value < 0 or 9999999.")]
        public BD.SharedInt playerId;

        protected Player Player { get { return RewiredTasks.PlayerFor(playerId); } }

        public override void OnReset() { playerId = 0; }

        public override BDTasks.TaskStatus OnUpdate()
        {
            if (!ValidateVars()) return BDTasks.TaskStatus.Failure;
            return DoUpdate();
        }

        protected abstract BDTasks.TaskStatus DoUpdate();
        protected virtual bool ValidateVars() { return Player != null; }
    }

    /// <summary>A conditional about one action of a player, named by actionName: fails when the action does not exist.</summary>
    public abstract class RewiredPlayerActionBDConditional : RewiredPlayerBDConditional
    {
        [BDTasks.Tooltip("The Action name.")]
        public BD.SharedString actionName;

        public override void OnReset()
        {
            base.OnReset();
            actionName = string.Empty;
        }

        protected override bool ValidateVars()
        {
            if (!base.ValidateVars()) return false;
            return actionName != null && !string.IsNullOrEmpty(actionName.Value) && ReInput.mapping.GetAction(actionName.Value) != null;
        }
    }

    /// <summary>Compares an action's value with compareToValue. The operation is a CompareOperation value (the game's enum
    /// of that name: LessThan, LessThanOrEqualTo, EqualTo, NotEqualTo, GreaterThanOrEqualTo, GreaterThan; None never matches).</summary>
    public abstract class RewiredPlayerActionCompareFloatBDConditional : RewiredPlayerActionBDConditional
    {
        [BDTasks.Tooltip("The comparison (a CompareOperation).")]
        public Enum operation;
        [BDTasks.Tooltip("The value to compare to.")]
        public BD.SharedFloat compareToValue;
        [BDTasks.Tooltip("Compare absolute values.")]
        public BD.SharedBool useAbsValues;

        public override void OnReset()
        {
            base.OnReset();
            operation = null;
            compareToValue = 0f;
            useAbsValues = false;
        }

        protected BDTasks.TaskStatus Compare(float value)
        {
            float target = compareToValue != null ? compareToValue.Value : 0f;
            if (useAbsValues != null && useAbsValues.Value) { value = Mathf.Abs(value); target = Mathf.Abs(target); }
            bool equal = Mathf.Approximately(value, target);
            bool result;
            switch (operation != null ? operation.ToString() : "None")
            {
                case "LessThan": result = value < target && !equal; break;
                case "LessThanOrEqualTo": result = value < target || equal; break;
                case "EqualTo": result = equal; break;
                case "NotEqualTo": result = !equal; break;
                case "GreaterThanOrEqualTo": result = value > target || equal; break;
                case "GreaterThan": result = value > target && !equal; break;
                default: result = false; break;
            }
            return result ? BDTasks.TaskStatus.Success : BDTasks.TaskStatus.Failure;
        }
    }

    /// <summary>An action on one of a player's input behaviors (by name; empty means the "Default" one). Behavior is null
    /// when the player or the behavior does not exist.</summary>
    public abstract class RewiredPlayerInputBehaviorBDAction : BDTasks.Action
    {
        [BDTasks.Tooltip("The Rewired Player Id. To use the System Player, enter any value < 0 or 9999999.")]
        public BD.SharedInt playerId;
        [BDTasks.Tooltip("The name of the Input Behavior.")]
        public BD.SharedString behaviorName;

        protected Player Player { get { return RewiredTasks.PlayerFor(playerId); } }

        protected InputBehavior Behavior
        {
            get
            {
                var player = Player;
                if (player == null) return null;
                string name = behaviorName != null ? behaviorName.Value : null;
                return string.IsNullOrEmpty(name) ? player.GetInputBehavior(0) : player.GetInputBehavior(name);
            }
        }

        public override void OnReset()
        {
            playerId = 0;
            behaviorName = "Default";
        }

        public override BDTasks.TaskStatus OnUpdate()
        {
            if (!ValidateVars()) return BDTasks.TaskStatus.Failure;
            return DoUpdate();
        }

        protected abstract BDTasks.TaskStatus DoUpdate();
        protected virtual bool ValidateVars() { return Player != null; }
    }

    /// <summary>Reads a property of one controller (by type and id) into a bool variable.</summary>
    public abstract class ControllerGetBoolAction : BDTasks.Action
    {
        [BDTasks.Tooltip("The type of the controller.")]
        public ControllerType controllerType = ControllerType.Joystick;
        [BDTasks.Tooltip("The id of the controller.")]
        public BD.SharedInt controllerId;
        [BDTasks.RequiredField]
        [BDTasks.Tooltip("Store the result in a boolean variable.")]
        public BD.SharedBool storeValue;

        protected Controller Controller { get { return ReInput.isReady ? ReInput.controllers.GetController(controllerType, controllerId != null ? controllerId.Value : 0) : null; } }
        protected bool HasController { get { return Controller != null; } }

        public override void OnReset()
        {
            controllerType = ControllerType.Joystick;
            controllerId = 0;
            storeValue = false;
        }

        public void UpdateStoreValue(bool value) { storeValue.Value = value; }

        public override BDTasks.TaskStatus OnUpdate()
        {
            if (!ValidateVars()) return BDTasks.TaskStatus.Failure;
            return DoUpdate();
        }

        protected abstract BDTasks.TaskStatus DoUpdate();
        protected virtual bool ValidateVars() { return ReInput.isReady; }
    }

    /// <summary>An action on one binding: the ActionElementMap held by actionElementMap, or else the one whose id is
    /// actionElementMapId in any player's maps. Fails when there is none.</summary>
    public abstract class ActionElementMapAction : BDTasks.Action
    {
        [BDTasks.Tooltip("The Action Element Map (a Rewired object variable). Leave empty to use the id.")]
        public SharedRewiredObject actionElementMap;
        [BDTasks.Tooltip("The id of the Action Element Map.")]
        public BD.SharedInt actionElementMapId;

        protected ActionElementMap ActionElementMap
        {
            get
            {
                var held = actionElementMap != null && actionElementMap.Value != null ? actionElementMap.Value.Get<ActionElementMap>() : null;
                if (held != null || !ReInput.isReady || actionElementMapId == null) return held;
                return ReInput.players.AllPlayers.Select(p => p.controllers.maps.GetElementMap(actionElementMapId.Value)).FirstOrDefault(m => m != null);
            }
        }

        public override void OnReset()
        {
            actionElementMap = new SharedRewiredObject();
            actionElementMapId = 0;
        }

        public override BDTasks.TaskStatus OnUpdate()
        {
            if (!ValidateVars()) return BDTasks.TaskStatus.Failure;
            return DoUpdate();
        }

        protected abstract BDTasks.TaskStatus DoUpdate();
        protected virtual bool ValidateVars() { return ActionElementMap != null; }
    }

    public abstract class ActionElementMapGetIntAction : ActionElementMapAction
    {
        [BDTasks.RequiredField]
        [BDTasks.Tooltip("Store the result in an int variable.")]
        public BD.SharedInt storeValue;

        public override void OnReset() { base.OnReset(); storeValue = 0; }
        public void UpdateStoreValue(int value) { storeValue.Value = value; }
    }

    public abstract class ActionElementMapGetStringAction : ActionElementMapAction
    {
        [BDTasks.RequiredField]
        [BDTasks.Tooltip("Store the result in a string variable.")]
        public BD.SharedString storeValue;

        public override void OnReset() { base.OnReset(); storeValue = string.Empty; }
        public void UpdateStoreValue(string value) { storeValue.Value = value; }
    }

    public abstract class ActionElementMapGetBoolAction : ActionElementMapAction
    {
        [BDTasks.RequiredField]
        [BDTasks.Tooltip("Store the result in a boolean variable.")]
        public BD.SharedBool storeValue;

        public override void OnReset() { base.OnReset(); storeValue = false; }
        public void UpdateStoreValue(bool value) { storeValue.Value = value; }
    }
}
