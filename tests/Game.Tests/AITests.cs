using System.IO;
using UnityEngine;
using Xunit;

public class AITests
{
    // AI players bid, choose the first player and play every turn through AIHelper (worker thread), each turn replayed
    // as GameplayController replays it.
    [Theory]
    [InlineData(1, 3, false, false)]
    [InlineData(4, 2, true, true)]
    [InlineData(7, 4, true, true)]
    public void AIOnlyGamePlayedToTheEnd(int map, int players, bool goodTokens, bool mountains)
    {
        // Player types cycle through the values 1, 2, 3 and never use 0; with 4 players the fourth
        // gets 1 again.
        PlayerType[] types = new PlayerType[players];
        for (int i = 0; i < players; i++)
        {
            types[i] = (PlayerType)(1 + i % 3);
        }
        GameState game = Games.New(players, seed: map, map: map, goodTokens: goodTokens, mountains: mountains, playerTypes: types);
        AIHelper helper = new GameObject("AI Helper").AddComponent<AIHelper>();
        ComplexPlayerTurnInfo calculated = null;
        // The handler keeps only the latest answer, so the loop clears it before every request.
        helper.OnAIPlayerTurnCalculationReady += (sender, playerId, turn) => calculated = turn;

        foreach (PlayerInfo player in game.GetPlayersThatNotBid())
        {
            Assert.True(game.Bid(player.ID, helper.GetBidValue(player.ID)));
        }
        int winner = game.EndBid(-1);
        Assert.True(game.SelectPlayerToStartGameAfterBid(winner, helper.GetPreferredStartPlayer(winner)));

        int turns = 0;
        while (!game.IsCurrentGameEnded)
        {
            calculated = null;
            Assert.True(helper.RequestComplexPlayerTurnInfoForPlayer(game.CurrentPlayer.ID));
            // Frames run until the answer arrives; 3000 frames with 5 ms sleeps give about 15 s
            // before the test fails.
            for (int frame = 0; calculated == null; frame++)
            {
                Assert.True(frame < 3000, "the AI did not answer");
                PlayerLoop.Frame();
                if (calculated == null) System.Threading.Thread.Sleep(5);
            }
            Games.Replay(game, calculated);
            turns++;
        }
        // One turn per player per round, e.g. 10 rounds × 3 players = 30 turns.
        Assert.Equal(game.RoundsAmount * players, turns);
        PlayerGameResult[] results;
        game.GetPlayersInWinOrder(0, out results);
        Assert.Equal(players, results.Length);
        Assert.DoesNotContain(null, results);
    }

    [Fact]
    public void TestGameStateRunsItsBalancingGames()
    {
        PlayerLoop.Reset();
        // A fresh folder, so Assert.Single sees only the CSV written by this run.
        string folder = Games.UseNewDataFolder();
        new GameObject("Test").AddComponent<TestGameState>();
        // A single frame is enough for TestGameState to play its games and write the CSV.
        PlayerLoop.Frame();

        string csv = Assert.Single(Directory.GetFiles(folder, "tests_*.csv"));
        string[] lines = File.ReadAllLines(csv);
        Assert.Equal(4, lines.Length);
        Assert.StartsWith("numberOfPlayers - 2;addGoods - true", lines[1]);
        Assert.StartsWith("1;", lines[2]);
        Assert.StartsWith("3;", lines[3]);
        Assert.NotNull(GameState.GameStateInstance);
        Assert.True(GameState.GameStateInstance.IsCurrentGameEnded);
    }
}
