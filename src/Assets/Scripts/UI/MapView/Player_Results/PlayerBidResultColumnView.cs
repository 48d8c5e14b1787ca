/*
 * Fills one result column with a player's name in their color, at 40% opacity once they have
 * surrendered, and shows their place, money bid and cost value as plain numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerBidResultColumnView : MonoBehaviour {

	#region Serialized properties

		[SerializeField]
		private Text PlayerNameLabel;
		[SerializeField]
		private Text PlaceLabel;
		[SerializeField]
		private Text MoneyBidLabel;
		[SerializeField]
		private Text CostValueLabel;

	#endregion

	#region Public methods

		public void Setup(PlayerInfo playerInfo, int place, int moneyBid, int costValue)
		{
			PlayerNameLabel.text = playerInfo.Name;

			Color labelColor = GlobalConsts.GetColorFromPlayerColor(playerInfo.PlayerColor);
			labelColor.a = (playerInfo.Surrendered) ? 0.4f : 1f;
			PlayerNameLabel.color = labelColor;

			PlaceLabel.text = place.ToString();

			MoneyBidLabel.text = moneyBid.ToString();

			CostValueLabel.text = costValue.ToString();
		}

	#endregion
}
