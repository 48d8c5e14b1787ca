/*
 * Runs a single player's bid entry. PresentBidWindow resets the bid to zero, labels the window
 * with the player's name and color, and shows it. The increase and decrease handlers step the bid
 * by one, clamped to the range from 0 to the player's Money. Confirming hides the window and
 * raises OnBidClicked with the player's ID and chosen bid. Visibility is toggled through a
 * CanvasGroup, not by deactivating the object, and PresentBidWindow must run before any handler
 * because they all read currentPlayer.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Klasa BidWindow
/// </summary>
public class BidWindow : MonoBehaviour
{
	#region Serializable fields
	
	[SerializeField]
	private CanvasGroup BidWindowCanvasGroup;

	[SerializeField]
	private Text PlayerNameLabel;

	[SerializeField]
	private Text CurrentBidLevelLabel;

	[SerializeField]
	private Button DecreaseBidLevelButton;	

	[SerializeField]
	private Button IncreaseBidLevelButton;
	#endregion

    /// <summary>
    /// <para>Event odpowiedzialny za potwierdzenie wyboru przez gracza.</para>
    /// </summary>
    public delegate void OnBidClickedHandler(object sender, int playerId, int bidLevel);

    /// <summary>
    /// <para>Event odpowiedzialny za potwierdzenie wyboru przez gracza.</para>
    /// </summary>
    public event OnBidClickedHandler OnBidClicked;

    #region Private fields
    private int currentBidLevel;
	private PlayerInfo currentPlayer;
	#endregion

	#region INTERFACE
	public void PresentBidWindow(PlayerInfo playerInfo)
	{
		// Each presentation starts from zero, even when the same player is shown again.
		currentBidLevel = 0;

		currentPlayer = playerInfo;
		PlayerNameLabel.text = currentPlayer.Name;
		PlayerNameLabel.color = GlobalConsts.GetColorFromPlayerColor(currentPlayer.PlayerColor);
		refreshBidLabelAndButtons();
		ShowWindow();
	}

	public void OnIncreaseBidLevelClicked()
	{
		currentBidLevel += 1;
		// Example: with Money 3 and a bid of 3, another click gives 4, which is clamped back to 3.
		if (currentBidLevel > currentPlayer.Money)
		{
			currentBidLevel = currentPlayer.Money;
		}
		refreshBidLabelAndButtons();
	}
	public void OnDecreaseBidLevelClicked()
	{
		currentBidLevel -= 1;
		if (currentBidLevel < 0)
		{
			currentBidLevel = 0;
		}
		refreshBidLabelAndButtons();
	}
	
	public void OnConfirmBidLevelClicked()
	{
		CloseWindow();
        if (OnBidClicked != null) //sprawdź czy event jest zasubskrybowany.
        {
            OnBidClicked.Invoke(this, currentPlayer.ID, currentBidLevel);
        }
	}

	public void ShowWindow()
	{
		BidWindowCanvasGroup.alpha = 1f;
		BidWindowCanvasGroup.blocksRaycasts = true;
	}

	public void CloseWindow()
	{
		// Turning off blocksRaycasts lets clicks pass through the invisible window, so its buttons
		// no longer respond.
		BidWindowCanvasGroup.alpha = 0f;
		BidWindowCanvasGroup.blocksRaycasts = false;
	}
	

	#endregion

	#region PRIVATE

	private void refreshBidLabelAndButtons()
	{
		CurrentBidLevelLabel.text = currentBidLevel.ToString();
		DecreaseBidLevelButton.interactable = currentBidLevel > 0;
		// Disabling the buttons at each end of the range matches the clamping in the click
		// handlers.
		IncreaseBidLevelButton.interactable = currentBidLevel < currentPlayer.Money;
	}


	#endregion
}
