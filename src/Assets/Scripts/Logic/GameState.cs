using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// The rules of a game (or of a set of 1 or 3 games): players, bid, first player, the face-up cards, turns with
/// their expected actions and moves, undo, rounds, scoring and the log used for replays.
/// Saved with BinaryFormatter inside ComplexGameInfo; the Board (a MonoBehaviour) is not saved, the regions'
/// state travels in ComplexGameInfo and the board is attached again by SetThisInstanceAsCurrent.
/// Getters have no side effects: the AI reads them on a worker thread.
/// </summary>
[Serializable]
public class GameState
{
    #region Rule figures

    // Published Eight-Minute Empire figures for 2, 3, 4 and 5 players.
    private static readonly int[] startMoneyForPlayersNumber = { 14, 11, 9, 8 };
    /// <summary>
    /// Indexed by players - 2, like the money figures, so 3 players get 11 coins and 10 rounds.
    /// </summary>
    private static readonly int[] roundsAmountForPlayersNumber = { 13, 10, 8, 7 };
    // Six face-up cards; cost by position.
    private static readonly int[] exposedCardsCosts = { 0, 1, 1, 2, 2, 3 };
    /// <summary>
    /// These armies are taken from each player's own supply, not added on top of it.
    /// </summary>
    private const int startArmiesInStartRegion = 3;
    private const int shipCost = 1;
    private const int settlersCost = 2;

    #endregion

    /// <summary>
    /// Holds the last game constructed or loaded; the constructors and SetThisInstanceAsCurrent
    /// replace it.
    /// </summary>
    private static GameState gameStateInstance = null;

    [NonSerialized]
    private Board board;

    private State state;
    /// <summary>
    /// Holds the bids, bid end, first-player choice, turns and surrenders of the current game only.
    /// setupNewGame and restoreGameStart clear it.
    /// </summary>
    private List<GameStateLog> logs;
    // The state at the start of the current game; RevertGameStateToLastActivityOfPlayer replays the logs from it.
    private byte[] gameStartState;
    /// <summary>
    /// Regions are kept outside State, so their dictionaries at game start are stored separately.
    /// </summary>
    private Dictionary<FullRegionID, Dictionary<object, object>> gameStartRegions;

    #region Static members

    public static GameState GameStateInstance
    {
        get { return gameStateInstance; }
    }

    public static void CleanInstance()
    {
        // The board's GameObject is destroyed too; Unity does this at the end of the frame, not at
        // once.
        if (gameStateInstance != null)
        {
            if (gameStateInstance.board != null)
            {
                UnityEngine.Object.Destroy(gameStateInstance.board.gameObject);
            }
            gameStateInstance = null;
        }
    }

    public static int GetStartMoneyForPlayersNumber(int playersNumber)
    {
        // The player count is clamped, so fewer than 2 players use the 2-player figure and more
        // than 5 use the 5-player one.
        return startMoneyForPlayersNumber[Mathf.Clamp(playersNumber, 2, 5) - 2];
    }

    public static int GetRoundsAmountForPlayersNumber(int playersNumber)
    {
        return roundsAmountForPlayersNumber[Mathf.Clamp(playersNumber, 2, 5) - 2];
    }

    /// <summary>
    /// Goods needed to claim the Builders card: one good of each basic type.
    /// The goods are only shown, not spent (the AI values the card without losing them).
    /// </summary>
    public static List<GoodInfo> GetBuildersGoodsCollection()
    {
        List<GoodInfo> goods = new List<GoodInfo>();
        for (int i = 0; i < GoodInfo.NumberOfBasicGoodsTypes; i++)
        {
            goods.Add(new GoodInfo(GoodInfo.GetGoodTypeFromIndex(i), 1));
        }
        return goods;
    }

    public static ActionInfo BuildersCardAction
    {
        // A new instance is made on every read. makeCardActionMove lowers the Amount of the
        // expected action in place, so a shared instance would be used up.
        get { return new ActionInfo(ActionType.BuildCity, 1); }
    }

    public static List<ActionInfo> SettlersCardActionsSet
    {
        // This is a new list on every read, for the same reason as BuildersCardAction.
        get { return new List<ActionInfo> { new ActionInfo(ActionType.AddSettlersToActions, 1) }; }
    }

    #endregion

    #region Constructors

    public GameState(List<NewGameData.PlayerData> playersData, Board board, bool goodsTokenGame, int gamesAmountInSet,
                     bool mountainsBuildersSettlersGame, bool multiplayerGame = false)
        : this(createPlayers(playersData), board, goodsTokenGame, gamesAmountInSet, mountainsBuildersSettlersGame, multiplayerGame)
    {
    }

    public GameState(PlayerInfo[] players, Board board, bool goodsTokenGame, int gamesAmountInSet,
                     bool mountainsBuildersSettlersGame, bool multiplayerGame = false)
    {
        this.board = board;
        state = new State();
        // The array is copied, not the players: reordering the caller's array has no effect, but
        // its PlayerInfo objects are the ones the game changes.
        state.Players = (PlayerInfo[])players.Clone();
        state.GoodsTokenGame = goodsTokenGame;
        state.GamesAmountInSet = gamesAmountInSet;
        state.MountainsBuildersSettlersGame = mountainsBuildersSettlersGame;
        state.MultiplayerGame = multiplayerGame;
        state.GameNumber = 1;
        gameStateInstance = this;
        setupNewGame();
    }

    private static PlayerInfo[] createPlayers(List<NewGameData.PlayerData> playersData)
    {
        // Player ids are seat indices, so the player at index i gets ID i.
        PlayerInfo[] players = new PlayerInfo[playersData.Count];
        int startMoney = GetStartMoneyForPlayersNumber(playersData.Count);
        for (int i = 0; i < players.Length; i++)
        {
            players[i] = new PlayerInfo(playersData[i].PlayerName, playersData[i].PlayerColor, i, startMoney, playersData[i].PlayerType);
        }
        return players;
    }

    #endregion

    #region Properties

    public Board Board { get { return board; } }
    public PlayerInfo[] Players { get { return state.Players; } }
    public int NumberOfPlayers { get { return state.Players.Length; } }
    public PlayerInfo CurrentPlayer { get { return state.Players[state.CurrentPlayerId]; } }
    public PlayerInfo BidWinner { get { return getPlayerOrNull(state.BidWinnerId); } }
    public PlayerInfo PlayerSelectedToStartGame { get { return getPlayerOrNull(state.StartPlayerId); } }
    public GamePhase GamePhase { get { return state.GamePhase; } }

    public int RoundNumber { get { return state.RoundNumber; } }
    public int RoundsAmount { get { return state.RoundsAmount; } }
    /// <summary>
    /// RoundNumber starts at 1. With 8 rounds, round 3 leaves 5 and the last round leaves 0.
    /// </summary>
    public int RemainingRoundsAmount { get { return state.RoundsAmount - state.RoundNumber; } }
    public int GameNumber { get { return state.GameNumber; } }
    public int GamesAmountInSet { get { return state.GamesAmountInSet; } }
    public bool IsCurrentGameEnded { get { return state.GameEnded; } }
    public bool IsSetOfGamesEnded
    {
        // The set also ends early when fewer than two players remain, whatever games are left.
        get { return state.GameEnded && (state.GameNumber >= state.GamesAmountInSet || getNumberOfPlayersInGame() < 2); }
    }

    public bool MultiplayerGame { get { return state.MultiplayerGame; } }
    public bool GoodsTokenGame { get { return state.GoodsTokenGame; } }
    public bool MountainsBuildersSettlersGame { get { return state.MountainsBuildersSettlersGame; } }
    public bool SeaMapRulesApplied { get { return state.SeaMapRulesApplied; } }
    public int CityPower { get { return state.CityPower; } }
    public long StartTimeInMiliseconds { get { return state.StartTime; } }
    public long LastMoveTimeInMiliseconds { get { return state.LastMoveTime; } }

