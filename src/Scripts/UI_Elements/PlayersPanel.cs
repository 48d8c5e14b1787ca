using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of all players with their coins and victory points (split into regions, continents and goods) and their
/// goods; the current player is marked, the surrendered ones are dimmed. Goods taken with a card fly to the current
/// player's line.
/// </summary>
public class PlayersPanel : MonoBehaviour
{
    [SerializeField]
    private Text playerLinePrefab;

    private List<Text> playerLines = new List<Text>();

    private const string currentPlayerMarker = "> ";

    public void Refresh()
    {
        GameState gameState = GameState.GameStateInstance;

        if (gameState != null)
        {
            PlayerInfo[] players = gameState.Players;

            for (int i = 0; i < players.Length; i++)
            {
                if (playerLines.Count == i)
                {
                    playerLines.Add(Instantiate(playerLinePrefab, transform, false));
                }

                Color lineColor = GlobalConsts.GetColorFromPlayerColor(players[i].PlayerColor);
                lineColor.a = players[i].Surrendered ? 0.4f : 1f;

                playerLines[i].text = getPlayerLineText(players[i], gameState);
                playerLines[i].color = lineColor;
                playerLines[i].GetComponentInChildren<PlayerVictoryPointsView>().Refresh(players[i]);
                playerLines[i].GetComponentInChildren<PlayerVictoryPointsAndGoodsView>().Refresh(players[i]);
            }

            for (int i = playerLines.Count - 1; i >= players.Length; i--)
            {
                Destroy(playerLines[i].gameObject);
                playerLines.RemoveAt(i);
            }
        }
    }

    public Vector3 GetWorldPositionToTargetGoodsAnimationOfCurrentPlayer()
    {
        Vector3 position = transform.position;
        GameState gameState = GameState.GameStateInstance;

        if (gameState != null && gameState.CurrentPlayer != null)
        {
            int currentPlayerId = gameState.CurrentPlayer.ID;
            if (currentPlayerId >= 0 && currentPlayerId < playerLines.Count)
            {
                position = playerLines[currentPlayerId].transform.position;
            }
        }

        return position;
    }

    private static string getPlayerLineText(PlayerInfo player, GameState gameState)
    {
        return string.Format("{0}{1}: {2} {3}, {4} VP",
                             player == gameState.CurrentPlayer ? currentPlayerMarker : string.Empty,
                             player.Name,
                             player.Money,
                             Localization.Get("Coins"),
                             gameState.GetPlayersVictoryPoints(player.ID));
    }
}
