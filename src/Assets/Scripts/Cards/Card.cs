/*
 * A card that carries a good, a main set of actions and an optional alternative set.
 * DoesCardIncludeActionType checks the main set first and then the alternative set. It reports the
 * matching set and its id: 0 for the main set and 1 for the alternative set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Card {
    
    public GoodInfo GoodInfo { get; private set; }
    public bool HasAlternative { get { return AlternativeActionsInfo.Count>0; } }
    public List<ActionInfo> ActionsInfo { get; private set; }
    public List<ActionInfo> AlternativeActionsInfo { get; private set; }

    /// <summary>
    /// Wraps the single actions in lists. A null main action logs an error but is still stored as a
    /// null entry. A null alternative action leaves the alternative list empty.
    /// </summary>
    public Card(GoodInfo goodInfo, ActionInfo actionInfo, ActionInfo alternativeActionInfo = null) {        
        List<ActionInfo> actions = new List<ActionInfo>();
        actions.Add(actionInfo);
        if (actionInfo == null) {
            Debug.LogError("Podstawowa akcje nie może być nullem!");
        }

        List<ActionInfo> alternativeActions = new List<ActionInfo>();
        if (alternativeActionInfo!=null) {
            alternativeActions.Add(alternativeActionInfo);
        }

        Setup(goodInfo, actions, alternativeActions);
    }
    /// <summary>
    /// Invalid main actions only log an error, and construction continues. A null alternative list
    /// becomes an empty list, so HasAlternative can always read Count.
    /// </summary>
    public Card(GoodInfo goodInfo, List<ActionInfo> actionsInfo, List<ActionInfo> alternativeActionsInfo = null) {
        if (actionsInfo == null || actionsInfo.Count== 0) {
            Debug.LogError("Lista kacji podstawowych nie może być nullem ani być pusta!");
        }
        if (alternativeActionsInfo == null) { 
            alternativeActionsInfo = new List<ActionInfo>();
        }
        Setup(goodInfo, actionsInfo, alternativeActionsInfo);
    }


    private void Setup(GoodInfo goodInfo, List<ActionInfo> actionsInfo, List<ActionInfo> alternativeActionsInfo) {
        this.GoodInfo = goodInfo;
        this.ActionsInfo = actionsInfo;
        this.AlternativeActionsInfo = alternativeActionsInfo;
    }

    /// <summary>
    /// When neither set contains the type, returns false with a null set and an id of -1.
    /// </summary>
    public bool DoesCardIncludeActionType(ActionType actionType, out List<ActionInfo> setThatIncludesActionType, out int actionSetId) {
        bool result = false;
        setThatIncludesActionType = null;
        actionSetId = -1;
        // The assignment inside the condition stores the check result in result, which is then
        // returned.
        if (result = ActionInfo.IncludesActionType(actionType, this.ActionsInfo)) {
            setThatIncludesActionType = this.ActionsInfo;
            actionSetId = 0;
        }else if (this.HasAlternative) {
            if (result = ActionInfo.IncludesActionType(actionType, this.AlternativeActionsInfo)) {
                setThatIncludesActionType = this.AlternativeActionsInfo;
                actionSetId = 1;
            }
        }
        return result;
    }
}