    public bool IsCardSelectionOperationExpected
    {
        get { return state.GamePhase == GamePhase.Action && !state.GameEnded && state.Turn.Card == null; }
    }
    public bool IsActionsSetSelectionOperationExpected
    {
        // ActionSetId -1 means no set is chosen yet. Only cards with an alternative wait here; the
        // others get set 0 in SelectCard.
        get { return state.Turn.Card != null && state.Turn.Card.HasAlternative && state.Turn.ActionSetId == -1; }
    }
    public bool IsAnyActionExpected { get { return state.Turn.ExpectedActions.Count > 0; } }
    public int NumberOfExpectedActions { get { return state.Turn.ExpectedActions.Count; } }
    public int NumberOfExposedCards { get { return state.ExposedCards.Count; } }
    public int SettlersTargetPlayerId { get { return state.Turn.SettlersTargetPlayerId; } }
    // Without the expansion rules both expansion cards count as used, so the AI does not plan them.
    public bool BuilderCardUsed { get { return state.BuilderCardUsed || !state.MountainsBuildersSettlersGame; } }
    // Like the Builders card, the Settlers card is used once per game.
    public bool SettlersCardUsed { get { return state.SettlersCardUsed || !state.MountainsBuildersSettlersGame; } }
    public bool SettlersCardUsedInCurrentTurn { get { return state.Turn.SettlersUsed; } }

    public bool IsAnyMoveToUndo { get { return state.Turn.Moves.Count > 0; } }
    public bool CanPlayerUndoActionsSetSelection
    {
        get
        {
            TurnState turn = state.Turn;
            return turn.Card != null && turn.Card.HasAlternative && turn.ActionSetId != -1 && turn.Moves.Count == 0;
        }
    }
    public bool CanPlayerUndoCardSelection
    {
        get
        {
            TurnState turn = state.Turn;
            // For a card with an alternative, the set choice must be undone first. A card without
            // one can be undone directly, its automatic set 0 included.
            return turn.Card != null && turn.Moves.Count == 0 && !(turn.Card.HasAlternative && turn.ActionSetId != -1);
        }
    }
    public MoveInfo FirstMoveToUndo
    {
        get
        {
            List<MoveRecord> moves = state.Turn.Moves;
            // Returns the latest move, since moves are undone newest first.
            return moves.Count > 0 ? moves[moves.Count - 1].Move : null;
        }
    }
    /// <summary>
    /// Set by UndoLastMove and kept through later moves until a new turn state replaces it.
    /// </summary>
    public MoveInfo LastCancelledMove { get { return state.Turn.LastCancelledMove; } }
    public ComplexPlayerTurnInfo LastCompletedTurn { get { return state.LastCompletedTurn; } }

    #endregion

    #region Loading

    /// <summary>
    /// After loading: attaches the board (its regions already restored) and makes this the current game.
    /// </summary>
    public void SetThisInstanceAsCurrent(Board board)
    {
        this.board = board;
        gameStateInstance = this;
        // The points tiers come from the first map, as in setupBoardForNewGame.
        if (board != null && board.Maps.Count > 0)
        {
            GoodInfo.SetupPointsTiersForMap(board.Maps[0].MapPrefabNumber);
        }
        // Token goods are compared against the loaded GoodTokenHolders, so goods a player already
        // holds are not added again.
        refreshBoardOwnership();
    }

    #endregion

    #region Bid and first player

