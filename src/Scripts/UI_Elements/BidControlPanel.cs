using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Klasa BidControlPanel - panel kontrolny służący do określenia bida gracza w licytacji.
/// </summary>
public class BidControlPanel : PlayerOrderControlsPanel 
{
	#region serializable fields

	/// <summary>
	/// <para>Label pokazujący pozostałą kasę danego gracza.</para>
	/// </summary>
	[SerializeField]
	private Text playerMoneyLabel;

    /// <summary>
    /// <para>Czerwona poświata tła Label pokazujący pozostałą kasę danego gracza.</para>
    /// </summary>
    [SerializeField]
    private Image moneyRedGlow;

    /// <summary>
    /// <para>Label wyświetlający aktualny bid danego gracza.</para>
    /// </summary>
    [SerializeField]
	private Text currentBidLevelLabel;

    private int currentBidLevel;
    #endregion

    /// <summary>
    /// <para>Aktualny poziom bida dla danego gracza.</para>
    /// </summary>
    public int CurrentBidLevel
    {
        get { return currentBidLevel; }
    }

    #region overrides


    /// <summary>
    /// <para>Ustawia panel dla danego gracza.</para>
    /// </summary>
    public override void SetupWithPlayer(PlayerInfo playerInfo, bool interactable)
    {
        //wyzeruj bid jeżeli zmiania się gracz.
        if (playerInfo == null || playerInfo != currentPlayer)
        {
            // The bid is kept only when the same player is set up again. A new or null player
            // starts from zero.
            currentBidLevel = 0;
        }

        // The reset happens first, so the base setup sees the cleared bid.
        base.SetupWithPlayer(playerInfo, interactable);
    }

    public void ResetBidLevel()
    {
        currentBidLevel = 0;
        // Only the bid label is updated here. The money label, the glow and the buttons keep their
        // old state.
        currentBidLevelLabel.text = currentBidLevel.ToString();
    }

    /// <summary>
    /// <para>Załatwia kliknięcie przycisku zwiększającego poziom bida.</para>
    /// </summary>
    protected override void OnIncreaseButtonClicked()
	{
        currentBidLevel++;
		if (currentBidLevel > currentPlayer.Money)
		{
			currentBidLevel = currentPlayer.Money;
		}
		// The bid is changed and clamped before the base handler runs.
		base.OnIncreaseButtonClicked();
    } 

    /// <summary>
    /// <para>Załatwia kliknięcie przycisku zmniejszającego poziom bida.</para>
    /// </summary>
    protected override void OnDecreaseButtonClicked()
	{
        // Clamped at zero, so repeated clicks can never give a negative bid.
        currentBidLevel--;
		if (currentBidLevel < 0)
		{
			currentBidLevel = 0;
		}
		base.OnDecreaseButtonClicked();
    }

    /// <summary>
    /// Odświeża wszystkie kontrolki obecnego widoku.
    /// </summary>
    protected override void refreshLabelsAndButtons()
    {
		bool isPlayerInfoDefined = currentPlayer != null;

        currentBidLevelLabel.text = currentBidLevel.ToString(); //bisLabel

        // Without a player, the money label shows 0 and the glow stays off.
        int moneyAfterBid = 0;
        if (isPlayerInfoDefined)
        {
            moneyAfterBid = currentPlayer.Money - currentBidLevel;
        }

        playerMoneyLabel.text = moneyAfterBid.ToString();  //moneyLabel

        // The glow shows when the bid uses up all the money, e.g. money 5, bid 5 gives 0.
        if (isPlayerInfoDefined && moneyAfterBid <= 0)
        {
            moneyRedGlow.enabled = true;
        }
        else
        {
            moneyRedGlow.enabled = false;
        }

        playerLabel.text = isPlayerInfoDefined ? currentPlayer.Name : Localization.Get("BidWaiting");
        decreaseButton.interactable = isPlayerInfoDefined && interactable && currentBidLevel > 0;
        // Because of the && short-circuit, currentPlayer.Money is read only when a player is set.
        increaseButton.interactable = isPlayerInfoDefined && interactable && currentBidLevel < currentPlayer.Money;
        confirmButton.interactable = isPlayerInfoDefined && interactable;
	}

    public void DisableBidSounds(bool disable)
    {
        // Both buttons must carry a PlaySoundOnClick component; otherwise GetComponent gives null
        // here.
        decreaseButton.GetComponent<PlaySoundOnClick>().SilentButton = disable;
        increaseButton.GetComponent<PlaySoundOnClick>().SilentButton = disable;
    }
    #endregion
}
