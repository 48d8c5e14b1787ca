/*
 * Evaluates achievement conditions for one local player at two moments: after that player's turn
 * (CheckOnHumanEndTurn) and when a game ends (CheckOnEndGame). Both checks read the shared
 * GameState.GameStateInstance and pick the player through getPlayerFromGameForAchievements. They
 * push this turn's or game's totals into the persistent GlobalPrefs counters, then read the totals
 * back and call unlockAchievement for every condition that holds. unlockAchievement stores and
 * announces an unlock only the first time, but forwards every call to SteamManager. Static helpers
 * build the IDs "A_001" to "A_075" and assemble display data for the UI.
 */
using UnityEngine;
using System.Collections.Generic;
using ProgressBar;

/// <summary>
/// The only member state is the event, so both checks can run repeatedly; whether an unlock is new
/// is decided by the GlobalPrefs lookup in unlockAchievement.
/// </summary>
public class AchievementsManager : MonoBehaviour
{
    #region Delegats and Events

    /// <summary>
    /// Subscribers receive the sender and a freshly built data object for the unlocked achievement.
    /// </summary>
    public delegate void OnAnchievementUnlockedHanlder(object sender, ComplexAchievementData achievmentData);
    /// <summary>
    /// Raised only from unlockAchievement, and only the first time an ID is unlocked on this
    /// device; a null check guards the call when nobody has subscribed.
    /// </summary>
    public event OnAnchievementUnlockedHanlder OnAnchievementUnlocked;


    #endregion

    #region Constants

    /// <summary>
    /// Stała określająca ilość osiągnięć aktualnie istniejących w grze
    /// </summary>       
    public const int AchievementsCount = 75;

    /// <summary>
    /// Magiczna wartość określająca datę kiedy dane osiągnięcie zostało odblokowane (gdy zostaje ono odblokowane przez gracza, to na podstawie tej wartości
    /// można stwierdzić czy osiągnięcie pokazane w UI powinno być już dostępne czy nie).
    /// 
    /// Dodano ten sam typ danych co UnlockDate w ComplexAchievementData (long), aby można było zestawić obie wartości do porównania, w celu sprwadzenia
    /// czy w ComplexAchievementData została ustawiona wartość z LockedAchivementDate czy inna, po przez proste porówanie
    /// </summary>       
    public const long LockedAchivementDate = -1;
    #endregion


