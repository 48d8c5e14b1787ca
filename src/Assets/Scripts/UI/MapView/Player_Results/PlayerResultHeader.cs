using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's header: his icon in his colour and his name.
/// </summary>
public class PlayerResultHeader : MonoBehaviour
{
	[SerializeField]
	private Image playerIconImage;
	[SerializeField]
	private Text playerNameLabel;

	public void Setup(PlayerInfo playerInfo)
	{
		playerIconImage.sprite = GlobalConsts.GetPlayerIconSpriteFromPlayerColor(playerInfo.PlayerColor);
		playerNameLabel.text = playerInfo.Name;
		playerNameLabel.color = GlobalConsts.GetColorFromPlayerColor(playerInfo.PlayerColor);
	}
}
