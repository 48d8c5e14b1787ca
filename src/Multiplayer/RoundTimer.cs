/*
 * Countdown display for synchronous multiplayer turns. While enabled it listens to
 * MultiplayerHelper's OnTimeElapsed, and at most once per whole second it writes the remaining
 * time as minutes:seconds. It also fills the timer image with the elapsed share of DefaultTurnTime
 * and turns the label red in the last ten seconds.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class RoundTimer : MonoBehaviour {
	#region meber variables

	[SerializeField]
	private Text timerLabel;

	[SerializeField]
	private Image timerImage;

	[SerializeField]
	private Image glowImage;

	private Color labelDefaultColor;

	/// <summary>
	/// The last whole-second value shown; a tick with the same value is skipped, so the label
	/// changes only when the second changes.
	/// </summary>
	private int prevTime;

	#endregion

	#region monobehaviour methods

	// Use this for initialization
	void Start () {
		this.labelDefaultColor = this.timerLabel.color;
	}

	void OnEnable() {
		MultiplayerHelper.Instance.OnTimeElapsed += this.OnTimeElapsed;

		// Outside a sync game the timer deactivates itself, which runs OnDisable and removes the
		// subscription just added.
		if(MultiplayerHelper.Instance.IsSyncGame()) {
			this.gameObject.SetActive(true);
		} else {
			this.gameObject.SetActive(false);
		}
	}

	void OnDisable() {
		MultiplayerHelper.Instance.OnTimeElapsed -= this.OnTimeElapsed;
	}

	#endregion

	#region multiplayer events

	private void OnTimeElapsed(object sender, float remainingTime) {
		int remainingRoundedTime = (int)remainingTime;

		if(this.isActiveAndEnabled &&
			GameState.GameStateInstance.MultiplayerGame &&
			MultiplayerHelper.Instance.IsSyncGame() &&
			this.prevTime != remainingRoundedTime &&
			!GameState.GameStateInstance.IsCurrentGameEnded) {

			this.prevTime = remainingRoundedTime;

			TimeSpan ts = TimeSpan.FromSeconds(remainingTime);

			// For example, 75.4 seconds remaining is shown as 1:15.
			String labelText = string.Format("{0}:{1:00}",
				(int)ts.TotalMinutes,ts.Seconds);

			this.timerLabel.text = labelText;

			// The fill grows as time runs out: if DefaultTurnTime were 60, then with 45 s left the
			// fill would be 0.25.
			float amount = 1.0f - (remainingTime/MultiplayerHelper.DefaultTurnTime);

			this.timerImage.fillAmount = amount;

			if(remainingRoundedTime <= 10) {
				this.timerLabel.color = Color.red;
			} else {
				this.timerLabel.color = this.labelDefaultColor;
			}
		}
	}

	#endregion
}