    /// <summary>
    /// Metoda wywoływana po zakończeniu tury przez ludzkiego gracza, służąca do sprawdzania czy zostałoo osiągnięte jakiekolwiek osiągnięcie przez  
    /// gracza.
    /// </summary>
    public void CheckOnHumanEndTurn()
    {
        // A null game state is handled by getPlayerFromGameForAchievements, which then returns
        // null, so nothing below is checked.
        GameState currentGameState = GameState.GameStateInstance;

        // Null when the player cannot be determined, for example with several humans outside a
        // multiplayer game, so no achievements are checked for that turn.
        PlayerInfo humanPlayer = getPlayerFromGameForAchievements(currentGameState);

        if(humanPlayer != null)
        {
            Debug.Log("Sprawdzanie osiągnieć na koniec tury."); 

            // Per-turn accumulators, filled by one pass over the moves of the last completed turn
            // and read afterwards.
            int troopsBuildNumberInTurn = 0;
            int citiesBuildNumberInTurn = 0;
            bool playerUsedWaterConnectionInTurn = false;
            ComplexPlayerTurnInfo playerCompletedTurn = currentGameState.LastCompletedTurn;
            PlayerInfo[] playersInGame = currentGameState.Players;


            // Overwritten by every BuildCity move, so only the last city built in the turn decides
            // this flag.
            bool checkedCityIsMountainOne = false;
            bool claimedBuilders = false;
            bool wereBuildersSendToBuildCity = false;
            bool wasAddSettlersActionFound = false;
            // -1 means no AddSettlersToActions move has been seen yet; it gates the recruit
            // tracking in the PlaceNewArmies case, which depends on move order.
            int playerIdToBecomeStartNextGame = -1;
            // Parallel lists: entry k holds a region where troops were placed and the index of
            // that move, used later to compare move order with city building.
            List<Region> regionsWithFreeCityCost = new List<Region>();
            List<int> regionsWithFreeCityCostMoveId = new List<int>();


            // Without a completed turn or its move list, counters and checks are skipped, but
            // statistics are still uploaded at the end.
            if (playerCompletedTurn != null && playerCompletedTurn.DoneMoves != null)
            {
                // Single pass over the moves in the order they were made; the index i is stored
                // for later ordering checks.
                for(int i = 0; i < playerCompletedTurn.DoneMoves.Count; i++)
                {
                    switch (playerCompletedTurn.DoneMoves[i].ActionInfo.ActionType)
                    {
                        case ActionType.PlaceNewArmies:
                            // Amount is summed, so one move that places 3 armies adds 3, not 1.
                            troopsBuildNumberInTurn += playerCompletedTurn.DoneMoves[i].ActionInfo.Amount;

                            // Only placements after the settlers move are recorded, and only into
                            // regions where the player it named has a city. The city count is read
                            // from the region's current state, so it reflects the end of the turn,
                            // not the moment of the move.
                            if (playerIdToBecomeStartNextGame != -1 &&
                                playerCompletedTurn.DoneMoves[i].ActionData.TargetRegion.GetNumberOfCitiesOfPlayerInRegion(playerIdToBecomeStartNextGame) > 0)
                            {
                                regionsWithFreeCityCost.Add(playerCompletedTurn.DoneMoves[i].ActionData.TargetRegion);
                                regionsWithFreeCityCostMoveId.Add(i);
                            }

                            break;
                        case ActionType.BuildCity:
                            citiesBuildNumberInTurn += playerCompletedTurn.DoneMoves[i].ActionInfo.Amount;

                            // True when the human is the player recorded as owning the target
                            // region's mountain city.
                            checkedCityIsMountainOne = humanPlayer.ID == playerCompletedTurn.DoneMoves[i].ActionData.TargetRegion.MountainCityPlayerIndex;
                            break;
                        case ActionType.MoveArmiesOverWater:
                            // Once one water move is confirmed, later water moves are not checked
                            // again.
                            if(!playerUsedWaterConnectionInTurn)
                            {
                                // The flag is set only when the source and target really are water
                                // neighbours.
                                playerUsedWaterConnectionInTurn = playerCompletedTurn.DoneMoves[i].ActionData.SourceRegion.IsRegionWaterNeighbourOfRegion(playerCompletedTurn.DoneMoves[i].ActionData.TargetRegion);
                            }
                            
                            break;
                        case ActionType.DecideIfClaimBuilders:
                            wereBuildersSendToBuildCity = true;
                            // If several decisions appear, the last one wins;
                            // wereBuildersSendToBuildCity records that a decision was made at all.
                            claimedBuilders = playerCompletedTurn.DoneMoves[i].ActionData.Decision;
                            break;
                        case ActionType.AddSettlersToActions:
                            // TargetId is kept as a player ID and used by later PlaceNewArmies
                            // moves in this loop.
                            playerIdToBecomeStartNextGame = playerCompletedTurn.DoneMoves[i].ActionData.TargetId;
                            wasAddSettlersActionFound = true;
                            break;

                    }
                }

                // Both counters are increased before they are read back, so the thresholds below
                // already include this turn.
                GlobalPrefs.IncreaseRecruitedTroopsCounter(troopsBuildNumberInTurn);

                GlobalPrefs.IncreaseBuiltCitiesCounterBy(citiesBuildNumberInTurn);

                int amountOfRecruitedTroops = GlobalPrefs.AmountOfRecruitedTroops;

                // Nested thresholds: a total of 230 troops unlocks A_005 and A_006 but not A_007;
                // a lower threshold that fails skips the higher ones.
                if (amountOfRecruitedTroops >= 50)
                {
                    unlockAchievement("A_005");

                    if (amountOfRecruitedTroops >= 200)
                    {
                        unlockAchievement("A_006");

                        if (amountOfRecruitedTroops >= 1000)
                        {
                            unlockAchievement("A_007");
                        }
                    }

                }

                //Oraz gdy zbudujemy 10/50/120 miast
                int amountOfBuiltCities = GlobalPrefs.AmountOfBuiltCities;

                // Same nesting for cities: a running total of 50 unlocks A_014 and A_015.
                if (amountOfBuiltCities >= 10)
                {
                    unlockAchievement("A_014");

                    if (amountOfBuiltCities >= 50)
                    {
                        unlockAchievement("A_015");

                        if (amountOfBuiltCities >= 120)
                        {
                            unlockAchievement("A_016");
                        }
                    }
                }

                if (playerUsedWaterConnectionInTurn)
                {
                    unlockAchievement("A_008");
                }


                // Largest troop count on the board among all other players; stays 0 when there are
                // no other players.
                int maxAmountOfTroopsForFrenchCheck = 0;

                for (int i = 0; i < playersInGame.Length; i++)
                {
                    // Identity comparison against the same PlayerInfo object excludes the human
                    // from the maximum.
                    if(!object.ReferenceEquals(humanPlayer, playersInGame[i]) && maxAmountOfTroopsForFrenchCheck < playersInGame[i].TroopsOnBoardNumber)
                    {
                        maxAmountOfTroopsForFrenchCheck = playersInGame[i].TroopsOnBoardNumber;
                    }
                }

                // The human needs at least 6 more troops than the strongest opponent; for example,
                // an opponent with 10 requires 16 or more.
                if(maxAmountOfTroopsForFrenchCheck + 6 <= humanPlayer.TroopsOnBoardNumber)
                {
                    unlockAchievement("A_010");
                }

                List<GoodInfo> playerGoods = humanPlayer.OwnedGoods;
                List<GoodInfo> goodsFromTokens = humanPlayer.OwnedGoodsFromTokens;

                // Only basic good types are examined, and the loop stops at the first one that
                // qualifies.
                for (int i = 0; i < playerGoods.Count; i++)
                {
                    if(GoodInfo.IsGoodTypeBasic(playerGoods[i].GoodType))
                    {
                        // Goods counted as mined are the owned amount minus the amount of that
                        // type coming from tokens; for example, 5 owned with 2 from tokens gives
                        // 3.
                        int goodsInMineAmount = playerGoods[i].Amount - GoodInfo.GetAmountOfGoodInCollection(goodsFromTokens, playerGoods[i].GoodType);

                        // The mined amount has to be strictly greater than the maximum for that
                        // type in a set.
                        if(goodsInMineAmount > GoodInfo.GetMaxAmountOfGoodInSetForGoodType(playerGoods[i].GoodType))
                        {
                            unlockAchievement("A_035");
                            break;
                        }
                    }
                }

                // Compares victory points at the start of the human's last turn with the current
                // points, giving the gain from this single turn.
                int playerVPsAtBegin = currentGameState.GetPlayersVictoryPointsAtBeginningOfHisLastTurn(humanPlayer.ID);
                int playerVPsAfterTurn = currentGameState.GetPlayersVictoryPoints(humanPlayer.ID);

                // A gain of 6 or 7 unlocks only A_057; for example, going from 4 to 12 points is a
                // gain of 8 and unlocks both.
                if(playerVPsAfterTurn >= playerVPsAtBegin + 6)
                {
                    unlockAchievement("A_057");

                    if(playerVPsAfterTurn >= playerVPsAtBegin + 8)
                    {
                        unlockAchievement("A_058");
                    }
                }

                // Every check inside this block applies only to games with mountains, builders and
                // settlers enabled.
                if(currentGameState.MountainsBuildersSettlersGame)
                {
                    if(checkedCityIsMountainOne)
                    {
                        unlockAchievement("A_065");
                    }

                    // With fewer than 3 cities, 3 mountain cities are impossible, so the region
                    // scan is skipped.
                    if(humanPlayer.CitiesOnBoardNumber >= 3)
                    {
                        List<Region> allRegions = currentGameState.Board.GetRegions();
                        int playerMountainCitiesCount = 0;

                        for(int i = 0; i < allRegions.Count; i++)
                        {
                            // Counts regions that carry a mountain token and whose mountain city
                            // belongs to the human.
                            if(allRegions[i].MountainToken && allRegions[i].MountainCityPlayerIndex == humanPlayer.ID)
                            {
                                playerMountainCitiesCount++;
                            }
                        }

                        if(playerMountainCitiesCount >= 3)
                        {
                            unlockAchievement("A_066");
                        }
                    }

                    // Requires a settlers move in this turn and at least one placement recorded
                    // after it.
                    if(wasAddSettlersActionFound && regionsWithFreeCityCost.Count > 0)
                    {
                        bool regionStatisfyingConditionFound = false;

                        for (int i = 0; i < regionsWithFreeCityCost.Count; i++)
                        {
                            // Regions where the human can recruit go through the move-order check;
                            // any other recorded region satisfies the condition at once.
                            if (regionsWithFreeCityCost[i].CanPlayerRecruitInRegion(humanPlayer.ID))
                            {
                                if (!regionsWithFreeCityCost[i].IsStartCity && citiesBuildNumberInTurn >= 0)
                                {
                                    // Starts from the human's cities in the region at the end of
                                    // the turn and works backwards to find the move that built the
                                    // first of them.
                                    int citiesOnTokenOfPlayer = regionsWithFreeCityCost[i].GetNumberOfCitiesOfPlayerInRegion(humanPlayer.ID);

                                    // Walking from the last move back, each BuildCity on this
                                    // region takes its amount away; the move where the count
                                    // reaches zero is the earliest build still on the board.
                                    for (int j = playerCompletedTurn.DoneMoves.Count - 1; j >= 0; j--)
                                    {
                                        if (playerCompletedTurn.DoneMoves[j].ActionInfo.ActionType == ActionType.BuildCity &&
                                            playerCompletedTurn.DoneMoves[j].ActionData.TargetRegion == regionsWithFreeCityCost[i])
                                        {
                                            citiesOnTokenOfPlayer -= playerCompletedTurn.DoneMoves[j].ActionInfo.Amount;

                                            if (citiesOnTokenOfPlayer <= 0)
                                            {
                                                // The recruit must come before that build; for
                                                // example, with 1 city at the end, a build of 1 at
                                                // move 5 and troops placed at move 3, the count
                                                // reaches 0 at move 5, and 3 < 5 satisfies it.
                                                if (regionsWithFreeCityCostMoveId[i] < j)
                                                {
                                                    regionStatisfyingConditionFound = true;
                                                }

                                                // The search for this region ends at the first move
                                                // that brings the count to zero, whatever the order
                                                // check gave.
                                                break;
                                            }
                                        }
                                    }

                                    if(regionStatisfyingConditionFound)
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                regionStatisfyingConditionFound = true;
                                break;
                            }
                        }

                        if(regionStatisfyingConditionFound)
                        {
                            unlockAchievement("A_068");
                        }

                    }

                    // Each builders achievement depends on the last builders decision found in the
                    // turn.
                    if(claimedBuilders)
                    {
                        unlockAchievement("A_069");
                    }

                    // Needs both a claim and a settlers move in the same turn.
                    if(claimedBuilders && wasAddSettlersActionFound) 
                    {
                        unlockAchievement("A_070");                   
                    }

                    // A decision was made and it was to decline.
                    if(wereBuildersSendToBuildCity && !claimedBuilders)
                    {
                        unlockAchievement("A_071");
                    }
                }
            }

            #region Steamworks.NET

			// Runs whenever a player was found, even when the turn had no moves.
			SteamManager.UploadCurrentStatistics();

            #endregion
        }
    }

    /// <summary>
    /// Runs the end-of-game checks for the local player, but only when the current game is marked
    /// as ended. Checks under the win branch need a single outright winner; the set, token, goods,
    /// victory point and mountain checks further down run for winners and losers alike.
    /// </summary>
    public void CheckOnEndGame()
    {
        GameState currentGameState = GameState.GameStateInstance;

        // Null here skips everything, including the statistics upload.
        PlayerInfo humanPlayer = getPlayerFromGameForAchievements(currentGameState);

        if (humanPlayer != null && currentGameState.IsCurrentGameEnded)
        {

            Debug.Log("Sprawdzanie osiągnieć na koniec gry.");

            // GameNumber is used as 1-based, so the first game maps to index 0 of the stored
            // results.
            int gameIndex = currentGameState.GameNumber - 1;

            PlayerGameResult[] resultsOfGame = null;
            // The results array is indexed by player ID (see the lookup below), while the player
            // array is ordered by placing.
            PlayerInfo[] playersInWinOrder = currentGameState.GetPlayersInWinOrder(gameIndex, out resultsOfGame);

            if (resultsOfGame != null)
            {
                // Assumes the player's ID is a valid index into the results of this game.
                PlayerGameResult humanPlayerResults =  resultsOfGame[humanPlayer.ID];
                PlayerGameResult secondPlayerResults;

                // The winner is null when several players share first place, so a shared win does
                // not count as a win below.
                PlayerInfo winnerPlayer = getWinnerForResults(playersInWinOrder, resultsOfGame, out secondPlayerResults);

                bool humanIsWinner = object.ReferenceEquals(humanPlayer, winnerPlayer);

                List<GoodInfo> universalGoodsTransformed = GoodInfo.GetOptimalTransformOfUniversalGoodsInGoodsCollection(humanPlayerResults.OwnedGoods);
                // Goods after universal goods have been turned into concrete types in the best
                // way; used later for the set checks.
                List<GoodInfo> goodsAfterOptimalTransformlUniversalGoods = GoodInfo.GetGoodsCollectionAfterOptimalTransfromOfUniversalGoods(humanPlayerResults.OwnedGoods);

                // Counted for every finished game before the outcome is known.
                GlobalPrefs.IncreaseFinishedGamesCounter();


                AnalyticsHelper.LogEndGameEvent(currentGameState);

                // The win counter and the winning streak are increased before they are read, so
                // this game is included in the thresholds.
                if (humanIsWinner)
                {
                    GlobalPrefs.IncreaseWonGamesCounter();
                    GlobalPrefs.IncreaseWonGamesInRowCounter();
                    int amountOfWonGames = GlobalPrefs.AmountOfWonGames;

                    // Nested thresholds 1, 10, 100, 500; for example, the 10th win unlocks A_001
                    // and A_002.
                    if(amountOfWonGames >= 1)
                    {
                        unlockAchievement("A_001");

                        if(amountOfWonGames >= 10)
                        {
                            unlockAchievement("A_002");

                            if (amountOfWonGames >= 100)
                            {
                                unlockAchievement("A_003");

                                if (amountOfWonGames >= 500)
                                {
                                    unlockAchievement("A_004");
                                }
                            }
                        }
                    }

                    // The player ends the game with exactly the starting numbers of cities and
                    // troops.
                    if (humanPlayer.CitiesOnBoardNumber == PlayerInfo.StartNumberOfCities && humanPlayer.TroopsOnBoardNumber == PlayerInfo.StartNumberOfTroops)
                    {
                        unlockAchievement("A_009");
                    }

                    // Troops on board must be exactly 7, not at least 7.
                    if (humanPlayer.TroopsOnBoardNumber == 7)
                    {
                        unlockAchievement("A_011");
                    }

                    // Reads a per-player flag set elsewhere during the game.
                    if (!humanPlayer.PlayerUsedWaterConnection)
                    {
                        unlockAchievement("A_012");
                    }

                    // Kept for A_013 and reused for the sea-map check further down.
                    int numberOfPlayerContinentsControlled = currentGameState.Board.GetContinentsNumberControlledByPlayer(humanPlayer.ID);

                    if (numberOfPlayerContinentsControlled >= 3)
                    {
                        unlockAchievement("A_013");
                    }

                    List<Continent> allContinents = currentGameState.Board.GetContinents();

                    //Flaga używana do sprawdzania, czy gracz ma co najmniej jedną region na wszystkich kontynentach
                    bool checkAllContinentsRegions = true;


                    for (int i = 0; i < allContinents.Count; i++)
                    {
                        int numberOfRegionsOnContinentControlledByPlayer = allContinents[i].GetRegionsNumberControlledByPlayer(humanPlayer.ID);

                        // A continent counts only if it has at least 3 regions and all of them are
                        // controlled; unlockAchievement may be called for several continents, and
                        // repeated calls only reach SteamManager again.
                        if (allContinents[i].NumberOfRegions >= 3 && numberOfRegionsOnContinentControlledByPlayer == allContinents[i].NumberOfRegions)
                        {
                            unlockAchievement("A_017");
                        }                                 

                        // One continent with no controlled region clears the flag for A_020.
                        if (numberOfRegionsOnContinentControlledByPlayer == 0)
                        {
                            checkAllContinentsRegions = false;
                        }
                    }

                    // Winning without controlling any continent; this is the same query as the
                    // count above.
                    if(currentGameState.Board.GetContinentsNumberControlledByPlayer(humanPlayer.ID) == 0)
                    {
                        unlockAchievement("A_018");
                    }


                    // Uses the continent of the board's start region.
                    List<Region> startContinentRegions = currentGameState.Board.GetStartRegion().Continent.GetRegions();

                    //Flaga używana do sprawdzania, czy gracz nie ma żadnej regionu na kontynencie początkowym
                    bool checkEmptyInitialContinent = true;

                    for (int i = 0; i < startContinentRegions.Count; i++)
                    {
                        // Any troops of the human in any region of that continent clears the flag;
                        // the loop stops at the first one.
                        if (startContinentRegions[i].GetNumberOfTroopsOfPlayerInRegion(humanPlayer.ID) != 0)
                        {
                            checkEmptyInitialContinent = false;
                            break;
                        }
                    }

                    if (checkEmptyInitialContinent)
                    {
                        unlockAchievement("A_019");
                    }

                    if(checkAllContinentsRegions)
                    {
                        unlockAchievement("A_020");
                    }

                    //Flaga używana do sprawdzania czy gracz został wybrany na pierwszego tej gry
                    bool playerWasFirst = object.ReferenceEquals(currentGameState.PlayerSelectedToStartGame, humanPlayer);

                    //Sprawdzenie czy wszyscy gracze przegrani to gracze AIHard
                    bool allOpponentsAreAIHard = true;
                    // Second place in win order; requires at least 2 players and is used only for
                    // the 2-player margin check.
                    PlayerInfo secondPlayerInfo = playersInWinOrder[1];

                    for (int i = 0; i < playersInWinOrder.Length; i++)
                    {
                        // Every opponent must be AIHard; the first other type stops the loop.
                        if(!object.ReferenceEquals(playersInWinOrder[i], humanPlayer) && playersInWinOrder[i].PlayerType != PlayerType.AIHard)
                        {
                            allOpponentsAreAIHard = false;
                            break;
                        }
                    }


                    // Player count picks which "all AIHard opponents" achievement applies; counts
                    // other than 2 to 5 unlock none of them.
                    if (currentGameState.NumberOfPlayers == 2)
                    {
                        // A margin of 10 or more victory points between the two result entries;
                        // the achievement depends on the second player's AI type, and other types
                        // unlock nothing.
                        if(Mathf.Abs(resultsOfGame[0].TotalVPs - resultsOfGame[1].TotalVPs) >= 10)
                        {
                            switch(secondPlayerInfo.PlayerType)
                            {
                                case PlayerType.AIEasy:
                                    unlockAchievement("A_022");
                                    break;
                                case PlayerType.AIMedium:
                                    unlockAchievement("A_023");
                                    break;
                                case PlayerType.AIHard:
                                    unlockAchievement("A_024");
                                    break;
                            }
                        }

                        if(allOpponentsAreAIHard)
                        {
                            unlockAchievement("A_039");

                            // Needs the human to have been the player chosen to start this game.
                            if(playerWasFirst)
                            {
                                unlockAchievement("A_043");
                            }
                        }
                    }
                    else if(currentGameState.NumberOfPlayers == 3)
                    {
                        if (allOpponentsAreAIHard)
                        {
                            unlockAchievement("A_040");

                            if(playerWasFirst)
                            {
                                unlockAchievement("A_044");
                            }
                        }
                    }
                    else if (currentGameState.NumberOfPlayers == 4)
                    {
                        if (allOpponentsAreAIHard)
                        {
                            unlockAchievement("A_041");

                            if(playerWasFirst)
                            {
                                unlockAchievement("A_045");
                            }
                        }
                    }
                    else if (currentGameState.NumberOfPlayers == 5)
                    {
                        if (allOpponentsAreAIHard)
                        {
                            unlockAchievement("A_042");

                            if(playerWasFirst)
                            {
                                unlockAchievement("A_046");
                            }
                        }
                    }


                    // Amounts per good type from the human's final goods, read by type index
                    // below.
                    int[] endGameGoodsAmountsWithoutUniversalGoods = GoodInfo.GetArrayOfAmountOfGoodsFromCollection(humanPlayerResults.OwnedGoods, false);

                    if (endGameGoodsAmountsWithoutUniversalGoods[GoodInfo.GetIndexFromGoodType(GoodType.Universal, true)] == 0)
                    {
                        unlockAchievement("A_029");
                    }

                    if (endGameGoodsAmountsWithoutUniversalGoods[GoodInfo.GetIndexFromGoodType(GoodType.Ruby, true)] == 0)
                    {
                        unlockAchievement("A_030");
                    }

                    // Both Carrot and Iron must be zero for A_031.
                    if (endGameGoodsAmountsWithoutUniversalGoods[GoodInfo.GetIndexFromGoodType(GoodType.Carrot, true)] == 0 &&
                        endGameGoodsAmountsWithoutUniversalGoods[GoodInfo.GetIndexFromGoodType(GoodType.Iron, true)] == 0)
                    {
                        unlockAchievement("A_031");
                    }

                    //Używane do sprawdzenia szczególnego osiągnięcia
                    //Sprawdzenie czy gracz ma wszystkie dobra przy zwycięstwie
                    bool playerHasAllGoodTypesAfterGame = true;

                    // Any type with zero stops the loop and clears the flag for A_032.
                    for(int i = 0; i< endGameGoodsAmountsWithoutUniversalGoods.Length; i++)
                    {
                        if(endGameGoodsAmountsWithoutUniversalGoods[i] == 0)
                        {
                            playerHasAllGoodTypesAfterGame = false;
                            break;
                        }
                    }

                    if(playerHasAllGoodTypesAfterGame)
                    {
                        unlockAchievement("A_032");
                    }

                    // A victory point tie with second place that still left the human as sole
                    // winner, so a tiebreak decided it. Money differing gives A_047; equal money
                    // but different troops gives A_048; equal money and troops but different
                    // regions gives A_049.
                    if (humanPlayerResults.TotalVPs == secondPlayerResults.TotalVPs)
                    {
                        if (humanPlayerResults.Money != secondPlayerResults.Money)
                        {
                            unlockAchievement("A_047");
                        }

                        if (humanPlayerResults.Money == secondPlayerResults.Money &&
                            humanPlayerResults.TroopsOnBoard != secondPlayerResults.TroopsOnBoard)
                        {
                            unlockAchievement("A_048");
                        }

                        if (humanPlayerResults.Money == secondPlayerResults.Money &&
                            humanPlayerResults.TroopsOnBoard == secondPlayerResults.TroopsOnBoard &&
                            humanPlayerResults.OwnedRegions != secondPlayerResults.OwnedRegions )
                        {
                            unlockAchievement("A_049");
                        }


                        // Every tiebreak win is counted, whichever tiebreak step decided it.
                        GlobalPrefs.IncreaseWonGamesByTiebreakCounter();

                        if(GlobalPrefs.AmountOfWonGamesByTiebreak >= 10)
                        {
                            unlockAchievement("A_050");
                        }
                    }

                    // At least 5 money left unlocks A_051; exactly 0 unlocks A_052.
                    if (humanPlayerResults.Money >= 5)
                    {
                        unlockAchievement("A_051");
                    }

                    if(humanPlayerResults.Money == 0)
                    {
                        unlockAchievement("A_052");
                    }

                    if(currentGameState.MultiplayerGame)
                    {
                        unlockAchievement("A_055");
                    }

                    // The value is derived from the game's start time in milliseconds.
                    long timeLeftInMiliseconds = GlobalConsts.GetTimeLeftFromTimeInMiliseconds(currentGameState.StartTimeInMiliseconds);

                    // 480000 ms is 8 minutes (480000 / 60000).
                    if(timeLeftInMiliseconds <= 480000)
                    {
                        unlockAchievement("A_056");
                    }

                    // The streak counter was already increased for this win above.
                    if(GlobalPrefs.AmountOfWonGamesInRow >= 5)
                    {
                        unlockAchievement("A_062");
                    }

                    Map middleMap = null;

                    // Takes the first map whose prefab number equals 3; when none matches, the two
                    // continent checks are skipped.
                    for(int i = 0; i < currentGameState.Board.Maps.Count; i ++)
                    {
                        if(currentGameState.Board.Maps[i].MapPrefabNumber == 3)
                        {
                            middleMap = currentGameState.Board.Maps[i];
                            break;
                        }
                    }

                    if(middleMap != null)
                    {
                        Continent continentOne = middleMap.GetContinent(1);
                        Continent continentThree = middleMap.GetContinent(3);

                        // The continent must exist on that map and its winning player must be the
                        // human.
                        if(continentOne != null && continentOne.GetWinningPlayerOnContinent() == humanPlayer.ID)
                        {
                            unlockAchievement("A_063");
                        }

                        if(continentThree != null && continentThree.GetWinningPlayerOnContinent() == humanPlayer.ID)
                        {
                            unlockAchievement("A_064");
                        }
                    }

                    // Applies only with sea map rules; A_072 needs only a win under those rules.
                    if(currentGameState.SeaMapRulesApplied)
                    {
                        unlockAchievement("A_072");

                        // Reuses the continent count taken earlier in this win branch.
                        if(numberOfPlayerContinentsControlled >= 4)
                        {
                            unlockAchievement("A_073");
                        }

                        if(!humanPlayer.PlayerUsedAddShipToRegularMovementAction)
                        {
                            unlockAchievement("A_074");
                        }

                        if(currentGameState.MountainsBuildersSettlersGame)
                        {
                            unlockAchievement("A_075");
                        }
                    }
                }
                else
                {
                    // Any other outcome, including a shared first place, breaks the winning
                    // streak.
                    GlobalPrefs.ResetWonGamesInRowCounter();
                }

                // Only after the last game of a set of exactly 3 games.
                if(currentGameState.IsSetOfGamesEnded && currentGameState.GamesAmountInSet == 3)
                {
                    PlayerGameResult[] resultsOfBestOfSet;
                    // Only receives the out parameter of getWinnerForResults; its value is not
                    // read.
                    PlayerGameResult achievmentLogicPlaceholderResult = null;
                    PlayerInfo[] playersInWinOrderForSet = currentGameState.GetPlayerInWinOrderInSet(out resultsOfBestOfSet);

                    //Sprawdzanie wszystkich gier pod kątem uzyskania placu 1
                    int humanWinsInSet = 0;

                    // Each game in the set is scored separately, and a shared first place does not
                    // count as a win for the human.
                    for (int i = 0; i < currentGameState.GamesAmountInSet; i++)
                    {
                        PlayerGameResult[] resultInEachGame;
                        PlayerInfo[] playersInWinOrderForGame = currentGameState.GetPlayersInWinOrder(i, out resultInEachGame);

                        PlayerInfo winnerPlayerForEachGame = getWinnerForResults(playersInWinOrderForGame, resultInEachGame, out achievmentLogicPlaceholderResult);

                        if(object.ReferenceEquals(humanPlayer, winnerPlayerForEachGame))
                        {
                            humanWinsInSet++;
                        }
                    }

                    // Overall set winner from the combined set results, again only when exactly
                    // one player is first.
                    PlayerInfo bestOfSetWinnerPlayer = getWinnerForResults(playersInWinOrderForSet, resultsOfBestOfSet, out achievmentLogicPlaceholderResult);

                    //Sprawdzenie czy gracz wygrał wszystkie gry w serii
                    if(humanWinsInSet == currentGameState.GamesAmountInSet)
                    {
                        // Winning all 3 games of the set.
                        unlockAchievement("A_053");
                    }
                    else if(humanWinsInSet == 0 && object.ReferenceEquals(humanPlayer, bestOfSetWinnerPlayer))
                    {
                        // Winning the set overall without an outright win in any single game.
                        unlockAchievement("A_054");
                    }
                }

                //Sprawdzanie czy gracz kontroluje wszystkie tokeny 
                if(currentGameState.GoodsTokenGame)
                {
                    List<Region> allRegions = currentGameState.Board.GetRegions();
                    bool humanControlsAllTokens = true;

                    for(int i = 0; i < allRegions.Count; i++)
                    {
                        // Every region with a good token must have the human as its winning
                        // player; a board with no token regions leaves the flag true.
                        if(allRegions[i].HasGoodToken && allRegions[i].GetWinningPlayerInRegion() != humanPlayer.ID)
                        {
                            humanControlsAllTokens = false;
                            break;
                        }
                    }

                    if(humanControlsAllTokens)
                    {
                        unlockAchievement("A_021");
                    }
                }

                //Sprawdzanie wymaganych ilości dóbr
                int amountOfGoodsWithRequiredAmounts = 0;
                bool carrotSetCompleted = false;

                // Counts good types whose amount after the best transform of universal goods
                // reaches the full set size for that type.
                for (int i = 0 ;i < goodsAfterOptimalTransformlUniversalGoods.Count; i++)
                {
                    if(GoodInfo.GetMaxAmountOfGoodInSetForGoodType(goodsAfterOptimalTransformlUniversalGoods[i].GoodType) <= goodsAfterOptimalTransformlUniversalGoods[i].Amount)
                    {
                        amountOfGoodsWithRequiredAmounts++;

                        if(goodsAfterOptimalTransformlUniversalGoods[i].GoodType == GoodType.Carrot)
                        {
                            carrotSetCompleted = true;
                        }
                    }
                }

                // Two full sets unlock A_025; three also unlock A_026.
                if(amountOfGoodsWithRequiredAmounts >= 2)
                {
                    unlockAchievement("A_025");

                    if(amountOfGoodsWithRequiredAmounts >= 3)
                    {
                        unlockAchievement("A_026");

                    }
                }

                if(carrotSetCompleted)
                {
                    unlockAchievement("A_027");
                }

                //Sprawdzanie czy ma regiony lub też maksymalną liczb ę regionów
                if(humanPlayerResults.OwnedRegions >= 12)
                {
                    unlockAchievement("A_028");
                }

                //Używane do sprawdzania trudnych osiągnięć
                bool opponentHasFullGoodSet = false;
                bool oneOpponetHasUniversalGoods = false;

                // Scans every opponent's current goods, not the stored game results; each flag
                // stops its own check once it becomes true.
                for(int i = 0; i < playersInWinOrder.Length; i++)
                {
                    if(!object.ReferenceEquals(playersInWinOrder[i], humanPlayer))
                    {
                        if(!oneOpponetHasUniversalGoods)
                        {
                            oneOpponetHasUniversalGoods = GoodInfo.GetAmountOfGoodInCollection(playersInWinOrder[i].OwnedGoods, GoodType.Universal) > 0;
                        }

                        if(!opponentHasFullGoodSet)
                        {
                            // An opponent's goods are transformed the same way as the human's
                            // before the full-set test.
                            List<GoodInfo> opponentGoodsAfterOptimalTransform = GoodInfo.GetGoodsCollectionAfterOptimalTransfromOfUniversalGoods(playersInWinOrder[i].OwnedGoods);

                            for (int j = 0; j < opponentGoodsAfterOptimalTransform.Count; j++)
                            {
                                if (GoodInfo.GetMaxAmountOfGoodInSetForGoodType(opponentGoodsAfterOptimalTransform[j].GoodType) <= opponentGoodsAfterOptimalTransform[j].Amount)
                                {
                                    opponentHasFullGoodSet = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Unlocked when no opponent reached a full set of any type.
                if(!opponentHasFullGoodSet)
                {
                    unlockAchievement("A_033");
                }

                // Unlocked when no opponent holds any universal goods.
                if(!oneOpponetHasUniversalGoods)
                {
                    unlockAchievement("A_034");
                }

                // Nested thresholds 20, 25, 30 on this game's victory points; 27 unlocks A_036 and
                // A_037.
                if(humanPlayerResults.TotalVPs >= 20)
                {
                    unlockAchievement("A_036");

                    if(humanPlayerResults.TotalVPs >= 25)
                    {
                        unlockAchievement("A_037");

                        if(humanPlayerResults.TotalVPs >= 30)
                        {
                            unlockAchievement("A_038");
                        }
                    }
                }

                // Adds this game's points to the running total before reading it, so a 30-point
                // game that takes the total from 80 to 110 unlocks A_059.
                GlobalPrefs.IncreaseTotalVPsCounterBy(humanPlayerResults.TotalVPs);
                int amountOfTotalVPs = GlobalPrefs.AmountOfTotalVPs;

                if(amountOfTotalVPs >= 100)
                {
                    unlockAchievement("A_059");

                    if(amountOfTotalVPs >= 500)
                    {
                        unlockAchievement("A_060");

                        if(amountOfTotalVPs >= 1000)
                        {
                            unlockAchievement("A_061");
                        }
                    }
                }

                if(currentGameState.MountainsBuildersSettlersGame)
                {
                    List<Region> allRegions = currentGameState.Board.GetRegions();
                    int amountOfMountainRegions = 0;
                    int playerMountainRegionsAmount = 0;

                    // Counts mountain-token regions and how many of them the human wins.
                    for (int i = 0; i < allRegions.Count; i++)
                    {
                        if (allRegions[i].MountainToken)
                        {
                            amountOfMountainRegions++;

                            if (allRegions[i].GetWinningPlayerInRegion() == humanPlayer.ID)
                            {
                                playerMountainRegionsAmount++;
                            }
                        }
                    }

                    // All mountain regions must be won by the human; with no mountain regions both
                    // counts are 0 and the condition holds.
                    if(playerMountainRegionsAmount == amountOfMountainRegions)
                    {
                        unlockAchievement("A_067");
                    }
                }
            }
            #region Steamworks.NET

			// Runs whenever a player was found and the game ended, even if the results were null.
			SteamManager.UploadCurrentStatistics();

            #endregion
        }
    }


    /// <summary>
    /// Metoda zwracająca dane osiągnięcia (tytuł, opis, ikony i datę odblokowania)
    /// </summary>
    /// <param name="achievementId">ID osiągnięcia</param>
    /// <returns></returns>
    public static ComplexAchievementData GetAchievementDataForAchievementID(string achievementId)
    {
        // A new object is built on every call; the ID is copied as given.
        ComplexAchievementData achievmentData = new ComplexAchievementData();

        achievmentData.ID = achievementId;

        // Localization keys are the ID plus a suffix; for example, "A_007" reads "A_007_Title" and
        // "A_007_Desc".
        achievmentData.Title = Localization.Get(achievementId + "_Title");
        achievmentData.Description = Localization.Get(achievementId + "_Desc");

        achievmentData.Unlocked = IsAchievementUnlocked(achievementId);

        // The same ID selects both icons; the boolean argument picks the locked or the unlocked
        // variant.
        achievmentData.IconSprite = GlobalConsts.GetAchievementSprite(achievementId, false);
        achievmentData.IconLockedSprite = GlobalConsts.GetAchievementSprite(achievementId, true);

        // Locked achievements keep LockedAchivementDate (-1), so the UI can compare UnlockDate
        // with that constant.
        long unlockTime = LockedAchivementDate;

        if(achievmentData.Unlocked)
        {
            // The stored unlock time is read only for unlocked achievements.
            unlockTime = GlobalPrefs.GetAchievementUnlockTime(achievementId);
        }

        achievmentData.UnlockDate = unlockTime;

        return achievmentData;
    }

    /// <summary>
    /// Metoda sprawdza czy osiągnięcie zostało odblokowane (na urządzeniu niezależnie od chmury)
    /// </summary>
    /// <param name="achievementId"></param>
    /// <returns></returns>
    public static bool IsAchievementUnlocked(string achievementId)
    {
        // Delegates directly to GlobalPrefs; unlockAchievement relies on this to tell first
        // unlocks from repeated ones.
        return GlobalPrefs.IsAchievementUnlocked(achievementId);
    }

    /// <summary>
    /// Metoda zwracająca listę ID wszystkich osiągnięć w grze
    /// </summary>
    /// <returns></returns>
    public static List<string> GetAllAchievementsIDs()
    {
        List<string> allIDs = new List<string>();

        // Numbers run from 1 to AchievementsCount inclusive, giving "A_001" through "A_075".
        for(int i = 1; i <= AchievementsCount; i ++)
        {
            allIDs.Add(GetAchievementIDForNumber(i));
        }

        return allIDs;
    }

    /// <summary>
    /// Metoda zwracająca ID osiągnięcia na podstawie jego numeru
    /// Do indetyfikacji osiągnięć używa się string'ów - format: {"A_", "001", "002" ... (kolejny numer id osiągnięcia)}
    /// </summary>
    /// <returns></returns>
    public static string GetAchievementIDForNumber(int number)
    {
        // D3 sets a minimum of three digits, so 7 gives "A_007" and 75 gives "A_075"; a number of
        // 1000 or more would keep all its digits, for example "A_1000".
        return "A_" + number.ToString("D3"); //D3 oznacza, że liczba ma mieć zawsze 3 miejsca (gdy będzie to mniej, do liczby na pierszych miejscach zostaną doklejone zera)
    }

    /// <summary>
    /// Metoda zwraca ilość odblokowanych osiągnięć (przez odblokowane należy rozumieć znajdujące się w pliku preferencji użytkownika - odblokowania z chmury nie są sprawdzane)
    /// </summary>
    /// <returns></returns>
    public static int GetNumberOfUnlockedAchievements()
    {
        int unlockedAchievementsNumber = 0;

        // Only IDs in the range 1 to AchievementsCount are counted; other stored unlocks are
        // ignored.
        for (int i = 1; i <= AchievementsCount; i++)
        {
            if(IsAchievementUnlocked(GetAchievementIDForNumber(i)))
            {
                unlockedAchievementsNumber++;
            }
        }

        return unlockedAchievementsNumber;
    }

    /// <summary>
    /// Metoda zwracająca gracza, dla którego sprawdzane są osiągnięcia na koniec tury lub na koniec gry.
    /// Zwraca null, gdy takiego gracza nie da się ustalić.
    /// </summary>
    /// <param name="gameState"></param>
    /// <returns></returns>
    private PlayerInfo getPlayerFromGameForAchievements(GameState gameState)
    {
        // Stays null unless one of the two cases below finds a player.
        PlayerInfo player = null;

        if (gameState != null)
        {
            int humansAmount = gameState.GetNumberOfHumanPlayersInGame();

            // With exactly one human, the first Human-type player found is the one checked.
            if (humansAmount == 1)
            {
                for (int i = 0; i < gameState.Players.Length; i++)
                {
                    if (gameState.Players[i].PlayerType == PlayerType.Human)
                    {
                        player = gameState.Players[i];
                        break;
                    }
                }
            }
            else if (gameState.MultiplayerGame && MultiplayerHelper.IsMultiplayerHelperInstanceActive)
            {
                // -1 means no local player ID is available, and null is returned.
                int playerId = MultiplayerHelper.Instance.GetLocalPlayerInGameId();

                if (playerId != -1)
                {
                    // The in-game ID is used directly as an index into the players array.
                    player = gameState.Players[playerId];
                }

            }
        }

        return player;
    }

    /// <summary>
    /// Metoda zwracająca zwycięzcę gry (tylko gdy dokładnie jeden gracz zajął pierwsze miejsce) oraz wyniki gracza z drugiego miejsca
    /// </summary>
    private PlayerInfo getWinnerForResults(PlayerInfo[] playersInWinOrder, PlayerGameResult[] playersGameResults, out PlayerGameResult secondPlayerResults)
    {
        // Both outputs start as null and stay null when no player matches.
        PlayerInfo winner = null;
        secondPlayerResults = null;

        int playersAmountOnFirstPlace = 0;

        // Counts first places and remembers a second-place result; if several players share second
        // place, the last one in array order is kept.
        for (int i = 0; i < playersGameResults.Length; i++)
        {
            if (playersGameResults[i].Place == 1)
            {
                playersAmountOnFirstPlace++;
            }
            else if(playersGameResults[i].Place == 2)
            {
                secondPlayerResults = playersGameResults[i];
            }
        }

        // A winner is returned only for a single first place; for example, places {1, 2, 2} give
        // the first player in win order, while {1, 1, 3} give no winner and no second-place
        // result.
        if (playersAmountOnFirstPlace == 1)
        {
            // Assumes the win-order array starts with the player who took first place.
            winner = playersInWinOrder[0];
        }

        return winner;
    }

    /// <summary>
    /// Metoda odpowiedzialna za odblokowywaniu osiągnięć na podstawie ich ID
    /// W razie potrzeby można dorobić funkcję poszczególną dla poszczególnych osiągnięć, ale tak będzie
    /// po porstu prościej - wystarczy wywołać tą metodą
    /// </summary>
    /// <param name="achievementId">Id sprawdzonego osiągnięcia</param>
    private void unlockAchievement(string achievementId)
    {
        // Storing the unlock, raising the event and logging analytics happen only on the first
        // unlock recorded on this device.
        if (!IsAchievementUnlocked(achievementId))
        {
            // The unlock is stored before the event is raised, so subscribers that query the data
            // see it as unlocked with its time.
            GlobalPrefs.UnlockAchievement(achievementId);

            if (OnAnchievementUnlocked != null)
            {
                OnAnchievementUnlocked(this, GetAchievementDataForAchievementID(achievementId));
            }

            AnalyticsHelper.LogUnlockAchievementEvent(achievementId);      
        }

        #region Steamworks.NET

        // Called on every request, including for achievements already unlocked locally, so the
        // repeated calls from the checks above all reach it.
        SteamManager.UnlockAchievement(achievementId);

        #endregion
    }


}
