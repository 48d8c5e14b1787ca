/*
 * Records one move: the acting player, the action and optional action data, with factories for the
 * fixed kinds of move.
 */
using UnityEngine;
using System;

[Serializable]
public class MoveInfo{

    public int PlayerID;

    public ActionInfo ActionInfo { get; set; }
    public ActionData ActionData { get; set; }

    /// <summary>
    /// PlayerID -1 and null parts mark an empty move.
    /// </summary>
    public MoveInfo()
    {
        this.PlayerID = -1;
        this.ActionInfo = null;
        this.ActionData = null;
    }
    public MoveInfo(int playerID, ActionInfo actionInfo, ActionData actionData)
    {
        this.PlayerID = playerID;
        this.ActionInfo = actionInfo;
        this.ActionData = actionData;
    }
    /// <summary>
    /// Deep copy through each part's own copy constructor. A null ActionData stays null.
    /// </summary>
    public MoveInfo(MoveInfo moveInfo)
    {
        this.PlayerID = moveInfo.PlayerID;
        this.ActionInfo = new ActionInfo(moveInfo.ActionInfo);
        if(moveInfo.ActionData != null)
        {
            this.ActionData = new ActionData(moveInfo.ActionData);
        }
        else
        {
            this.ActionData = null;
        }
    }

    public static MoveInfo GetPassMoveInfo(int playerID)
    {
        return new MoveInfo(playerID, new ActionInfo(ActionType.NoAction, 0), null);
    }
    public static MoveInfo GetSkipActionMoveInfo(int playerID)
    {
        return new MoveInfo(playerID, new ActionInfo(ActionType.SkipAction, 0), null);
    }
    public static MoveInfo GetAddShipToRegularMovementCardMoveInfo(int playerId)
    {
        return new MoveInfo(playerId, new ActionInfo(ActionType.AddShipToActions, 1), null);
    }
    /// <summary>
    /// The target player id goes into ActionData, and the acting player into PlayerID.
    /// </summary>
    public static MoveInfo GetAddSettlersMoveInfo(int playerId, int targetPlayerId)
    {
        return new MoveInfo(playerId, new ActionInfo(ActionType.AddSettlersToActions, 1), new ActionData(null, null, targetPlayerId));
    }
    /// <summary>
    /// The claim decision goes in ActionData, with -1 where the settlers move puts the target
    /// player.
    /// </summary>
    public static MoveInfo GetDecideIfClaimBuildersCardMoveInfo(int playerId, bool claim)
    {
        return new MoveInfo(playerId, new ActionInfo(ActionType.DecideIfClaimBuilders, 1), new ActionData(null, null, -1, claim));
    }
}
