/*
 * Shows a player's victory points from regions, continents and goods. The PlayerInfo overload
 * gathers them from the shared game state and the player, with universal goods counted, then
 * passes them to the integer overload, which writes them into the texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerVictoryPointsView : MonoBehaviour
{
 [SerializeField]
 Text regionsVictoryPointsText;
 [SerializeField]
 Text continentsVictoryPointsText;
 [SerializeField]
 Text goodsVictoryPointsText;

 public void Refresh(PlayerInfo playerInfo)
 {
  // A null player leaves the texts unchanged.
  if (playerInfo != null)
  {
   GameState gameState = GameState.GameStateInstance;
   int regionsVP = gameState.GetPlayersVictoryPoinstForRegions(playerInfo.ID);
   int continentsVP = gameState.GetPlayersVictoryPointsForContinents(playerInfo.ID);
   int goodsVP = playerInfo.GetVictoryPointFromOwnedGoods(calculateUniversalGoods: true);
   Refresh(regionsVP, continentsVP, goodsVP);
  }
 }

 public void Refresh(int regionsVPs, int continentsVPs, int goodsVPs)
 {
  regionsVictoryPointsText.text = regionsVPs.ToString();
  continentsVictoryPointsText.text = continentsVPs.ToString();
  goodsVictoryPointsText.text = goodsVPs.ToString();
 }
}
