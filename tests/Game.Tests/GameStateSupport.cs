using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Games on boards from the map prefabs, as SceneLoader starts them.
internal static class Games
{
    public static GameState New(int players, int seed, int map = 1, bool goodTokens = false, bool mountains = false, int gamesInSet = 1,
                                PlayerType[] playerTypes = null)
    {
        // Seeding comes before CreateBoard, so for a given seed the board and the deal come out
        // the same each time.
        PlayerLoop.Reset();
        UseNewDataFolder();
        UnityEngine.Random.InitState(seed);
        // A board of exactly one map, the given id.
        Board board = Board.CreateBoard(new[] { map });
        List<NewGameData.PlayerData> playersData = new List<NewGameData.PlayerData>();
        for (int i = 0; i < players; i++)
        {
            // Without playerTypes every player is human.
            PlayerType playerType = playerTypes != null ? playerTypes[i] : PlayerType.Human;
            playersData.Add(new NewGameData.PlayerData("Player " + i, PlayerInfo.GetPlayerColorFromIndex(i), playerType));
        }
        return new GameState(playersData, board, goodTokens, gamesInSet, mountains);
    }

    public static string UseNewDataFolder()
    {
        // A new GUID per call, so no two tests share saves or prefs.
        string folder = Path.Combine(Path.GetTempPath(), "gamestate-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // The game reads its data folder from GAME_DATA_PATH.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        return folder;
    }

    // Everyone bids 0 (player 0 wins the tie) and the winner lets `first` start.
    public static void Start(GameState gameState, int first = 0)
    {
        foreach (PlayerInfo player in gameState.GetPlayersThatNotBid())
        {
            Assert.True(gameState.Bid(player.ID, 0));
        }
        // EndBid fails the following assertion if any player has not bid yet.
        int winner = gameState.EndBid(-1);
        Assert.True(gameState.SelectPlayerToStartGameAfterBid(winner, first));
    }

    // Tries seeds until the deal lets the scenario through (it returns false when the cards it needs are missing).
    public static void Play(Func<int, GameState> newGame, Func<GameState, bool> scenario)
    {
        // Seeds 1 to 399; each try builds a new game through newGame, which resets the loop.
        for (int seed = 1; seed < 400; seed++)
        {
            if (scenario(newGame(seed)))
            {
                return;
            }
        }
        Assert.True(false, "no deal fits the scenario");
    }

    // Takes the first affordable face-up card with a set that starts with the action, and that set.
    public static bool TakeCard(GameState gameState, ActionType actionType, int minimumAmount = 1)
    {
        List<Card> cards = gameState.GetExposedCardsList();
        for (int i = 0; i < cards.Count; i++)
        {
            // Taken cards leave null slots in the row until the turn ends.
            if (cards[i] == null || !gameState.CanCurrentPlayerSelectCard(i))
            {
                continue;
            }
            // Set 0 is the card's main actions, set 1 its alternative.
            for (int set = 0; set < 2; set++)
            {
                List<ActionInfo> actions = set == 0 ? cards[i].ActionsInfo : cards[i].AlternativeActionsInfo;
                if (actions.Count > 0 && actions[0].ActionType == actionType && actions[0].Amount >= minimumAmount)
                {
                    int playerId = gameState.CurrentPlayer.ID;
                    Assert.True(gameState.SelectCard(playerId, i));
                    // A set is asked for only when the card offers a choice.
                    if (gameState.IsActionsSetSelectionOperationExpected)
                    {
                        Assert.True(gameState.SelectActionsSet(playerId, set));
                    }
                    return true;
                }
            }
        }
        return false;
    }

    // A turn with the free card and no moves.
    public static void PlayCheapTurn(GameState gameState)
    {
        int playerId = gameState.CurrentPlayer.ID;
        // Slot 0 is taken; the turn ends without any moves.
        Assert.True(gameState.SelectCard(playerId, 0));
        if (gameState.IsActionsSetSelectionOperationExpected)
        {
            Assert.True(gameState.SelectActionsSet(playerId, 0));
        }
        Assert.True(gameState.EndPlayersTurn(playerId));
    }

    // Replays a turn the way GameplayController does: card, set, ship, the moves up to a pass, end of turn.
    public static void Replay(GameState gameState, ComplexPlayerTurnInfo turn)
    {
        Assert.Equal(turn.PlayerId, gameState.CurrentPlayer.ID);
        Assert.True(gameState.SelectCard(turn.PlayerId, turn.SelectedActionCardId));
        if (gameState.IsActionsSetSelectionOperationExpected)
        {
            Assert.True(gameState.SelectActionsSet(turn.PlayerId, turn.SelectedActionSetId));
        }
        if (turn.ShipUsed)
        {
            // The ship goes in before any move, as the recorded turn had it.
            Assert.True(gameState.MakeMove(MoveInfo.GetAddShipToRegularMovementCardMoveInfo(turn.PlayerId)));
        }
        // Once card and set are in, actions must be pending, or ending the turn would skip the
        // recorded moves.
        Assert.True(gameState.IsAnyActionExpected);
        foreach (MoveInfo move in turn.DoneMoves)
        {
            // NoAction marks the pass; anything recorded after it is not replayed.
            if (move.ActionInfo.ActionType == ActionType.NoAction)
            {
                break;
            }
            // The ship move is skipped because it was already made above; a second ship move is
            // refused.
            if (move.ActionInfo.ActionType != ActionType.AddShipToActions)
            {
                Assert.True(gameState.MakeMove(move), "move " + move.ActionInfo.ActionType + " of player " + turn.PlayerId);
            }
        }
        Assert.True(gameState.EndPlayersTurn(turn.PlayerId));
    }

    public static Region RegionAt(GameState gameState, int continent, int region)
    {
        return gameState.Board.GetRegion(new FullRegionID(0, continent, region));
    }

    public static MoveInfo Move(GameState gameState, ActionType actionType, Region target, Region source = null, int targetId = -1)
    {
        int playerId = gameState.CurrentPlayer.ID;
        // Amount is always 1; targetId -1 stands for the current player.
        return new MoveInfo(playerId, new ActionInfo(actionType, 1), new ActionData(target, source, targetId == -1 ? playerId : targetId));
    }

    // Troops of every player in every region, money, available pieces and goods: the state a save or a replay must restore.
    public static string Describe(GameState gameState)
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        text.Append(gameState.GamePhase).Append(" round ").Append(gameState.RoundNumber).Append(" current ").Append(gameState.CurrentPlayer.ID)
            .Append(" ended ").Append(gameState.IsCurrentGameEnded).AppendLine();
        foreach (PlayerInfo player in gameState.Players)
        {
            text.Append(player.Name).Append(": ").Append(player.Money).Append(" coins, ").Append(player.AvailableTroops).Append(" troops, ")
                .Append(player.AvailableCities).Append(" cities, goods");
            foreach (GoodInfo good in player.OwnedGoods)
            {
                text.Append(' ').Append(good.GoodType).Append('=').Append(good.Amount);
            }
            text.Append(", VP ").Append(gameState.GetPlayersVictoryPoints(player.ID)).AppendLine();
        }
        foreach (Region region in gameState.Board.GetRegions())
        {
            text.Append(region.GetStringId()).Append(':');
            for (int i = 0; i < gameState.NumberOfPlayers; i++)
            {
                // Each column is troops/cities for player 0, 1 and so on.
                text.Append(' ').Append(region.GetNumberOfTroopsOfPlayerInRegion(i)).Append('/').Append(region.GetNumberOfCitiesOfPlayerInRegion(i));
            }
            text.Append(" owner ").Append(region.GetWinningPlayerInRegion()).Append(" coins ").Append(region.NumberOfCoinsInRegion)
                .Append(" token ").Append(region.GoodToken).Append(" mountain ").Append(region.MountainToken).AppendLine();
        }
        foreach (Continent continent in gameState.Board.GetContinents())
        {
            text.Append(continent.name).Append(" owner ").Append(continent.GetWinningPlayerOnContinent()).AppendLine();
        }
        foreach (Card card in gameState.GetExposedCardsList())
        {
            // "-" marks an empty slot in the row.
            text.Append(card == null ? "-" : card.GoodInfo.GoodType + "/" + card.ActionsInfo[0].ActionType + card.ActionsInfo[0].Amount).Append(' ');
        }
        return text.ToString();
    }
}
