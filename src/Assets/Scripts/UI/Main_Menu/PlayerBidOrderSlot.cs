/*
 * Slot that shows a bid-order place as a numeral from GlobalConsts, positioned and shown or hidden
 * by its owner. Visibility is either an immediate alpha change or a 0.4 s canvas group fade in or
 * out.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerBidOrderSlot : MonoBehaviour
{
	[SerializeField]
	private Text placeLabel;
	[SerializeField]
	private RectTransform rectTransform;
	[SerializeField]
	private CanvasGroup bidOrderSlotCanvasGroup;

	public RectTransform RectTransform { get { return this.rectTransform; } }

	public void SetToLocalPosition(Vector3 position)
	{
		rectTransform.localPosition = position;
	}

	public void SetupPlace(int place)
	{
		placeLabel.text = GlobalConsts.ConvertToRomanNumeral(place);
	}

	public void SetupVisible(bool visible, bool animated = false)
	{
		if (animated)
		{
			if (visible)
			{
				StartCoroutine(iTweenUI.FadeInCanvasGroup(bidOrderSlotCanvasGroup, 0.4f, this, iTween.EaseType.linear));
			}
			else
			{
				StartCoroutine(iTweenUI.FadeOutCanvasGroup(bidOrderSlotCanvasGroup, 0.4f, this, iTween.EaseType.linear));
			}
		}
		else
		{
			bidOrderSlotCanvasGroup.alpha = (visible ? 1 : 0);
		}
	}
}
