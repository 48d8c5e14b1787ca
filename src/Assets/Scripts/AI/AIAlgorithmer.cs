/*
 * Scores board positions and candidate card moves for one computer player in a game of regions,
 * continents, troops, castles and goods tokens. initVariables runs first each turn: it sets
 * weights from the share of rounds left and the difficulty level, numbers the regions, indexes the
 * regions that hold goods, rates each continent, picks the enemies to watch, lists the affordable
 * moves and sets the money weight. initWeight has to run before calculateRegionsValuesHeuristics
 * and heuristicNumberOfTropps, which read its weights. calculateEnemyArmies has to run before
 * getAllBoardHeuristic, which reads the per-region control data it writes.
 * getBoardAndGoodsHeuristic joins board and goods scores into one number per position, and the
 * goods scores are cached for the turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class AIAlgorithmer
{
    protected PlayerType playerType;
    protected double universalWeight = 1;
    protected double goodsOnBoardWeight = 1;
    protected double goodsWeight = 1;
    protected double positionWeight = 1;
    protected double enemyWeight = 1;

    /// <summary>
    /// A region counts as held only when one side's control points exceed the best rival's by at
    /// least this margin, so a lead of 0.5 leaves the region held by no one.
    /// </summary>
    protected const double heuristicControlThreshold = 1.00;
    protected const double heuristicStrongControlThreshold = 2.00;

    protected double weightForBuildersCardInitValue = 2;
    protected double weightForBuildersCard = 2;
    protected double avarageMoneyPerTurn = 1;
    protected double moneyToLeftAtTheEnd = 6;
    protected Board board;
    protected GameState gameState;
    protected List<Region> regions;
    protected List<Continent> continents;
    protected PlayerInfo playerInfo;
    protected int playerID;
    protected List<Card> exposedCards;
    private StringBuilder myStringBuilder;
    /// <summary>
    /// Chunk size that addActionInfoToList uses to split long army-move actions; initVariables
    /// lowers it to 1 for AIEasy before it builds the move list.
    /// </summary>
    private int maxDeepOfMoveTree = 4;
    private int numberOfRegions;
    private int hashArraySize;
    protected int randomFactor = 1;
    protected double moneyWeight = 100;
    private PlayerGameResult[] playerGameResults;
    //Heuristic function paramenters
    //position based parameters
    private double weight_ExtraTroppsForCastle, weightRegionNearExtraArmy, weightContinentOnlyYou, weightStrongControl, weightControl_troopsExtra, weightRegionNearSea, weightDistanceLand, weightDistanceSea;
    private bool takeStartCityGoodIntoAccount = false;
    private double weightTwoCastlesOnOneField;

    protected List<ComplexPlayerTurnInfo> avalibleMoves;

    //Addotional parameters
    private double weightControl_troops = 0, weightControl_castles = 0;

    //Remporal calculations
    private int[] numberOfRegionsInContinent;
    /// <summary>
    /// Scratch buffers that getAllBoardHeuristic reuses for every continent. They have a fixed five
    /// player slots, while allHeuristics is sized to the real player count.
    /// </summary>
    private double[] numberOfControlInContinent;
    private int[] hasCastlesInContinent;
    private double[] numberOfArmiesInRegion;
    private double[] allHeuristics;
    protected List<int> observerEnemies;
    protected int[] goodsYouControl;
    protected double[] aiparameters;
    private int pseudoRandomInd = 0;

    /// <summary>
    /// Cache for GetAllGoodsHeuristic, keyed by boardGoodsArray2Hash of the goods-control array and
    /// the card's good. initVariables recreates it, so entries last for one turn.
    /// </summary>
    private Dictionary<long, double[]> heuristicsOfGoods;
    /// <summary>
    /// Regions that carry a goods token in a goods-token game; each region's IndRegWithGoods is its
    /// position here, and goods-control arrays are indexed the same way.
    /// </summary>
    protected List<Region> regsWithGoods;

    /// <summary>
    /// Leaves every field at its initializer; the board, game state, player and type have to be
    /// assigned before initVariables can run.
    /// </summary>
    public AIAlgorithmer()
    {

    }
    /// <summary>
    /// The default bid is 0 and subclasses override it.
    /// </summary>
    public virtual int getBidValue()
    {
        return 0;
    }

    public virtual int getPreferredStartPlayer()
    {
        return 0;
    }

    public virtual ComplexPlayerTurnInfo getMove()
    {
        return null;
    }

    /// <summary>
    /// Prepares all per-turn state. Later steps depend on earlier ones: maxDeepOfMoveTree and
    /// moneyToLeftAtTheEnd are set before getAvalibleMoves and avarageMoneyPerTurn use them, and
    /// positionWeight is set before money2positionMultiplicator reads it. move may be null, which
    /// means a cost of 0.
    /// </summary>
    protected void initVariables(ComplexPlayerTurnInfo move)
    {
        heuristicsOfGoods = new Dictionary<long, double[]>();
        double startMoneyForPlayer = GameState.GetStartMoneyForPlayersNumber(gameState.GetPlayersInOrder().Length);
        double amountOfRounds = gameState.RoundsAmount;

        PlayerInfo[] players = gameState.GetPlayersInOrder();
        // If several entries match playerID, the last one wins; if none match, playerInfo keeps
        // its earlier value.
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].ID == playerID)
            {
                playerInfo = players[i];
            }
        }
        //if we dont have many rounds left then we should consider enemies time from time and keep a little of money
        double ind = (double)gameState.RemainingRoundsAmount / (double)gameState.RoundsAmount;
        // This is computed before AIEasy resets ind, so easy players still count start-city goods
        // once 40% or fewer of the rounds remain.
        takeStartCityGoodIntoAccount = (ind <= 0.4);

        if (playerType == PlayerType.AIEasy)
        {
            ind = 0;//this way AIEasy will just ignore the rest of a game
        }

        universalWeight = 1;
        // The weight grows as the game goes on. At the start ind is 1, giving 0.1; halfway ind is
        // 0.5, giving 0.55; at the end it is 1. goodsOnBoardWeight copies it but never drops below
        // 0.7.
        positionWeight = 1 - 0.9 * ind;
        goodsOnBoardWeight = positionWeight;
        if (goodsOnBoardWeight < 0.7)
        {
            goodsOnBoardWeight = 0.7;
        }
        // Rivals matter little early: 0.1 in round one, 0.5 in round two, then 1 in a two-player
        // game and 0.9 with more players.
        if (gameState.RoundNumber == 1)
        {
            enemyWeight = 0.1;
        }
        else if (gameState.RoundNumber == 2)
        {
            enemyWeight = 0.5;
        }
        else
        {
            enemyWeight = gameState.NumberOfPlayers == 2 ? 1 : 0.9;
        }
        //have to make the game harder;
        if (playerType == PlayerType.AIMedium || playerType == PlayerType.AIEasy)
        {
            enemyWeight = 0;//these players dont care about enemies

            // A negative reserve means planning to spend more than the start money, which raises
            // avarageMoneyPerTurn and makes these levels spend more freely.
            moneyToLeftAtTheEnd = playerType == PlayerType.AIMedium ? -1 : -5;
            randomFactor = 1;//changes 1/randomFactor times to go for a completly different path. slightly increases amount of calcs to perform
            if (playerType == PlayerType.AIEasy)
            {
                maxDeepOfMoveTree = 1;//this player will check no more than one card in a row
            }
        }
        // This is the planned spending per round, used as the baseline in
        // money2positionMultiplicator.
        avarageMoneyPerTurn = (startMoneyForPlayer - moneyToLeftAtTheEnd) / amountOfRounds;
        regions = board.GetRegions();
        continents = board.GetContinents();

        numberOfRegions = regions.Count;
        // The size grows with the bits needed for a region index, e.g. 40 regions gives ceil(log2
        // 40) = 6 and a size of 108.
        hashArraySize = 18 * (int)(Math.Ceiling(Math.Log(numberOfRegions, 2)));
        numberOfRegionsInContinent = new int[5];
        numberOfControlInContinent = new double[5];
        hasCastlesInContinent = new int[5];
        allHeuristics = new double[gameState.NumberOfPlayers];
        numberOfArmiesInRegion = new double[5];
        myStringBuilder = new StringBuilder(String.Empty);
        regsWithGoods = new List<Region>();
        for (int i = 0; i < regions.Count; i++)
        {
            // Two-digit ids such as "07" are what GetHash joins, so each troop adds a fixed-width
            // token.
            regions[i].StringID = i.ToString("00");
            if (regions[i].HasGoodToken && gameState.GoodsTokenGame)
            {
                // This index only exists in goods-token games and must be set before
                // getAllBoardHeuristic writes goods-control slots through it.
                regions[i].IndRegWithGoods = regsWithGoods.Count;
                regsWithGoods.Add(regions[i]);
            }
        }
        calculateContinentsImportance();
        generateObserverEnemies();
        avalibleMoves = this.getAvalibleMoves();
        gameState.GetPlayerInWinOrderInSet(out playerGameResults);

        int moneyToTake = move != null ? move.CalculateCost(gameState) : 0;
        // The weight is worked out with the chosen move's cost, for moves that pass one in, and is
        // scaled by 1.2.
        moneyWeight = 1.2 * money2positionMultiplicator(moneyToTake, playerID);
    }

    /// <summary>
    /// Rates each continent as a size term, plus its control bonus minus one, plus the goods value
    /// gained by taking every non-start-city goods token in it. Example: 4 regions and a 2-point
    /// bonus give (1 + 2) / 2 + 1 = 2.5 before the goods term.
    /// </summary>
    protected void calculateContinentsImportance()
    {
        PlayerInfo player = gameState.Players[playerID];
        List<GoodInfo> goodsCurrent = player.GetOwnedGoodsHardCopy();
        GoodInfo.AddMissingGoodsToBeZeroAmount(goodsCurrent, false);
        double heuristicPlayer = this.GetHeuristicVictoryPointsForGoodsCollection(goodsCurrent, true, null);
        // goodsCurrent is raised for the continent and then lowered by the same amounts, so each
        // continent is measured against the player's current goods and not against earlier
        // continents.
        for (int i = 0; i < continents.Count; i++)
        {
            double sizeImportance = (1 + Math.Sqrt(continents[i].GetRegions().Count)) / 2;
            continents[i].Importance = sizeImportance + (continents[i].GetVictoryPointsNumberForControllingContinent() - 1);
            double heuristic2 = this.GetHeuristicVictoryPointsForGoodsCollection(goodsCurrent, true, null);
            foreach (Region region in continents[i].GetRegions())
            {
                if (region.HasGoodToken && gameState.GoodsTokenGame && !region.IsStartCity)
                {
                    for (int j = 0; j < goodsCurrent.Count; j++)
                    {
                        if (goodsCurrent[j].GoodType == region.GoodToken)
                        {
                            goodsCurrent[j].Amount += 1;
                        }
                    }
                }
            }
            double heuristic3 = this.GetHeuristicVictoryPointsForGoodsCollection(goodsCurrent, true, null);
            continents[i].Importance += (heuristic3 - heuristicPlayer);
            foreach (Region region in continents[i].GetRegions())
            {
                if (region.HasGoodToken && gameState.GoodsTokenGame && !region.IsStartCity)
                {
                    for (int j = 0; j < goodsCurrent.Count; j++)
                    {
                        if (goodsCurrent[j].GoodType == region.GoodToken)
                        {
                            goodsCurrent[j].Amount -= 1;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns victory points for the goods as they stand plus a discounted estimate of future
    /// points from gaining more of each non-universal type. It fills in zero-amount entries in the
    /// caller's list. The list is changed during the loop but every added unit is taken back before
    /// it returns. AIEasy always gets 0, and AIMedium gets only the current points because its
    /// discount table is all zeros.
    /// </summary>
    public double GetHeuristicVictoryPointsForGoodsCollection(List<GoodInfo> goods, bool calculateUniversalGoods, GoodInfo goodsInfoFromCard = null)
    {
        GoodInfo.AddMissingGoodsToBeZeroAmount(goods, false);
        double weightMagnifier = 1;
        if (playerType == PlayerType.AIEasy)
        {
            return 0;
        }
        double victoryPointsForCollectedGoods = GoodInfo.GetVictoryPointsForGoodsCollection(goods, true);
        double victoryPointsForFutureGoods = 0.0;
        for (int i = 0; i < goods.Count; i++)
        {
            if (goods[i].GoodType != GoodType.Universal)
            {
                double[] potentialGoodsScoreValues = new double[] { 0.4, 0.2, 0.1, 0.02, 0.005 };
                if (playerType == PlayerType.AIMedium || playerType == PlayerType.AIEasy)
                {
                    potentialGoodsScoreValues = new double[5];
                }
                //check how many playedrs still have this good
                int numberOfGoodsLeftOfType = gameState.GetNumberOfGoodsLeftOfType(goods[i].GoodType, true);
                // A hypothetical card's goods are treated as already taken from the pool, so fewer
                // units remain to chase.
                if (goodsInfoFromCard != null && goodsInfoFromCard.GoodType == goods[i].GoodType)
                {
                    numberOfGoodsLeftOfType -= goodsInfoFromCard.Amount;
                }
                //The less goods left in the game the less value their potential have
                for (int j = potentialGoodsScoreValues.Length; j > 0; j--)
                {
                    // The table is cut to the units still available and shifted down. With 2 left
                    // it goes from {0.4, 0.2, 0.1, 0.02, 0.005} to {0.3, 0.1, 0, 0, 0}; with 0
                    // left every entry becomes 0; with 5 or more left it stays as it is.
                    if (numberOfGoodsLeftOfType < j)
                    {
                        double valueToDecrement = potentialGoodsScoreValues[j - 1];
                        for (int k = j - 1; k >= 0; k--)
                        {
                            potentialGoodsScoreValues[k] -= valueToDecrement;
                        }
                    }
                }

                double scoreBase = GoodInfo.GetVictoryPointsForGoodsCollection(goods, true);
                double currentVictoryPointsForGoods = scoreBase;
                // At most one extra unit is assumed per remaining round, and never more than five.
                int n = Mathf.Min(gameState.RemainingRoundsAmount, potentialGoodsScoreValues.Length);
                // Each added unit is worth the rise in points it causes times its discount. With
                // marginal gains g1 and g2 and the table above, this adds 0.3·g1 + 0.1·g2.
                for (int j = 0; j < n; j++)
                {
                    goods[i].Amount += 1;
                    scoreBase = GoodInfo.GetVictoryPointsForGoodsCollection(goods, true);
                    double scorePromotion = weightMagnifier * potentialGoodsScoreValues[j] * (scoreBase - currentVictoryPointsForGoods);
                    victoryPointsForFutureGoods += scorePromotion;
                    currentVictoryPointsForGoods = scoreBase;
                }
                // Removes the n units added above so the caller's amounts come back unchanged.
                for (int j = 0; j < n; j++)
                {
                    goods[i].Amount -= 1;
                }
            }
        }
        return victoryPointsForCollectedGoods + victoryPointsForFutureGoods;
    }

    /// <summary>
    /// Sets each region's HeuristicValue to 1 plus the weighted path distance from the nearest
    /// start region, found by repeated relaxation, then adds a bonus for touching the sea. The
    /// weights come from initWeight. With p = 4, a land neighbour of a start region gets 1.04 and a
    /// sea neighbour 1.08. Regions that can't be reached keep Double.MaxValue.
    /// </summary>
    protected void calculateRegionsValuesHeuristics()
    {
        regions = board.GetRegions();
        for (int i = 0; i < regions.Count; i++)
        {
            regions[i].HeuristicValue = Double.MaxValue;
        }
        List<Region> nextRegions = board.GetStartRegions();
        foreach (Region region in nextRegions)
        {
            region.HeuristicValue = 1;
        }
        bool hasModified = true;
        // nextRegions only grows, so every pass relaxes all edges of every region found so far;
        // the loop stops after a pass that lowers no value.
        while (hasModified)
        {
            hasModified = false;
            List<Region> newRegionsAdded = new List<Region>();
            foreach (Region current in nextRegions)
            {
                foreach (Connection targetConnection in current.GetRegionConnections())
                {
                    double targetsPreviousHeuristic = targetConnection.TargetRegion.HeuristicValue;
                    double newHeuristic = current.HeuristicValue + (targetConnection.IsOverWaterConnection ? weightDistanceSea : weightDistanceLand);
                    if (newHeuristic < targetsPreviousHeuristic)
                    {
                        targetConnection.TargetRegion.HeuristicValue = newHeuristic;
                        if (!nextRegions.Contains(targetConnection.TargetRegion) && !newRegionsAdded.Contains(targetConnection.TargetRegion))
                        {
                            newRegionsAdded.Add(targetConnection.TargetRegion);
                        }
                        hasModified = true;
                    }
                }
            }
            foreach (Region newRegion in newRegionsAdded)
            {
                nextRegions.Add(newRegion);
            }

        }
        // One over-water connection is enough for the near-sea bonus, whatever the number of sea
        // links.
        for (int i = 0; i < regions.Count; i++)
        {
            bool isRegionNearSea = false;
            foreach (Connection conn in regions[i].GetRegionConnections())
            {
                if (conn.IsOverWaterConnection)
                {
                    isRegionNearSea = true;
                }
            }
            if (isRegionNearSea)
            {
                regions[i].HeuristicValue += weightRegionNearSea;
            }
        }
    }

    /// <summary>
    /// For each region, records every rival's control points (troops with bonuses plus castles
    /// times CityPower), the highest value, and the single rival holding it. A tie at the top gives
    /// -1, but a later strictly larger value sets a new leader. The own player's slot stays 0 here
    /// and is filled by getAllBoardHeuristic. Player indices run over five slots, so the
    /// owned-troop and owned-city arrays need at least five entries.
    /// </summary>
    protected void calculateEnemyArmies()
    {
        for (int i = 0; i < regions.Count; i++)
        {
            regions[i].heuristicNumberOfControlPoints = new double[5];
            regions[i].heuristicWinningPlayerID = -1;
            double maxNumberOfControlPoints = 0;
            for (int playerInd = 0; playerInd < 5; playerInd++)
            {
                if (playerInd != playerID)
                {
                    int numberOfCasltes = regions[i].OwnedCitiesCopy[playerInd];
                    double numberOfControl = heuristicNumberOfTropps(regions[i], regions[i].OwnedTroopsCopy[playerInd], numberOfCasltes, playerInd) + numberOfCasltes * gameState.CityPower;
                    if (numberOfControl > maxNumberOfControlPoints)
                    {
                        maxNumberOfControlPoints = numberOfControl;
                        regions[i].heuristicWinningPlayerID = playerInd;
                    }
                    else if (numberOfControl == maxNumberOfControlPoints)
                    {
                        regions[i].heuristicWinningPlayerID = -1;
                    }
                    regions[i].heuristicNumberOfControlPoints[playerInd] = numberOfControl;
                }
            }
            regions[i].heuristicMaxNumberOfControlPoints = maxNumberOfControlPoints;
        }
    }

    /// <summary>
    /// Each player's current victory points, indexed by player index.
    /// </summary>
    private double[] heuristicForPlayers()
    {
        double[] heuristicForPlayers = new double[gameState.NumberOfPlayers];
        for (int i = 0; i < heuristicForPlayers.Length; i++)
        {
            heuristicForPlayers[i] = gameState.GetPlayersVictoryPoints(i);
        }
        return heuristicForPlayers;
    }

    /// <summary>
    /// Lists the rivals tied for the most current victory points. The list is left empty in round
    /// one of games with more than two players.
    /// </summary>
    private void generateObserverEnemies()
    {
        observerEnemies = new List<int>();
        if (gameState.NumberOfPlayers > 2 && gameState.RoundNumber == 1)
        {
            return;
        }
        double maxHeuristicForEnemies = double.MinValue;
        double[] currentHeuristics = heuristicForPlayers();
        double[] finalHeuristics = heuristicForPlayers();
        for (int i = 0; i < gameState.NumberOfPlayers; i++)
        {
            if (i != playerID)
            {
                double heuristicForEnemy = finalHeuristics[i];//means that if we beat enemy it will still remain the best enemy
                if (heuristicForEnemy > maxHeuristicForEnemies)
                {
                    maxHeuristicForEnemies = heuristicForEnemy;
                }
            }
        }
        for (int i = 0; i < gameState.NumberOfPlayers; i++)
        {
            if (i != playerID && finalHeuristics[i] == maxHeuristicForEnemies)
            {
                observerEnemies.Add(i);
            }
        }
        //Observer enemies are the ones playerID needs to worry about
    }

    /// <summary>
    /// Estimates control from troops. A castle or a start city adds weight_ExtraTroppsForCastle,
    /// and one more point is added when the player owns the mountain token here or could claim an
    /// unowned one through its castle. Example at p = 4: 2 troops and 1 castle give 2 + 2.7 = 4.7,
    /// or 5.7 with the token.
    /// </summary>
    private double heuristicNumberOfTropps(Region region, int troops, int cities, int playerID)
    {
        //+1 is to keep mountain token in mind, it random chance or player has already a castle to grab the token
        bool playerKnowsAboutMountainToken = playerID == region.MountainCityPlayerIndex;
        // An unowned mountain token counts for any player with a castle in the region, not just
        // the one it would go to.
        if (region.MountainCityPlayerIndex == -1 && cities > 0 && region.MountainToken)
        {
            playerKnowsAboutMountainToken = true;
        }
        return troops + ((cities > 0 || region.IsStartCity) ? weight_ExtraTroppsForCastle : 0) + (playerKnowsAboutMountainToken ? 1 : 0);
    }

    /// <summary>
    /// Sets the position weights from p, the remaining rounds capped at 4, or 0 for AIMedium and
    /// AIEasy. At p = 0 almost every weight is zero, so distance, sea and continent-share terms
    /// drop out.
    /// </summary>
    protected void initWeight()
    {
        double p = gameState.RemainingRoundsAmount > 4 ? 4 : gameState.RemainingRoundsAmount;
        if (playerType == PlayerType.AIMedium || playerType == PlayerType.AIEasy)
        {
            p = 0;//these player dont care about the rest of a game
        }
        // This works out to (5 - p) * 0.05. With p at most 4 it is positive, so the clamp below
        // sets it to 0.
        weightTwoCastlesOnOneField = -(p - 5) * 0.05;
        if (weightTwoCastlesOnOneField > 0)
        {
            weightTwoCastlesOnOneField = 0;
        }
        // At p = 4 this is 2.7, at p = 2 it is 0.9, and at p of 1 or less it is clamped to 0.
        weight_ExtraTroppsForCastle = (p - 1) * 0.9;//decreasing weight of extra troops on a field with castles
        if (weight_ExtraTroppsForCastle < 0)
        {
            weight_ExtraTroppsForCastle = 0;
        }
        weightRegionNearSea = p * 0.05;
        weightDistanceLand = p * 0.01;
        weightDistanceSea = p * 0.02;
        weightRegionNearExtraArmy = p * 0.05;
        weightStrongControl = p == 0 ? 0 : 0.01;
        weightControl_troops = p * 0.3;
        weightControl_troopsExtra = 0;
        // At p = 4 this gives 2 and at p = 3 it gives 1.5. At p = 2 it is halved to 0.5, and at p
        // of 1 or less it is 0.
        weightControl_castles = p > 1 ? p * 0.5 : 0;
        if (p == 2)
        {
            weightControl_castles = weightControl_castles / 2;
        }
    }

    /// <summary>
    /// Builds one move for each affordable exposed card and action set, plus a ship variant when
    /// sea rules apply, the card holds MoveArmies and one extra coin is available. A settlers
    /// variant is then added for each move that places armies and leaves two more coins. Money is
    /// read from gameState.CurrentPlayer. Each move's ActionInfo list is made from the chosen set
    /// by addActionInfoToList.
    /// </summary>
    protected List<ComplexPlayerTurnInfo> getAvalibleMoves()
    {
        PlayerInfo player = gameState.CurrentPlayer;
        exposedCards = gameState.GetExposedCardsList();
        List<ComplexPlayerTurnInfo> moves = new List<ComplexPlayerTurnInfo>();
        for (int i = 0; i < exposedCards.Count; i++)
        {
            bool hardMoneyConstraint = gameState.GetExposedCardCost(i) > player.Money;
            if (hardMoneyConstraint)
            {
                continue;
            }
            // The arguments are the card index, the action set (0 for main, 1 for alternative) and
            // whether a ship is used, matching how the properties are read below.
            moves.Add(new ComplexPlayerTurnInfo(i, 0, false));
            bool canMoveNavy = gameState.SeaMapRulesApplied && !(gameState.GetExposedCardCost(i) + 1 > player.Money);
            if (ActionInfo.IncludesActionType(ActionType.MoveArmies, exposedCards[i].ActionsInfo) && canMoveNavy)
            {
                moves.Add(new ComplexPlayerTurnInfo(i, 0, true));
            }
            if (exposedCards[i].AlternativeActionsInfo.Count > 0)
            {
                moves.Add(new ComplexPlayerTurnInfo(i, 1, false));
                if (ActionInfo.IncludesActionType(ActionType.MoveArmies, exposedCards[i].AlternativeActionsInfo) && canMoveNavy)
                {
                    moves.Add(new ComplexPlayerTurnInfo(i, 1, true));
                }
            }
        }
        for (int i = 0; i < moves.Count; i++)
        {
            ComplexPlayerTurnInfo move = moves[i];
            move.ActionInfo = new List<ActionInfo>();
            // Set 0 reads the card's main actions, and any other value reads its alternative
            // actions.
            List<ActionInfo> actionInfos = move.SelectedActionSetId == 0 ? exposedCards[move.SelectedActionCardId].ActionsInfo : exposedCards[move.SelectedActionCardId].AlternativeActionsInfo;
            for (int j = 0; j < actionInfos.Count; j++)
            {
                addActionInfoToList(actionInfos[j], move.ActionInfo, move.ShipUsed);
            }
        }
        //if settlers card wasnt used, we should have moves with it
        if (!gameState.SettlersCardUsed)
        {
            // Settlers copies are collected apart and appended after the scan, so they are never
            // copied again.
            List<ComplexPlayerTurnInfo> newMoves = new List<ComplexPlayerTurnInfo>();
            for (int i = 0; i < moves.Count; i++)
            {
                ComplexPlayerTurnInfo move = moves[i];
                if (move.CalculateCost(gameState) + 2 <= player.Money && ActionInfo.IncludesActionType(ActionType.PlaceNewArmies, move.ActionInfo))
                {
                    ComplexPlayerTurnInfo newMove = new ComplexPlayerTurnInfo(move);
                    newMove.SettlersUsed = true;
                    newMoves.Add(newMove);
                }
            }
            for (int i = 0; i < newMoves.Count; i++)
            {
                moves.Add(newMoves[i]);
            }
        }
        return moves;
    }

    /// <summary>
    /// Splits a move of N armies into steps of maxDeepOfMoveTree, marking all but the last with
    /// IsLast false. With a depth of 4, 10 armies become 4, 4 and 2; 4 armies stay one step;
    /// AIEasy's depth of 1 turns 3 into 1, 1 and 1. A ship turns every step into
    /// MoveArmiesOverWater. Other action types pass through unchanged.
    /// </summary>
    private void addActionInfoToList(ActionInfo actonInfo, List<ActionInfo> list, bool shipUsed)//splits big actions to small ones (because of the computation complexity)
    {
        if (actonInfo.ActionType == ActionType.MoveArmies || actonInfo.ActionType == ActionType.MoveArmiesOverWater)
        {
            ActionType moveType = shipUsed ? ActionType.MoveArmiesOverWater : actonInfo.ActionType;
            int remainingAmount = actonInfo.Amount;
            while (remainingAmount > maxDeepOfMoveTree)
            {
                remainingAmount -= maxDeepOfMoveTree;
                AIActionInfo ai = new AIActionInfo(moveType, maxDeepOfMoveTree);
                ai.IsLast = false;
                list.Add(ai);
            }
            list.Add(new ActionInfo(moveType, remainingAmount));
        }
        else
        {
            list.Add(actonInfo);
        }
    }

    /// <summary>
    /// Packs its inputs as decimal digits: level, a 0 digit, the action type, a 0 digit, then one
    /// digit per goods entry. Example: level 2, type 3 and goods {1, 0, 2} give 2030102. Keys stay
    /// distinct only while each entry is 0–9 and all digits fit in a long.
    /// </summary>
    protected long boardGoodsArray2Hash(int[] goods, ActionType actionType, int level)
    {
        long hashValue = level;
        hashValue *= 10;//*10 move the number to the left by one positon
        hashValue = hashValue * 10 + (int)actionType;
        hashValue *= 10;
        for (int i = 0; i < goods.Length; i++)
        {
            hashValue = hashValue * 10 + goods[i];
        }
        return hashValue;
    }

    /// <summary>
    /// Builds the same prefix as boardGoodsArray2Hash, shifted left by regsWithGoods.Count + 1 more
    /// digits, then adds goods. With 2 goods regions, level 1 and type 4, the prefix is 1040000,
    /// and goods 21 give 1040021. goods must be below 10 to the power of that digit count.
    /// </summary>
    protected long boardGoodsLong2Hash(long goods, ActionType actionType, int level)
    {
        long hashValue = level;
        hashValue *= 10;//*10 move the number to the left by one positon
        hashValue = hashValue * 10 + (int)actionType;
        hashValue *= 10;
        for (int i = 0; i < regsWithGoods.Count + 1; i++)
        {
            hashValue *= 10;
        }
        hashValue += goods;
        return hashValue;
    }

    /// <summary>
    /// Reads the low digits into result from its end. With hash 2030102 and a length of 3, the
    /// digits come out 2, 0, 1 and are stored as {1, 0, 2}.
    /// </summary>
    protected void hash2BoardGoodsArray(long hash, int[] result)//because of how hash function work we will get numbers in reverse order and fill the array backwards
    {
        for (int i = 0; i < result.Length; i++)
        {
            result[result.Length - 1 - i] = (int)(hash % 10);//10 is the number system base
            hash /= 10;
        }
    }

    /// <summary>
    /// Returns one character per region in region order: "1" when a target of some given connection
    /// is that region and it has coins, else "0". The shared builder is cleared first.
    /// </summary>
    protected string GetCoinsOnMapHash(List<Connection> moves)
    {
        myStringBuilder.Length = 0;
        for (int i = 0; i < regions.Count; i++)
        {
            bool hasNonZeroCoins = false;
            for (int j = 0; j < moves.Count; j++)
            {
                if (moves[j].TargetRegion.NumberOfCoinsInRegionCopy > 0 && moves[j].TargetRegion == regions[i])
                {
                    hasNonZeroCoins = true;
                }
            }
            myStringBuilder.Append(hasNonZeroCoins ? "1" : "0");
        }
        return myStringBuilder.ToString();
    }

    /// <summary>
    /// Lists the region's two-digit StringID once per own troop, so 2 troops in region 3 and 1 in
    /// region 10 give "030310". StringID must first be set by initVariables.
    /// </summary>
    protected string GetHash()
    {
        myStringBuilder.Length = 0;
        for (int i = 0; i < regions.Count; i++)
        {
            for (int j = 0; j < regions[i].OwnedTroopsCopy[playerID]; j++)
            {
                myStringBuilder.Append(regions[i].StringID);
            }
        }
        return myStringBuilder.ToString();
    }

    /// <summary>
    /// getAllBoardHeuristic has to run first because it fills goodsPlayersControl, which the goods
    /// step then reads. The result is 1000 plus this player's weighted score minus enemyWeight
    /// times the strongest rival's weighted score plus that rival's TotalVPs. With enemyWeight 0 it
    /// is 1000 plus the own score.
    /// </summary>
    protected double getBoardAndGoodsHeuristic(int[] goodsPlayersControl, GoodInfo goodInfo)
    {
        double[] boardHeuristics = getAllBoardHeuristic(goodsPlayersControl);
        double[] goodsHeuristics = GetAllGoodsHeuristic(goodsPlayersControl, goodInfo);
        for (int i = 0; i < boardHeuristics.Length; i++)
        {
            // boardHeuristics is the shared allHeuristics buffer, so this overwrites it in place;
            // the goods array is the cached instance and is only read.
            boardHeuristics[i] = positionWeight * boardHeuristics[i] + goodsWeight * goodsHeuristics[i];
        }
        double maxHeuristicForEnemies = double.MinValue;
        for (int i = 0; i < boardHeuristics.Length; i++)
        {
            double heuristicForEnemy = boardHeuristics[i] + playerGameResults[i].TotalVPs;
            if (i != playerID && heuristicForEnemy > maxHeuristicForEnemies)
            {
                maxHeuristicForEnemies = heuristicForEnemy;
            }
        }
        double heuristicSum = 1000 + boardHeuristics[playerID] - enemyWeight * maxHeuristicForEnemies;
        return heuristicSum;
    }

    /// <summary>
    /// Returns per-player goods scores for one goods-control layout and card good, computing them
    /// once per key each turn. Callers get the cached array itself and must not change it. The
    /// card's good amount takes the action-type digit of the key and its good type takes the level
    /// slot.
    /// </summary>
    protected double[] GetAllGoodsHeuristic(int[] goodsPlayersControl, GoodInfo goodInfo)
    {
        long enemisHash = boardGoodsArray2Hash(goodsPlayersControl, (ActionType)goodInfo.Amount, (int)goodInfo.GoodType);
        if (heuristicsOfGoods.ContainsKey(enemisHash))
        {
            return heuristicsOfGoods[enemisHash];
        }
        double[] heuristics = new double[gameState.NumberOfPlayers];
        for (int playerInd = 0; playerInd < gameState.NumberOfPlayers; playerInd++)
        {
            heuristics[playerInd] = 0; //init
            bool isBuilderAllowedForPlayer = false;
            if (playerInd == playerID)
            {
                // Only the deciding player gets the builders bonus, and rivals are scaled by
                // enemyWeight instead of universalWeight.
                heuristics[playerInd] = universalWeight * this.calculateHeuristicOfSelectedCard_FarAnyPlayer_goods(goodInfo, goodsPlayersControl, playerID, out isBuilderAllowedForPlayer);
                if (isBuilderAllowedForPlayer)
                {
                    heuristics[playerInd] += weightForBuildersCard;
                }
            }
            else
            {
                heuristics[playerInd] = enemyWeight * this.calculateHeuristicOfSelectedCard_FarAnyPlayer_goods(goodInfo, goodsPlayersControl, playerInd, out isBuilderAllowedForPlayer);
            }
        }
        heuristicsOfGoods.Add(enemisHash, heuristics);
        return heuristics;
    }

    /// <summary>
    /// Scores a player's goods: owned goods minus those borrowed from tokens and castles, plus the
    /// card's goods for the deciding player only, then plus one unit for each goods region whose
    /// slot holds that player's index plus one (0 means no holder). In goods-token games only
    /// goodsOnBoardWeight of the board gain counts: a base of 5 rising to 7 with a weight of 0.7
    /// gives 6.4.
    /// </summary>
    protected double calculateHeuristicOfSelectedCard_FarAnyPlayer_goods(GoodInfo goodsInfoFromCard, int[] ownedGoods, int playerIndex, out bool isBuilderAllowedForPlayer)
    {
        isBuilderAllowedForPlayer = false;
        PlayerInfo player = gameState.Players[playerIndex];
        List<GoodInfo> goods = player.GetOwnedGoodsHardCopy();
        List<GoodInfo> ownedGoodsFromCastlesAndTokens = player.OwnedGoodsFromTokens;
        //check if they 'borrow' some goods from tokens and castles
        for (int i = 0; i < ownedGoodsFromCastlesAndTokens.Count; i++)
        {
            GoodInfo.TakeGoodsFromGoodsCollection(goods, ownedGoodsFromCastlesAndTokens[i]);
        }
        //in case of hypothetical calculations
        if (playerIndex == playerID)
        {
            GoodInfo.AddGoodsToGoodsCollection(goods, goodsInfoFromCard);
        }
        // This is checked before board goods are added, so only goods in hand and from the card
        // can unlock the builders card.
        bool hasBuildersGoods = GoodInfo.DoesGoodsCollectionContainsGoodsCollection(goods, GameState.GetBuildersGoodsCollection()); // borrowed token goods do not count

        double heuristicBase = GetHeuristicVictoryPointsForGoodsCollection(goods, true, goodsInfoFromCard);
        bool isAlteredByBoard = false;
        for (int i = 0; i < ownedGoods.Length; i++)
        {
            if (ownedGoods[i] > 0 && ownedGoods[i] - 1 == playerIndex)
            {
                GoodInfo.AddGoodsToGoodsCollection(goods, new GoodInfo(regsWithGoods[i].GoodToken, 1));
                isAlteredByBoard = true;
            }
        }
        double heuristic = GetHeuristicVictoryPointsForGoodsCollection(goods, true, goodsInfoFromCard);
        if (gameState.GoodsTokenGame)
        {
            heuristic = heuristicBase + (heuristic - heuristicBase) * goodsOnBoardWeight;
        }
        List<GoodInfo> builders = GameState.GetBuildersGoodsCollection();
        if (!gameState.BuilderCardUsed && hasBuildersGoods)
        {
            isBuilderAllowedForPlayer = true;
        }
        return heuristic;
    }

    //Returns array in which every place represent one player, eg. [0] contains player 1 heuristic
    protected double[] getAllBoardHeuristic(int[] goodsPlayersControl)
    {
        // Both outputs are cleared here, so each call starts fresh. The result is the shared
        // allHeuristics buffer and is overwritten by the next call.
        Array.Clear(goodsPlayersControl, 0, goodsPlayersControl.Length);
        Array.Clear(allHeuristics, 0, gameState.NumberOfPlayers);
        for (int i = 0; i < regions.Count; i++)
        {
            // Own control points use the same formula as calculateEnemyArmies; the delta is
            // measured against the best rival found there.
            regions[i].heuristicNumberOfControlPoints[playerID] = heuristicNumberOfTropps(regions[i], regions[i].OwnedTroopsCopy[playerID], regions[i].OwnedCitiesCopy[playerID], playerID) + regions[i].OwnedCitiesCopy[playerID] * gameState.CityPower;
            regions[i].heuristicControlDelta = regions[i].heuristicNumberOfControlPoints[playerID] - regions[i].heuristicMaxNumberOfControlPoints;
        }
        for (int i = 0; i < continents.Count; i++)
        {
            Array.Clear(numberOfRegionsInContinent, 0, 5);
            Array.Clear(numberOfControlInContinent, 0, 5);
            Array.Clear(hasCastlesInContinent, 0, 5);
            List<Region> regionsInContinent = continents[i].GetRegions();
            for (int j = 0; j < regionsInContinent.Count; j++)
            {
                // Regions within the threshold of a tie, or tied among rivals, count for no one.
                if (regionsInContinent[j].heuristicControlDelta >= heuristicControlThreshold)
                {
                    numberOfRegionsInContinent[playerID]++;
                    if (regionsInContinent[j].HasGoodToken && gameState.GoodsTokenGame)
                    {
                        // Goods in the own start city count only late in the game; a rival's
                        // start-city goods always count.
                        if (!regionsInContinent[j].IsStartCity || takeStartCityGoodIntoAccount)
                        {
                            goodsPlayersControl[regionsInContinent[j].IndRegWithGoods] = playerID + 1;
                        }
                    }
                    allHeuristics[playerID] += regionsInContinent[j].HeuristicValue + (regionsInContinent[j].MountainToken ? 1 : 0);
                }
                else if (regionsInContinent[j].heuristicWinningPlayerID != -1 && regionsInContinent[j].heuristicControlDelta <= -heuristicControlThreshold)
                {
                    numberOfRegionsInContinent[regionsInContinent[j].heuristicWinningPlayerID]++;
                    allHeuristics[regionsInContinent[j].heuristicWinningPlayerID] += regionsInContinent[j].HeuristicValue + (regionsInContinent[j].MountainToken ? 1 : 0);
                    if (regionsInContinent[j].HasGoodToken && gameState.GoodsTokenGame)
                    {
                        goodsPlayersControl[regionsInContinent[j].IndRegWithGoods] = regionsInContinent[j].heuristicWinningPlayerID + 1;
                    }
                }
                bool isAnyPlayerBaseInRegion = false;
                for (int playerInd = 0; playerInd < 5; playerInd++)
                {
                    // Every player gets one extra point in a start city and is flagged as having a
                    // castle there.
                    double controlPointsInRegion = regionsInContinent[j].heuristicNumberOfControlPoints[playerInd] + (regionsInContinent[j].IsStartCity ? 1 : 0);
                    numberOfControlInContinent[playerInd] += controlPointsInRegion;
                    if (regionsInContinent[j].OwnedCitiesCopy[playerInd] > 0 || regionsInContinent[j].IsStartCity)
                    {
                        hasCastlesInContinent[playerInd] = 1;
                        if (regionsInContinent[j].OwnedCitiesCopy[playerInd] > 0)
                        {
                            isAnyPlayerBaseInRegion = true;
                        }
                    }
                }
                for (int playerInd = 0; playerInd < 5; playerInd++)
                {
                    bool castlesDeductionAdvantageActive = !regionsInContinent[j].IsStartCity || (!isAnyPlayerBaseInRegion && regionsInContinent[j].MountainToken);
                    if (regionsInContinent[j].OwnedCitiesCopy[playerInd] > (castlesDeductionAdvantageActive ? 1 : 0))//if top two players owned more than 1 castle on a staring field, fhe first places should switch
                    {
                        allHeuristics[playerInd] += weightTwoCastlesOnOneField;
                    }
                }
            }
            double totalNumberOfControlInContinents = 0;
            double totalNumberOfHasCastlesInContinents = 0;
            for (int playerInd = 0; playerInd < 5; playerInd++)
            {
                totalNumberOfControlInContinents += numberOfControlInContinent[playerInd];
                totalNumberOfHasCastlesInContinents += hasCastlesInContinent[playerInd];
            }
            if (totalNumberOfControlInContinents > 0)
            {
                for (int playerInd = 0; playerInd < gameState.NumberOfPlayers; playerInd++)
                {
                    // This is the player's share of control in the continent, doubled above 3
                    // points. Example: Importance 2.5, 4 of 8 points and a weight of 1.2 give 2.5
                    // × 2 × 1.2 × 4 / 8 = 3.0.
                    double heuristicForControl = continents[i].Importance * (numberOfControlInContinent[playerInd] > 3 ? 2 : 1) * weightControl_troops * numberOfControlInContinent[playerInd] / totalNumberOfControlInContinents;
                    allHeuristics[playerInd] += heuristicForControl;
                }
            }
            if (totalNumberOfHasCastlesInContinents > 0)
            {
                for (int playerInd = 0; playerInd < gameState.NumberOfPlayers; playerInd++)
                {
                    // The castle weight is split evenly among the flagged players, so with two
                    // flagged players each gets half.
                    double heuristicForControl = continents[i].Importance * weightControl_castles * hasCastlesInContinent[playerInd] / totalNumberOfHasCastlesInContinents;
                    allHeuristics[playerInd] += heuristicForControl;
                }
            }

            // The player with the most held regions takes the continent, and a tie gives no one.
            // Counts {0, 3, 1, 0, 0} make player 1 the winner, and {0, 2, 2, 0, 0} give -1; a
            // later larger count still replaces a tie.
            int maxRegionsInContinent = -1, winnerOfContinent = -1;
            for (int j = 0; j < numberOfRegionsInContinent.Length; j++)
            {
                if (numberOfRegionsInContinent[j] > maxRegionsInContinent)
                {
                    maxRegionsInContinent = numberOfRegionsInContinent[j];
                    winnerOfContinent = j;
                }
                else if (numberOfRegionsInContinent[j] == maxRegionsInContinent)
                {
                    winnerOfContinent = -1;
                }
            }
            if (winnerOfContinent == playerID)
            {
                allHeuristics[playerID] += continents[i].GetVictoryPointsNumberForControllingContinent();
            }
            else if (winnerOfContinent != -1)
            {
                allHeuristics[winnerOfContinent] += continents[i].GetVictoryPointsNumberForControllingContinent();
            }
        }
        return allHeuristics;
    }

    /// <summary>
    /// Converts money into position score. The two-player hard and test path interpolates on money
    /// per remaining round after the move's cost. The other path starts from a round-dependent base
    /// and moves it by how the planned spending per round differs from avarageMoneyPerTurn.
    /// </summary>
    protected double money2positionMultiplicator(int moneyToTake, int playerID)
    {
        bool takeSpecialWeightTakingIntoAccount = gameState.NumberOfPlayers == 2 && (playerType == PlayerType.AIHard || playerType == PlayerType.AITest);
        if (takeSpecialWeightTakingIntoAccount)
        {
            double weight = positionWeight + goodsWeight;
            // aiparameters, when given, replaces the 0.8 factor.
            double moneyToPositionMultiplicatorMax = 0.8 * (weight);
            if (aiparameters != null)
            {
                moneyToPositionMultiplicatorMax = aiparameters[0] * weight;
            }
            PlayerInfo pi = gameState.Players[playerID];
            // Float division does not throw when no rounds remain; that case is replaced by 0.01
            // below.
            double avarageMoneyHave = (float)(pi.Money - moneyToTake) / (float)(gameState.RemainingRoundsAmount);
            double maxAvarageMonyHave = gameState.SeaMapRulesApplied ? 3.01 : 3.5;
            double m2v;
            double minAvarageMonyHave = 2;
            if (avarageMoneyHave > maxAvarageMonyHave)
            {
                m2v = 0;
            }
            else if (avarageMoneyHave < minAvarageMonyHave)
            {
                m2v = moneyToPositionMultiplicatorMax;
            }
            else
            {
                // Falls linearly from the maximum at 2 coins per round to 0 at the upper limit.
                // Example with weights of 1, a 3.5 limit and 2.5 coins per round: 1.6 × (3.5 −
                // 2.5) / 1.5 ≈ 1.07.
                m2v = moneyToPositionMultiplicatorMax * ((maxAvarageMonyHave - avarageMoneyHave) / (maxAvarageMonyHave - minAvarageMonyHave));
            }
            if (gameState.RemainingRoundsAmount == 0)
            {
                m2v = 0.01;
            }
            return m2v;
        }
        else
        {
            // On this path the passed move cost is reset to zero, so only current money counts.
            moneyToTake = 0;
            double moneyToPositionMultiplicatorMax = gameState.RoundNumber == 1 ? 0.35 : gameState.SeaMapRulesApplied ? 0.65 : 0.45;
            if (gameState.RemainingRoundsAmount > 0)
            {
                PlayerInfo pi = gameState.Players[playerID];
                double avarageMoneyToSpendToCompleteGame = (float)(pi.Money - moneyToTake - moneyToLeftAtTheEnd) / (gameState.RemainingRoundsAmount);
                double avarageMoneyHave = (float)(pi.Money - moneyToTake) / (float)(gameState.RemainingRoundsAmount);

                double moneyToPositionMultiplicatorControlTooMuch = 1;
                // Example: 8 coins, a reserve of 6, 4 rounds left and a baseline of 1 give a spend
                // of 0.5 per round, so 0.45 − (0.5 − 1) = 0.95, then 0.95 × 1.5 = 1.425, since 0.5
                // is under 0.8 but not under 0.5.
                moneyToPositionMultiplicatorMax -= (avarageMoneyToSpendToCompleteGame - avarageMoneyPerTurn) * moneyToPositionMultiplicatorControlTooMuch;
                if (avarageMoneyToSpendToCompleteGame < 0.8)
                {
                    moneyToPositionMultiplicatorMax *= 1.5;
                }
                if (avarageMoneyToSpendToCompleteGame < 0.5)
                {
                    moneyToPositionMultiplicatorMax *= 1.5;
                }
                // A negative value, or more than 3 coins per remaining round, sets the multiplier
                // to 0.01.
                if (moneyToPositionMultiplicatorMax < 0 || avarageMoneyHave > 3)
                {
                    moneyToPositionMultiplicatorMax = 0.01;
                }
            }
            if (gameState.RemainingRoundsAmount == 1)
            {
                moneyToPositionMultiplicatorMax /= 2;
            }
            if (gameState.RemainingRoundsAmount == 0)
            {
                moneyToPositionMultiplicatorMax /= 10;
            }
            return moneyToPositionMultiplicatorMax;
        }
    }

    /// <summary>
    /// Every listed type builds the same AIAlgorithmerRegular with its own type; any other value
    /// returns null.
    /// </summary>
    public static AIAlgorithmer GetAIOfType(PlayerType playerType, int playerId, Board boardOfPlayer, double[] aiparameters = null)
    {
        AIAlgorithmer aiAlgorithmer = null;
        switch (playerType)
        {
            case PlayerType.AIEasy:
                aiAlgorithmer = new AIAlgorithmerRegular(boardOfPlayer, playerId, playerType, aiparameters);
                break;
            case PlayerType.AIMedium:
                aiAlgorithmer = new AIAlgorithmerRegular(boardOfPlayer, playerId, playerType, aiparameters);
                break;
            case PlayerType.AIHard:
                aiAlgorithmer = new AIAlgorithmerRegular(boardOfPlayer, playerId, playerType, aiparameters);
                break;
            case PlayerType.AITest:
                aiAlgorithmer = new AIAlgorithmerRegular(boardOfPlayer, playerId, playerType, aiparameters);
                break;
        }
        return aiAlgorithmer;
    }

    protected bool randomBool()
    {
        // Steps a congruential sequence over 0–9999 and returns true when the value divides by
        // randomFactor. From 0 the first values are 991 and 7338, so with randomFactor 2 the calls
        // give false, then true. With randomFactor 1 the result is always true, and randomFactor
        // must not be 0.
        pseudoRandomInd = (pseudoRandomInd * 4517 + 991) % 10000;
        int v = (pseudoRandomInd % randomFactor);
        return v == 0;
    }
}
