using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Expansion card popup that reports its card type instead of an action set id.
/// </summary>
public class BigExpansionCardView : BigCardView
{
    [SerializeField] private Button readMoreButton; //przycisk, który wyświetla stronę podręcznika z rodzajami kart ekspansji

    /// <summary>
    /// Set by subclasses. It is reported on selection and used to pick the hint message.
    /// </summary>
    protected ExpansionCardType expansionCardType; //rodzaj karty
    public delegate void OnBigExpansionCardSelectedHandler(CardView cardView, ExpansionCardType expansionCardType);
	public event OnBigExpansionCardSelectedHandler OnBigExpansionCardSelected;
    
    protected override void Start()
	{
		base.Start();

        if (readMoreButton != null)
        {
            readMoreButton.onClick.AddListener(() => OnReadMoreClicked()); //zostaje wywołana po naciśnięciu. Powoduje otwarcie odpowiedniej strony z selektora kart ekspansji.
        }
	}

	/// <summary>
	/// Base is not called, so OnActionsSetSelected is never raised for this card.
	/// </summary>
	protected override void OnActionsSetClicked(ActionsSetView sender)
	{
		if (OnBigExpansionCardSelected != null) { OnBigExpansionCardSelected(this, expansionCardType); }
	}

    /// <summary>
    /// The card-based setup only logs an error and configures nothing. Use the cost and actions
    /// overload.
    /// </summary>
    public override void Setup(Card card, int cost, bool unaffordable)
    {
        Debug.LogError("Tej karty nie można wywołać z tą wersją funkcji.");
    }

    /// <summary>
    /// Setup listy akcji
    /// </summary>
    /// <param name="cost">koszt kupna karty w towarach</param>
    /// <param name="unaffordable">jeżeli gracza nie stać</param>
    /// <param name="actionsSet">zestaw akcji karty</param>
    /// <param name="locked">jeżeli karta jest zablokowana</param>
    public virtual void Setup (int cost, bool unaffordable, List<ActionInfo> actionsSet, bool locked)
    {
        //jeżeli cena wynosi zero
        if (cost == 0)
        {   //wyłącz ikonę wyboru
            costIcon.Setup(cost, false);
        }

        //ustaw kartę i jej możliwość wyboru
        base.Setup(null, cost, unaffordable);

        //ustaw set akcji
        actionsSet1.Setup(actionsSet, (unaffordable || locked));
    }

    /// <summary>
    /// Wyświetla okno podpowiedzi z opisem rodzaju karty ekspansji.
    /// </summary>
    private void OnReadMoreClicked() {
        // Without a HintPanel instance the click does nothing.
        if (HintPanel.Instance != null) {
            HintPanel.Instance.PresentHintWindow(HintPanel.GetHintMessageTypeForLongDescriptionOfExpansionCard(expansionCardType));
        }
    }
}
