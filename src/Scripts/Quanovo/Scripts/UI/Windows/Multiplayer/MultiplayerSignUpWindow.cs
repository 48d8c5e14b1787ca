/*
 * Extends the login window into a sign-up form with repeated password, email and display name
 * fields. Accepting the privacy policy gates both the confirm and Facebook login buttons, and the
 * toggle stores its state in GlobalPrefs. Submitting a field moves focus from username to email to
 * display name to password to the repeated password, whatever its content. Confirm checks the
 * policy and that both passwords match before calling SignUpNewUser. Only the failure event is
 * handled here: it closes the loading popup and shows the server's message.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;
using System;

public class MultiplayerSignUpWindow : MultiplayerLoginWindow
{
	[SerializeField]
	protected QuanovoInputField password2Input;
	[SerializeField]
	protected QuanovoInputField emailInput;
	[SerializeField]
	protected QuanovoInputField displayNameInput;

	protected void Awake()
	{
		base.Awake();
		// Both buttons start interactable only if the policy was accepted earlier, as read from
		// GlobalPrefs.
		setButtonInteractible(confirmButton, GlobalPrefs.PrivacyPolicy);
		setButtonInteractible(facebookLoginButton, GlobalPrefs.PrivacyPolicy);
	}

	protected void Start()
	{
		base.Start();
		password2Input.OnInputFieldSubmit += new QuanovoInputField.OnInputFieldEndEditHandler(OnPassword2Submited);
		emailInput.OnInputFieldSubmit += new QuanovoInputField.OnInputFieldEndEditHandler(OnEmailSubmited);
		displayNameInput.OnInputFieldSubmit += new QuanovoInputField.OnInputFieldEndEditHandler(OnDisplayNameSubmited);
	}

	protected void OnEnable()
	{
		base.OnEnable();
		MultiplayerHelper.Instance.OnSignUpNewUserFailed += new MultiplayerHelper.OnSignUpNewUserFailedHandler(OnSignUpNewUserFailed);
		autofocusOnUsernameInput();
	}

	protected override void OnUsernameSubmited(QuanovoInputField sender)
	{
		emailInput.Select();
	}

	protected override void OnPrivacyPolicyToggleStateChanged(bool isOn)
	{
		// The choice is stored first, and both buttons are then updated from the stored value.
		GlobalPrefs.PrivacyPolicy = isOn;
		setButtonInteractible(confirmButton, GlobalPrefs.PrivacyPolicy);
		setButtonInteractible(facebookLoginButton, GlobalPrefs.PrivacyPolicy);
	}

	protected override void OnPasswordSubmited(QuanovoInputField sender)
	{
		password2Input.Select();
	}

	protected void OnPassword2Submited(QuanovoInputField sender)
	{
	}

	protected void OnEmailSubmited(QuanovoInputField sender)
	{
		displayNameInput.Select();
	}

	protected void OnDisplayNameSubmited(QuanovoInputField sender)
	{
		passwordInput.Select();
	}

	protected override void OnConfirmButtonClicked()
	{
		// The policy is checked here as well as through button interactability. Without
		// acceptance, a prompt to accept it is shown and nothing is sent.
		if (GlobalPrefs.PrivacyPolicy)
		{
			// Passwords must match exactly. A mismatch shows a localized error under
			// OperationFailedTitle and sends nothing.
			if (string.Equals(passwordInput.text, password2Input.text))
			{
				bool instantOperation = MultiplayerHelper.Instance.SignUpNewUser(usernameInput.text, emailInput.text, passwordInput.text, displayNameInput.text);
				ShowLoadingOrInternetConnectionProblemPopUp(instantOperation);
			}
			else
			{
				string errorMessage = Localization.Get("PasswordNotMatchKey");
				PopUpWindowWithMessage.Instance.Show(errorMessage, OperationFailedTitle);
			}
		}
		else
		{
			showAcceptPrivacyPolicyFirstPopUp();
		}
	}

	private void OnSignUpNewUserFailed(object sender, string errorMessage)
	{
		CloseLoadingPopUpWindow();
		ShowOperationFailedPopUpWithServerErrorMessage(errorMessage);
	}

	protected void OnDisable()
	{
		base.OnDisable();
		// The unsubscribe is skipped if the helper singleton is already gone.
		if(MultiplayerHelper.IsMultiplayerHelperInstanceActive)
		{
			MultiplayerHelper.Instance.OnSignUpNewUserFailed -= new MultiplayerHelper.OnSignUpNewUserFailedHandler(OnSignUpNewUserFailed);
		}
	}
}
