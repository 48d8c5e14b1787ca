/*
 * Chooses an AI player's turn, start position and bid by simulating each available card on
 * per-region copy counters and scoring the resulting boards. For each action of a card,
 * analysePosition copies the live region state, replays the moves already chosen and then
 * enumerates move paths, city spots, recruitments and destroys. Each candidate is stored in tables
 * keyed by the player's goods code, the action type and a step count. findBestHeuristic then picks
 * from those tables, and generateSelectedMove turns the pick into DoneMoves before the next action
 * is analysed. getMove keeps the best-scoring card, adds builders, pass, ship and settlers moves,
 * then reorders and shortens runs of army moves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scores only what can be stored in the goods-code tables, so board positions that give the same
/// goods code, action type and step count compete for one slot.
/// </summary>
public class AIAlgorithmerRegular : AIAlgorithmer
{
    /// <summary>
    /// Holds every board string already reached in the move tree, so each troop and coin layout is
    /// expanded only once.
    /// </summary>
    private Dictionary<string, int> hashedMoves = null;
    /// <summary>
    /// Every goods code seen during one analysis; only the keys are read, by findBestHeuristic,
    /// which combines each with an action type and step count to look up candidates.
    /// </summary>
    private Dictionary<long, int[]> hashedGoods = null;
    /// <summary>
    /// Counts the distinct boards added to hashedMoves in the current analysis; reset in
    /// analysePosition.
    /// </summary>
    private long visitedVertexes = 0;

    /// <summary>
    /// Indexed by step count; each slot holds the chosen destroy targets, and playerToDestroy holds
    /// the matching player ids in the same order.
    /// </summary>
    private List<ActionData>[] bestDestroy = null;
    private List<int>[] playerToDestroy = null;

    /// <summary>
    /// Indexed by step count and filled by findBestHeuristic from bestMove_Others for
    /// PlaceNewArmies.
    /// </summary>
    private List<ActionData>[] bestRecrute = null;

    /// <summary>
    /// Single region picked for a new city; generateSelectedMove reads its TargetRegion.
    /// </summary>
    private ActionData bestPlaceForCity = null;

    
    /// <summary>
    /// Best ActionData list per key from boardGoodsArray2Hash for cities, recruitments and
    /// destroys, with its score in bestHeuristic_Others under the same key.
    /// </summary>
    private Dictionary<long, List<ActionData>> bestMove_Others = null;
    private Dictionary<long, double> bestHeuristic_Others = null;


    /// <summary>
    /// Indexed by step count; land and over-water paths chosen by findBestHeuristic for
    /// generateSelectedMove to turn into single-step moves.
    /// </summary>
    private List<Connection>[] bestMoves = null;
    private List<Connection>[] bestSeaMoves = null;


    /// <summary>
    /// Best move path per key for MoveArmies and MoveArmiesOverWater, with its score in
    /// bestHeuristic_MoveArmies under the same key.
    /// </summary>
    private Dictionary<long, List<Connection>> bestMove_MoveArmies = null;
    private Dictionary<long, double> bestHeuristic_MoveArmies = null;

    /// <summary>
    /// Breadth-first queue of partial move paths; paths leave it through Factory.releaseObject once
    /// expanded.
    /// </summary>
    private List<List<Connection>> movesFIFO = new List<List<Connection>>();

    /// <summary>
    /// Search limits set by calculateHowDeep for the action being analysed; each starts at 1 and
    /// only the one matching the action type takes its Amount.
    /// </summary>
    private int howDeepLand0 = 0;
    private int howDeepWater0 = 0;
    private int howDeepRecrute0 = 0;
    private int howDeepDestroy0 = 0;

    /// <summary>
    /// Scales the bonus added to later start positions in getProfitsWhenStartOnPosition.
    /// </summary>
    private double weight_beLastOne = 2.5;
    /// <summary>
    /// Scratch array refilled by hash2BoardGoodsArray for each goods code that findBestHeuristic
    /// accepts.
    /// </summary>
    private int[] goodsTmp = null;

    public AIAlgorithmerRegular(Board board, int playerID, PlayerType playerType, double[] aiparameters)
    {
        this.board = board;
        this.playerID = playerID;
        this.playerType = playerType;
        this.aiparameters = aiparameters;
        gameState = GameState.GameStateInstance;
    }

    /// <summary>
    /// Only AIHard and AITest compute a choice; other types return their own id.
    /// </summary>
    public override int getPreferredStartPlayer()
    {
        if ((playerType != PlayerType.AIHard) && (playerType != PlayerType.AITest))
        {
            return this.playerID;//if it is not implemented, just return self
        }
        initVariables(null);
        // Finds the position index with the highest profit; with a strict comparison the first of
        // equal profits wins, e.g. profits {1, 3, 3} give index 1.
        double[] profits = getProfitsWhenStartOnPosition();
        double tmpMax = double.MinValue;
        double idWhenStarting = 0;
        for (int k = 0; k < profits.Length; k++)
        {
            if (tmpMax < profits[k])
            {
                tmpMax = profits[k];
                idWhenStarting = k;
            }
        }

        // Locates this player in the turn order so the wanted position can be counted from it.
        int ind = 0; // (fromGreatest:(numberOfPlayers - indForCardMin - 1), fromSmallest:(indForCardMin))
        PlayerInfo[] orderedPlayers = gameState.GetPlayersInOrder();
        for (int k = 0; k < gameState.Players.Length; k++)
        {
            if (orderedPlayers[k].ID == playerID)
            {
                ind = k;
            }
        }
        // Walks backwards through the turn order, wrapping to the end, and counts only players who
        // have not surrendered. Example: with four players, this one at index 0 and a wanted index
        // of 1, the walk lands on index 3, or on index 2 if the player at 3 surrendered.
        while (idWhenStarting > 0)
        {
            ind--;
            if (ind < 0)
            {
                ind = orderedPlayers.Length - 1;
            }
            if (!orderedPlayers[ind].Surrendered)
            {
                idWhenStarting--;
            }
        }

        return orderedPlayers[ind].ID;

    }


    /// <summary>
    /// Bids the gap between the first position's profit and the average of the next positions,
    /// clamped to 0..2, then nudged by a pseudorandom step and clamped to 0..4.
    /// </summary>
    public override int getBidValue()
    {
        initVariables(null);
        double[] profits = getProfitsWhenStartOnPosition();
        double avgProfit = 0;
        int count = 0;
        // Averages profits[1] through profits[Length/2]. Example: profits {5, 2, 1, 0} average
        // profits[1] and profits[2] to 1.5, so the gap is 3.5, truncated to 3 and clamped to 2.
        for (int k = 1; k <= (profits.Length / 2); k++)
        {
            avgProfit += profits[k];
            count++;
        }
        avgProfit /= count;
        int betBonus = (int)Math.Abs(avgProfit - profits[0]);
        betBonus = setProperValue(betBonus, 2);
        // With more than two players adds -1, 0 or 1; with two players adds 1 only when the
        // pseudorandom value is 0.
        if (gameState.Players.Length > 2)
        {
            betBonus += getPseudorandomValue(3) - 1;//add more random if bonus big
        }
        else
        {
            betBonus += (getPseudorandomValue(3) == 0) ? 1 : 0;
        }
        betBonus = setProperValue(betBonus, 4);
        return betBonus;
    }



    /// <summary>
    /// Estimates how much this player gains when choosing a card from each position: the best
    /// remaining net card value goes to the first position, the next best to the second, and so on.
    /// </summary>
    private double[] getProfitsWhenStartOnPosition()
    {
        List<double> heuristicOfExposedActionCards = new List<double>();
        List<double> positionBonus = new List<double>();
        double[] profits = new double[Math.Min(gameState.GetExposedCardsList().Count, gameState.Players.Length)];
        // Each move's score is divided by the position multiplicator for its cost, so cheaper
        // moves are not favoured twice.
        for (int k = 0; k < avalibleMoves.Count; k++)
        {
            int cost = avalibleMoves[k].CalculateCost(gameState);
            double positionMulti = 1.0f / money2positionMultiplicator(cost, playerID);
            double heuristic = positionMulti * calculateHeuristicOfSelectedCard_full(avalibleMoves[k], false, 0);
            // Moves that use a ship are left out. A card's entry is appended only when its id
            // equals the list length and replaced only when it is the last entry and scores
            // higher, so the list keeps one best score per card when moves arrive grouped by
            // ascending card id.
            if (!avalibleMoves[k].ShipUsed)
            {
                int selectedActionCardId = avalibleMoves[k].SelectedActionCardId;
                if (selectedActionCardId == (heuristicOfExposedActionCards.Count - 1) &&
                    heuristic > heuristicOfExposedActionCards[selectedActionCardId])
                {
                    heuristicOfExposedActionCards.RemoveAt(selectedActionCardId);
                }
                if (selectedActionCardId == heuristicOfExposedActionCards.Count)
                {
                    heuristicOfExposedActionCards.Add(heuristic);
                }
            }
        }
        // Repeatedly takes the highest score minus exposed-card cost and removes it, so profits
        // come out in descending order; positions past the number of scored cards stay 0.
        int maxDimens = Math.Min(heuristicOfExposedActionCards.Count, profits.Length);
        for (int k = 0; k < maxDimens; k++)
        {
            int ind = 0;
            double maxProfit = double.MinValue;
            for (int j = 0; j < heuristicOfExposedActionCards.Count; j++)
            {
                double profit = heuristicOfExposedActionCards[j] - gameState.GetExposedCardCost(j);
                if (maxProfit < profit)
                {
                    maxProfit = profit;
                    ind = j;
                }
            }
            profits[k] = maxProfit;
            heuristicOfExposedActionCards.RemoveAt(ind);
        }
        //profits - normalized to 0
        if ((playerType == PlayerType.AIHard) || (playerType == PlayerType.AITest))
        {
            // Adds a bonus growing with the square of the position, from 0 at the first to
            // weight_beLastOne + 1 at the last. Example: with three positions and weight 2.5 the
            // bonuses are 0, 0.875 and 3.5.
            for (int k = 0; k < profits.Length; k++)
            {
                double maxi = weight_beLastOne + 1;
                double tmp = maxi * k * k / ((profits.Length - 1) * (profits.Length - 1));
                profits[k] += tmp;
            }
        }
        return profits;
    }

    /// <summary>
    /// Clamps value into 0..max, e.g. 5 with max 2 gives 2 and -1 gives 0.
    /// </summary>
    private int setProperValue(int value, int max)
    {
        int betBonus = value;
        if (betBonus > max)
        {
            betBonus = max;
        }
        if (betBonus < 0)
        {
            betBonus = 0;
        }
        return betBonus;
    }



    /// <summary>
    /// Each card is scored by a full simulation that also appends its chosen steps to that move;
    /// the score must be above 0 to replace the first available move, which is used otherwise.
    /// </summary>
    public override ComplexPlayerTurnInfo getMove()
    {
        //simulate
        #region simulate
        initVariables(null);
        ComplexPlayerTurnInfo bestMove = avalibleMoves[0];
        double heuristic = 0;
        for (int k = 0; k < avalibleMoves.Count; k++)
        {
            double heuristicOfSelectedCard = calculateHeuristicOfSelectedCard_full(avalibleMoves[k], true, 0);
            if (heuristicOfSelectedCard > heuristic)
            {
                heuristic = heuristicOfSelectedCard;
                bestMove = avalibleMoves[k];
                calculateHeuristicOfSelectedCard_full(avalibleMoves[k], true, 0);
            }
        }
        bestMove.PlayerId = this.playerID;
        // When the chosen card's builders are used, a claim move and an extra BuildCity action are
        // added, and a city spot is simulated only if cities are left after the ones already
        // placed this turn.
        if (bestMove.BuildersUsed)
        {
            MoveInfo buildMove = MoveInfo.GetDecideIfClaimBuildersCardMoveInfo(playerID, true);
            bestMove.DoneMoves.Add(buildMove);
            bestMove.ActionInfo.Add(new ActionInfo(ActionType.BuildCity, 1));
            int newCitiesSoFar = 0;
            // Sums the Amount of every BuildCity entry already in DoneMoves to know how many
            // cities this turn has used.
            for (int k = 0; k < bestMove.DoneMoves.Count; k++)
            {
                if (bestMove.DoneMoves[k].ActionInfo.ActionType == ActionType.BuildCity)
                {
                    newCitiesSoFar += bestMove.DoneMoves[k].ActionInfo.Amount;
                }
            }
            if ((playerInfo.AvailableCities - newCitiesSoFar) > 0)
            {
                // Evaluating from the last action index simulates only the added BuildCity action
                // and appends its placement to DoneMoves.
                calculateHeuristicOfSelectedCard_full(bestMove, false, bestMove.ActionInfo.Count - 1);//calculate heuristic, but set "best possible position for the city"
            }
        }
        bestMove.DoneMoves.Add(MoveInfo.GetPassMoveInfo(playerInfo.ID));//finish, so that to be the last one

        #endregion
        // Special moves go to the front of DoneMoves before reordering, so the index scan in
        // cleanMoves sees the final list.
        addSpecialActionsToMove(bestMove);
        cleanMoves(bestMove);
        return bestMove;
        //select card and additional action acording to statistics
    }

    /// <summary>
    /// Scans DoneMoves from the end for runs of consecutive army moves and reorders then shortens
    /// each run. Working from the end means entries removed or inserted inside a run never shift
    /// the indices of runs still to be visited.
    /// </summary>
    private void cleanMoves(ComplexPlayerTurnInfo bestMove)
    {
        int toInd = bestMove.DoneMoves.Count - 1;
        int fromInd = bestMove.DoneMoves.Count - 1;
        while (fromInd > 0)
        {
            ActionType actionPrevious = bestMove.DoneMoves[fromInd].ActionInfo.ActionType;
            if ((actionPrevious == ActionType.MoveArmies) || (actionPrevious == ActionType.MoveArmiesOverWater))
            {
                // Walks back from the run's last entry to the first entry before it that is not an
                // army move, or to -1, so the run is toInd + 1 through fromInd.
                toInd = fromInd;

                ActionType actionCurrent = bestMove.DoneMoves[toInd].ActionInfo.ActionType;
                toInd++;

                while ((toInd >= 0) &&
                    ((actionCurrent == ActionType.MoveArmies) || (actionCurrent == ActionType.MoveArmiesOverWater)))
                {
                    toInd--;
                    actionCurrent = (toInd >= 0) ? bestMove.DoneMoves[toInd].ActionInfo.ActionType : ActionType.NoAction;
                }
                cleanMoves(bestMove, toInd + 1, fromInd + 1);
                makePathsShorter(bestMove, toInd + 1, fromInd + 1);
                // Continues the scan at the entry just before the run, which is not an army move.
                fromInd = toInd;
            }
            else
            {
                fromInd--;
            }
        }
    }
    /// <summary>
    /// Repeats passes over fromInd..toInd-1, each making at most one swap: an entry k1 is moved to
    /// an earlier index k2 when cleanMoves_shouldBeChanged approves. Passes stop when one finds
    /// nothing or after 50 swaps.
    /// </summary>
    private void cleanMoves(ComplexPlayerTurnInfo bestMove, int fromInd, int toInd) 
    {
        bool wasChanged = true;
        int k1 = 0;
        int cleanNum = 0;
        while ((wasChanged) && (cleanNum < 50))
        {
            wasChanged = false;
            for (k1 = toInd - 1; k1 >= fromInd; k1--)
            {
                for (int k2 = k1 - 1; k2 >= fromInd; k2--)
                {
                    if (!wasChanged)
                    {
                        wasChanged = cleanMoves_shouldBeChanged(bestMove, k2, k1);
                        if (wasChanged)
                        {
                            cleanNum++;
                            MoveInfo tmp = bestMove.DoneMoves[k1];
                            bestMove.DoneMoves.RemoveAt(k1);
                            bestMove.DoneMoves.Insert(k2, tmp);

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Approves moving the later step to just after the earlier step's predecessor, so paths become
    /// continuous. Example: A→B, C→D, B→E qualifies because B→E starts where A→B ends, C→D does
    /// not, and C→D does not end at B; the result is A→B, B→E, C→D.
    /// </summary>
    private bool cleanMoves_shouldBeChanged(ComplexPlayerTurnInfo bestMove, int k1, int k2) //k2~regressk+1
    {
        bool shouldBeChanged = false;
        MoveInfo beforeMoveToChange = null;
        // The predecessors must themselves be army moves; at the start of a run the predecessor is
        // another action, so no swap is made there.
        if (k1 > 0)
        {
            if ((bestMove.DoneMoves[k1 - 1].ActionInfo.ActionType == ActionType.MoveArmies) ||
                (bestMove.DoneMoves[k1 - 1].ActionInfo.ActionType == ActionType.MoveArmiesOverWater))
            {
                beforeMoveToChange = bestMove.DoneMoves[k1 - 1];
            }
        }

MoveInfo afterMoveToChange = null;
        if (k2 > 0)
        {
            if ((bestMove.DoneMoves[k2 - 1].ActionInfo.ActionType == ActionType.MoveArmies) ||
                (bestMove.DoneMoves[k2 - 1].ActionInfo.ActionType == ActionType.MoveArmiesOverWater))
            {
                afterMoveToChange = bestMove.DoneMoves[k2 - 1];
            }
        }

        if ((beforeMoveToChange != null) && (afterMoveToChange != null))
        {
            // A region with a mountain token is excluded as the joining point.
            if ((beforeMoveToChange.ActionData.TargetRegion == bestMove.DoneMoves[k2].ActionData.SourceRegion) &&
                (beforeMoveToChange.ActionData.TargetRegion != bestMove.DoneMoves[k1].ActionData.SourceRegion) &&
                !beforeMoveToChange.ActionData.TargetRegion.MountainToken &&
                afterMoveToChange.ActionData.TargetRegion != bestMove.DoneMoves[k2].ActionData.SourceRegion)
            {
                shouldBeChanged = true;
            }
        }
        return shouldBeChanged;
    }
    /// <summary>
    /// Merges consecutive steps of a run into one step when makePathsShorter_shouldBeChanged allows
    /// it. cleanNum counts the removed entries so the scanned range shrinks with the list.
    /// </summary>
    private void makePathsShorter(ComplexPlayerTurnInfo bestMove, int fromInd, int toInd)
    {
        bool wasChanged = true;
        int cleanNum = 0;
        while (wasChanged)
        {
            wasChanged = false;
            for (int k = fromInd; k < (toInd - 1 - cleanNum); k++) //regress because we might wanna delete it
            {
                if (!wasChanged)
                {
                    wasChanged = makePathsShorter_shouldBeChanged(bestMove, k);
                    if (wasChanged)
                    {
                        cleanNum++;
                        //ain't gonna work if "k-len(stupid_move) == k-1"
                        bestMove.DoneMoves[k].ActionData.TargetRegion = bestMove.DoneMoves[k + 1].ActionData.TargetRegion;
                        bestMove.DoneMoves.RemoveAt(k + 1);
                        if (bestMove.DoneMoves[k].ActionData.TargetRegion == bestMove.DoneMoves[k].ActionData.SourceRegion)
                        {
                            bestMove.DoneMoves.RemoveAt(k);
                            cleanNum++;
                        }
                    }
                }
            }
        }
        // When steps were removed, the action now ends early, so a skip is inserted right after
        // the shortened run unless one is already there.
        if (cleanNum > 0 && bestMove.DoneMoves[toInd - cleanNum].ActionInfo.ActionType != ActionType.SkipAction) // add skip
        {
            bestMove.DoneMoves.Insert(toInd - cleanNum, MoveInfo.GetSkipActionMoveInfo(playerInfo.ID));
        }
    }
    /// <summary>
    /// Two steps chaining through a region without coins can be merged when the second goes back to
    /// the first's start, or when the first's start connects to the second's end by land, or by
    /// water if the first step is an over-water move. Example: A→B, B→C with a land link from A to
    /// C becomes A→C.
    /// </summary>
    private bool makePathsShorter_shouldBeChanged(ComplexPlayerTurnInfo bestMove, int k)
    {
        bool wasChanged = false;
        //1m3 1m1
        if (bestMove.DoneMoves[k].ActionData.TargetRegion == bestMove.DoneMoves[k + 1].ActionData.SourceRegion &&
            !bestMove.DoneMoves[k].ActionData.TargetRegion.HasAnyCoin)
        {
            if (bestMove.DoneMoves[k].ActionData.SourceRegion == bestMove.DoneMoves[k + 1].ActionData.TargetRegion)
            {
                wasChanged = true;
            }
            else
            {
                List<Connection> conns = bestMove.DoneMoves[k].ActionData.SourceRegion.GetRegionConnections();
                foreach (Connection conn in conns)
                {
                    if (conn.TargetRegion == bestMove.DoneMoves[k + 1].ActionData.TargetRegion)
                    {
                        if ((!conn.IsOverWaterConnection) || (bestMove.DoneMoves[k].ActionInfo.ActionType == ActionType.MoveArmiesOverWater))
                        {
                            wasChanged = true;
                        }

                    }
                }
            }
        }
        return wasChanged;
    }

     /// <summary>
     /// Settlers target the last recruitment placed for another player; the ship move is inserted
     /// afterwards, also at index 0, so it ends up before the settlers move.
     /// </summary>
     private void addSpecialActionsToMove(ComplexPlayerTurnInfo move)
    {
        if (move.SettlersUsed)
        {
            int settlersId = -1;
            for (int k = 0; k < move.DoneMoves.Count; k++)
            {
                if ((move.DoneMoves[k].ActionInfo.ActionType == ActionType.PlaceNewArmies) &&
                    (move.DoneMoves[k].ActionData.TargetId != playerID) && (move.DoneMoves[k].ActionData.TargetId != -1))
                {
                    settlersId = move.DoneMoves[k].ActionData.TargetId;
                }
            }
            if (settlersId != -1)
            {
                MoveInfo settlersMove = MoveInfo.GetAddSettlersMoveInfo(playerID, settlersId);
                move.DoneMoves.Insert(0, settlersMove);
            }
        }
        if (move.ShipUsed)
        {
            MoveInfo shipMove = MoveInfo.GetAddShipToRegularMovementCardMoveInfo(playerID);
            move.DoneMoves.Insert(0, shipMove);
        }
    }

    /// <summary>
    /// Rebuilds the whole search for one action of a card: copies the live region state, replays
    /// the moves already in DoneMoves, and refills every candidate table from scratch so nothing
    /// leaks between cards or actions.
    /// </summary>
    private void analysePosition(ActionInfo actionInfo, ComplexPlayerTurnInfo move)
    {
        initVariables(move);
        visitedVertexes = 0;
        // Goods arrays hold one more slot than there are goods regions.
        goodsYouControl = new int[regsWithGoods.Count + 1];
        goodsTmp = new int[regsWithGoods.Count + 1];

        for (int k = 0; k < regions.Count; k++)
        {
            regions[k].UpdateOwnedTroopsCopyToCurrentState();
            regions[k].UpdateOwnedCitiesCopyToCurrentState();
            regions[k].UpdateNumberOfCoinsInRegionCopyToCurrentState();
        }

        // Applies earlier actions of this card to the copies, so a later action is searched from
        // the board they produce.
        performMovesOnBoard(move);

        initWeight();
        calculateRegionsValuesHeuristics();

        calculateEnemyArmies();



        hashedMoves = new Dictionary<string, int>();
        hashedGoods = new Dictionary<long, int[]>();

        bestMove_MoveArmies = new Dictionary<long, List<Connection>>();
        bestHeuristic_MoveArmies = new Dictionary<long, double>();

        bestMove_Others = new Dictionary<long, List<ActionData>>();
        bestHeuristic_Others = new Dictionary<long, double>();

        calculateHowDeep(actionInfo);
        //generate  
        bestMoves = new List<Connection>[howDeepLand0 + 1];
        bestSeaMoves = new List<Connection>[howDeepLand0 + 1];

        Stopwatch sw1 = Stopwatch.StartNew();
        generateMoveTree(howDeepLand0, howDeepWater0, exposedCards[move.SelectedActionCardId].GoodInfo);
        sw1.Stop(); long tt1 = sw1.ElapsedMilliseconds;

        
        generateBestPlaceForCity(exposedCards[move.SelectedActionCardId].GoodInfo);

        bestRecrute = new List<ActionData>[howDeepRecrute0 + 1];
        List<ActionData> recrutations = new List<ActionData>();
        // A settlers target already chosen earlier in DoneMoves restricts which enemy cities
        // recruitments may use.
        int settlersIndex = settlersIndexPrev(move);
        generateBestRecrutation(howDeepRecrute0, recrutations, move, settlersIndex, exposedCards[move.SelectedActionCardId].GoodInfo);
        //do not forget to decrease the index of players

        
        bestDestroy = new List<ActionData>[howDeepDestroy0 + 1];
        playerToDestroy = new List<int>[howDeepDestroy0 + 1];
        generateBestDestroy(howDeepDestroy0, new List<ActionData>(), new List<int>(), exposedCards[move.SelectedActionCardId].GoodInfo);

        // The destroy search leaves troop copies restored but last computed enemy armies with a
        // troop removed, so they are recomputed for the restored board.
        calculateEnemyArmies();
    }

    /// <summary>
    /// Replays chosen moves on the copy counters; an army move also clears the coins of its target
    /// region, so those coins are not scored again later.
    /// </summary>
    private void performMovesOnBoard(ComplexPlayerTurnInfo move)
    {
        for (int k = 0; k < move.DoneMoves.Count; k++)
        {
            MoveInfo oneMove = move.DoneMoves[k];
            if ((oneMove.ActionInfo.ActionType == ActionType.MoveArmies) ||
                (oneMove.ActionInfo.ActionType == ActionType.MoveArmiesOverWater))
            {
                oneMove.ActionData.SourceRegion.OwnedTroopsCopy[playerID] -= oneMove.ActionInfo.Amount;
                oneMove.ActionData.TargetRegion.OwnedTroopsCopy[playerID] += oneMove.ActionInfo.Amount;
                oneMove.ActionData.TargetRegion.NumberOfCoinsInRegionCopy = 0;

            }
            else if (oneMove.ActionInfo.ActionType == ActionType.BuildCity)
            {
                oneMove.ActionData.TargetRegion.OwnedCitiesCopy[playerID] += oneMove.ActionInfo.Amount;
            }
            else if (oneMove.ActionInfo.ActionType == ActionType.PlaceNewArmies)
            {
                oneMove.ActionData.TargetRegion.OwnedTroopsCopy[playerID] += oneMove.ActionInfo.Amount;
            }
            else if (oneMove.ActionInfo.ActionType == ActionType.DestroyArmies)
            {
                oneMove.ActionData.TargetRegion.OwnedTroopsCopy[oneMove.ActionData.TargetId] -= oneMove.ActionInfo.Amount;
            }
        }
    }

    /// <summary>
    /// Search depths default to 1, only the matching action takes its Amount, recruitment is capped
    /// by the troops the player still has, which can make it 0, and land depth is raised to water
    /// depth. Example: MoveArmiesOverWater with Amount 3 gives water depth 3 and land depth 3.
    /// </summary>
    private void calculateHowDeep(ActionInfo actionInfo)
    {

        howDeepLand0 = 1;
        howDeepWater0 = 1;
        howDeepRecrute0 = 1;
        howDeepDestroy0 = 1;
        if ((actionInfo.ActionType == ActionType.MoveArmies) && (howDeepLand0 < actionInfo.Amount))
        {
            howDeepLand0 = actionInfo.Amount;
        }
        else if ((actionInfo.ActionType == ActionType.MoveArmiesOverWater) && (howDeepWater0 < actionInfo.Amount))
        {
            howDeepWater0 = actionInfo.Amount;
        }
        else if ((actionInfo.ActionType == ActionType.PlaceNewArmies) && (howDeepRecrute0 < actionInfo.Amount))
        {
            howDeepRecrute0 = actionInfo.Amount;
        }
        else if ((actionInfo.ActionType == ActionType.DestroyArmies) && (howDeepDestroy0 < actionInfo.Amount))
        {
            howDeepDestroy0 = actionInfo.Amount;
        }
        howDeepRecrute0 = Math.Min(howDeepRecrute0, playerInfo.AvailableTroops);
        if (howDeepLand0 < howDeepWater0)
        {
            howDeepLand0 = howDeepWater0;
        }
    }
    /// <summary>
    /// Removes a trailing skip that was not marked as a final decision and reports it, so
    /// generateSelectedMove adds a fresh skip after the new steps instead.
    /// </summary>
    private bool removeSkipAfterTheSameType(ComplexPlayerTurnInfo move)
    {
        bool removed = false;
        if ((move.DoneMoves.Count > 0) &&
            (move.DoneMoves[move.DoneMoves.Count - 1].ActionInfo.ActionType == ActionType.SkipAction) &&
            (!move.DoneMoves[move.DoneMoves.Count - 1].ActionData.Decision))//means that it is not decided to end up by this specific skip.
        {
            removed = true;
            move.DoneMoves.RemoveAt(move.DoneMoves.Count - 1);
        }
        return removed;
    }


    /// <summary>
    /// Turns the best candidates stored for this action into DoneMoves, one entry of Amount 1 per
    /// step, then appends a skip when fewer steps than the action's Amount were produced or a skip
    /// was removed. Always returns 0.
    /// </summary>
    private double generateSelectedMove(ComplexPlayerTurnInfo move, int level)
    {
        double rez = 0;
        ActionInfo actionInfo = move.ActionInfo[level];
        bool removeSkip = removeSkipAfterTheSameType(move);
        int doneMovesInitialCount = move.DoneMoves.Count;
        if (actionInfo.ActionType == ActionType.MoveArmies)
        {
            // Refreshes bestMoves for this amount before its steps are read.
            findBestHeuristic(actionInfo.ActionType, actionInfo.Amount, move);
            for (int j = 0; j < bestMoves[actionInfo.Amount].Count; j++)
            {
                ActionData newActionData = new ActionData(bestMoves[actionInfo.Amount][j].TargetRegion, bestMoves[actionInfo.Amount][j].StartRegion, -1, false);
                ActionInfo newActionInfo = new ActionInfo(actionInfo);
                newActionInfo.Amount = 1;
                MoveInfo newMove = new MoveInfo(playerInfo.ID, newActionInfo, newActionData);
                move.DoneMoves.Add(newMove);
            }
        }
        else if (actionInfo.ActionType == ActionType.MoveArmiesOverWater)
        {
            findBestHeuristic(actionInfo.ActionType, actionInfo.Amount, move);
            for (int j = 0; j < bestSeaMoves[actionInfo.Amount].Count; j++)
            {
                ActionData newActionData = new ActionData(bestSeaMoves[actionInfo.Amount][j].TargetRegion, bestSeaMoves[actionInfo.Amount][j].StartRegion, -1, false);
                ActionInfo newActionInfo = new ActionInfo(actionInfo);
                newActionInfo.Amount = 1;
                MoveInfo newMove = new MoveInfo(playerInfo.ID, newActionInfo, newActionData);
                move.DoneMoves.Add(newMove);
            }
        }
        else if (actionInfo.ActionType == ActionType.BuildCity)
        {
            if (playerInfo.AvailableCities > 0)
            {
                ActionData newActionData = new ActionData(bestPlaceForCity.TargetRegion, bestPlaceForCity.TargetRegion, -1, false);
                ActionInfo newActionInfo = new ActionInfo(actionInfo);
                newActionInfo.Amount = 1;
                MoveInfo newMove = new MoveInfo(playerInfo.ID, newActionInfo, newActionData);
                move.DoneMoves.Add(newMove);
            }
        }
        else if (actionInfo.ActionType == ActionType.PlaceNewArmies)
        {
            // Recruitment uses at most the troops available; with 0 no step is added and the
            // shortfall adds a skip.
            int realAmount = Math.Min(howDeepRecrute0, actionInfo.Amount);
            if (realAmount > 0)
            {
                for (int j = 0; j < bestRecrute[realAmount].Count; j++)
                {
                    ActionData newActionData = new ActionData(bestRecrute[realAmount][j].TargetRegion, bestRecrute[realAmount][j].TargetRegion, -1, false);
                    ActionInfo newActionInfo = new ActionInfo(actionInfo);
                    newActionInfo.Amount = 1;
                    newActionData.TargetId = bestRecrute[realAmount][j].TargetId;
                    MoveInfo newMove = new MoveInfo(playerInfo.ID, newActionInfo, newActionData);
                    move.DoneMoves.Add(newMove);
                }
            }

        }
        else if (actionInfo.ActionType == ActionType.DestroyArmies)
        {
            // Destroy targets come from the slot findBestHeuristic filled for this amount, with
            // the player id at the same index in playerToDestroy.
            for (int j = 0; j < bestDestroy[actionInfo.Amount].Count; j++)
            {
                ActionData newActionData = new ActionData(bestDestroy[actionInfo.Amount][j].TargetRegion,
                    bestDestroy[actionInfo.Amount][j].TargetRegion, playerToDestroy[actionInfo.Amount][j], false);
                ActionInfo newActionInfo = new ActionInfo(actionInfo);
                newActionInfo.Amount = 1;
                MoveInfo newMove = new MoveInfo(playerInfo.ID, newActionInfo, newActionData);
                move.DoneMoves.Add(newMove);
            }
        }

        if (((move.DoneMoves.Count - doneMovesInitialCount) < actionInfo.Amount) ||
            removeSkip)
        {
            MoveInfo skipMove = MoveInfo.GetSkipActionMoveInfo(playerID);
            skipMove.ActionData = new ActionData(null, null, 0, false);
            skipMove.ActionData.Decision = true;
            // Only an exact AIActionInfo takes its IsLast flag as the decision; any other action
            // marks the skip as decided.
            if (actionInfo.GetType() == typeof(AIActionInfo))
            {
                AIActionInfo tmp = (AIActionInfo) actionInfo;
                skipMove.ActionData.Decision = tmp.IsLast;
            }
            move.DoneMoves.Add(skipMove);
        }
        return rez;
    }

    /// <summary>
    /// Tries one extra city in each region where the player has troops in the copy, scores the
    /// board, restores the count and stores the region under BuildCity with step count 1.
    /// </summary>
    private void generateBestPlaceForCity(GoodInfo goodInfo)
    {
        if (playerInfo.AvailableCities > 0)
        {
            for (int k = 0; k < regions.Count; k++)
            {
                if (regions[k].OwnedTroopsCopy[playerInfo.ID] > 0)
                {
                    regions[k].OwnedCitiesCopy[playerInfo.ID]++;
                    double boardHeuristic = getBoardAndGoodsHeuristic(goodsYouControl, goodInfo);
                    regions[k].OwnedCitiesCopy[playerInfo.ID]--;
                    List<ActionData> newRecrutations = new List<ActionData>();
                    newRecrutations.Add(new ActionData(regions[k]));
                    saveHashedMove_Others(boardHeuristic, newRecrutations, goodsYouControl, ActionType.BuildCity, 1);
                }
            }
        }

    }
    /// <summary>
    /// Depth-first search over sequences of single-troop destroys against players 0..4 other than
    /// this one; the troop arrays need at least five slots. Each prefix is scored and stored with
    /// its length as step count, then undone on return.
    /// </summary>
    private void generateBestDestroy(int howDeepDestroy, List<ActionData> destroyList, List<int> destroyEnemyIndList, GoodInfo goodInfo)
    {
        if (howDeepDestroy > 0)
        {
            for (int k = 0; k < regions.Count; k++)
            {
                for (int j = 0; j < 5; j++) //each enemy
                {
                    if (regions[k].OwnedTroopsCopy[j] > 0 && j != playerID)
                    {
                        destroyList.Add(new ActionData(regions[k]));
                        destroyEnemyIndList.Add(j);
                        regions[k].OwnedTroopsCopy[j]--;
                        calculateEnemyArmies(); // calculate heuristic for the new one - if we empty one needed one
                        double boardHeuristic = getBoardAndGoodsHeuristic(goodsYouControl, goodInfo);
                        int destroyListCount = destroyList.Count;
                        // Saved lists share their ActionData objects, so every entry's TargetId is
                        // set again from the parallel id list before saving.
                        for (int jj = 0; jj < destroyList.Count; jj++)
                        {
                            destroyList[jj].TargetId = destroyEnemyIndList[jj];
                        }
                        saveHashedMove_Others(boardHeuristic, destroyList, goodsYouControl, ActionType.DestroyArmies, destroyListCount);

                        generateBestDestroy(howDeepDestroy - 1, destroyList, destroyEnemyIndList, goodInfo);
                        destroyEnemyIndList.RemoveAt(destroyEnemyIndList.Count - 1);
                        destroyList.RemoveAt(destroyList.Count - 1);
                        regions[k].OwnedTroopsCopy[j]++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the TargetId of the last PlaceNewArmies entry not aimed at this player, or -1 when
    /// there is none.
    /// </summary>
    private int settlersIndexPrev(ComplexPlayerTurnInfo move)
    {
        int settlersIndexPrev = -1;
        for (int j = 0; j < move.DoneMoves.Count; j++)
        {
            if ((move.DoneMoves[j].ActionInfo.ActionType == ActionType.PlaceNewArmies) &&
                (move.DoneMoves[j].ActionData.TargetId != playerID))
            {
                settlersIndexPrev = move.DoneMoves[j].ActionData.TargetId;
            }
        }
        return settlersIndexPrev;
    }
    /// <summary>
    /// Depth-first search over sequences of single-troop recruitments. A region qualifies if it is
    /// a start city or holds this player's city, or, when settlers are used, holds a city of the
    /// settlers target (any player's city when no target is set yet). Each prefix is scored, stored
    /// with its length as step count and undone.
    /// </summary>
    private void generateBestRecrutation(int howDeepRecrute, List<ActionData> recrutations, ComplexPlayerTurnInfo move, int settlersIndexPrev, GoodInfo goodInfo)
    {

        if (howDeepRecrute > 0)
        {
            for (int k = 0; k < regions.Count; k++)
            {
                bool ownedCity = regions[k].IsStartCity || (regions[k].OwnedCitiesCopy[playerInfo.ID] > 0);
                // The target comes first from earlier DoneMoves, then from recruitments already in
                // this sequence, so one turn's settlers aim at a single player.
                int targetId = settlersIndexPrev;
                if (targetId == -1)
                {
                    for(int j = 0; j < recrutations.Count; j++)
                    {
                        if (recrutations[j].TargetId != playerID && recrutations[j].TargetId != -1)
                        {
                            targetId = recrutations[j].TargetId;
                        }
                    }
                }
                bool ownedCityOfEnemy = move.SettlersUsed;
                if (ownedCityOfEnemy)
                {
                    int numOfCitiesOfEnemy = 0;
                    // Counts matching cities in the region and adopts the last non-self owner as
                    // the target when none was set.
                    for (int j = 0; j < regions[k].OwnedCitiesCopy.Length; j++)
                    {
                        if (((targetId == -1) || (targetId == j)) && regions[k].OwnedCitiesCopy[j] > 0)
                        {
                            numOfCitiesOfEnemy += regions[k].OwnedCitiesCopy[j];
                            if (regions[k].OwnedCitiesCopy[j] > 0 && playerID != j)
                            {
                                targetId = j;
                            }

                        }
                    }
                    ownedCityOfEnemy = numOfCitiesOfEnemy > 0;
                }
                if (ownedCity || ownedCityOfEnemy)
                {
                    ActionData createTroopAction = new ActionData(regions[k]);
                    createTroopAction.TargetId = ownedCity ? playerID : targetId;
                    recrutations.Add(createTroopAction);
                    // The troop is added to this player's copy count even when placed at an enemy
                    // city.
                    regions[k].OwnedTroopsCopy[playerInfo.ID]++;
                    double boardHeuristic = getBoardAndGoodsHeuristic(goodsYouControl, goodInfo);
                    int newRecrutationsCount = recrutations.Count;
                    saveHashedMove_Others(boardHeuristic, recrutations, goodsYouControl, ActionType.PlaceNewArmies, newRecrutationsCount);

                    generateBestRecrutation(howDeepRecrute - 1, recrutations, move, settlersIndexPrev, goodInfo);
                    regions[k].OwnedTroopsCopy[playerInfo.ID]--;
                    recrutations.RemoveAt(recrutations.Count - 1);
                }
            }
        }
    }

    /// <summary>
    /// Breadth-first search over paths of single-troop steps. Each queued path is replayed on the
    /// copies, every possible next step is tried and scored, new boards are queued while shorter
    /// than the depth limit, then the path is undone and returned to the pool.
    /// </summary>
    private void generateMoveTree(int howDeepLand, int howDeepWater, GoodInfo goodInfo)
    {
        double boardHeuristic = getBoardAndGoodsHeuristic(goodsYouControl, goodInfo);

        movesFIFO = new List<List<Connection>>();
        List<Connection> initialBoard = Factory.getFreeObject();// one at least/
        movesFIFO.Add(initialBoard);
        // Scores the empty path first, so not moving is a candidate for every move action.
        addBoardToDictionary_forMoveTreeAlg(initialBoard, initialBoard.Count, false, goodInfo);
        while (movesFIFO.Count > 0)
        {
            List<Connection> calculatingBoard = movesFIFO[0];
            movesFIFO.RemoveAt(0);
            //make move
            bool boardIsOverSea = false;
            for (int k = 0; k < calculatingBoard.Count; k++)
            {
                calculatingBoard[k].StartRegion.OwnedTroopsCopy[playerInfo.ID]--;
                calculatingBoard[k].TargetRegion.OwnedTroopsCopy[playerInfo.ID]++;
                boardIsOverSea = boardIsOverSea || (calculatingBoard[k].IsOverWaterConnection);
            }
            for (int k = 0; k < regions.Count; k++)
            {
                // A region with a mountain token must keep one troop, so it can send troops only
                // with more than one.
                if (regions[k].OwnedTroopsCopy[playerInfo.ID] > ((regions[k].MountainToken) ? 1 : 0))
                {
                    List<Connection> conns = regions[k].GetRegionConnections();
                    putRandomElemOn1stpositionIfEasy(conns);
                    foreach (Connection conn in conns)
                    {
                        conn.TargetRegion.OwnedTroopsCopy[playerInfo.ID]++;
                        regions[k].OwnedTroopsCopy[playerInfo.ID]--;
                        // The connection object itself is given this start region before it is
                        // stored in the path.
                        conn.StartRegion = regions[k];
                        calculatingBoard.Add(conn);
                        bool usedSea = boardIsOverSea || conn.IsOverWaterConnection;
                        bool goNext = addBoardToDictionary_forMoveTreeAlg(calculatingBoard, calculatingBoard.Count, usedSea, goodInfo);
                        if (goNext)
                        {
                            // A path that crossed water is bounded by the water depth, others by
                            // the land depth.
                            if (calculatingBoard.Count < (usedSea ? howDeepWater : howDeepLand))
                            {
                                movesFIFO.Add(Factory.getFreeObjectCopyOf(calculatingBoard));
                            }
                        }
                        calculatingBoard.RemoveAt(calculatingBoard.Count - 1);
                        conn.TargetRegion.OwnedTroopsCopy[playerInfo.ID]--;
                        regions[k].OwnedTroopsCopy[playerInfo.ID]++;
                    }
                }
            }
            for (int k = 0; k < calculatingBoard.Count; k++)
            {
                calculatingBoard[k].StartRegion.OwnedTroopsCopy[playerInfo.ID]++;
                calculatingBoard[k].TargetRegion.OwnedTroopsCopy[playerInfo.ID]--;
            }
            Factory.releaseObject(calculatingBoard);
        }
    }

    /// <summary>
    /// Only for AIEasy: rotates the list so the element at a pseudorandom index r comes first.
    /// Example: [a, b, c, d] with r = 2 becomes [c, d, a, b]. Since later candidates replace stored
    /// ones only when strictly better, this order changes which of equal candidates is kept.
    /// </summary>
    private void putRandomElemOn1stpositionIfEasy(List<Connection> conns)
    {
        if ((playerType == PlayerType.AIEasy) && (avalibleMoves.Count > 0))
        {
            for (int k = conns.Count - 1; k >= getPseudorandomValue(conns.Count); k--)
            {
                Connection tmp = conns[k];
                conns.RemoveAt(k);
                conns.Insert(0, tmp);
            }
        }
    }
    /// <summary>
    /// Deterministic within a round: (player id + sum of each exposed card's first action amount +
    /// round number) modulo range. Example: player 1, amounts 3 and 2, round 4 and range 3 give 1.
    /// </summary>
    private int getPseudorandomValue(int range)
    {
        List<Card> exposedCards = gameState.GetExposedCardsList();
        int sumOfAmounts = 0;
        foreach (Card card in exposedCards)
        {
            sumOfAmounts += card.ActionsInfo[0].Amount;
        }

        int ind = (playerID + sumOfAmounts + gameState.RoundNumber) % range;
        return ind;
    }

    /// <summary>
    /// Registers a board reached by the move tree; returns false for a troop and coin layout
    /// already seen so the caller does not expand it again.
    /// </summary>
    private bool addBoardToDictionary_forMoveTreeAlg(List<Connection> moves, int ind, bool usedSea, GoodInfo goodInfo)
    {
        string hash = GetHash();
        hash += GetCoinsOnMapHash(moves);
        if (!hashedMoves.ContainsKey(hash))
        {
            hashedMoves.Add(hash, 0);
            visitedVertexes++;
            double boardHeuristic = getBoardAndGoodsHeuristic(goodsYouControl, goodInfo);
            long boardGoodsCode = boardGoodsArray2Hash(goodsYouControl, ActionType.NoAction, 0);
            if (!hashedGoods.ContainsKey(boardGoodsCode))
            {
                hashedGoods.Add(boardGoodsCode, new int[1]);
            }
            #region form moveCoinsList
            // Adds each region's coin count once per region, even when the path enters it twice,
            // and the total is scored at moneyWeight per coin.
            List<string> moveCoinsList = new List<string>();
            for (int j = 0; j < moves.Count; j++)
            {
                if ((moves[j].TargetRegion.NumberOfCoinsInRegionCopy > 0) && !moveCoinsList.Contains(moves[j].TargetRegion.StringID))
                {
                    for (int jj = 0; jj < moves[j].TargetRegion.NumberOfCoinsInRegionCopy; jj++)
                    {
                        moveCoinsList.Add(moves[j].TargetRegion.StringID);
                    }
                }
            }
            #endregion
            boardHeuristic += (moneyWeight * moveCoinsList.Count);//new for this boards

            // Paths without water steps count for MoveArmies; any path no longer than the water
            // depth counts for MoveArmiesOverWater, so land-only paths also serve over-water
            // cards.
            if (!usedSea)
            {
                saveHashedMove_Moves(boardHeuristic, moves, goodsYouControl, ActionType.MoveArmies, ind);
            }
            if (moves.Count <= howDeepWater0)
            {
                saveHashedMove_Moves(boardHeuristic, moves, goodsYouControl, ActionType.MoveArmiesOverWater, ind);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps one candidate per key from goods, type and step count; a later one replaces it only
    /// when strictly better and randomBool() is true, so equal scores keep the first.
    /// </summary>
    private void saveHashedMove_Others(double heuristic, List<ActionData> moves, int[] goods, ActionType actionType, int level)
    {
        long hash = boardGoodsArray2Hash(goods, actionType, level);
        if (!bestHeuristic_Others.ContainsKey(hash))
        {
            bestHeuristic_Others.Add(hash, heuristic);
            // The list is copied because the depth-first callers keep changing the one they pass
            // in.
            bestMove_Others.Add(hash, new List<ActionData>(moves));
            long boardGoodsCode = boardGoodsArray2Hash(goodsYouControl, ActionType.NoAction, 0);
            if (!hashedGoods.ContainsKey(boardGoodsCode))
            {
                hashedGoods.Add(boardGoodsCode, new int[1]);
            }
        }
        else
        {
            double heuristicStored = bestHeuristic_Others[hash];
            if ((heuristicStored < heuristic) && randomBool())
            {
                bestHeuristic_Others[hash] = heuristic;
                bestMove_Others[hash] = new List<ActionData>(moves);
            }
        }
    }

    /// <summary>
    /// Same replacement rule as saveHashedMove_Others for move paths; the caller registers the
    /// goods code.
    /// </summary>
    private void saveHashedMove_Moves(double heuristic, List<Connection> moves, int[] goods, ActionType actionType, int level)
    {
        long hash = boardGoodsArray2Hash(goods, actionType, level);

        if (!bestHeuristic_MoveArmies.ContainsKey(hash))
        {
            bestHeuristic_MoveArmies.Add(hash, heuristic);
            bestMove_MoveArmies.Add(hash, new List<Connection>(moves));
        }
        else
        {
            double heuristicStored = bestHeuristic_MoveArmies[hash];
            if ((heuristicStored < heuristic) && randomBool())
            {
                bestHeuristic_MoveArmies[hash] = heuristic;
                bestMove_MoveArmies[hash] = new List<Connection>(moves);
            }
        }
    }
    /// <summary>
    /// Scores a card action by action: each level is analysed on the board left by earlier levels,
    /// its steps are appended to DoneMoves, and the result is the score of the last level, plus
    /// money terms when withMoney is set. Example: MoveArmies 3 then BuildCity 1 searches the city
    /// spot after the three moves.
    /// </summary>
    private double calculateHeuristicOfSelectedCard_full(ComplexPlayerTurnInfo move, bool withMoney, int level)
    {
        ActionInfo actionInfo = move.ActionInfo[level];
        int tmp = (actionInfo.ActionType == ActionType.BuildCity) ? (playerInfo.AvailableCities - actionInfo.Amount) : playerInfo.AvailableCities;
        // The builders weight drops to a quarter when this action would use up the player's last
        // cities.
        weightForBuildersCard = (tmp > 0) ? weightForBuildersCardInitValue : weightForBuildersCardInitValue / 4;
        analysePosition(actionInfo, move);
        double rez = calculateHeuristicOfSelectedCard_landsAndGoods(move, level) +
                (withMoney ? calculateHeuristicOfSelectedCard_money(move) : 0);
        generateSelectedMove(move, level);
        if (move.ActionInfo.Count - 1 > level)
        {
            return calculateHeuristicOfSelectedCard_full(move, withMoney, level + 1);
        }
        else
        {
            return calculateHeuristicOfSelectedCard_landsAndGoods(move, level) + (withMoney ? calculateHeuristicOfSelectedCard_money(move) : 0);
        }
    }

    /// <summary>
    /// Returns own goods score times universalWeight plus 1000 minus the average enemy score times
    /// enemyWeight, and reports through the out flag whether the builders card applies to this
    /// player.
    /// </summary>
    private double calculateHeuristicOfSelectedCard_ForMe_goods(ComplexPlayerTurnInfo move, int[] ownedGoods, out bool isBuilderAllowedForPlayer)
    {
        //calculate heuristic for me // if not done - others try, if not - to all
        double rez = universalWeight * calculateHeuristicOfSelectedCard_FarAnyPlayer_goods(exposedCards[move.SelectedActionCardId].GoodInfo, ownedGoods, playerID, out isBuilderAllowedForPlayer);
        bool isBuilderAllowedForEnemy;
        double enemyRez = 0;
        for (int k = 0; k < observerEnemies.Count; k++)
        {
            enemyRez += enemyWeight * calculateHeuristicOfSelectedCard_FarAnyPlayer_goods(exposedCards[move.SelectedActionCardId].GoodInfo, ownedGoods, observerEnemies[k], out isBuilderAllowedForEnemy);
        }
        double enemyRezAvg = (observerEnemies.Count > 0) ? (enemyRez / observerEnemies.Count) : 0;
        return (1000 + rez) - enemyRezAvg;
    }

    private double calculateHeuristicOfSelectedCard_landsAndGoods(ComplexPlayerTurnInfo move, int level)
    {
        double rez = 0;
        ActionInfo actionInfo = move.ActionInfo[level];
        if (actionInfo.ActionType == ActionType.MoveArmies)
        {
            rez = findBestHeuristic(actionInfo.ActionType, actionInfo.Amount, move);
        }
        else if (actionInfo.ActionType == ActionType.MoveArmiesOverWater)
        {
            rez = findBestHeuristic(actionInfo.ActionType, actionInfo.Amount, move);
        }
        else if (actionInfo.ActionType == ActionType.BuildCity)
        {
            if (playerInfo.AvailableCities > 0)
            {
                rez = findBestHeuristic(actionInfo.ActionType, actionInfo.Amount, move);
            }
        }
        else if (actionInfo.ActionType == ActionType.PlaceNewArmies)
        {
            // Recruitment is looked up with its amount capped by the troops available.
            int amount = Math.Min(actionInfo.Amount, playerInfo.AvailableTroops);
            rez = findBestHeuristic(actionInfo.ActionType, amount, move);
        }
        else if (actionInfo.ActionType == ActionType.DestroyArmies)
        {
            rez = findBestHeuristic(actionInfo.ActionType, actionInfo.Amount, move);
        }
        return rez;
    }


    /// <summary>
    /// Searches the tables for every known goods code and every step count from level down to 0, so
    /// an action may use fewer steps than allowed. The chosen candidate is stored at index level of
    /// the matching array, and double.MinValue is returned when nothing matches.
    /// </summary>
    private double findBestHeuristic(ActionType actionType, int level, ComplexPlayerTurnInfo move)
    {
        double heuristic = double.MinValue;
        long[] goods = hashedGoods.Keys.ToArray();
        for (int j = level; j >= 0; j--)
        {
            for (int k = 0; k < goods.Length; k++)
            {
                long keyValueConcat = boardGoodsLong2Hash(goods[k], actionType, j);
                if ((bestMove_MoveArmies.ContainsKey(keyValueConcat)) ||
                    (bestMove_Others.ContainsKey(keyValueConcat)))
                {
                    //converts goodCode(long) to list of goods property (int[])
                    hash2BoardGoodsArray(goods[k], goodsTmp);
                    bool builderUsedForPlayer = false;
                    double tmpMoveHeuristic = bestMove_MoveArmies.ContainsKey(keyValueConcat) ? bestHeuristic_MoveArmies[keyValueConcat] : bestHeuristic_Others[keyValueConcat];
                    // The first match is always taken; later ones only when strictly better and
                    // randomBool() is true.
                    if (((heuristic < tmpMoveHeuristic) && randomBool()) ||
                        (heuristic == double.MinValue))
                    {
                        //do not calculate for the static while playing
                        if (!gameState.BuilderCardUsed)
                        {
                            calculateHeuristicOfSelectedCard_ForMe_goods(move, goodsTmp, out builderUsedForPlayer);
                        }
                        move.BuildersUsed = builderUsedForPlayer;
                        heuristic = tmpMoveHeuristic;
                        if (actionType == ActionType.MoveArmies)
                        {
                            bestMoves[level] = bestMove_MoveArmies[keyValueConcat];
                        }
                        else if (actionType == ActionType.MoveArmiesOverWater)
                        {
                            bestSeaMoves[level] = bestMove_MoveArmies[keyValueConcat];
                        }
                        else if (actionType == ActionType.BuildCity)
                        {
                            bestPlaceForCity = bestMove_Others[keyValueConcat][0];
                        }
                        else if (actionType == ActionType.PlaceNewArmies)
                        {
                            bestRecrute[level] = bestMove_Others[keyValueConcat];
                        }
                        else if (actionType == ActionType.DestroyArmies)
                        {
                            bestDestroy[level] = bestMove_Others[keyValueConcat];
                            List<int> playerIds = new List<int>();
                            for (int p = 0; p < bestDestroy[level].Count; p++)
                            {
                                playerIds.Add(bestDestroy[level][p].TargetId);
                            }
                            playerToDestroy[level] = playerIds;
                        }
                    }
                }
            }
        }

        return heuristic;
    }

    /// <summary>
    /// Money left after paying the card, times the position multiplicator for its cost, minus a
    /// settlers penalty of 2 times the target's multiplicator at cost 0, averaged over observed
    /// enemies. Example: two observed enemies and a target multiplicator of 1.5 subtract 1.5.
    /// </summary>
    private double calculateHeuristicOfSelectedCard_money(ComplexPlayerTurnInfo move)
    {
        int cost = move.CalculateCost(gameState);
        int number = playerInfo.Money - cost;
        double positionMultiplicator = money2positionMultiplicator(cost, playerID);
        double rez = positionMultiplicator * number;

        double enemyBonus = 0;
        if (move.SettlersUsed)
        {
            int settlersArmyId = settlersIndexPrev(move);
            for (int k = 0; k < observerEnemies.Count; k++)
            {
                if (settlersArmyId == observerEnemies[k])
                {
                    enemyBonus += (2) * (money2positionMultiplicator(0, observerEnemies[k]));
                }
            }
            enemyBonus = (observerEnemies.Count > 0) ? (enemyBonus / observerEnemies.Count) : 0;
        }
        return rez - enemyBonus;
    }
}
