/*
 * Runs a headless parameter sweep through AIPlayground when the component starts. It plays
 * two-player games on map 1 with goods enabled, tries evenly spaced values of one parameter, and
 * gives each value its own slice of random seeds. Each value's result is appended to a timestamped
 * CSV file under persistentDataPath. GameSimulation separately drives a GameState to its end with
 * fixed choices, and AIGameSimulation wires an AIHelper to supply the bids and request a turn
 * calculation.
 */
using UnityEngine;

/// <summary>
/// Test script for checking logic of the game without UI.
/// </summary>
public class TestGameState : MonoBehaviour
{
    private void Start() 
    {
        AIPlayground playground = new AIPlayground();

        playground.initGlobalParameters();

        playground.numberOfPlayers = 2;

        playground.addGoods = true;
        playground.mountainsBuildersSettlersGame = false;
        playground.mapNumbers = new int[] { 1 };


        int numberOfDrawCardManagersForTest = 3;
        int balancingValuesElementsPerDrawCardManagerNumber = 2;

        double[] parameter = new double[1];
        double[] result = new double[balancingValuesElementsPerDrawCardManagerNumber];

        double[] angerParam = new double[balancingValuesElementsPerDrawCardManagerNumber];

        double minParamValue = 1.0;
        double maxParamValue = 3.0;

        // The values are spread evenly from min to max inclusive. With 2 elements, delta is
        // (3-1)/1 = 2, giving 1.0 and 3.0. A single element uses a delta of 0 to avoid dividing by
        // zero.
        double delta = balancingValuesElementsPerDrawCardManagerNumber > 1 ? (maxParamValue - minParamValue)/(balancingValuesElementsPerDrawCardManagerNumber - 1) : 0.00;

        for (int i = 0; i < balancingValuesElementsPerDrawCardManagerNumber; i++)
        {
            angerParam[i] = minParamValue + i*delta;
        }

        // The timestamp goes down to the second, and the header line is written only if the file
        // does not exist yet.
        string fileName = Application.persistentDataPath + "/tests_" + System.DateTime.Now.ToString("yyyy-MM-dd_HH_mm_ss") + ".csv";

        if (!System.IO.File.Exists(fileName))
        {
            System.IO.File.WriteAllText(fileName, "x;y;;fileName = " + fileName + System.Environment.NewLine);
        }


        // All seeds are drawn up front: 3 managers times 2 values gives 6. Random.Range with
        // integers excludes its upper bound.
        int[] randomSeeds = new int[numberOfDrawCardManagersForTest * balancingValuesElementsPerDrawCardManagerNumber];

        for (int j = 0; j < randomSeeds.Length; j++)
        {
            randomSeeds[j] = Random.Range(0, int.MaxValue);    
        }

        // Only the first map number is logged.
        string parameters = "numberOfPlayers - " + playground.numberOfPlayers + ";addGoods - " + (playground.addGoods ? "true":"false") + ";mountains - " + (playground.mountainsBuildersSettlersGame ? "true":"false") + ";mapNumbers - " + playground.mapNumbers[0] + System.Environment.NewLine;

        System.IO.File.AppendAllText(fileName, parameters);

        for (int i = 0; i < balancingValuesElementsPerDrawCardManagerNumber; i++)
        {
            parameter[0] = angerParam[i];
            
            int[] seedTable = new int[numberOfDrawCardManagersForTest];
            // Each parameter value gets its own block of seeds. For i = 1, elements 3 to 5 are
            // copied.
            System.Array.Copy(randomSeeds, i * numberOfDrawCardManagersForTest, seedTable, 0, numberOfDrawCardManagersForTest);

            // The one-element parameter array is reused and overwritten before each run.
            result[i] = playground.initGame(parameter, seedTable);
            
            string stringResultToLog = angerParam[i].ToString() + ";" + result[i].ToString() + ";" + System.Environment.NewLine;

            System.IO.File.AppendAllText(fileName, stringResultToLog);
        }
    }

