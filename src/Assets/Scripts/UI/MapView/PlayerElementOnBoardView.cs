/*
 * Board piece view that shows a count on a background tinted with its owner's color, plus an
 * optional colorblind marker. Amount changes go through SetAmount, which by default fades the
 * number out, swaps the text and fades it back in. SetOwnerPlayerColor recolors the background,
 * text and marker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerElementOnBoardView : MonoBehaviour
{
	[SerializeField]
	protected TextMesh amountText;
	[SerializeField]
	protected SpriteRenderer elementMainSprite;
	[SerializeField]
	protected SpriteRenderer amountTextBackgroundSprite;
	[SerializeField]
	protected SpriteRenderer colorblindMarker;

	private int amount;
	private const float fadeAnimationDuration = 0.5f;

	public int Amount
	{
		get
		{
			return amount;
		}
		set
		{
			// The setter always takes the animated path.
			SetAmount(value);
		}
	}

	public PlayerColor PlayerColor { get; protected set; }

	#region Unity methods

	protected void Awake()
	{
	}
	protected void Start()
	{
		// Puts the text mesh on the background sprite's sorting layer, one order above it, so the
		// number draws over its background.
		if(amountText != null)
		{
			MeshRenderer renderer = amountText.GetComponent<MeshRenderer>();
			renderer.sortingLayerID = amountTextBackgroundSprite.sortingLayerID;
			renderer.sortingOrder = amountTextBackgroundSprite.sortingOrder + 1;
		}
		if(colorblindMarker != null)
		{
			colorblindMarker.enabled = GlobalPrefs.ColorblindModeOn;
		}
	}
	
	#endregion
	#region Private methods
	
	private void setAlpha(TextMesh text, float alpha)
	{
		Color color = text.color;
		color.a = alpha;
		text.color = color;
	}
	
	#endregion
	#region Public methods
	
	public void SetAmount(int newAmount, bool animated = true)
	{
		// Equal values are ignored, so no fade restarts for an unchanged amount.
		if(this.amount != newAmount)
		{
			this.amount = newAmount;

			if(!animated)
			{
				SetAmountText();
			}
			else
			{
				StartCoroutine(StartChangeAmountTextAnimation());
			}
		}
	}
	
	/// <summary>
	/// Half of fadeAnimationDuration out and half back in, 0.25 s each; the text changes only at
	/// the midpoint, while it is faded out.
	/// </summary>
	private IEnumerator StartChangeAmountTextAnimation()
	{
		iTween.Stop(this.gameObject);

		Hashtable iTweenHash = iTween.Hash("alpha", 0f,
			"time", fadeAnimationDuration * 0.5f,
			"easetype", iTween.EaseType.linear);

		iTween.FadeTo(amountText.gameObject, iTweenHash);

		yield return new WaitForSeconds(fadeAnimationDuration * 0.5f);

		SetAmountText();

		iTween.Stop(this.gameObject);

		iTweenHash = iTween.Hash("alpha", 1f,
			"time", fadeAnimationDuration * 0.5f,
			"easetype", iTween.EaseType.linear);
		
		iTween.FadeTo(amountText.gameObject, iTweenHash);
	}

	private void SetAmountText()
	{
		amountText.text = amount.ToString();
	}

	public virtual void SetOwnerPlayerColor(PlayerColor playerColor)
	{
		this.PlayerColor = playerColor;

		Color color = GlobalConsts.GetColorFromPlayerColor(playerColor);
		amountTextBackgroundSprite.color = color;
		// Text color comes from a helper that picks a content color for that background, not the
		// player color itself.
		amountText.color = GlobalConsts.GetContentColorForPlayerColorAsBackground(playerColor);

		if (colorblindMarker != null)
		{
			colorblindMarker.sprite = GlobalConsts.GetColorblindMarkerSptiteFromPlayerColor(playerColor);
		}
	}
	
	#endregion
}