    public bool Bid(int playerId, int bidLevel)
    {
        bool result = false;
        // Each player bids once per game (-1 means not bid yet). A bid of 0 is allowed, and a bid
        // may not exceed the player's money. Nothing is paid here.
        if (state.GamePhase == GamePhase.Bid && !state.GameEnded && isPlayerInGame(playerId) && state.Bids[playerId] == -1
            && bidLevel >= 0 && bidLevel <= state.Players[playerId].Money)
        {
            state.Bids[playerId] = bidLevel;
            logs.Add(new GameStateLog(GameStateLogType.PlayerBid, playerId, bidLevel));
            touch();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Ends the bid once everyone has bid. winnerId -1: the highest bid wins; a tie goes to the tied player first in
    /// seat order. Otherwise winnerId is taken as the winner (a decision made elsewhere).
    /// The winner pays the bid and chooses the first player. Returns the winner, -1 on failure.
    /// </summary>
    public int EndBid(int winnerId)
    {
        if (state.GamePhase != GamePhase.Bid || state.GameEnded || GetPlayersAmountThatNotBid() > 0)
        {
            return -1;
        }
        // Strict > keeps the earlier seat on a tie: bids of 2, 3 and 3 from seats 0, 1 and 2 make
        // seat 1 the winner.
        if (winnerId == -1)
        {
            for (int i = 0; i < state.Players.Length; i++)
            {
                if (isPlayerInGame(i) && (winnerId == -1 || state.Bids[i] > state.Bids[winnerId]))
                {
                    winnerId = i;
                }
            }
        }
        // The call fails if the given winner has surrendered or is out of range.
        if (!isPlayerInGame(winnerId))
        {
            return -1;
        }
        // Only the winner pays, and only their own bid.
        state.Players[winnerId].SpendMoney(state.Bids[winnerId]);
        state.BidWinnerId = winnerId;
        state.CurrentPlayerId = winnerId;
        state.GamePhase = GamePhase.SelectPlayerToStartGame;
        // The winner's id is logged, so a replay through applyLog gets the same winner even when
        // it was passed in.
        logs.Add(new GameStateLog(GameStateLogType.EndBid, winnerId));
        touch();
        return winnerId;
    }

    public int GetBidLevelOfPlayer(int playerId)
    {
        // -1 means the player has not bid yet, or there is no such player.
        return isPlayerId(playerId) ? state.Bids[playerId] : -1;
    }

    public List<PlayerInfo> GetPlayersThatNotBid()
    {
        List<PlayerInfo> players = new List<PlayerInfo>();
        for (int i = 0; i < state.Players.Length; i++)
        {
            if (isPlayerInGame(i) && state.Bids[i] == -1)
            {
                players.Add(state.Players[i]);
            }
        }
        return players;
    }

    public int GetPlayersAmountThatNotBid()
    {
        return GetPlayersThatNotBid().Count;
    }

    public bool SelectPlayerToStartGameAfterBid(int bidWinnerId, int selectedPlayerId)
    {
        bool result = false;
        // Only the bid winner chooses, and the winner may choose themselves.
        if (state.GamePhase == GamePhase.SelectPlayerToStartGame && !state.GameEnded && bidWinnerId == state.BidWinnerId
            && isPlayerInGame(selectedPlayerId))
        {
            startActionPhase(selectedPlayerId);
            logs.Add(new GameStateLog(GameStateLogType.SelectPlayerToStartAfterBid, selectedPlayerId));
            touch();
            result = true;
        }
        return result;
    }

    #endregion

    #region Turn: card, actions set, moves

    public bool SelectCard(int playerId, int cardIndex)
    {
        bool result = false;
        if (IsCardSelectionOperationExpected && playerId == state.CurrentPlayerId && CanCurrentPlayerSelectCard(cardIndex))
        {
            TurnState turn = state.Turn;
            Card card = state.ExposedCards[cardIndex];
            turn.Card = card;
            turn.CardIndex = cardIndex;
            // The cost depends on the slot position at the time of taking: slot 0 is free and slot
            // 5 costs 3.
            turn.CardCost = GetExposedCardCost(cardIndex);
            CurrentPlayer.SpendMoney(turn.CardCost);
            // The card's goods are given at once; UndoCardSelection takes them back.
            CurrentPlayer.AddGoodsToPlayer(card.GoodInfo);
            // The slot stays empty until the end of the turn.
            state.ExposedCards[cardIndex] = null;
            if (!card.HasAlternative)
            {
                // Cards without an alternative get set 0 here, so no SelectActionsSet is needed
                // for them.
                chooseActionsSet(0);
            }
            touch();
            result = true;
        }
        return result;
    }

    public bool SelectActionsSet(int playerId, int setId)
    {
        bool result = false;
        // Set 0 is the card's ActionsInfo and set 1 its AlternativeActionsInfo.
        if (IsActionsSetSelectionOperationExpected && playerId == state.CurrentPlayerId && (setId == 0 || setId == 1))
        {
            chooseActionsSet(setId);
            touch();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Applies one move of the current player (see the move kinds below). Returns false, changing nothing, when it is illegal.
    /// </summary>
    public bool MakeMove(MoveInfo move)
    {
        if (!isTurnInProgress() || move == null || move.ActionInfo == null || move.PlayerID != state.CurrentPlayerId)
        {
            return false;
        }
        // A copy is recorded so later changes to the caller's move cannot alter the undo record or
        // the replay log.
        MoveInfo moveCopy = new MoveInfo(move);
        // The record is taken before the move changes anything, and it is kept only if the move
        // succeeds.
        MoveRecord record = recordStateBeforeMove(moveCopy);
        bool done;
        switch (moveCopy.ActionInfo.ActionType)
        {
            case ActionType.NoAction:
                done = passRemainingActions();
                break;
            case ActionType.SkipAction:
                done = skipCurrentAction();
                break;
            case ActionType.AddShipToActions:
                done = addShip();
                break;
            case ActionType.AddSettlersToActions:
                done = addSettlers(moveCopy);
                break;
            case ActionType.DecideIfClaimBuilders:
                done = decideIfClaimBuilders(moveCopy);
                break;
            default:
                done = makeCardActionMove(moveCopy);
                break;
        }
        if (done)
        {
            state.Turn.Moves.Add(record);
            // Continent owners and token goods follow the new army positions. refreshBuildersOffer
            // then adds the Builders offer once the expected actions are used up.
            refreshBoardOwnership();
            refreshBuildersOffer();
            touch();
        }
        return done;
    }

    /// <summary>
    /// Ends the turn of the current player (a card and its set taken); actions still expected are dropped.
    /// </summary>
    public bool EndPlayersTurn(int playerId)
    {
        TurnState turn = state.Turn;
        if (state.GamePhase != GamePhase.Action || state.GameEnded || playerId != state.CurrentPlayerId || turn.Card == null
            || turn.ActionSetId == -1)
        {
            return false;
        }
        List<MoveInfo> doneMoves = new List<MoveInfo>();
        for (int i = 0; i < turn.Moves.Count; i++)
        {
            doneMoves.Add(turn.Moves[i].Move);
        }
        // The moves are the recorded copies, in the order they were made.
        ComplexPlayerTurnInfo turnInfo = new ComplexPlayerTurnInfo(playerId, turn.CardIndex, turn.ActionSetId, turn.SettlersUsed,
                                                                   turn.ShipUsed, turn.SettlersTargetPlayerId, doneMoves);
        turnInfo.BuildersUsed = turn.BuildersUsed;
        turnInfo.ActionInfo = copyActions(turn.ActionSetId == 0 ? turn.Card.ActionsInfo : turn.Card.AlternativeActionsInfo);
        state.LastCompletedTurn = turnInfo;
        // The log gets its own copy, so later use of LastCompletedTurn cannot change what is
        // replayed.
        logs.Add(new GameStateLog(GameStateLogType.PlayerTurn, playerId, 0, new ComplexPlayerTurnInfo(turnInfo)));

        // Removes the taken slot, which has been null since SelectCard. Cards to its right shift
        // left and become cheaper, and the drawn card goes to the dearest end. Taking slot 2 moves
        // cards 3 to 5 into slots 2 to 4 and puts the new card in slot 5.
        state.ExposedCards.RemoveAt(turn.CardIndex);
        // With an empty deck the row shrinks, and costs stay tied to position.
        if (state.Deck.Cards.Count > 0)
        {
            state.ExposedCards.Add(state.Deck.GetCards(1, true)[0]);
        }
        state.Turn = new TurnState();
        passTurnToNextPlayer();
        touch();
        return true;
    }

    public bool UndoLastMove()
    {
        List<MoveRecord> moves = state.Turn.Moves;
        if (moves.Count == 0)
        {
            return false;
        }
        MoveRecord record = moves[moves.Count - 1];
        moves.RemoveAt(moves.Count - 1);

        // Counters are set back through Spend/Add calls. Token goods are not restored here; they
        // follow from refreshBoardOwnership below.
        for (int i = 0; i < state.Players.Length; i++)
        {
            PlayerInfo player = state.Players[i];
            setMoney(player, record.Money[i]);
            setTroops(player, record.Troops[i]);
            setCities(player, record.Cities[i]);
            player.PlayerUsedWaterConnection = record.UsedWaterConnection[i];
            player.PlayerUsedAddShipToRegularMovementAction = record.UsedShip[i];
        }
        // Only the source and target regions named by the move were recorded, and these are the
        // only regions a move changes.
        foreach (KeyValuePair<FullRegionID, Dictionary<object, object>> region in record.Regions)
        {
            board.GetRegion(region.Key).SetupRegionFromDictionary(copyRegionState(region.Value));
        }
        state.BuilderCardUsed = record.BuilderCardUsed;
        state.SettlersCardUsed = record.SettlersCardUsed;

        // Restores the turn as it was before the move and puts the remaining moves back, since
        // Copy leaves Moves null. The undone move is exposed through LastCancelledMove.
        TurnState turn = record.TurnBefore.Copy();
        turn.Moves = moves;
        turn.LastCancelledMove = record.Move;
        state.Turn = turn;

        refreshBoardOwnership();
        touch();
        return true;
    }

    public bool UndoActionSetSelection()
    {
        bool result = false;
        if (CanPlayerUndoActionsSetSelection)
        {
            // The set's expected actions are dropped with it, and the card stays taken.
            state.Turn.ActionSetId = -1;
            state.Turn.ExpectedActions = new List<ActionInfo>();
            touch();
            result = true;
        }
        return result;
    }

    public bool UndoCardSelection()
    {
        bool result = false;
        if (CanPlayerUndoCardSelection)
        {
            TurnState turn = state.Turn;
            // The slot is still null here, because the card leaves the row only in EndPlayersTurn.
            state.ExposedCards[turn.CardIndex] = turn.Card;
            CurrentPlayer.AddAvailableMoney(turn.CardCost);
            CurrentPlayer.TakeGoodsFromPlayer(turn.Card.GoodInfo);
            state.Turn = new TurnState();
            touch();
            result = true;
        }
        return result;
    }

    public ActionInfo GetExpectedActionInfo()
    {
        List<ActionInfo> expected = state.Turn.ExpectedActions;
        // Returns copies, so callers cannot change the expected actions.
        return expected.Count > 0 ? new ActionInfo(expected[0]) : null;
    }

    public List<ActionInfo> GetExpectedActions()
    {
        return copyActions(state.Turn.ExpectedActions);
    }

    #endregion

    #region Face-up cards

    public List<Card> GetExposedCardsList()
    {
        // This is a new list holding the same Card objects; a taken card's slot holds null until
        // the turn ends.
        return new List<Card>(state.ExposedCards);
    }

    public Card GetExposedCard(int index)
    {
        return (index >= 0 && index < state.ExposedCards.Count) ? state.ExposedCards[index] : null;
    }

    public int GetExposedCardCost(int index)
    {
        // Positions beyond the six listed costs are free.
        return (index >= 0 && index < exposedCardsCosts.Length) ? exposedCardsCosts[index] : 0;
    }

    public bool CanCurrentPlayerSelectCard(int index)
    {
        // A taken (null) slot can never be selected.
        return GetExposedCard(index) != null && CurrentPlayer.Money >= GetExposedCardCost(index);
    }

    /// <summary>
    /// The card's set with MoveArmies, turned into MoveArmiesOverWater (empty if it has none), the id of that set,
    /// and whether the current player can pay the card and the ship.
    /// </summary>
    public bool CanCurrentPlayerAddShipToExposedCard(int index, out List<ActionInfo> shipActions, out int shipActionsSetId)
    {
        shipActions = new List<ActionInfo>();
        shipActionsSetId = -1;
        Card card = GetExposedCard(index);
        List<ActionInfo> set;
        int setId;
        // A ship can be added only on sea maps, and only to a card with MoveArmies in one of its
        // sets.
        if (card == null || !state.SeaMapRulesApplied || !card.DoesCardIncludeActionType(ActionType.MoveArmies, out set, out setId))
        {
            return false;
        }
        shipActions = copyActions(set);
        for (int i = 0; i < shipActions.Count; i++)
        {
            if (shipActions[i].ActionType == ActionType.MoveArmies)
            {
                shipActions[i].ActionType = ActionType.MoveArmiesOverWater;
            }
        }
        shipActionsSetId = setId;
        // The out values are filled even when money is short. A card in slot 3 costs 2, plus 1 for
        // the ship, so 3 coins are needed.
        return CurrentPlayer.Money >= GetExposedCardCost(index) + shipCost;
    }

    /// <summary>
    /// On sea maps a ship (once a turn, for a coin) turns the expected MoveArmies into MoveArmiesOverWater.
    /// </summary>
    public bool CanCurrentPlayerAddShip()
    {
        // ShipUsed limits the ship to once a turn. MoveArmies must still be expected, since only
        // expected actions are converted.
        return state.SeaMapRulesApplied && !state.Turn.ShipUsed && hasExpectedAction(ActionType.MoveArmies) && CurrentPlayer.Money >= shipCost;
    }

    /// <summary>
    /// Settlers: in a game with the expansion, once per game, during the player's turn while PlaceNewArmies is expected, for 2 coins.
    /// </summary>
    public bool CanPlayerSelectSettlersCard(int playerId, bool ignoreMoney)
    {
        // ignoreMoney lets a caller check every condition except the 2 coins.
        return state.MountainsBuildersSettlersGame && !state.SettlersCardUsed && isTurnInProgress() && playerId == state.CurrentPlayerId
            && hasExpectedAction(ActionType.PlaceNewArmies) && (ignoreMoney || state.Players[playerId].Money >= settlersCost);
    }

    public bool HasCurrentPlayerEnoughGoodsToClaimBuildersCard()
    {
        return GoodInfo.DoesGoodsCollectionContainsGoodsCollection(CurrentPlayer.OwnedGoods, GetBuildersGoodsCollection());
    }

    /// <summary>
    /// Goods of the type still to come: in the deck and on the face-up cards.
    /// </summary>
    public int GetNumberOfGoodsLeftOfType(GoodType goodType, bool withUniversal)
    {
        int amount = state.Deck.GetNumberOfGoodsLeftOfType(goodType, withUniversal);
        List<Card> exposedCards = state.ExposedCards;
        for (int i = 0; i < exposedCards.Count; i++)
        {
            Card card = exposedCards[i];
            // A taken slot is null and is skipped. Universal goods count only when withUniversal
            // is set.
            if (card != null && (card.GoodInfo.GoodType == goodType || (withUniversal && card.GoodInfo.GoodType == GoodType.Universal)))
            {
                amount += card.GoodInfo.Amount;
            }
        }
        return amount;
    }

    #endregion

    #region Players

    /// <summary>
    /// All players (surrendered ones too) in turn order, from the first player (seat order before it is chosen).
    /// </summary>
    public PlayerInfo[] GetPlayersInOrder()
    {
        int playersNumber = state.Players.Length;
        // Before the first player is chosen, StartPlayerId is -1 and seat 0 leads.
        int first = state.StartPlayerId >= 0 ? state.StartPlayerId : 0;
        PlayerInfo[] players = new PlayerInfo[playersNumber];
        for (int i = 0; i < playersNumber; i++)
        {
            // With 4 players and first player 2, the order is 2, 3, 0, 1.
            players[i] = state.Players[(first + i) % playersNumber];
        }
        return players;
    }

    public List<PlayerInfo> GetPlayersInGame()
    {
        List<PlayerInfo> players = new List<PlayerInfo>();
        for (int i = 0; i < state.Players.Length; i++)
        {
            if (!state.Players[i].Surrendered)
            {
                players.Add(state.Players[i]);
            }
        }
        return players;
    }

    public int GetNumberOfHumanPlayers()
    {
        int count = 0;
        for (int i = 0; i < state.Players.Length; i++)
        {
            if (state.Players[i].PlayerType == PlayerType.Human)
            {
                count++;
            }
        }
        return count;
    }

    public int GetNumberOfHumanPlayersInGame()
    {
        int count = 0;
        for (int i = 0; i < state.Players.Length; i++)
        {
            if (state.Players[i].PlayerType == PlayerType.Human && !state.Players[i].Surrendered)
            {
                count++;
            }
        }
        return count;
    }

    public bool IsAnyHumanPlayerInGame()
    {
        return GetNumberOfHumanPlayersInGame() > 0;
    }

    /// <summary>
    /// The player leaves the game; a turn in progress is undone and the turn passes on, a bid winner who has not chosen
    /// yet leaves the start to the next player, and the game ends when fewer than two players remain.
    /// </summary>
    public bool MarkPlayerAsSurrendered(int playerId)
    {
        if (!isPlayerInGame(playerId) || state.GameEnded)
        {
            return false;
        }
        bool playersTurn = state.GamePhase == GamePhase.Action && playerId == state.CurrentPlayerId;
        if (playersTurn)
        {
            // The turn is undone while the player is still current and in game, so the card
            // returns to the row and money, armies and regions are back before the player leaves.
            undoTurnInProgress();
        }
        state.Players[playerId].Surrendered = true;
        logs.Add(new GameStateLog(GameStateLogType.PlayerSurrendered, playerId));

        // With fewer than two players left the game ends at once, in any phase.
        if (getNumberOfPlayersInGame() < 2)
        {
            endGame();
        }
        else if (state.GamePhase == GamePhase.Bid)
        {
            // The surrendered player's missing bid no longer blocks EndBid, because only players
            // in game are counted.
            state.CurrentPlayerId = getNextPlayerInGame(-1);
        }
        else if (state.GamePhase == GamePhase.SelectPlayerToStartGame && playerId == state.BidWinnerId)
        {
            // No choice is made: the next player in game after the leaving winner starts.
            startActionPhase(getNextPlayerInGame(playerId));
        }
        else if (playersTurn)
        {
            // Only the current player's surrender passes the turn; another player's surrender
            // leaves the turn where it is.
            passTurnToNextPlayer();
        }
        touch();
        return true;
    }

    #endregion

    #region Victory points and results

    public int GetPlayersVictoryPoints(int playerId)
    {
        int points = 0;
        if (isPlayerId(playerId))
        {
            // Without a board, the region and continent parts are 0.
            points = GetPlayersVictoryPoinstForRegions(playerId) + GetPlayersVictoryPointsForContinents(playerId)
                + state.Players[playerId].GetVictoryPointFromOwnedGoods(true);
        }
        return points;
    }

    public int GetPlayersVictoryPointsAtBeginningOfHisLastTurn(int playerId)
    {
        // Set in beginTurn; this is 0 before the player's first turn of the game.
        return isPlayerId(playerId) ? state.VictoryPointsAtTurnStart[playerId] : 0;
    }

    public int GetPlayersVictoryPoinstForRegions(int playerId)
    {
        int points = 0;
        if (board != null)
        {
            List<Region> regions = board.GetRegions();
            for (int i = 0; i < regions.Count; i++)
            {
                if (regions[i].GetWinningPlayerInRegion() == playerId)
                {
                    points += regions[i].GetVictoryPointsNumberForControllingRegion();
                }
            }
        }
        return points;
    }

    public int GetPlayersVictoryPointsForContinents(int playerId)
    {
        int points = 0;
        if (board != null)
        {
            List<Continent> continents = board.GetContinents();
            for (int i = 0; i < continents.Count; i++)
            {
                if (continents[i].GetWinningPlayerOnContinent() == playerId)
                {
                    points += continents[i].GetVictoryPointsNumberForControllingContinent();
                }
            }
        }
        return points;
    }

    /// <summary>
    /// Players by place in a finished game (gameIndex from 0); results are indexed by player id. Results null when
    /// that game has no results.
    /// </summary>
    public PlayerInfo[] GetPlayersInWinOrder(int gameIndex, out PlayerGameResult[] results)
    {
        results = new PlayerGameResult[state.Players.Length];
        for (int i = 0; i < results.Length; i++)
        {
            results[i] = state.Players[i].GetGameResult(gameIndex);
            // If any result is missing, the results are null and the players come back in seat
            // order.
            if (results[i] == null)
            {
                results = null;
                return (PlayerInfo[])state.Players.Clone();
            }
        }
        return sortPlayersByPlace(results);
    }

    /// <summary>
    /// Players by place over the finished games of the set (summed results, indexed by player id).
    /// </summary>
    public PlayerInfo[] GetPlayerInWinOrderInSet(out PlayerGameResult[] results)
    {
        results = new PlayerGameResult[state.Players.Length];
        for (int i = 0; i < results.Length; i++)
        {
            results[i] = state.Players[i].GetSummedGamesResult();
        }
        // Places are worked out again from the summed results, so they can differ from any single
        // game's places.
        setPlaces(results);
        return sortPlayersByPlace(results);
    }

    #endregion

    #region Next game, restart, replay

    /// <summary>
    /// Starts the whole set again: results cleared, every player back in, game 1.
    /// </summary>
    public void RestartGame()
    {
        for (int i = 0; i < state.Players.Length; i++)
        {
            // Surrender is lifted before setupNewGame, so every player gets start armies again.
            state.Players[i].CleanFinishedGamesResults();
            state.Players[i].Surrendered = false;
        }
        state.GameNumber = 1;
        setupNewGame();
    }

    public void StartNewGameInSet()
    {
        // Does nothing unless the current game has ended and the set has games left. Surrendered
        // players stay out of later games.
        if (IsCurrentGameEnded && !IsSetOfGamesEnded)
        {
            state.GameNumber++;
            setupNewGame();
        }
    }

    /// <summary>
    /// Takes the current game back to just before the last bid, turn or surrender of the player and returns the
    /// logs from that point on, to be replayed through this class (which logs them again).
    /// </summary>
    public List<GameStateLog> RevertGameStateToLastActivityOfPlayer(int playerId)
    {
        List<GameStateLog> logsToReplay = new List<GameStateLog>();
        int lastActivity = -1;
        for (int i = logs.Count - 1; i >= 0; i--)
        {
            GameStateLogType type = logs[i].LogType;
            // Only bids, turns and surrenders count; EndBid and first-player logs that carry the
            // player's id do not.
            if (logs[i].PlayerID == playerId && (type == GameStateLogType.PlayerBid || type == GameStateLogType.PlayerTurn
                                                 || type == GameStateLogType.PlayerSurrendered))
            {
                lastActivity = i;
                break;
            }
        }
        // If no such log is found, nothing changes and the returned list is empty.
        if (lastActivity >= 0)
        {
            // The old list is kept because restoreGameStart replaces logs with a new one, which
            // the replayed calls fill again.
            List<GameStateLog> gameLogs = logs;
            restoreGameStart();
            // Logs before the activity are replayed. The activity and everything after it are
            // returned, with the activity first.
            for (int i = 0; i < lastActivity; i++)
            {
                applyLog(gameLogs[i]);
            }
            logsToReplay.AddRange(gameLogs.GetRange(lastActivity, gameLogs.Count - lastActivity));
        }
        return logsToReplay;
    }

    #endregion

    #region Game setup

    private void setupNewGame()
    {
        int playersNumber = state.Players.Length;
        state.RoundsAmount = GetRoundsAmountForPlayersNumber(playersNumber);
        state.RoundNumber = 1;
        state.GamePhase = GamePhase.Bid;
        state.GameEnded = false;
        state.BidWinnerId = -1;
        state.StartPlayerId = -1;
        state.Bids = new int[playersNumber];
        for (int i = 0; i < playersNumber; i++)
        {
            state.Bids[i] = -1;
            // Start money uses the full seat count, surrendered players included.
            state.Players[i].PreparePlayerToNewGame(GetStartMoneyForPlayersNumber(playersNumber));
        }
        // The current player becomes the first seat still in game.
        state.CurrentPlayerId = getNextPlayerInGame(-1);
        state.VictoryPointsAtTurnStart = new int[playersNumber];
        state.BuilderCardUsed = false;
        state.SettlersCardUsed = false;
        state.Turn = new TurnState();
        state.LastCompletedTurn = null;
        state.StartTime = GlobalConsts.NowTimeInMilliseconds;
        state.LastMoveTime = state.StartTime;
        // Dealt before the bid: the AI values the face-up cards to bid.
        state.Deck = new Deck(playersNumber);
        state.ExposedCards = state.Deck.GetCards(exposedCardsCosts.Length, true);
        setupBoardForNewGame();
        logs = new List<GameStateLog>();
        // The snapshot is taken after dealing and board setup, so a revert replays with the same
        // deck order, face-up cards, tokens, mountains and start armies.
        gameStartState = serialize(state);
        gameStartRegions = getRegionsState();
    }

    private void setupBoardForNewGame()
    {
        state.GoodTokenHolders = new int[0];
        if (board == null)
        {
            return;
        }
        state.SeaMapRulesApplied = false;
        for (int i = 0; i < board.Maps.Count; i++)
        {
            // Sea rules apply if any of the maps is a sea map.
            state.SeaMapRulesApplied |= board.Maps[i].IsSeaMap;
        }
        state.CityPower = board.Maps.Count > 0 ? board.Maps[0].CityPower : Map.DefaultCityPower;
        if (board.Maps.Count > 0)
        {
            GoodInfo.SetupPointsTiersForMap(board.Maps[0].MapPrefabNumber);
        }

        List<Region> regions = board.GetRegions();
        for (int i = 0; i < regions.Count; i++)
        {
            // Each region is cleared before tokens, mountains and armies are placed.
            regions[i].ResetRegion();
            // Each token is a random basic good.
            if (state.GoodsTokenGame && regions[i].HasGoodToken)
            {
                // Unity's int Random.Range excludes its upper bound, so the index runs from 0 to
                // NumberOfBasicGoodsTypes - 1.
                regions[i].GoodToken = GoodInfo.GetGoodTypeFromIndex(UnityEngine.Random.Range(0, GoodInfo.NumberOfBasicGoodsTypes));
            }
        }
        if (state.MountainsBuildersSettlersGame)
        {
            // One mountain token on a random region of each continent, start region excluded.
            List<Continent> continents = board.GetContinents();
            for (int i = 0; i < continents.Count; i++)
            {
                List<Region> candidates = continents[i].GetRegions().FindAll(r => !r.IsStartCity);
                if (candidates.Count > 0)
                {
                    // The same exclusive bound applies. A continent holding only the start region
                    // gets no mountain.
                    candidates[UnityEngine.Random.Range(0, candidates.Count)].MountainToken = true;
                }
            }
        }
        Region startRegion = board.GetStartRegion();
        if (startRegion != null)
        {
            for (int i = 0; i < state.Players.Length; i++)
            {
                // Surrendered players can exist here only in later games of a set, and they get no
                // armies.
                if (!state.Players[i].Surrendered)
                {
                    state.Players[i].SpendTroops(startArmiesInStartRegion);
                    startRegion.AddTroopsOfPlayerToRegion(i, startArmiesInStartRegion);
                }
            }
        }
        state.GoodTokenHolders = new int[regions.Count];
        for (int i = 0; i < regions.Count; i++)
        {
            // Holders are reset to -1 after ResetRegion, so refreshBoardOwnership below only adds
            // token goods and takes none from last game's holders.
            state.GoodTokenHolders[i] = -1;
        }
        refreshBoardOwnership();
    }

    private void startActionPhase(int firstPlayerId)
    {
        // StartPlayerId marks where rounds begin and end in passTurnToNextPlayer.
        state.StartPlayerId = firstPlayerId;
        state.CurrentPlayerId = firstPlayerId;
        state.GamePhase = GamePhase.Action;
        beginTurn();
    }

    #endregion

    #region Turn helpers

    private bool isTurnInProgress()
    {
        return state.GamePhase == GamePhase.Action && !state.GameEnded && state.Turn.Card != null;
    }

    private void chooseActionsSet(int setId)
    {
        TurnState turn = state.Turn;
        turn.ActionSetId = setId;
        // The actions are copied, so lowering amounts or adding a ship never changes the card's
        // own lists.
        turn.ExpectedActions = copyActions(setId == 0 ? turn.Card.ActionsInfo : turn.Card.AlternativeActionsInfo);
        // A set with no actions gets the Builders offer here straight away, if the player can
        // claim it.
        refreshBuildersOffer();
    }

    private bool hasExpectedAction(ActionType actionType)
    {
        return ActionInfo.IncludesActionType(actionType, state.Turn.ExpectedActions);
    }

    // NoAction: the player ends the moves of this turn; everything still expected is dropped.
    private bool passRemainingActions()
    {
        state.Turn.ExpectedActions.Clear();
        // Passing is marked as declining, so refreshBuildersOffer, which runs after the move, does
        // not offer the card again this turn.
        state.Turn.BuildersDeclined = true;
        return true;
    }

    // SkipAction: the rest of the current expected action is dropped.
    private bool skipCurrentAction()
    {
        List<ActionInfo> expected = state.Turn.ExpectedActions;
        if (expected.Count == 0)
        {
            return false;
        }
        // Skipping the Builders offer counts as declining it.
        if (expected[0].ActionType == ActionType.DecideIfClaimBuilders)
        {
            state.Turn.BuildersDeclined = true;
        }
        expected.RemoveAt(0);
        return true;
    }

    // Ship (sea maps): 1 coin turns the expected MoveArmies into MoveArmiesOverWater.
    private bool addShip()
    {
        TurnState turn = state.Turn;
        if (!CanCurrentPlayerAddShip())
        {
            return false;
        }
        CurrentPlayer.SpendMoney(shipCost);
        for (int i = 0; i < turn.ExpectedActions.Count; i++)
        {
            if (turn.ExpectedActions[i].ActionType == ActionType.MoveArmies)
            {
                // The expected actions are the turn's copies, so the card itself stays unchanged.
                turn.ExpectedActions[i].ActionType = ActionType.MoveArmiesOverWater;
            }
        }
        turn.ShipUsed = true;
        CurrentPlayer.PlayerUsedAddShipToRegularMovementAction = true;
        return true;
    }

    // Settlers: 2 coins go to the target player; this turn's new armies may also be placed in the target's cities.
    private bool addSettlers(MoveInfo move)
    {
        int targetId = move.ActionData != null ? move.ActionData.TargetId : -1;
        // The target must be another seat.
        if (!CanPlayerSelectSettlersCard(state.CurrentPlayerId, false) || !isPlayerId(targetId) || targetId == state.CurrentPlayerId)
        {
            return false;
        }
        CurrentPlayer.SpendMoney(settlersCost);
        state.Players[targetId].AddAvailableMoney(settlersCost);
        state.Turn.SettlersUsed = true;
        state.Turn.SettlersTargetPlayerId = targetId;
        state.SettlersCardUsed = true;
        return true;
    }

    private bool decideIfClaimBuilders(MoveInfo move)
    {
        List<ActionInfo> expected = state.Turn.ExpectedActions;
        if (expected.Count == 0 || expected[0].ActionType != ActionType.DecideIfClaimBuilders)
        {
            return false;
        }
        if (move.ActionData != null && move.ActionData.Decision)
        {
            if (!canClaimBuilders())
            {
                return false;
            }
            // Claiming turns the offer into a single BuildCity that the next move must fulfil.
            expected[0] = BuildersCardAction;
            state.BuilderCardUsed = true;
            state.Turn.BuildersUsed = true;
        }
        else
        {
            expected.RemoveAt(0);
            state.Turn.BuildersDeclined = true;
        }
        return true;
    }

    private bool canClaimBuilders()
    {
        return state.MountainsBuildersSettlersGame && !state.BuilderCardUsed && HasCurrentPlayerEnoughGoodsToClaimBuildersCard();
    }

    // The Builders card is offered (as the expected action DecideIfClaimBuilders) once the card's actions are done or
    // skipped, if the player has the goods; declining or passing drops the offer for this turn.
    private void refreshBuildersOffer()
    {
        TurnState turn = state.Turn;
        // The offer is made only after a set is chosen and nothing more is expected. Once the card
        // is claimed, BuilderCardUsed keeps canClaimBuilders false.
        if (turn.Card != null && turn.ActionSetId != -1 && turn.ExpectedActions.Count == 0 && !turn.BuildersDeclined && canClaimBuilders())
        {
            turn.ExpectedActions.Add(new ActionInfo(ActionType.DecideIfClaimBuilders, 1));
        }
    }

    // PlaceNewArmies, MoveArmies(OverWater), BuildCity, DestroyArmies against the current expected action.
    private bool makeCardActionMove(MoveInfo move)
    {
        List<ActionInfo> expectedActions = state.Turn.ExpectedActions;
        ActionType type = move.ActionInfo.ActionType;
        int amount = move.ActionInfo.Amount;
        ActionData data = move.ActionData;
        if (expectedActions.Count == 0 || !ActionInfo.IsActionTypeCardActionType(type) || data == null || data.TargetRegion == null)
        {
            return false;
        }
        ActionInfo expected = expectedActions[0];
        // A MoveArmies move fits an expected MoveArmiesOverWater, which is the ship case; whether
        // water links count is taken from the expected action. The amount may be partial: 2 of an
        // expected 3 leaves 1 still expected.
        bool matches = type == expected.ActionType
            || (type == ActionType.MoveArmies && expected.ActionType == ActionType.MoveArmiesOverWater);
        if (!matches || amount < 1 || amount > expected.Amount)
        {
            return false;
        }

        PlayerInfo player = CurrentPlayer;
        Region target = data.TargetRegion;
        switch (type)
        {
            case ActionType.PlaceNewArmies:
                if (!target.CanPlayerRecruitInRegion(player.ID, state.Turn.SettlersTargetPlayerId) || player.AvailableTroops < amount)
                {
                    return false;
                }
                player.SpendTroops(amount);
                target.AddTroopsOfPlayerToRegion(player.ID, amount);
                break;
            case ActionType.MoveArmies:
            case ActionType.MoveArmiesOverWater:
                Region source = data.SourceRegion;
                bool overWater = expected.ActionType == ActionType.MoveArmiesOverWater;
                if (source == null || !source.IsRegionNeighbourOfRegion(target, overWater)
                    || source.GetNumberOfTroopsOfPlayerInRegion(player.ID) - (source.MountainToken ? 1 : 0) < amount)
                {
                    return false;
                }
                source.RemoveTroopsOfPlayerFromRegion(player.ID, amount);
                target.AddTroopsOfPlayerToRegion(player.ID, amount);
                // The flag is set only when the regions are not land neighbours, meaning the move
                // used a water link.
                if (!source.IsRegionNeighbourOfRegion(target))
                {
                    player.PlayerUsedWaterConnection = true;
                }
                // Entering a region takes all its coins.
                player.AddAvailableMoney(target.TakeAllCoins());
                break;
            case ActionType.BuildCity:
                if (!target.CanPlayerBuildCityInRegion(player.ID) || player.AvailableCities < amount)
                {
                    return false;
                }
                player.SpendCities(amount);
                target.AddCityOfPlayerToRegion(player.ID, amount);
                break;
            case ActionType.DestroyArmies:
                int victimId = data.TargetId;
                // The victim's armies go back to the victim's supply.
                if (!isPlayerId(victimId) || target.GetNumberOfTroopsOfPlayerInRegion(victimId) < amount)
                {
                    return false;
                }
                target.RemoveTroopsOfPlayerFromRegion(victimId, amount);
                state.Players[victimId].AddAvailableTroops(amount);
                break;
        }
        // The amount is changed in place on the turn's copy, and the action is dropped only when
        // it is used up.
        expected.Amount -= amount;
        if (expected.Amount == 0)
        {
            expectedActions.RemoveAt(0);
        }
        return true;
    }

    private MoveRecord recordStateBeforeMove(MoveInfo move)
    {
        int playersNumber = state.Players.Length;
        MoveRecord record = new MoveRecord();
        record.Move = move;
        record.TurnBefore = state.Turn.Copy();
        // Every player's counters are kept, since Settlers pays another player and DestroyArmies
        // returns another player's armies.
        record.Money = new int[playersNumber];
        record.Troops = new int[playersNumber];
        record.Cities = new int[playersNumber];
        record.UsedWaterConnection = new bool[playersNumber];
        record.UsedShip = new bool[playersNumber];
        for (int i = 0; i < playersNumber; i++)
        {
            PlayerInfo player = state.Players[i];
            record.Money[i] = player.Money;
            record.Troops[i] = player.AvailableTroops;
            record.Cities[i] = player.AvailableCities;
            record.UsedWaterConnection[i] = player.PlayerUsedWaterConnection;
            record.UsedShip[i] = player.PlayerUsedAddShipToRegularMovementAction;
        }
        record.Regions = new Dictionary<FullRegionID, Dictionary<object, object>>();
        if (move.ActionData != null)
        {
            // The target is stored before the source; if they are the same region it is stored
            // once.
            addRegionState(record.Regions, move.ActionData.TargetRegion);
            addRegionState(record.Regions, move.ActionData.SourceRegion);
        }
        record.BuilderCardUsed = state.BuilderCardUsed;
        record.SettlersCardUsed = state.SettlersCardUsed;
        return record;
    }

    private void undoTurnInProgress()
    {
        // Order matters: moves come first, then the set choice, then the card, because each undo
        // requires the later steps to be undone already.
        while (UndoLastMove())
        {
        }
        if (CanPlayerUndoActionsSetSelection)
        {
            UndoActionSetSelection();
        }
        if (CanPlayerUndoCardSelection)
        {
            UndoCardSelection();
        }
        // The turn is cleared in any case, for example when no card was taken.
        state.Turn = new TurnState();
    }

    private void beginTurn()
    {
        state.Turn = new TurnState();
        // Points are taken before the turn starts, for
        // GetPlayersVictoryPointsAtBeginningOfHisLastTurn.
        state.VictoryPointsAtTurnStart[state.CurrentPlayerId] = GetPlayersVictoryPoints(state.CurrentPlayerId);
        // The water-connection flag covers one turn only.
        CurrentPlayer.PlayerUsedWaterConnection = false;
    }

    // Next player in seat order; a round ends when the turn passes the first player's seat; the game ends after the last round.
    private void passTurnToNextPlayer()
    {
        if (getNumberOfPlayersInGame() < 2)
        {
            endGame();
            return;
        }
        int playersNumber = state.Players.Length;
        bool newRound = false;
        int next = state.CurrentPlayerId;
        // The loop ends because at least two players are in game, as checked above.
        do
        {
            next = (next + 1) % playersNumber;
            // Seats skipped as surrendered are checked too. With 4 players, start player 0
            // surrendered and current player 3, seat 0 is passed over, so player 1 starts a new
            // round.
            newRound |= next == state.StartPlayerId;
        } while (state.Players[next].Surrendered);

        if (newRound)
        {
            // After the last round the game ends instead of starting round RoundsAmount + 1.
            if (state.RoundNumber >= state.RoundsAmount)
            {
                endGame();
                return;
            }
            state.RoundNumber++;
        }
        state.CurrentPlayerId = next;
        beginTurn();
    }

    private void endGame()
    {
        state.GameEnded = true;
        // No card is held after the end, so the undo checks return false.
        state.Turn = new TurnState();
        int playersNumber = state.Players.Length;
        PlayerGameResult[] results = new PlayerGameResult[playersNumber];
        int[] regionsVPs = new int[playersNumber];
        int[] continentsVPs = new int[playersNumber];
        int[] goodsVPs = new int[playersNumber];
        for (int i = 0; i < playersNumber; i++)
        {
            PlayerInfo player = state.Players[i];
            regionsVPs[i] = GetPlayersVictoryPoinstForRegions(i);
            continentsVPs[i] = GetPlayersVictoryPointsForContinents(i);
            goodsVPs[i] = player.GetVictoryPointFromOwnedGoods(true);
            int ownedRegions = board != null ? board.GetRegionsNumberControlledByPlayer(i) : 0;
            results[i] = new PlayerGameResult(0, player.OwnedGoods, player.OwnedGoodsFromTokens,
                                              regionsVPs[i] + continentsVPs[i] + goodsVPs[i], regionsVPs[i], continentsVPs[i], goodsVPs[i],
                                              ownedRegions, player.Money, player.TroopsOnBoardNumber);
        }
        // Places need every player's result, so they are set before any result is stored.
        setPlaces(results);
        for (int i = 0; i < playersNumber; i++)
        {
            PlayerGameResult r = results[i];
            // The result is stored at GameNumber - 1, which is the 0-based gameIndex that
            // GetPlayersInWinOrder reads.
            state.Players[i].AddGameResult(state.GameNumber - 1, r.Place, r.TotalVPs, r.RegionsVPs, r.ContinentsVPs, r.GoodsVPs,
                                           r.OwnedRegions, r.TroopsOnBoard);
        }
    }

    #endregion

    #region Board helpers

    // Continent owners (Continent only follows its regions after Start) and the goods of the good tokens, held by
    // the owner of their region as temporary goods.
    private void refreshBoardOwnership()
    {
        if (board == null)
        {
            return;
        }
        List<Continent> continents = board.GetContinents();
        for (int i = 0; i < continents.Count; i++)
        {
            continents[i].CheckForNewOwner();
        }
        if (!state.GoodsTokenGame)
        {
            return;
        }
        List<Region> regions = board.GetRegions();
        // The loop is bounded by both lengths, since the holders array is empty when the game was
        // set up without a board.
        for (int i = 0; i < regions.Count && i < state.GoodTokenHolders.Length; i++)
        {
            Region region = regions[i];
            if (!region.HasGoodToken || region.GoodToken == GoodType.NoGood)
            {
                continue;
            }
            int owner = region.GetWinningPlayerInRegion();
            int holder = state.GoodTokenHolders[i];
            // A change of owner moves one good. With holder 2 and new owner 0, player 2 loses one
            // good of the token's type and player 0 gains it; -1 on either side means nobody.
            if (owner != holder)
            {
                if (isPlayerId(holder))
                {
                    state.Players[holder].TakeGoodsFromPlayer(new GoodInfo(region.GoodToken, 1), true);
                }
                if (isPlayerId(owner))
                {
                    state.Players[owner].AddGoodsToPlayer(new GoodInfo(region.GoodToken, 1), true);
                }
                state.GoodTokenHolders[i] = owner;
            }
        }
    }

    private Dictionary<FullRegionID, Dictionary<object, object>> getRegionsState()
    {
        Dictionary<FullRegionID, Dictionary<object, object>> regionsState = new Dictionary<FullRegionID, Dictionary<object, object>>();
        if (board != null)
        {
            List<Region> regions = board.GetRegions();
            for (int i = 0; i < regions.Count; i++)
            {
                addRegionState(regionsState, regions[i]);
            }
        }
        return regionsState;
    }

    private static void addRegionState(Dictionary<FullRegionID, Dictionary<object, object>> regionsState, Region region)
    {
        if (region != null)
        {
            FullRegionID id = region.GetFullRegionID();
            // The first state stored for a region wins, which is the state before the move.
            if (!regionsState.ContainsKey(id))
            {
                regionsState.Add(id, copyRegionState(region.GetDictionaryOfRegion()));
            }
        }
    }

    // Region.GetDictionaryOfRegion hands out its live arrays (and SetupRegionFromDictionary keeps the given ones).
    private static Dictionary<object, object> copyRegionState(Dictionary<object, object> regionState)
    {
        Dictionary<object, object> copy = new Dictionary<object, object>();
        foreach (KeyValuePair<object, object> entry in regionState)
        {
            int[] array = entry.Value as int[];
            // Only int[] values are cloned; other values are shared.
            copy.Add(entry.Key, array != null ? array.Clone() : entry.Value);
        }
        return copy;
    }

    private void restoreGameStart()
    {
        State restored = (State)deserialize(gameStartState);
        PlayerInfo[] players = state.Players;
        // The Players array object stays the same but now holds the deserialized players. Holders
        // of the array see the restored game, while single PlayerInfo references held elsewhere
        // keep the old objects.
        Array.Copy(restored.Players, players, players.Length);
        restored.Players = players;
        state = restored;
        if (board != null)
        {
            foreach (KeyValuePair<FullRegionID, Dictionary<object, object>> region in gameStartRegions)
            {
                board.GetRegion(region.Key).SetupRegionFromDictionary(copyRegionState(region.Value));
            }
        }
        refreshBoardOwnership();
        // Logs are cleared; the replay in RevertGameStateToLastActivityOfPlayer logs the applied
        // entries again.
        logs = new List<GameStateLog>();
    }

    private void applyLog(GameStateLog log)
    {
        switch (log.LogType)
        {
            case GameStateLogType.PlayerBid:
                Bid(log.PlayerID, log.BidValue);
                break;
            case GameStateLogType.EndBid:
                EndBid(log.PlayerID);
                break;
            case GameStateLogType.SelectPlayerToStartAfterBid:
                // The log keeps only the chosen player; the winner comes from the replayed EndBid.
                SelectPlayerToStartGameAfterBid(state.BidWinnerId, log.PlayerID);
                break;
            case GameStateLogType.PlayerSurrendered:
                MarkPlayerAsSurrendered(log.PlayerID);
                break;
            case GameStateLogType.PlayerTurn:
                ComplexPlayerTurnInfo turn = log.PlayerTurnInfo;
                // The card index is the slot at selection time, which is valid again because the
                // row is rebuilt by replaying in order.
                SelectCard(turn.PlayerId, turn.SelectedActionCardId);
                // For a card without an alternative, set 0 is already chosen and this call fails
                // without changing anything.
                SelectActionsSet(turn.PlayerId, turn.SelectedActionSetId);
                for (int i = 0; i < turn.DoneMoves.Count; i++)
                {
                    MakeMove(turn.DoneMoves[i]);
                }
                EndPlayersTurn(turn.PlayerId);
                break;
        }
    }

    #endregion

    #region Small helpers

    private PlayerInfo getPlayerOrNull(int playerId)
    {
        return isPlayerId(playerId) ? state.Players[playerId] : null;
    }

    private bool isPlayerId(int playerId)
    {
        return playerId >= 0 && playerId < state.Players.Length;
    }

    private bool isPlayerInGame(int playerId)
    {
        return isPlayerId(playerId) && !state.Players[playerId].Surrendered;
    }

    private int getNumberOfPlayersInGame()
    {
        int count = 0;
        for (int i = 0; i < state.Players.Length; i++)
        {
            if (!state.Players[i].Surrendered)
            {
                count++;
            }
        }
        return count;
    }

    // The first player in game after the given seat (-1: from seat 0).
    private int getNextPlayerInGame(int afterPlayerId)
    {
        int playersNumber = state.Players.Length;
        for (int step = 1; step <= playersNumber; step++)
        {
            // The index wraps: with 4 players, seat 0 comes after seat 3, and -1 starts at seat 0.
            int id = (afterPlayerId + step + playersNumber) % playersNumber;
            if (!state.Players[id].Surrendered)
            {
                return id;
            }
        }
        // Reached only when every player has surrendered.
        return Mathf.Max(afterPlayerId, 0);
    }

    // Places from 1: surrendered players last, then more VPs, more money, more armies on the board, more regions;
    // full ties share a place.
    private void setPlaces(PlayerGameResult[] results)
    {
        for (int i = 0; i < results.Length; i++)
        {
            int place = 1;
            for (int j = 0; j < results.Length; j++)
            {
                // A place is 1 plus the number of players ranked strictly before, so VPs of 10, 10
                // and 8 give places 1, 1 and 3.
                if (compareResults(j, results[j], i, results[i]) < 0)
                {
                    place++;
                }
            }
            results[i].Place = place;
        }
    }

    // Negative when player a ranks before player b.
    private int compareResults(int a, PlayerGameResult resultA, int b, PlayerGameResult resultB)
    {
        // false sorts before true, so players still in game rank before surrendered ones.
        int comparison = state.Players[a].Surrendered.CompareTo(state.Players[b].Surrendered);
        if (comparison == 0) comparison = resultB.TotalVPs.CompareTo(resultA.TotalVPs);
        if (comparison == 0) comparison = resultB.Money.CompareTo(resultA.Money);
        if (comparison == 0) comparison = resultB.TroopsOnBoard.CompareTo(resultA.TroopsOnBoard);
        if (comparison == 0) comparison = resultB.OwnedRegions.CompareTo(resultA.OwnedRegions);
        return comparison;
    }

    private PlayerInfo[] sortPlayersByPlace(PlayerGameResult[] results)
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < results.Length; i++)
        {
            ids.Add(i);
        }
        // Equal places keep seat order.
        ids.Sort((a, b) => results[a].Place != results[b].Place ? results[a].Place.CompareTo(results[b].Place) : a.CompareTo(b));
        PlayerInfo[] players = new PlayerInfo[ids.Count];
        for (int i = 0; i < ids.Count; i++)
        {
            players[i] = state.Players[ids[i]];
        }
        return players;
    }

    private static List<ActionInfo> copyActions(List<ActionInfo> actions)
    {
        List<ActionInfo> copy = new List<ActionInfo>();
        for (int i = 0; i < actions.Count; i++)
        {
            copy.Add(new ActionInfo(actions[i]));
        }
        return copy;
    }

    private static void setMoney(PlayerInfo player, int money)
    {
        // An absolute value is set by spending or adding the difference: money of 5 restored to 3
        // spends 2.
        if (player.Money > money) player.SpendMoney(player.Money - money);
        else if (player.Money < money) player.AddAvailableMoney(money - player.Money);
    }

    private static void setTroops(PlayerInfo player, int troops)
    {
        if (player.AvailableTroops > troops) player.SpendTroops(player.AvailableTroops - troops);
        else if (player.AvailableTroops < troops) player.AddAvailableTroops(troops - player.AvailableTroops);
    }

    private static void setCities(PlayerInfo player, int cities)
    {
        if (player.AvailableCities > cities) player.SpendCities(player.AvailableCities - cities);
        else if (player.AvailableCities < cities) player.AddAvailableCities(cities - player.AvailableCities);
    }

    private void touch()
    {
        state.LastMoveTime = GlobalConsts.NowTimeInMilliseconds;
    }

    private static byte[] serialize(object value)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            new BinaryFormatter().Serialize(stream, value);
            return stream.ToArray();
        }
    }

