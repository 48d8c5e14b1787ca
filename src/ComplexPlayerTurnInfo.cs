/*
 * Records one player's turn (the chosen action card and set, whether the ship, settlers or
 * builders were used, the settlers' target player, and the moves and actions done) as a
 * serializable object. The copy constructor rebuilds both lists entry by entry, and CalculateCost
 * adds the card's exposed cost, read from the game state, to fixed surcharges.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Class to save/load the player turn that was made
/// </summary>
[Serializable]
public class ComplexPlayerTurnInfo
{
    public int PlayerId;
	/// <summary>
	/// -1 means no target player and stays so unless a constructor sets it.
	/// </summary>
	public int SettlersTargetPlayerId = -1;
    public int SelectedActionCardId;
    public int SelectedActionSetId;
    public bool SettlersUsed;
    public bool BuildersUsed;
    public bool ShipUsed;
    public List<MoveInfo> DoneMoves;

	/// <summary>
	/// Initialised here so constructors that never assign it still leave an empty list.
	/// </summary>
	public List<ActionInfo> ActionInfo = new List<ActionInfo> ();

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="move"></param>
    public ComplexPlayerTurnInfo(ComplexPlayerTurnInfo move)
    {
        PlayerId = move.PlayerId;
        SelectedActionCardId = move.SelectedActionCardId;
        SelectedActionSetId = move.SelectedActionSetId;
        SettlersUsed = move.SettlersUsed;
		SettlersTargetPlayerId = move.SettlersTargetPlayerId;
        BuildersUsed = move.BuildersUsed;
        ShipUsed = move.ShipUsed;
        // A new list is made even when the source list is null, so the copy never holds null here.
        DoneMoves = new List<MoveInfo>();
        if (move.DoneMoves != null)
        {
            for(int i = 0; i < move.DoneMoves.Count; i++)
            {
                // Each entry goes through the MoveInfo copy constructor instead of adding the same
                // reference.
                DoneMoves.Add(new MoveInfo(move.DoneMoves[i]));
            }
        }

		this.ActionInfo = new List<ActionInfo>();
		if (move.ActionInfo != null) {
			for (int i = 0; i < move.ActionInfo.Count; i++) {
				this.ActionInfo.Add(new ActionInfo(move.ActionInfo[i]));
			}
		}
    }

    /// <summary>
    /// Konstruktor tworzący informacje o ruchach jakie zrobił gracz
    /// </summary>
    /// <param name="actionCardId"></param>
    /// <param name="actionSetId"></param>
    /// <param name="shipUsed"></param>
    public ComplexPlayerTurnInfo(int actionCardId, int actionSetId, bool shipUsed)
    {
        // PlayerId stays 0 and the settlers and builders flags stay false.
        SelectedActionCardId = actionCardId;
        SelectedActionSetId = actionSetId;
        ShipUsed = shipUsed;
        DoneMoves = new List<MoveInfo>();
    }

    public ComplexPlayerTurnInfo(int playerId, int actionCardId, int actionSetId, bool settlersUsed, bool shipUsed, int settlersTargetPlayerId, List<MoveInfo> doneMoves)
    {
        PlayerId = playerId;
        SelectedActionCardId = actionCardId;
        SelectedActionSetId = actionSetId;
        SettlersUsed = settlersUsed;
        SettlersTargetPlayerId = settlersTargetPlayerId;
        ShipUsed = shipUsed;
        // GetRange(0, Count) gives a new list holding the same elements; a null doneMoves throws
        // here, and BuildersUsed is left false.
        DoneMoves = doneMoves.GetRange(0, doneMoves.Count);
    }
    /// <summary>
    /// Liczy koszt wykonania wszystkich ruchów po użyciu pieńiędzy w monetach
    /// </summary>
    /// <param name="gameState"></param>
    /// <returns></returns>
    public int CalculateCost(GameState gameState)
    {
        int cost = 0;
        // Example: card cost 2 with ship and settlers used gives 2 + 1 + 2 = 5; BuildersUsed adds
        // nothing.
        cost += gameState.GetExposedCardCost(SelectedActionCardId);
        cost += ShipUsed ? 1 : 0;
        cost += SettlersUsed ? 2 : 0;
        return cost;
    }
}
