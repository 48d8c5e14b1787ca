using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's line of results: place, name and victory points (of one game or of the set).
/// </summary>
public class PlayerResultDataView : MonoBehaviour
{
	[SerializeField]
	protected Text placeLabel;
	[SerializeField]
	protected Text playerNameLabel;
	[SerializeField]
	protected Text victoryPointsLabel;

	private const string noResultText = "-";

	/// <summary>
	/// Shows the player's result; without a result (a game not finished yet) only the name.
	/// </summary>
	public virtual void SetupLabels(PlayerInfo playerInfo, PlayerGameResult playerGameResult)
	{
		playerNameLabel.text = playerInfo.Name;
		playerNameLabel.color = GlobalConsts.GetColorFromPlayerColor(playerInfo.PlayerColor);

		if (playerGameResult != null)
		{
			placeLabel.text = playerGameResult.Place.ToString();
			victoryPointsLabel.text = playerGameResult.TotalVPs.ToString();
		}
		else
		{
			placeLabel.text = noResultText;
			victoryPointsLabel.text = noResultText;
		}
	}
}