    private static object deserialize(byte[] bytes)
    {
        using (MemoryStream stream = new MemoryStream(bytes))
        {
            return new BinaryFormatter { Binder = new GameDataManager.GameTypesBinder() }.Deserialize(stream);
        }
    }

    #endregion

    #region State

    // Everything of a game that changes; copied as a whole for the game-start snapshot.
    [Serializable]
    private class State
    {
        public PlayerInfo[] Players;
        public int CurrentPlayerId;
        /// <summary>
        /// -1 means none yet.
        /// </summary>
        public int BidWinnerId = -1;
        public int StartPlayerId = -1;
        public GamePhase GamePhase = GamePhase.NoPhase;
        public int RoundNumber;
        public int RoundsAmount;
        public int GameNumber;
        public int GamesAmountInSet;
        public bool GameEnded;
        public bool MultiplayerGame;
        public bool GoodsTokenGame;
        public bool MountainsBuildersSettlersGame;
        public bool SeaMapRulesApplied;
        public int CityPower = Map.DefaultCityPower;
        public long StartTime;
        public long LastMoveTime;
        public Deck Deck;
        public List<Card> ExposedCards;
        public int[] Bids;
        public int[] VictoryPointsAtTurnStart;
        // Player holding the good of each region's token (index of Board.GetRegions()), -1 for none.
        public int[] GoodTokenHolders;
        public bool BuilderCardUsed;
        public bool SettlersCardUsed;
        public TurnState Turn;
        public ComplexPlayerTurnInfo LastCompletedTurn;
    }

