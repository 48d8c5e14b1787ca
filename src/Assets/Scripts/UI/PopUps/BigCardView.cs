/*
 * Shows an enlarged card popup that animates in from a given position and lets the player pick one
 * of up to three action sets. It reports the pick through OnActionsSetSelected, then animates out
 * and destroys itself. PresentCardAnimation stores the start position that the dismiss animation
 * returns to, so it should run before DismisCardAnimation. The select animation flies the card's
 * goods images to a target point and destroys them together with the card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BigCardView : CardView
{
	[SerializeField] private Text NotEnoughMoneyLabel;
	[SerializeField] private Button closeButton;
	[SerializeField] private CanvasGroup bigCardCanvasGroup;
	[SerializeField] private ExtraActionsSetView actionsSet3; // zestaw z dodatkową kartą

	/// <summary>
	/// Id reported for the third set. SetupExtraActionSet sets it, with a default of 2 that follows
	/// ids 0 and 1 of the first two sets.
	/// </summary>
	private int extraActionSetId;
	/// <summary>
	/// Where the card appeared from. PresentCardAnimation stores it as a Vector2, dropping z, and
	/// the dismiss animation moves the card back here.
	/// </summary>
	private Vector2 startCardPosition = Vector2.zero;
	/// <summary>
	/// The card grows from 30% of its size when presented and shrinks back to 30% when dismissed.
	/// </summary>
	private Vector3 startScale = Vector3.one * 0.3f;


	public delegate void OnActionsSetSelectedHandler(CardView cardView, int actionsSetId, bool addShipUsed);
	public event OnActionsSetSelectedHandler OnActionsSetSelected;

	public delegate void OnCardCloseClickedHandler(CardView cardView);
	public event OnCardCloseClickedHandler OnCardCloseClicked;

	/// <summary>
	/// Reading returns only the first set's state, or false without that set, while writing applies
	/// the value to every set present.
	/// </summary>
	public bool Selectable { get { bool ret = false; if (actionsSet1 != null) { ret = actionsSet1.Selectable; } return ret; } set { if (actionsSet1 != null) { actionsSet1.Selectable = value; } if (actionsSet2 != null) { actionsSet2.Selectable = value; } if (actionsSet3 != null) { actionsSet3.Selectable = value; } } }
	public bool NotEnoughMoneyLabelVisible { get { return NotEnoughMoneyLabel.gameObject.activeSelf; } set { NotEnoughMoneyLabel.gameObject.SetActive(value); } }
	protected override void Start()
	{
		base.Start();

		// All three sets share one handler, which tells them apart by reference.
		if (actionsSet1 != null) { actionsSet1.OnActionsSetViewClicked += OnActionsSetClicked; }
		if (actionsSet2 != null) { actionsSet2.OnActionsSetViewClicked += OnActionsSetClicked; }
		if (actionsSet3 != null) { actionsSet3.OnActionsSetViewClicked += OnActionsSetClicked; }
	}

	public void OnCloseClicked()
	{
		if (OnCardCloseClicked != null) { OnCardCloseClicked(this); }
	}

	public override void Setup(Card card, int cost, bool unaffordable)
	{
		base.Setup(card, cost, unaffordable);
		NotEnoughMoneyLabelVisible = unaffordable;
	}

	public void SetupExtraActionSet(List<ActionInfo> extraActions, int cost, bool unaffordable, int extraActionSetId = 2)
	{
		if (actionsSet3 != null)
		{
			this.extraActionSetId = extraActionSetId;

			// A null or empty list hides the third set instead of showing it empty.
			if (object.ReferenceEquals(extraActions, null) || extraActions.Count == 0) // jeżeli nie ma dodatkowego zestawu akcji
			{
				actionsSet3.gameObject.SetActive(false);
			}
			else // gdy dodajemy zestaw akcji
			{
				actionsSet3.gameObject.SetActive(true);
				actionsSet3.Setup(extraActions, cost, unaffordable);
			}
		}
	}

	public void PresentCardAnimation(Vector3 presentFromPosition, Vector2 targetPosition)
	{
		RectTransform rectTransform = this.transform as RectTransform;
		startCardPosition = presentFromPosition;
		this.transform.localPosition = startCardPosition;
		StartCoroutine(iTweenUI.MoveRectTransformToAnchoredPosition(rectTransform, targetPosition, 0.3f, this, iTween.EaseType.easeOutCubic));
		StartCoroutine(iTweenUI.FadeInCanvasGroup(bigCardCanvasGroup, 0.2f, this, iTween.EaseType.easeOutExpo));
		iTween.ScaleFrom(this.gameObject, startScale, 0.8f);
	}


	public void DismisCardAnimation()
	{
		StartCoroutine(proceedDismisCardAnimation());
	}

	public void SelectCardAnimation(Vector3 goodsTargetPositon)
	{
		StartCoroutine(proceedSelectCardAnimationCard(goodsTargetPositon));
	}

	protected IEnumerator proceedSelectCardAnimationCard(Vector3 goodsTargetPositon)
	{
		RectTransform rectTransform = this.transform as RectTransform;
		Vector3 dismisPositon = this.transform.localPosition;
		// The target is half the card's height above its current spot, so the card slides up while
		// shrinking to 70%.
		dismisPositon.y += rectTransform.rect.height / 2;
		Vector3 endsScale = Vector3.one * 0.7f;

		// ukryj kartę
		StartCoroutine(iTweenUI.MoveRectTransformToAnchoredPosition(rectTransform, dismisPositon, 0.4f, this, iTween.EaseType.easeOutCubic));
		iTween.ScaleTo(this.gameObject, endsScale, 0.4f);


		List<Image> goodsToMove = null;

		if (goodsGrid != null) // jeżeli występują towary, to je przesuń
		{
			goodsToMove = goodsGrid.GetGoodsImagesList();

			for (int i = 0; i < goodsToMove.Count; i++)
			{
				RectTransform goodsRectTransform = goodsToMove[i].GetComponent<RectTransform>();
				// Goods move to the card's parent so they can travel outside the card and do not
				// fade with its canvas group. As a result they no longer get destroyed with the
				// card, which is why the loop below destroys them.
				goodsRectTransform.parent = this.transform.parent;
				StartCoroutine(iTweenUI.MoveRectTransformToLocalPosition(goodsRectTransform, goodsTargetPositon, 0.9f, iTween.EaseType.easeInOutCubic));

				StartCoroutine(iTweenUI.FadeOutImage(goodsToMove[i], 0.9f, iTween.EaseType.easeInCubic));
				iTween.ScaleTo(goodsToMove[i].gameObject, endsScale, 0.9f);
			}
		}

		// kończ
		yield return StartCoroutine(iTweenUI.FadeOutCanvasGroup(bigCardCanvasGroup, 0.4f, this, iTween.EaseType.linear)); // poczekaj aż się wszystko ukryje

		// The 0.4 s fade plus this wait of just under 0.5 s add up to about the 0.9 s that the
		// goods tweens take.
		yield return new WaitForSeconds(0.49999997f);

		yield return new WaitForEndOfFrame();

		if (goodsToMove != null) //niszczenie towarów spoza hierarchii byłego obiektu
		{
			for (int i = 0; i < goodsToMove.Count; i++)
			{
				Destroy(goodsToMove[i].gameObject);
			}
		}
		Destroy(this.gameObject);
	}

	protected IEnumerator proceedDismisCardAnimation()
	{
		RectTransform rectTransform = this.transform as RectTransform;
		// The card returns to startCardPosition, which is still zero if PresentCardAnimation was
		// never called.
		StartCoroutine(iTweenUI.MoveRectTransformToAnchoredPosition(rectTransform, startCardPosition, 0.3f, this, iTween.EaseType.easeInQuad));
		StartCoroutine(iTweenUI.FadeOutCanvasGroup(bigCardCanvasGroup, 0.22000001f, this, iTween.EaseType.easeInQuad));
		iTween.ScaleTo(this.gameObject, startScale, 0.4f);

		// Waits as long as the longest tween, the 0.4 s scale, before destroying.
		yield return new WaitForSeconds(0.4f);

		yield return new WaitForEndOfFrame();

		Destroy(this.gameObject);
	}

	protected virtual void OnActionsSetClicked(ActionsSetView sender)
	{
		// Stays -1 if the sender is none of the three sets, and the event is still raised with -1.
		int actionsSetId = -1;
		bool addShipUsed = false;

		if (object.ReferenceEquals(actionsSet1, sender))
		{
			actionsSetId = 0;
		}
		else if (object.ReferenceEquals(actionsSet2, sender))
		{
			actionsSetId = 1;
		}
		else if (object.ReferenceEquals(actionsSet3, sender))
		{
			actionsSetId = extraActionSetId;
			// Only the extra set marks the ship as used.
			addShipUsed = true;
		}

		if (OnActionsSetSelected != null) { OnActionsSetSelected(this, actionsSetId, addShipUsed); }
	}

	public void HighlightSelectedAction(int selectedActionSetId, bool shipUsed, float duration)
    {
		if(shipUsed)
        {
			HighlightSelectedAction  highlight  = actionsSet3.GetComponent<HighlightSelectedAction>();
			highlight.Highlight(duration);
			return;
        }

		// shipUsed takes precedence and always picks the third set. Otherwise any id other than 0
		// highlights the second set, so for example id 2 without the ship lights set 2.
		if (selectedActionSetId == 0)
		{
			HighlightSelectedAction highlight = actionsSet1.GetComponent<HighlightSelectedAction>();
			highlight.Highlight(duration);
        }
        else
        {
			HighlightSelectedAction highlight = actionsSet2.GetComponent<HighlightSelectedAction>();
			highlight.Highlight(duration);
		}
	}
}
