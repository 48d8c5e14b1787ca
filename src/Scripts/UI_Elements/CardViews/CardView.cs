/*
 * Configures a card's on-screen parts from a card model, a cost and an affordability flag: the
 * optional cost icon, a red glow faded in or out, the goods grid and one or two action sets. Setup
 * is virtual so derived card views can extend it. When the card is null, only the cost icon and
 * glow are updated.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardView : MonoBehaviour
{
    [SerializeField]
    protected ActionsSetView actionsSet1;
    [SerializeField]
    protected ActionsSetView actionsSet2;
    [SerializeField]
    protected Image backgroundImage;
    [SerializeField]
    protected Image redGlowImage;
    [SerializeField]
    protected GoodsGrid goodsGrid;
    [SerializeField]
    protected CardCostIcon costIcon;

    public bool Selectable { get; set; }

    protected virtual void Start()
    {
    }

    public virtual void Setup(Card card, int cost, bool unaffordable)
    {
        if(costIcon != null)
        {
            costIcon.Setup(cost, unaffordable);
        }

        // The glow is switched on in both branches, and a fade coroutine then runs on it; these
        // coroutines belong to this MonoBehaviour, so Unity stops them if this object is disabled
        // or destroyed mid-fade.
        redGlowImage.gameObject.SetActive(true);
        if (unaffordable)
        {
            StartCoroutine(iTweenUI.FadeImageToAlpha(redGlowImage, AnimationsConsts.UnaffordableCardRedGlowImageAlphaValue, AnimationsConsts.QuickFadeAnimationDuration, iTween.EaseType.linear));
        }
        else
        {
            StartCoroutine(iTweenUI.FadeOutImage(redGlowImage, AnimationsConsts.QuickFadeAnimationDuration, iTween.EaseType.linear));
        }

        if (card != null)
        {
            goodsGrid.Setup(card.GoodInfo);
            actionsSet1.Setup(card.ActionsInfo, unaffordable);
            // The second action set is shown and set up only for cards with an alternative; when
            // it is hidden it keeps whatever data it was last given.
            actionsSet2.gameObject.SetActive(card.HasAlternative);

            if (card.HasAlternative)
            {
                actionsSet2.Setup(card.AlternativeActionsInfo, unaffordable);
            }
        }
    }
}