    [Serializable]
    private class TurnState
    {
        public Card Card;
        /// <summary>
        /// -1 when no card is taken.
        /// </summary>
        public int CardIndex = -1;
        public int CardCost;
        public int ActionSetId = -1;
        public List<ActionInfo> ExpectedActions = new List<ActionInfo>();
        public List<MoveRecord> Moves = new List<MoveRecord>();
        public bool ShipUsed;
        public bool SettlersUsed;
        public int SettlersTargetPlayerId = -1;
        public bool BuildersUsed;
        public bool BuildersDeclined;
        public MoveInfo LastCancelledMove;

        // Copy without the moves (an undo record keeps the turn as it was before its move).
        public TurnState Copy()
        {
            // The copy is shallow, so Card and LastCancelledMove are shared. ExpectedActions is
            // copied because its amounts change in place.
            TurnState copy = (TurnState)MemberwiseClone();
            copy.ExpectedActions = copyActions(ExpectedActions);
            copy.Moves = null;
            return copy;
        }
    }

    // What a move changed, to undo it.
    [Serializable]
    private class MoveRecord
    {
        public MoveInfo Move;
        public TurnState TurnBefore;
        public int[] Money;
        public int[] Troops;
        public int[] Cities;
        public bool[] UsedWaterConnection;
        public bool[] UsedShip;
        /// <summary>
        /// Holds only the regions the move named, keyed by FullRegionID.
        /// </summary>
        public Dictionary<FullRegionID, Dictionary<object, object>> Regions;
        public bool BuilderCardUsed;
        public bool SettlersCardUsed;
    }

    #endregion
}
