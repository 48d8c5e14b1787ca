/// <summary>
/// Overwrites the player label with the first-player prompt, using the player text when the panel
/// is interactable and the AI text otherwise.
/// </summary>
public class SelectFirstPlayerControlsPanel : PlayerOrderControlsPanel {
	protected override void refreshLabelsAndButtons () {
		base.refreshLabelsAndButtons ();
		if (this.currentPlayer != null) {
			string localizeKey = "AISelectFirstPlayerDesc";

			if (this.interactable) {
				localizeKey = "PlayerSelectFirstPlayerDesc";
			}

			this.playerLabel.text = string.Format (Localization.Get (localizeKey), this.currentPlayer.Name);
		}
	}
}
