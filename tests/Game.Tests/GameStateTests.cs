using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameStateTests
{
    [Fact]
    public void BidAndFirstPlayer()
    {
        GameState game = Games.New(3, seed: 1);
        Assert.Same(game, GameState.GameStateInstance);
        Assert.Equal(GamePhase.Bid, game.GamePhase);
        Assert.Equal(1, game.RoundNumber);
        // With 3 players: 10 rounds, 6 face-up cards, 11 coins and 3 troops in the start region
        // each.
        Assert.Equal(10, game.RoundsAmount);
        Assert.Equal(6, game.GetExposedCardsList().Count);
        Assert.Null(game.BidWinner);
        Region start = game.Board.GetStartRegion();
        foreach (PlayerInfo player in game.Players)
        {
            Assert.Equal(11, player.Money);
            Assert.Equal(3, start.GetNumberOfTroopsOfPlayerInRegion(player.ID));
        }

        Assert.True(game.Bid(0, 2));
        // A player bids once; a second bid is refused even when it is lower.
        Assert.False(game.Bid(0, 1));
        // 12 is more than the 11 coins the player has.
        Assert.False(game.Bid(1, 12));
        // Bidding cannot end while players 1 and 2 have not bid.
        Assert.Equal(-1, game.EndBid(-1));
        Assert.True(game.Bid(1, 1));
        Assert.True(game.Bid(2, 2));
        Assert.Equal(0, game.GetPlayersAmountThatNotBid());

        // Bids 2, 1, 2: the tie at 2 goes to player 0. Only the winner pays: 11 − 2 = 9, while
        // player 2 keeps 11.
        Assert.Equal(0, game.EndBid(-1));
        Assert.Equal(9, game.Players[0].Money);
        Assert.Equal(11, game.Players[2].Money);
        Assert.Equal(2, game.GetBidLevelOfPlayer(2));
        Assert.Equal(GamePhase.SelectPlayerToStartGame, game.GamePhase);
        Assert.Same(game.BidWinner, game.CurrentPlayer);

        // Only the bid winner, player 0, may choose who starts.
        Assert.False(game.SelectPlayerToStartGameAfterBid(1, 2));
        Assert.True(game.SelectPlayerToStartGameAfterBid(0, 2));
        Assert.Equal(GamePhase.Action, game.GamePhase);
        Assert.Same(game.Players[2], game.PlayerSelectedToStartGame);
        Assert.Same(game.Players[2], game.CurrentPlayer);
        // Turn order begins with the chosen player and wraps around: 2, 0, 1.
        Assert.Equal(new[] { 2, 0, 1 }, System.Array.ConvertAll(game.GetPlayersInOrder(), p => p.ID));
        Assert.True(game.IsCardSelectionOperationExpected);
    }

    [Fact]
    public void TakeACardAndItsSet()
    {
        Games.Play(seed => Games.New(2, seed), game =>
        {
            Games.Start(game);
            List<Card> cards = game.GetExposedCardsList();
            int index = cards.FindIndex(c => c.HasAlternative);
            // The seed is skipped when no affordable card with an alternative set is face up.
            if (index < 0 || !game.CanCurrentPlayerSelectCard(index)) return false;
            Card card = cards[index];
            int money = game.CurrentPlayer.Money;
            int goodsLeft = game.GetNumberOfGoodsLeftOfType(card.GoodInfo.GoodType, false);

            // Player 1 is not the current player.
            Assert.False(game.SelectCard(1, index));
            Assert.True(game.SelectCard(0, index));
            Assert.Equal(money - game.GetExposedCardCost(index), game.CurrentPlayer.Money);
            Assert.Equal(card.GoodInfo.Amount, game.CurrentPlayer.GetAmountOfGood(card.GoodInfo.GoodType));
            Assert.Equal(goodsLeft - card.GoodInfo.Amount, game.GetNumberOfGoodsLeftOfType(card.GoodInfo.GoodType, false));
            // The card's slot stays empty until the turn ends.
            Assert.Null(game.GetExposedCardsList()[index]);
            Assert.False(game.IsCardSelectionOperationExpected);
            Assert.True(game.IsActionsSetSelectionOperationExpected);
            Assert.False(game.IsAnyActionExpected);
            // No second card may be taken once one is held.
            Assert.False(game.SelectCard(0, 0));

            Assert.True(game.SelectActionsSet(0, 1));
            Assert.Equal(card.AlternativeActionsInfo[0].ActionType, game.GetExpectedActionInfo().ActionType);
            Assert.Equal(card.AlternativeActionsInfo.Count, game.NumberOfExpectedActions);
            Assert.True(game.CanPlayerUndoActionsSetSelection);
            // Once a set is chosen, the set choice must be undone before the card can be.
            Assert.False(game.CanPlayerUndoCardSelection);

            Assert.True(game.UndoActionSetSelection());
            Assert.True(game.IsActionsSetSelectionOperationExpected);
            Assert.True(game.UndoCardSelection());
            // The undo puts the card back in its slot and returns the coins and goods.
            Assert.Same(card, game.GetExposedCard(index));
            Assert.Equal(money, game.CurrentPlayer.Money);
            Assert.Equal(0, game.CurrentPlayer.GetAmountOfGood(card.GoodInfo.GoodType));
            Assert.True(game.IsCardSelectionOperationExpected);
            return true;
        });
    }

    [Fact]
    public void EachActionKindWithItsChecks()
    {
        // Map 01, continent 1: region 1 is the start, 2 (good token) and 3 (1 coin) are its land neighbours,
        // 4 borders 2 and 3; region 2 reaches continent 2 over water.
        Games.Play(seed => Games.New(2, seed), game =>
        {
            Games.Start(game);
            if (!Games.TakeCard(game, ActionType.PlaceNewArmies, 2)) return false;
            Region start = game.Board.GetStartRegion();
            int amount = game.GetExpectedActionInfo().Amount;
            // Region indices are zero-based, so RegionAt(0, 1) is region 2. Placing there is
            // refused; only the start region takes the armies.
            Assert.False(game.MakeMove(Games.Move(game, ActionType.PlaceNewArmies, Games.RegionAt(game, 0, 1))));
            // A move action is refused while the card expects placements.
            Assert.False(game.MakeMove(Games.Move(game, ActionType.MoveArmies, Games.RegionAt(game, 0, 1), start)));
            Assert.True(game.MakeMove(Games.Move(game, ActionType.PlaceNewArmies, start)));
            // 3 starting troops + 1 placed = 4, and the stock counts every troop on the board.
            Assert.Equal(4, start.GetNumberOfTroopsOfPlayerInRegion(0));
            Assert.Equal(PlayerInfo.StartNumberOfTroops - 4, game.Players[0].AvailableTroops);
            Assert.Equal(amount - 1, game.GetExpectedActionInfo().Amount);
            Assert.Equal(0, start.GetWinningPlayerInRegion());
            return true;
        });

        Games.Play(seed => Games.New(2, seed), game =>
        {
            Games.Start(game);
            if (!Games.TakeCard(game, ActionType.MoveArmies, 2)) return false;
            Region start = game.Board.GetStartRegion();
            Region good = Games.RegionAt(game, 0, 1), coins = Games.RegionAt(game, 0, 2), fourth = Games.RegionAt(game, 0, 3);
            Region overWater = Games.RegionAt(game, 1, 0);
            int money = game.Players[0].Money;
            // Region 4 does not border the start region.
            Assert.False(game.MakeMove(Games.Move(game, ActionType.MoveArmies, fourth, start)));
            // Player 0 has no troops in region 4 to move.
            Assert.False(game.MakeMove(Games.Move(game, ActionType.MoveArmies, start, fourth)));
            Assert.True(game.MakeMove(Games.Move(game, ActionType.MoveArmies, coins, start)));
            // Entering region 3 picks up its coin: money + 1, region left with 0.
            Assert.Equal(money + 1, game.Players[0].Money);
            Assert.Equal(0, coins.NumberOfCoinsInRegion);
            Assert.Equal(0, coins.GetWinningPlayerInRegion());
            Assert.True(game.MakeMove(Games.Move(game, ActionType.MoveArmies, fourth, coins)));
            // Crossing water needs MoveArmiesOverWater.
            Assert.False(game.MakeMove(Games.Move(game, ActionType.MoveArmies, overWater, good)));

            Assert.True(game.UndoLastMove());
            Assert.True(game.UndoLastMove());
            // After two undos the last cancelled move is the earlier one, into region 3.
            Assert.Equal(ActionType.MoveArmies, game.LastCancelledMove.ActionInfo.ActionType);
            Assert.Same(coins, game.LastCancelledMove.ActionData.TargetRegion);
            // Undo puts the coin back in the region and takes it from the player.
            Assert.Equal(1, coins.NumberOfCoinsInRegion);
            Assert.Equal(money, game.Players[0].Money);
            Assert.Equal(3, start.GetNumberOfTroopsOfPlayerInRegion(0));
            Assert.False(game.IsAnyMoveToUndo);
            return true;
        });

        Games.Play(seed => Games.New(2, seed), game =>
        {
            Games.Start(game);
            if (!Games.TakeCard(game, ActionType.BuildCity)) return false;
            Region start = game.Board.GetStartRegion();
            Assert.False(game.MakeMove(Games.Move(game, ActionType.BuildCity, Games.RegionAt(game, 0, 1))));
            Assert.True(game.MakeMove(Games.Move(game, ActionType.BuildCity, start)));
            Assert.Equal(PlayerInfo.StartNumberOfCities - 1, game.Players[0].AvailableCities);
            // Power 4 = 3 troops + 1 for the city.
            Assert.Equal(4, start.GetPowerOfPlayerInRegion(0));
            Assert.Equal(0, start.GetWinningPlayerInRegion());
            return true;
        });

        Games.Play(seed => Games.New(2, seed), game =>
        {
            Games.Start(game);
            if (!Games.TakeCard(game, ActionType.DestroyArmies)) return false;
            Region start = game.Board.GetStartRegion();
            // Player 1 has no troops in region 2 to destroy.
            Assert.False(game.MakeMove(Games.Move(game, ActionType.DestroyArmies, Games.RegionAt(game, 0, 1), null, 1)));
            // There is no player 4 in a 2-player game.
            Assert.False(game.MakeMove(Games.Move(game, ActionType.DestroyArmies, start, null, 4)));
            Assert.True(game.MakeMove(Games.Move(game, ActionType.DestroyArmies, start, null, 1)));
            // Player 1 loses 1 of 3 troops, and the troop goes back to the stock: Start − 3 + 1 =
            // Start − 2.
            Assert.Equal(2, start.GetNumberOfTroopsOfPlayerInRegion(1));
            Assert.Equal(PlayerInfo.StartNumberOfTroops - 2, game.Players[1].AvailableTroops);
            // Region and continent owners follow at once, without a frame.
            Assert.Equal(0, start.GetWinningPlayerInRegion());
            Assert.Equal(0, start.Continent.GetWinningPlayerOnContinent());
            // Each owner gets 1 VP for the region and 1 for the continent.
            Assert.Equal(1, game.GetPlayersVictoryPoinstForRegions(0));
            Assert.Equal(1, game.GetPlayersVictoryPointsForContinents(0));
            return true;
        });
    }

    [Fact]
    public void ShipSettlersAndBuilders()
    {
        // Ship on the sea map 04: start region 1 borders region 2 by land, which borders continent 2 (region 1, 1 coin) over water.
        Games.Play(seed => Games.New(2, seed, map: 4), game =>
        {
            Games.Start(game);
            Assert.True(game.SeaMapRulesApplied);
            List<ActionInfo> shipActions = null;
            int index = -1, setId = -1;
            // The first of the 6 face-up cards that takes a ship with at least 2 over-water moves.
            for (int i = 0; i < 6 && index < 0; i++)
            {
                if (game.CanCurrentPlayerAddShipToExposedCard(i, out shipActions, out setId) && shipActions[0].Amount >= 2) index = i;
            }
            if (index < 0) return false;
            Assert.Equal(ActionType.MoveArmiesOverWater, shipActions[0].ActionType);
            Assert.True(game.SelectCard(0, index));
            if (game.IsActionsSetSelectionOperationExpected) Assert.True(game.SelectActionsSet(0, setId));
            int money = game.Players[0].Money;
            Assert.True(game.MakeMove(MoveInfo.GetAddShipToRegularMovementCardMoveInfo(0)));
            // A ship is added at most once per turn.
            Assert.False(game.MakeMove(MoveInfo.GetAddShipToRegularMovementCardMoveInfo(0)));
            // The ship costs 1 coin.
            Assert.Equal(money - 1, game.Players[0].Money);
            Assert.Equal(ActionType.MoveArmiesOverWater, game.GetExpectedActionInfo().ActionType);

            Region start = game.Board.GetStartRegion(), coast = Games.RegionAt(game, 0, 1), island = Games.RegionAt(game, 1, 0);
            Assert.True(game.MakeMove(Games.Move(game, ActionType.MoveArmiesOverWater, coast, start)));
            Assert.True(game.MakeMove(Games.Move(game, ActionType.MoveArmiesOverWater, island, coast)));
            Assert.True(game.Players[0].PlayerUsedWaterConnection);
            // Paid 1 for the ship, gained the island's 1 coin: money is back where it was.
            Assert.Equal(money, game.Players[0].Money);
            Assert.True(game.EndPlayersTurn(0));
            Assert.True(game.LastCompletedTurn.ShipUsed);
            Assert.True(game.Players[0].PlayerUsedAddShipToRegularMovementAction);
            return true;
        });

        // Settlers: 2 coins to the target player, whose city regions then take the new armies.
        Games.Play(seed => Games.New(2, seed, mountains: true), game =>
        {
            Games.Start(game);
            Region targetCity = Games.RegionAt(game, 0, 1);
            // Player 1 gets a city in region 2 for the settlers to target.
            targetCity.AddTroopsOfPlayerToRegion(1, 1);
            targetCity.AddCityOfPlayerToRegion(1);
            if (!Games.TakeCard(game, ActionType.PlaceNewArmies)) return false;
            // Without settlers, player 0 cannot place armies in another player's city region.
            Assert.False(game.MakeMove(Games.Move(game, ActionType.PlaceNewArmies, targetCity)));
            Assert.True(game.CanPlayerSelectSettlersCard(0, false));
            // The settlers cannot target the player using them.
            Assert.False(game.MakeMove(MoveInfo.GetAddSettlersMoveInfo(0, 0)));
            int money0 = game.Players[0].Money, money1 = game.Players[1].Money;
            // 2 coins go from player 0 to player 1.
            Assert.True(game.MakeMove(MoveInfo.GetAddSettlersMoveInfo(0, 1)));
            Assert.Equal(money0 - 2, game.Players[0].Money);
            Assert.Equal(money1 + 2, game.Players[1].Money);
            Assert.Equal(1, game.SettlersTargetPlayerId);
            Assert.True(game.SettlersCardUsed && game.SettlersCardUsedInCurrentTurn);
            Assert.True(game.MakeMove(Games.Move(game, ActionType.PlaceNewArmies, targetCity)));

            // The first undo takes back the placement, the second the settlers.
            Assert.True(game.UndoLastMove());
            Assert.True(game.UndoLastMove());
            Assert.Equal(money0, game.Players[0].Money);
            Assert.Equal(money1, game.Players[1].Money);
            Assert.Equal(-1, game.SettlersTargetPlayerId);
            Assert.False(game.SettlersCardUsed);

            Assert.True(game.MakeMove(MoveInfo.GetAddSettlersMoveInfo(0, 1)));
            Assert.True(game.EndPlayersTurn(0));
            Assert.True(game.LastCompletedTurn.SettlersUsed);
            Assert.Equal(1, game.LastCompletedTurn.SettlersTargetPlayerId);
            // Once used, the settlers are no longer offered to the other player.
            Assert.False(game.CanPlayerSelectSettlersCard(1, false));
            return true;
        });

        // Builders: offered once the card's actions are done, to a player with one good of each basic type.
        GameState builders = Games.New(2, seed: 3, mountains: true);
        Games.Start(builders);
        foreach (GoodInfo good in GameState.GetBuildersGoodsCollection())
        {
            builders.Players[0].AddGoodsToPlayer(good);
        }
        Assert.True(builders.SelectCard(0, 0));
        // The result is not checked, because card 0 may have no set to choose.
        builders.SelectActionsSet(0, 0);
        // Every card action is skipped until the builders decision comes up.
        while (builders.GetExpectedActionInfo().ActionType != ActionType.DecideIfClaimBuilders)
        {
            Assert.True(builders.MakeMove(MoveInfo.GetSkipActionMoveInfo(0)));
        }
        Assert.True(builders.HasCurrentPlayerEnoughGoodsToClaimBuildersCard());
        // Declining ends the turn's actions but stays undoable.
        Assert.True(builders.MakeMove(MoveInfo.GetDecideIfClaimBuildersCardMoveInfo(0, false)));
        Assert.False(builders.IsAnyActionExpected);
        Assert.Equal(ActionType.DecideIfClaimBuilders, builders.FirstMoveToUndo.ActionInfo.ActionType);
        Assert.True(builders.UndoLastMove());
        Assert.True(builders.MakeMove(MoveInfo.GetDecideIfClaimBuildersCardMoveInfo(0, true)));
        Assert.True(builders.BuilderCardUsed);
        Assert.Equal(ActionType.BuildCity, builders.GetExpectedActionInfo().ActionType);
        Assert.True(builders.MakeMove(Games.Move(builders, ActionType.BuildCity, builders.Board.GetStartRegion())));
        // The first undo takes back the city, the second the claim.
        Assert.True(builders.UndoLastMove());
        Assert.True(builders.UndoLastMove());
        Assert.False(builders.BuilderCardUsed);
        Assert.True(builders.MakeMove(MoveInfo.GetDecideIfClaimBuildersCardMoveInfo(0, true)));
        Assert.True(builders.MakeMove(Games.Move(builders, ActionType.BuildCity, builders.Board.GetStartRegion())));
        Assert.Equal(PlayerInfo.StartNumberOfCities - 1, builders.Players[0].AvailableCities);
        Assert.True(builders.EndPlayersTurn(0));
        Assert.True(builders.LastCompletedTurn.BuildersUsed);

        // Without the expansion neither card is available.
        GameState plain = Games.New(2, seed: 3);
        // Without the mountains expansion both flags start as used, so neither card can be played.
        Assert.True(plain.BuilderCardUsed && plain.SettlersCardUsed);
        Assert.False(plain.MakeMove(MoveInfo.GetAddShipToRegularMovementCardMoveInfo(0)));
    }

    [Fact]
    public void UndoRevertsTheMountainCity()
    {
        Games.Play(seed => Games.New(2, seed, mountains: true), game =>
        {
            Games.Start(game);
            Region mountain = game.Board.GetStartRegion().Continent.GetRegions().Find(r => r.MountainToken);
            // The mountain region must not be the start city.
            Assert.False(mountain.IsStartCity);
            // One troop is put there directly so a city can be built.
            mountain.AddTroopsOfPlayerToRegion(0, 1);
            int money = game.Players[0].Money;
            if (!Games.TakeCard(game, ActionType.BuildCity)) return false;

            Assert.True(game.MakeMove(Games.Move(game, ActionType.BuildCity, mountain)));
            Assert.Equal(0, mountain.MountainCityPlayerIndex);
            // Power goes from 1 to 3: 1 troop + 2 for the mountain city, which is also worth 2 VP
            // when controlled.
            Assert.Equal(3, mountain.GetPowerOfPlayerInRegion(0));
            Assert.Equal(2, mountain.GetVictoryPointsNumberForControllingRegion());
            Assert.Equal(ActionType.BuildCity, game.FirstMoveToUndo.ActionInfo.ActionType);

            Assert.True(game.UndoLastMove());
            Assert.Equal(-1, mountain.MountainCityPlayerIndex);
            Assert.Equal(1, mountain.GetPowerOfPlayerInRegion(0));
            Assert.Equal(PlayerInfo.StartNumberOfCities, game.Players[0].AvailableCities);
            // Only the city was a move; what remains is the card selection.
            Assert.False(game.UndoLastMove());
            Assert.True(game.CanPlayerUndoCardSelection);
            Assert.True(game.UndoCardSelection());
            Assert.Equal(money, game.Players[0].Money);
            return true;
        });
    }

    [Fact]
    public void EndOfTurnAndRound()
    {
        GameState game = Games.New(2, seed: 5);
        Games.Start(game, first: 1);
        // A turn cannot end before a card is taken.
        Assert.False(game.EndPlayersTurn(1));
        Card taken = game.GetExposedCard(2);
        List<Card> rest = game.GetExposedCardsList();
        rest.RemoveAt(2);
        Assert.True(game.SelectCard(1, 2));
        // The result is not checked, because the card may have no set to choose.
        game.SelectActionsSet(1, 0);
        Assert.True(game.IsAnyActionExpected);
        Assert.False(game.EndPlayersTurn(0));
        // The turn ends with actions still pending; they are dropped, so DoneMoves is empty.
        Assert.True(game.EndPlayersTurn(1));

        Assert.Equal(1, game.LastCompletedTurn.PlayerId);
        Assert.Equal(2, game.LastCompletedTurn.SelectedActionCardId);
        Assert.Empty(game.LastCompletedTurn.DoneMoves);
        List<Card> row = game.GetExposedCardsList();
        Assert.Equal(6, row.Count);
        Assert.DoesNotContain(taken, row);
        // The remaining cards move left and the new card fills slot 5.
        Assert.Equal(rest, row.GetRange(0, 5));
        Assert.Same(game.Players[0], game.CurrentPlayer);
        Assert.Equal(1, game.RoundNumber);

        Games.PlayCheapTurn(game);
        Assert.Equal(2, game.RoundNumber);
        // 2 players play 13 rounds (26 turns below), so round 2 leaves 11.
        Assert.Equal(11, game.RemainingRoundsAmount);
        Assert.Same(game.Players[1], game.CurrentPlayer);
        // The VP snapshot is taken when the turn begins, so both values still match.
        Assert.Equal(game.GetPlayersVictoryPoints(1), game.GetPlayersVictoryPointsAtBeginningOfHisLastTurn(1));
    }

    [Fact]
    public void EndOfGameWithScoringAndWinOrder()
    {
        GameState game = Games.New(2, seed: 7, goodTokens: true);
        Games.Start(game);
        PlayerGameResult[] results;
        game.GetPlayersInWinOrder(0, out results);
        // No results exist before the game ends.
        Assert.Null(results);

        int turns = 0;
        while (!game.IsCurrentGameEnded)
        {
            Games.PlayCheapTurn(game);
            turns++;
        }
        // 13 rounds × 2 players = 26 turns.
        Assert.Equal(26, turns);
        Assert.Equal(game.RoundsAmount, game.RoundNumber);
        Assert.Equal(0, game.RemainingRoundsAmount);
        // A set of one game ends with that game.
        Assert.True(game.IsSetOfGamesEnded);
        Assert.False(game.SelectCard(game.CurrentPlayer.ID, 0));
        Assert.False(game.EndPlayersTurn(game.CurrentPlayer.ID));

        PlayerInfo[] order = game.GetPlayersInWinOrder(0, out results);
        Assert.Equal(2, order.Length);
        foreach (PlayerInfo player in game.Players)
        {
            PlayerGameResult result = results[player.ID];
            Assert.Equal(game.GetPlayersVictoryPoints(player.ID), result.TotalVPs);
            Assert.Equal(result.RegionsVPs + result.ContinentsVPs + result.GoodsVPs, result.TotalVPs);
            Assert.Equal(player.GetVictoryPointFromOwnedGoods(true), result.GoodsVPs);
            Assert.Equal(player.Money, result.Money);
        }
        PlayerGameResult first = results[order[0].ID], second = results[order[1].ID];
        Assert.Equal(1, first.Place);
        // Order of ties: VPs, then money, troops on board, owned regions. Equal on every count
        // shares place 1.
        int comparison = first.TotalVPs.CompareTo(second.TotalVPs);
        if (comparison == 0) comparison = first.Money.CompareTo(second.Money);
        if (comparison == 0) comparison = first.TroopsOnBoard.CompareTo(second.TroopsOnBoard);
        if (comparison == 0) comparison = first.OwnedRegions.CompareTo(second.OwnedRegions);
        Assert.Equal(comparison == 0 ? 1 : 2, second.Place);
        Assert.True(comparison >= 0);

        PlayerGameResult[] setResults;
        PlayerInfo[] setOrder = game.GetPlayerInWinOrderInSet(out setResults);
        Assert.Equal(order, setOrder);
        Assert.Equal(first.TotalVPs, setResults[order[0].ID].TotalVPs);

        // More universal goods than the goods' top tiers can take: the goods keep their points, one is a tree.
        List<GoodInfo> topTiers = new List<GoodInfo> { new GoodInfo(GoodType.Tree, 5), new GoodInfo(GoodType.Carrot, 8), new GoodInfo(GoodType.Iron, 7),
                                                        new GoodInfo(GoodType.Coal, 5), new GoodInfo(GoodType.Ruby, 4), new GoodInfo(GoodType.Universal, 2) };
        Assert.Equal(5 * 6, GoodInfo.GetVictoryPointsForGoodsCollection(topTiers, true));
        // Only one universal good is converted, and it becomes a tree.
        Assert.Equal(GoodType.Tree, Assert.Single(GoodInfo.GetOptimalTransformOfUniversalGoodsInGoodsCollection(topTiers)).GoodType);
    }

    [Fact]
    public void NextGameOfTheSetAndRestart()
    {
        GameState game = Games.New(2, seed: 9, gamesInSet: 3);
        PlayerGameResult[] setResults;
        // Before any game ends, every player is listed with place 1.
        game.GetPlayerInWinOrderInSet(out setResults);
        Assert.Equal(2, setResults.Length);
        Assert.Equal(1, setResults[0].Place);

        Games.Start(game);
        while (!game.IsCurrentGameEnded) Games.PlayCheapTurn(game);
        Assert.False(game.IsSetOfGamesEnded);

        game.StartNewGameInSet();
        Assert.Equal(2, game.GameNumber);
        Assert.Equal(GamePhase.Bid, game.GamePhase);
        Assert.Equal(1, game.RoundNumber);
        Assert.False(game.IsCurrentGameEnded);
        Assert.Null(game.BidWinner);
        Region start = game.Board.GetStartRegion();
        foreach (PlayerInfo player in game.Players)
        {
            // A 2-player game starts with 14 coins, against 11 with 3 players.
            Assert.Equal(14, player.Money);
            Assert.Empty(player.OwnedGoods);
            // The finished first game's result stays with each player.
            Assert.Equal(1, player.FinishedGamesResultsCount);
            Assert.Equal(3, start.GetNumberOfTroopsOfPlayerInRegion(player.ID));
            Assert.Equal(PlayerInfo.StartNumberOfTroops - 3, player.AvailableTroops);
        }
        Assert.Equal(6, game.GetExposedCardsList().Count);

        Games.Start(game);
        Games.PlayCheapTurn(game);
        // Restart drops the finished results and goes back to game 1.
        game.RestartGame();
        Assert.Equal(1, game.GameNumber);
        Assert.Equal(GamePhase.Bid, game.GamePhase);
        Assert.Equal(0, game.Players[0].FinishedGamesResultsCount);
        Assert.Equal(14, game.Players[0].Money);

        // A result filed for the second game while the first has none leaves that one empty; the set's sum skips it.
        game.Players[0].AddGameResult(1, 1, 7, 4, 3, 0, 2, 5);
        game.GetPlayerInWinOrderInSet(out setResults);
        // 7 is the VP total filed in the result above.
        Assert.Equal(7, setResults[0].TotalVPs);
    }

    [Fact]
    public void Surrender()
    {
        GameState game = Games.New(3, seed: 11);
        Assert.True(game.Bid(0, 1));
        // A player may surrender during the bid, but only once.
        Assert.True(game.MarkPlayerAsSurrendered(1));
        Assert.False(game.MarkPlayerAsSurrendered(1));
        Assert.DoesNotContain(game.Players[1], game.GetPlayersThatNotBid());
        Assert.True(game.Bid(2, 0));
        // The bid ends without the surrendered player.
        Assert.Equal(0, game.EndBid(-1));

        game = Games.New(3, seed: 11);
        Games.Start(game);
        Card card = game.GetExposedCard(0);
        Assert.True(game.SelectCard(0, 0));
        // Surrendering mid-turn puts the taken card back in its slot.
        Assert.True(game.MarkPlayerAsSurrendered(0));
        Assert.Same(card, game.GetExposedCard(0));
        Assert.Same(game.Players[1], game.CurrentPlayer);
        Assert.Equal(2, game.GetPlayersInGame().Count);
        // The turn order still lists all 3 players.
        Assert.Equal(3, game.GetPlayersInOrder().Length);

        Games.PlayCheapTurn(game);
        Assert.Same(game.Players[2], game.CurrentPlayer);
        Games.PlayCheapTurn(game);
        // The surrendered player 0 is skipped, so round 2 opens with player 1.
        Assert.Same(game.Players[1], game.CurrentPlayer);
        Assert.Equal(2, game.RoundNumber);

        Assert.True(game.MarkPlayerAsSurrendered(2));
        // With one player left, both the game and the set end, and that player wins.
        Assert.True(game.IsCurrentGameEnded);
        Assert.True(game.IsSetOfGamesEnded);
        PlayerGameResult[] results;
        PlayerInfo[] order = game.GetPlayersInWinOrder(0, out results);
        Assert.Same(game.Players[1], order[0]);
        Assert.False(game.MarkPlayerAsSurrendered(1));
    }

    [Fact]
    public void BidWinnerSurrenderingLeavesTheStartToTheNextPlayer()
    {
        GameState game = Games.New(3, seed: 11);
        foreach (PlayerInfo player in game.Players) game.Bid(player.ID, player.ID == 1 ? 2 : 0);
        Assert.Equal(1, game.EndBid(-1));
        Assert.True(game.MarkPlayerAsSurrendered(1));
        // The start choice is skipped and the next player, 2, begins.
        Assert.Equal(GamePhase.Action, game.GamePhase);
        Assert.Same(game.Players[2], game.CurrentPlayer);
        Assert.Same(game.Players[2], game.PlayerSelectedToStartGame);
    }

    [Fact]
    public void RevertAndReplay()
    {
        Games.Play(seed => Games.New(3, seed), game =>
        {
            Games.Start(game);
            if (!Games.TakeCard(game, ActionType.PlaceNewArmies)) return false;
            Assert.True(game.MakeMove(Games.Move(game, ActionType.PlaceNewArmies, game.Board.GetStartRegion())));
            Assert.True(game.EndPlayersTurn(0));
            if (!Games.TakeCard(game, ActionType.MoveArmies)) return false;
            Assert.True(game.MakeMove(Games.Move(game, ActionType.MoveArmies, Games.RegionAt(game, 0, 2), game.Board.GetStartRegion())));
            Assert.True(game.MakeMove(MoveInfo.GetPassMoveInfo(1)));
            Assert.True(game.EndPlayersTurn(1));
            Games.PlayCheapTurn(game);
            string before = Games.Describe(game);

            // Player 5 does not exist, so nothing is reverted.
            Assert.Empty(game.RevertGameStateToLastActivityOfPlayer(5));
            List<GameStateLog> logs = game.RevertGameStateToLastActivityOfPlayer(1);
            // Reverting to player 1's last turn returns the logs from that turn on, those of
            // players 1 and 2, for replay.
            Assert.Equal(new[] { GameStateLogType.PlayerTurn, GameStateLogType.PlayerTurn }, logs.ConvertAll(l => l.LogType).ToArray());
            Assert.Equal(1, logs[0].PlayerID);
            Assert.Same(game.Players[1], game.CurrentPlayer);
            // Player 1's move is undone (3 troops, coin back in region 3); player 0's earlier
            // placement (4) stays.
            Assert.Equal(3, game.Board.GetStartRegion().GetNumberOfTroopsOfPlayerInRegion(1));
            Assert.Equal(4, game.Board.GetStartRegion().GetNumberOfTroopsOfPlayerInRegion(0));
            Assert.Equal(1, Games.RegionAt(game, 0, 2).NumberOfCoinsInRegion);

            foreach (GameStateLog log in logs)
            {
                Games.Replay(game, log.PlayerTurnInfo);
            }
            // Replaying the logs must give the same state, text for text.
            Assert.Equal(before, Games.Describe(game));

            // Back to the first bid: bids, end of bid and the choice of the first player are replayed too.
            logs = game.RevertGameStateToLastActivityOfPlayer(0);
            Assert.Equal(GameStateLogType.PlayerTurn, logs[0].LogType);
            // Player 2's last activity before that point is its bid, so the game falls back to the
            // bid phase.
            List<GameStateLog> all = game.RevertGameStateToLastActivityOfPlayer(2);
            Assert.Equal(GamePhase.Bid, game.GamePhase);
            Assert.Equal(GameStateLogType.PlayerBid, all[0].LogType);
            return true;
        });
    }

    [Fact]
    public void SaveAndContinue()
    {
        Games.Play(seed => Games.New(3, seed, goodTokens: true, mountains: true), game =>
        {
            Games.Start(game);
            if (!Games.TakeCard(game, ActionType.MoveArmies)) return false;
            Assert.True(game.MakeMove(Games.Move(game, ActionType.MoveArmies, Games.RegionAt(game, 0, 2), game.Board.GetStartRegion())));
            Assert.True(game.EndPlayersTurn(0));
            Games.PlayCheapTurn(game);
            string saved = Games.Describe(game);
            ComplexPlayerTurnInfo lastTurn = game.LastCompletedTurn;

            // The fresh data folder holds no save.
            Assert.False(GameDataManager.IsAnyGameToContinue());
            GameDataManager.MakeAutoSave();
            Assert.True(GameDataManager.IsAnyGameToContinue());
            string formatted = GameDataManager.SaveGameToFormatedString(new ComplexGameInfo(game));

            GameState.CleanInstance();
            Assert.Null(GameState.GameStateInstance);
            // A frame between clearing the instance and loading, so the old game's objects are
            // gone before new ones are built.
            PlayerLoop.Frame();
            ComplexGameInfo.SetupGameFromGameInfo(GameDataManager.GetAutosaveGameData());
            GameState loaded = GameState.GameStateInstance;
            Assert.NotSame(game, loaded);
            Assert.Equal(saved, Games.Describe(loaded));
            // The last completed turn is restored along with the board.
            Assert.Equal(lastTurn.SelectedActionCardId, loaded.LastCompletedTurn.SelectedActionCardId);

            // The loaded game goes on and replays its history.
            List<GameStateLog> logs = loaded.RevertGameStateToLastActivityOfPlayer(0);
            foreach (GameStateLog log in logs) Games.Replay(loaded, log.PlayerTurnInfo);
            Assert.Equal(saved, Games.Describe(loaded));
            Games.PlayCheapTurn(loaded);

            GameState.CleanInstance();
            PlayerLoop.Frame();
            // The string was taken before the extra turn, so this load restores the saved state,
            // not the later one.
            ComplexGameInfo.SetupGameFromGameInfo(GameDataManager.LoadGameFromFormatedString(formatted));
            Assert.Equal(saved, Games.Describe(GameState.GameStateInstance));

            while (!GameState.GameStateInstance.IsCurrentGameEnded) Games.PlayCheapTurn(GameState.GameStateInstance);
            GameDataManager.MakeAutoSave();
            // Autosaving an ended game leaves nothing to continue.
            Assert.False(GameDataManager.IsAnyGameToContinue());
            return true;
        });
    }

    [Fact]
    public void GoodTokensFollowTheRegionOwner()
    {
        Games.Play(seed => Games.New(2, seed, goodTokens: true), game =>
        {
            Games.Start(game);
            if (!Games.TakeCard(game, ActionType.MoveArmies)) return false;
            Region tokenRegion = Games.RegionAt(game, 0, 1);
            GoodType token = tokenRegion.GoodToken;
            Assert.True(GoodInfo.IsGoodTypeBasic(token));
            int goods = game.Players[0].GetAmountOfGood(token);
            Assert.True(game.MakeMove(Games.Move(game, ActionType.MoveArmies, tokenRegion, game.Board.GetStartRegion())));
            Assert.Equal(goods + 1, game.Players[0].GetAmountOfGood(token));
            // The token good counts in the total and is also counted on its own when the flag is
            // true.
            Assert.Equal(1, game.Players[0].GetAmountOfGood(token, true));
            Assert.True(game.UndoLastMove());
            Assert.Equal(goods, game.Players[0].GetAmountOfGood(token));
            // Undo takes the token good away again.
            Assert.Equal(0, game.Players[0].GetAmountOfGood(token, true));
            return true;
        });
    }
}
