using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class ModelTests
{
    [Fact]
    public void EnumsKeepTheNumbersTheCodeReliesOn()
    {
        Assert.Equal(0, (int)PlayerColor.NoColor);
        Assert.Equal(PlayerColor.NoColor, PlayerColor.None);
        Assert.Equal(PlayerColor.NoColor, PlayerColor.NotAssigned);
        foreach (PlayerColor color in new[] { PlayerColor.Blue, PlayerColor.Red, PlayerColor.Green, PlayerColor.Yellow, PlayerColor.Orange })
        {
            Assert.InRange(PlayerInfo.GetIndexFromPlayerColor(color), 0, 4);
        }
        Assert.Equal(PlayerColor.Orange, PlayerInfo.GetPlayerColorFromIndex(4));

        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, new[] { (int)PlayerType.Human, (int)PlayerType.AIEasy, (int)PlayerType.AIMedium, (int)PlayerType.AIHard, (int)PlayerType.Count });
        Assert.True(PlayerType.AITest > PlayerType.Count);

        Assert.Equal(0, (int)GoodType.NoGood);
        Assert.Equal(1, (int)GoodType.Universal);
        Assert.Equal(6, (int)GoodType.Ruby);
        for (int i = 0; i < GoodInfo.NumberOfBasicGoodsTypes; i++)
        {
            Assert.True(GoodInfo.IsGoodTypeBasic(GoodInfo.GetGoodTypeFromIndex(i)));
        }

        // HintPanel casts action types up to MoveAndDestroyAndBuild to hints: the shared names carry the same numbers.
        foreach (ActionType actionType in Enum.GetValues(typeof(ActionType)))
        {
            if (actionType <= ActionType.MoveAndDestroyAndBuild && Enum.IsDefined(typeof(HintMessageType), actionType.ToString()))
            {
                Assert.Equal(actionType.ToString(), HintPanel.GetHintMessageTypeForActionType(actionType).ToString());
            }
            if (actionType != ActionType.SkipAction && actionType != ActionType.EndOfMoves)
            {
                Assert.InRange((int)actionType, 0, 9);
            }
        }
        Assert.Equal(HintMessageType.NoMessage, HintPanel.GetHintMessageTypeForActionType(ActionType.NoAction));
        Assert.Equal(HintMessageType.DestroyArmies, HintPanel.GetHintMessageTypeForActionType(ActionType.DestroyArmies));
        Assert.Equal(HintMessageType.NoMessage, HintPanel.GetHintMessageTypeForActionType(ActionType.DecideIfClaimBuilders));
        Assert.Equal(ActionType.MoveArmies, ActionType.MoveArmy);
        Assert.Equal(GamePhase.NoPhase, GamePhase.GameNotCreated);
    }

    [Fact]
    public void SmallTypesSerializeAndTheAIIsFoundWithThreeArguments()
    {
        AIActionInfo part = new AIActionInfo(ActionType.MoveArmies, 4) { IsLast = false };
        ActionInfo asAction = part;
        Assert.Equal(ActionType.MoveArmies, asAction.OriginActionType);
        GameStateLog log = new GameStateLog(GameStateLogType.PlayerBid, 2, 3);

        BinaryFormatter formatter = new BinaryFormatter();
        using (MemoryStream stream = new MemoryStream())
        {
            formatter.Serialize(stream, new object[] { part, log });
            stream.Position = 0;
            object[] copies = (object[])formatter.Deserialize(stream);
            AIActionInfo partCopy = Assert.IsType<AIActionInfo>(copies[0]);
            Assert.Equal(4, partCopy.Amount);
            Assert.False(partCopy.IsLast);
            GameStateLog logCopy = Assert.IsType<GameStateLog>(copies[1]);
            Assert.Equal(GameStateLogType.PlayerBid, logCopy.LogType);
            Assert.Equal(2, logCopy.PlayerID);
            Assert.Equal(3, logCopy.BidValue);
        }

        PlayerLoop.Reset();
        Board board = Board.CreateBoard(new[] { 2 });
        Assert.IsType<AIAlgorithmerRegular>(AIAlgorithmer.GetAIOfType(PlayerType.AIHard, 0, board));
        Assert.Null(AIAlgorithmer.GetAIOfType(PlayerType.Human, 0, board));
    }
}
