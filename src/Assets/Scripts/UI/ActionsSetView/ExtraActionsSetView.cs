/*
 * Adds a cost to the base action set view. After the base Setup, the cost icon is active only for
 * a positive cost. The bold localized extra-payment text is written only when there are actions
 * and a positive cost; otherwise the label keeps its previous text.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/**
 * this class represents the bottom strip of cards
 * corresponding to the city actions
 **/
public class ExtraActionsSetView : ActionsSetView
{

    [SerializeField]
    protected CardCostIcon costIcon;

    [SerializeField]
    protected Text extraPaymentLabel;

    public void Setup(List<ActionInfo> actionsSet, int cost, bool unaffordable)
    {
        Setup(actionsSet, unaffordable);
        if(costIcon != null)
        {            
            costIcon.gameObject.SetActive(cost > 0);
            costIcon.Setup(cost, unaffordable);
        }
        if(actionsViews.Count > 0 && cost > 0 && extraPaymentLabel != null)
        {
            extraPaymentLabel.text = "<b>" + Localization.Get("AdditionalPayment") + "</b>";
        }
    }
}
