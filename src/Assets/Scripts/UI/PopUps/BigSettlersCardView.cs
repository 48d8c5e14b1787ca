/*
 * Big expansion card view whose card type is fixed to Settlers in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class BigSettlersCardView : BigExpansionCardView
{
    protected virtual void Awake()
    {
        expansionCardType = ExpansionCardType.Settlers;
    }

}
