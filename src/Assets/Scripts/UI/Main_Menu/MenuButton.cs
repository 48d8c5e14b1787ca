/*
 * Shows the current round as "round/total" text with a timer image filled to the same fraction,
 * and raises OnMenuButtonClicked when the attached Button is clicked. Refresh either sets both at
 * once or, when the round text has changed, cross-fades the text under a glow while the timer fill
 * is tweened over two seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuButton : MonoBehaviour
{

	#region Delegates

	public delegate void OnMenuButtonClickedHandler(MenuButton sender);

	#endregion

	#region Events

	public event OnMenuButtonClickedHandler OnMenuButtonClicked;

	#endregion

	#region Constants

	/// <summary>
	/// Length in seconds of the timer-fill tween only; the text fade uses fixed half-second steps.
	/// </summary>
	private const float fadeAnimationDuration = 2f;

	#endregion

	#region Serialized properties

	[SerializeField]
	private Text roundNumberLabel;
	[SerializeField]
	private Image timerImage;
	[SerializeField]
	private Image glowImage;
	
	#endregion

	#region Fields

	private Button button;

	#endregion
	
	#region Public methods
	
	/// <summary>
	/// Animated refreshes do nothing when the label already shows the current round, so repeated
	/// calls within one round don't restart the animations.
	/// </summary>
	public void Refresh(bool animated = true)
	{
		if(animated)
		{
			string actualRoundNumberString = getStringOfCurrentRoundNumber();
			if(!actualRoundNumberString.Equals(roundNumberLabel.text))
			{
				StartCoroutine(animateTextFade());
				startTimerAnimation();
			}
		}
		else
		{
			setAmountText();
			fillTimer(getCurrentFillValue());
		}
	}
	
	#endregion
	#region Private methods

	/// <summary>
	/// Order matters: the new text is written only after the label has faded out, so the number
	/// never visibly jumps; the glow stays up through the whole swap and fades last.
	/// </summary>
	private IEnumerator animateTextFade()
	{
		StartCoroutine(iTweenUI.FadeImageToAlpha(glowImage, 1f, 0.5f, iTween.EaseType.linear));
		yield return new WaitForSeconds(0.5f);

		StartCoroutine(iTweenUI.FadeTextToAlpha(roundNumberLabel, 0f, 0.5f, this, iTween.EaseType.linear));
		yield return new WaitForSeconds(0.5f);

		setAmountText();

		// Waits for the fade-in coroutine itself to finish, then pauses another half second before
		// dropping the glow.
		yield return StartCoroutine(iTweenUI.FadeTextToAlpha(roundNumberLabel, 1f, 0.5f, this, iTween.EaseType.linear));
		yield return new WaitForSeconds(0.5f);

		StartCoroutine(iTweenUI.FadeImageToAlpha(glowImage, 0f, 0.5f, iTween.EaseType.linear));
	}

	private void startTimerAnimation()
	{
		// Stops any earlier tween on this object so two value tweens don't fight over the fill
		// amount.
		iTween.Stop(this.gameObject);

		// iTween calls fillTimer by name through onupdate, starting from the image's current fill,
		// so renaming that method breaks the animation.
		Hashtable iTweenHash = iTween.Hash("from", timerImage.fillAmount,
									"to", getCurrentFillValue(),
									"time", fadeAnimationDuration,
									"easetype", iTween.EaseType.linear,
									"onupdatetarget", this.gameObject,
									"onupdate", "fillTimer");
		iTween.ValueTo(this.gameObject, iTweenHash);
	}

	private void setAmountText()
	{
		roundNumberLabel.text = getStringOfCurrentRoundNumber();
	}

	private void fillTimer(float fillValue)
	{
		timerImage.fillAmount = fillValue;
	}

	/// <summary>
	/// Fraction of rounds reached, e.g. round 3 of 12 gives 0.25.
	/// </summary>
	private float getCurrentFillValue()
	{
		GameState gameState = GameState.GameStateInstance;
		int roundsAmount = gameState.RoundsAmount;
		int actualRoundNumber = gameState.RoundNumber;

		return ((float)actualRoundNumber) / roundsAmount;
	}

	private string getStringOfCurrentRoundNumber()
	{
		GameState gameState = GameState.GameStateInstance;
		string returnStr = string.Format("{0}/{1}"
		                                   , gameState.RoundNumber
		                                   , gameState.RoundsAmount);
		return returnStr;
	}

	#endregion

	#region Unity methods

	private void Start()
	{
		// Without a Button component no listener is added and the event never fires; the same
		// listener is removed in OnDestroy.
		button = GetComponent<Button>();
		if(button != null)
		{
			button.onClick.AddListener(OnClicked);
		}
	}

	#endregion

	#region Private methods

	private void OnClicked()
	{
		if(OnMenuButtonClicked != null)
		{
			OnMenuButtonClicked(this);
		}
	}

	#endregion

	#region Callbacks

	void OnDestroy()
	{
		if(button != null)
		{
			button.onClick.RemoveListener(OnClicked);
		}
	}

	#endregion
}
