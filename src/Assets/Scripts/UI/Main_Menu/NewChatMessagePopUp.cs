/*
 * Pops up a chat message view: ShowMessage fills it, fades the canvas group in over 0.4 s and
 * starts a countdown, and Update fades it out over 0.9 s once the countdown ends.
 */
using UnityEngine;

public class NewChatMessagePopUp : MonoBehaviour {

	#region Constants

		private const float FullVisibleTime = 1.2f;
		private const float FadeInDuration = 0.4f;
		private const float FadeOutDuration = 0.9f;
	
	#endregion

	#region Serialized properties

		[SerializeField]
		private ChatMessageView chatMessage;
		[SerializeField]
		private CanvasGroup newChatMessagePopUpCanvasGroup;

	#endregion

	#region Private fields

		private bool isMessageShowing;
	
		private float timeCounter;
	
	#endregion

	#region Unity methods

		private void Update()
		{
			if (isMessageShowing)
			{
				timeCounter -= Time.deltaTime;
				if (timeCounter <= 0)
				{
					HideMessage();
				}
			}
		}

	#endregion

	#region Public methods

		public void ShowMessage(ChatMessageInfo messageInfo)
		{
			this.chatMessage.Setup(messageInfo);

			newChatMessagePopUpCanvasGroup.alpha = 0;
			StartCoroutine(iTweenUI.FadeInCanvasGroup(newChatMessagePopUpCanvasGroup, FadeInDuration, this, iTween.EaseType.linear));

			// The countdown includes the fade-in, so the popup stays fully visible for 1.2 s; a
			// new message while one is showing restarts it.
			timeCounter = FadeInDuration + FullVisibleTime;

			isMessageShowing = true;

		}
	#endregion

	#region Private methods
		private void HideMessage()
		{
			StartCoroutine(iTweenUI.FadeOutCanvasGroup(newChatMessagePopUpCanvasGroup, FadeOutDuration, this, iTween.EaseType.linear));

			isMessageShowing = false;
		}
	#endregion
}