    /// <summary>
    /// Creates a child object holding an AIHelper, takes each player's bid from the helper in turn
    /// order, and then asks it to calculate the current player's turn. The answer arrives through
    /// OnAIPlayerTurnCalculationReady.
    /// </summary>
    void AIGameSimulation(GameState gameState)
    {
        GameObject AIHelperContainerObject = new GameObject();
        AIHelperContainerObject.transform.parent = transform;
        AIHelperContainerObject.name = "AIHelper";

        AIHelper helper = AIHelperContainerObject.AddComponent<AIHelper>();

        helper.OnAIPlayerTurnCalculationReady += OnAIPlayerTurnCalculationReady;

        PlayerInfo[] players = gameState.GetPlayersInOrder();

        for (int i = 0; i < players.Length; i++)
        {
            gameState.Bid(players[i].ID, helper.GetBidValue(players[i].ID));
        }

        helper.RequestComplexPlayerTurnInfoForPlayer(gameState.CurrentPlayer.ID);
    }

    void OnAIPlayerTurnCalculationReady(object sender, int playerId, ComplexPlayerTurnInfo playerTurnInfo)
    {
    }

    /// <summary>
    /// Every player bids 0 before bidding ends. Each round then picks card 0. If no action is
    /// expected, it selects action set 1, undoes that and selects set 0, which exercises the undo
    /// path. Armies or a city are placed on the start region when the player has enough; otherwise
    /// the player passes. Any move other than MoveArmy is followed by another pass if an action is
    /// still expected, or else by the end of the turn.
    /// </summary>
    public static void GameSimulation(GameState gameState)
    {
        PlayerInfo[] players = gameState.GetPlayersInOrder();

        for (int i = 0; i < players.Length; i++)
        {
            gameState.Bid(players[i].ID, 0);
        }

        gameState.EndBid(-1);

        players = gameState.GetPlayersInOrder();

        

        while (!gameState.IsCurrentGameEnded)
        {
            Debug.Log("Round number: " + gameState.RoundNumber);

            //Performing random card Move
            gameState.SelectCard(gameState.CurrentPlayer.ID, 0);

            //if no action needed we pick action set randomly
            if (!gameState.IsAnyActionExpected)
            {
                gameState.SelectActionsSet(gameState.CurrentPlayer.ID, 1); 

                gameState.UndoActionSetSelection();

                gameState.SelectActionsSet(gameState.CurrentPlayer.ID, 0); 
            }

            //performing actions as long as card dose not expect action
            ActionInfo expectedActionInfo = gameState.GetExpectedActionInfo();

            MoveInfo randomMoveInfo;

            if (expectedActionInfo.ActionType == ActionType.PlaceNewArmies && gameState.CurrentPlayer.AvailableTroops >= expectedActionInfo.Amount)
            {
                ActionData actionData = new ActionData(gameState.Board.GetStartRegion(), null, gameState.CurrentPlayer.ID, false);

                randomMoveInfo = new MoveInfo(gameState.CurrentPlayer.ID, expectedActionInfo, actionData);
            }
            else if (expectedActionInfo.ActionType == ActionType.BuildCity && gameState.CurrentPlayer.AvailableCities >= expectedActionInfo.Amount)
            {
                ActionData actionData = new ActionData(gameState.Board.GetStartRegion(), null, gameState.CurrentPlayer.ID, false);

                randomMoveInfo =  new MoveInfo(gameState.CurrentPlayer.ID, expectedActionInfo, actionData);
            }
            else
            {
                randomMoveInfo = MoveInfo.GetPassMoveInfo(gameState.CurrentPlayer.ID);
            }

            gameState.MakeMove(randomMoveInfo);

            if (randomMoveInfo.ActionInfo.ActionType != ActionType.MoveArmy)
            {
                if (gameState.IsAnyActionExpected)
                {
                    gameState.MakeMove(MoveInfo.GetPassMoveInfo(gameState.CurrentPlayer.ID)); 
                }
                else
                {
                    gameState.EndPlayersTurn(gameState.CurrentPlayer.ID); 
                }
            }
        }

        players = gameState.GetPlayersInOrder();

        Debug.Log("Symulacja zakończona");
        // GameObject.Find needs an active object with exactly this name in the scene. The panel is
        // shown for GameNumber - 1.
        GameObject.Find("End Game Panel").GetComponent<EndGamePanel>().PresentEndGamePanel(gameState.GameNumber - 1);
    }

    void Update()
    {
    }
}
