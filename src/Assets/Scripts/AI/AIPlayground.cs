/*
 * Plays whole games between AIs without a UI to score one test AI (PlayerType.AITest, always named
 * names[0]) against AIHard opponents. initGlobalParameters must run first, because it fills names
 * and pointsArray. initGame then goes through each random seed and plays one game per seating,
 * with the test player in a different seat each time. Victory points are summed per name, and the
 * method returns the average win rate across seeds. An optional parameter array is passed only to
 * the test AI. The class also totals, per round, the test player's money and the mean opponent
 * money.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIPlayground {
    private GameState gameState = null;
    private PlayerInfo[] playersInfos = null;
    /// <summary>
    /// Must not exceed names.Length (5), because pointsArray and names are indexed by player slot.
    /// </summary>
    public int numberOfPlayers = 0;
    /// <summary>
    /// Indexed like names, so slot 0 holds the test player's points. It is summed over every
    /// seating of one seed and then reset.
    /// </summary>
    private int[] pointsArray;
    private PlayerColor[] colorsArray;
    private string[] names;
    private int[] allResults;
    public bool addGoods = false;
    public bool mountainsBuildersSettlersGame = false;
    public int[] mapNumbers;

    /// <summary>
    /// Non-null only while initGame(double[], int[]) runs, and handed only to the AI of names[0].
    /// </summary>
    private double[] aiparameters = null;

    /// <summary>
    /// Allocated on the first game with RoundsAmount+1 slots, indexed by round number. It sums
    /// money over all games and is turned into a per-game average at the end of playNGames.
    /// </summary>
    private double[] playerMoneyAtTurn = null;
    private double[] enemyMoneyAtTurn = null;
    private int moneyAtStart;
    
    /// <summary>
    /// Destroyed before each new board is created, so each game starts on a fresh board.
    /// </summary>
    private Board lastUsedBoard = null;

    public void initGame(int[] randomSeeds) {
        playNGames(randomSeeds);
    }
    /// <summary>
    /// Parameters are cleared afterwards, so later runs without parameters use the default test AI.
    /// </summary>
    public double initGame(double[] parameters, int[] randomSeeds) {
        aiparameters = parameters;
        double result = playNGames(randomSeeds);
        aiparameters = null;
        return result;
    }
    /// <summary>
    /// Two players on map 1, with no goods and no mountains/builders/settlers variant.
    /// </summary>
    public void initGlobalParameters() {
        numberOfPlayers = 2;
        addGoods = false;
        mountainsBuildersSettlersGame = false;
        mapNumbers = new int[] { 1 };

        names = new string[] { "Alicja", "Bartek", "Celina", "Dominik", "Ewa" };
        pointsArray = new int[names.Length];

        colorsArray = new PlayerColor[] { 
            PlayerColor.Blue,
            PlayerColor.Green,
            PlayerColor.Purple,
            PlayerColor.Red,
            PlayerColor.Yellow
        };
    }

    /// <summary>
    /// For each seed, plays numberOfPlayers games, one per seating. Unity's Random is reseeded
    /// before each of those games when the seed is above 0, so every seating sees the same random
    /// sequence; a seed of 0 or below leaves the generator as it is.
    /// </summary>
    private double playNGames(int[] randomSeeds) {
        List<List<int>> permutations = getPermutationsWithPlayer1AtDifferentPositions(numberOfPlayers);
        double[] results = new double[randomSeeds.Length];
        double[] averagePoints = new double[randomSeeds.Length];
        double[] winRates = new double[randomSeeds.Length];
        for (int i = 0; i < randomSeeds.Length; i++) {
            for (int j = 0; j < numberOfPlayers; j++) {
                if (randomSeeds[i] > 0) {
                    UnityEngine.Random.seed = randomSeeds[i];
                }
                play(permutations[j]);
            }
            double sumEnemy = 0;
            for (int k = 1; k < numberOfPlayers; k++) {
                sumEnemy += pointsArray[k];
            }
            results[i] = (double)(pointsArray[0]) / (double)(numberOfPlayers);
            averagePoints[i] = (sumEnemy/((double)numberOfPlayers * (double)(numberOfPlayers-1)));
            // The ratio is the test player's points over the mean opponent points, times 100.
            // Example: with 2 players, 12 points for the test player and 10 for the opponent give
            // 100 * 1 * 12 / 10 = 120. An opponent total of 0 gives an infinite or NaN double.
            winRates[i] = 100.0 * ((double)(numberOfPlayers - 1) * pointsArray[0] / sumEnemy);
            pointsArray = new int[pointsArray.Length];
        }
        double average = results.Average();
        double averageEnemy = averagePoints.Average();
        double averageWinrates = winRates.Average();
        double averageTotal = (average + averageEnemy * (numberOfPlayers - 1)) / numberOfPlayers;
        // Divides by the number of games played (seatings times seeds) to get average money per
        // round.
        for (int i = 0; i < playerMoneyAtTurn.Length; i++) {
            playerMoneyAtTurn[i] = playerMoneyAtTurn[i] / (numberOfPlayers * randomSeeds.Length);
            enemyMoneyAtTurn[i] = enemyMoneyAtTurn[i] / (numberOfPlayers * randomSeeds.Length );
        }
        return averageWinrates;
    }

    /// <summary>
    /// permutation[i] is the names index of the player in seat i. Index 0 becomes the AITest player
    /// and every other index an AIHard player, all with the start money for this player count.
    /// </summary>
    private void play(List<int> permutation) {
        playersInfos = new PlayerInfo[numberOfPlayers];
        for (int i = 0; i < playersInfos.Length; i++) {
            if (permutation[i] == 0) {
                playersInfos[i] = new PlayerInfo(names[0], PlayerColor.Blue, i, GameState.GetStartMoneyForPlayersNumber(numberOfPlayers), PlayerType.AITest, null);
            } else {
                playersInfos[i] = new PlayerInfo(names[permutation[i]], PlayerColor.Blue, i, GameState.GetStartMoneyForPlayersNumber(numberOfPlayers), PlayerType.AIHard, null);
            }
        }
        if (lastUsedBoard!=null) {
            UnityEngine.Object.DestroyObject(lastUsedBoard.gameObject);
        }
        lastUsedBoard = Board.CreateBoard(mapNumbers);
        gameState = new GameState(playersInfos, lastUsedBoard, addGoods, 1, mountainsBuildersSettlersGame);
        if (playerMoneyAtTurn==null) {
            playerMoneyAtTurn = new double[gameState.RoundsAmount+1];
            enemyMoneyAtTurn = new double[gameState.RoundsAmount+1];
        }
        play();
    }

    /// <summary>
    /// Moves the test player (0) through every seat while the opponents keep their order. For 3
    /// players this gives [0,1,2], [1,0,2], [1,2,0]; the last seat is covered by the append after
    /// the inner loop.
    /// </summary>
    private List<List<int>> getPermutationsWithPlayer1AtDifferentPositions(int numberOfPlayers) {
        List<List<int>> permutations = new List<List<int>>();
        for (int i=0; i<numberOfPlayers; i++) {
            List<int> perm = new List<int>();
            for (int j=0; j<numberOfPlayers-1; j++) {               
                if (j==i) {
                    perm.Add(0);
                }
                perm.Add(j + 1);
            }
            if (i==numberOfPlayers - 1) {
                perm.Add(0);
            }
            permutations.Add(perm);
        }
        return permutations;
     
    }

    /// <summary>
    /// Builds all n! orderings of 0..n-1 by materialising each lazy permutation from PermuteUtils.
    /// </summary>
    private List<List<int>> getAllPermutations(int numberOfPlayers) { 
        int[] input = new int[numberOfPlayers];
        for (int i = 0; i < numberOfPlayers; i++) {
            input[i] = i;
        }
        List<List<int>> result = new List<List<int>>();
        foreach (IEnumerable<int> per in PermuteUtils.Permute(input, numberOfPlayers)) {
            List<int> permutation=new List<int>();
            foreach (int i in per) {
                permutation.Add(i);
            }
            result.Add(permutation);
        }
        return result;
    }

    /// <summary>
    /// Seat order changes between games, so points are matched by name to put each player's victory
    /// points into its fixed slot.
    /// </summary>
    public void addPoints() {
        for (int i = 0; i < numberOfPlayers; i++) {
            for (int j = 0; j < numberOfPlayers; j++) {
                PlayerInfo playerInfo = playersInfos[j];
                if (names[i].Equals(playerInfo.Name)) {
                    pointsArray[i] += gameState.GetPlayersVictoryPoints(playerInfo.ID);
                }
            }
        }
    }

    /// <summary>
    /// The test player is recognised by name, and only that player's AI gets aiparameters.
    /// </summary>
    private AIAlgorithmer getAIForPlayerInfo (PlayerInfo playerInfo) {
        AIAlgorithmer ai;
        if (names[0].Equals(playerInfo.Name)) {
            ai = AIAlgorithmer.GetAIOfType(playerInfo.PlayerType, playerInfo.ID, gameState.Board, aiparameters);
        } else {
            ai = AIAlgorithmer.GetAIOfType(playerInfo.PlayerType, playerInfo.ID, gameState.Board);
        }
        return ai;
    }

    /// <summary>
    /// Sequence: every player bids 0, the bid is closed, and round-0 money is recorded. The current
    /// player's AI then picks who starts. After that, turns loop until the game ends: select card,
    /// select an action set when expected, apply moves, end turn.
    /// </summary>
    public void play() {
        for (int i = 0; i < playersInfos.Length; i++) {
            AIAlgorithmer aiAlgorithmer = getAIForPlayerInfo(playersInfos[i]);
            gameState.Bid(playersInfos[i].ID, (i == 0) ? 0 : 0);
        }
        gameState.EndBid(-1);
        GameDataManager.MakeAutoSave();
        int previousRoundNumber = 0;
        saveAmountOfMoney(previousRoundNumber);
        // Now 1, so the first save inside the loop happens only when RoundNumber changes from 1.
        previousRoundNumber++;
        PlayerInfo currentPlayer = gameState.CurrentPlayer;
        AIAlgorithmer aI = getAIForPlayerInfo(currentPlayer);
        int preferredStart = aI.getPreferredStartPlayer();
        gameState.SelectPlayerToStartGameAfterBid(currentPlayer.ID, preferredStart);

        while (!gameState.IsCurrentGameEnded) {
            AIAlgorithmer aiSystem = getAIForPlayerInfo(gameState.CurrentPlayer);
            ComplexPlayerTurnInfo complexInfo = aiSystem.getMove();
            gameState.SelectCard(gameState.CurrentPlayer.ID, complexInfo.SelectedActionCardId);
            if (gameState.IsActionsSetSelectionOperationExpected) {
                gameState.SelectActionsSet(gameState.CurrentPlayer.ID, complexInfo.SelectedActionSetId);
            }
            for (int i = 0; i < complexInfo.DoneMoves.Count; i++) {
                // EndOfMoves marks the end of the turn's moves, and any entries after it are not
                // applied.
                if (complexInfo.DoneMoves[i].ActionInfo.ActionType == ActionType.EndOfMoves) {
                    break;
                }
                gameState.MakeMove(complexInfo.DoneMoves[i]);
            }
            gameState.EndPlayersTurn(gameState.CurrentPlayer.ID);
            // A change in round number means the round just finished, so money is recorded under
            // that round's index.
            if (previousRoundNumber != gameState.RoundNumber) {
                saveAmountOfMoney(previousRoundNumber);
                previousRoundNumber = gameState.RoundNumber;
            }
        }
        // The final round number must be at most RoundsAmount to fit the arrays allocated in
        // play(permutation).
        saveAmountOfMoney(gameState.RoundNumber);
        addPoints();
    }

    /// <summary>
    /// Adds the test player's money and the mean of the opponents' money to this round's slot.
    /// Example: with 3 players, opponents holding 8 and 4 add 6.
    /// </summary>
    private void saveAmountOfMoney(int turnInd) {
        PlayerInfo[] players = gameState.GetPlayersInOrder();
        double enemyIncome = 0;
        for (int j = 0; j < players.Length; j++) {
            if (names[0].Equals(players[j].Name)) {
                playerMoneyAtTurn[turnInd] += players[j].Money;
            } else {
                enemyIncome += players[j].Money;
            }
        }
        enemyMoneyAtTurn[turnInd] += enemyIncome/(numberOfPlayers-1);

    }

    void Start() {

    }

    void Update() {

    }
}
