/*
 * One action, made of a type and an amount, plus the type it started as. The typed constructor
 * sets OriginActionType equal to ActionType. ActionType can be changed later, but OriginActionType
 * has a protected setter and keeps the original value. The static helpers check lists for action
 * types and count how many card action types a list holds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class ActionInfo {
    public const int NumberOfActionTypes = 9; // make sure that if you add anyOther action type here you will update this value

    public ActionType ActionType { get; set; }
    public int Amount { get; set; }
    public ActionType OriginActionType { get; protected set; }

    public ActionInfo(SerializationInfo info, StreamingContext context) {
        this.ActionType = (ActionType)info.GetValue("ActionType", typeof(ActionType));
        this.Amount = (int)info.GetValue("Amount", typeof(int));
        this.OriginActionType = (ActionType)info.GetValue("OriginActionType", typeof(ActionType));
    }

    public ActionInfo() {
    }
    public ActionInfo(ActionType type, int amount)  {
        this.ActionType = type;
        this.Amount = amount;
        this.OriginActionType = type;
    }

    /// <summary>
    /// Copies all three values. A null argument throws a NullReferenceException.
    /// </summary>
    public ActionInfo(ActionInfo actionInfo) {
        this.ActionType = actionInfo.ActionType;
        this.Amount = actionInfo.Amount;
        this.OriginActionType = actionInfo.OriginActionType;
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context) {
        info.AddValue("ActionType", ActionType, typeof(ActionType));
        info.AddValue("Amount", Amount, typeof(int));
        info.AddValue("OriginActionType", OriginActionType, typeof(ActionType));
    }

    /// <summary>
    /// Needs the exact same runtime type, so a subclass instance never equals a base instance. All
    /// three values must match.
    /// </summary>
    public bool Equals(ActionInfo actionInfo) {
        bool result = false;
        if (actionInfo != null && GetType() == actionInfo.GetType()) {
            result = actionInfo.ActionType == ActionType && actionInfo.Amount == Amount && actionInfo.OriginActionType==OriginActionType;
        }
        return result;
    }

    /// <summary>
    /// A linear scan that stops at the first match. An empty list gives false, and a null list
    /// throws on Count.
    /// </summary>
    public static bool IncludesActionType(ActionType actionType, List<ActionInfo> selectedActions) {
        bool actionFound = false;
        for (int i = 0; i < selectedActions.Count; i++) {
            if (selectedActions[i].ActionType == actionType) {
                actionFound = true;
                break;
            }
        }
        return actionFound;
    }

    /// <summary>
    /// Exactly five types count as card actions; every other type, including EndOfMoves, returns
    /// false.
    /// </summary>
    public static bool IsActionTypeCardActionType(ActionType actionType) {
        bool isCardActionType = (actionType == ActionType.PlaceNewArmies
        || actionType == ActionType.MoveArmies
        || actionType == ActionType.MoveArmiesOverWater
        || actionType == ActionType.BuildCity
        || actionType == ActionType.DestroyArmies);
        return isCardActionType;
    }

    /// <summary>
    /// A null list gives 0. Example: [PlaceNewArmies, EndOfMoves, MoveArmies] gives 2.
    /// </summary>
    public static int GetAmountOfCardActionTypesOnActionInfoList(List<ActionInfo> actionInfoList) {
        int count = 0;
        if (actionInfoList != null) {
            for (int i = 0; i < actionInfoList.Count; i++) {
                if (IsActionTypeCardActionType(actionInfoList[i].ActionType)) {
                    count++;
                }
            }
        }
        return count;
    }
}
