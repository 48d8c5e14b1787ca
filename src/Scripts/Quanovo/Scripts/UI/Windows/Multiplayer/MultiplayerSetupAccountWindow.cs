/*
 * Collects a username, an email and a password typed twice, then sends them through
 * MultiplayerHelper.SetupAccountDetails once both passwords match. Submitting a non-empty field
 * moves focus from username to email to password to the repeated password; an empty field keeps
 * focus. The result arrives through an event subscribed in OnEnable and removed in OnDisable. That
 * handler closes the loading popup and either returns to the previous window or shows the server's
 * error.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerSetupAccountWindow : MultiplayerWindowTemplate
{
	[SerializeField]
	private QuanovoInputField usernameInput;
	[SerializeField]
	private QuanovoInputField passwordInput;
	[SerializeField]
	private QuanovoInputField password2Input;
	[SerializeField]
	private QuanovoInputField emailInput;

	protected void Awake()
	{
		base.Awake();
		confirmationByEnterOn = false;
	}

	protected void Start()
	{
		base.Start();
		// Submit handlers are wired once in Start, while the result event is tied to the enable
		// and disable cycle.
		usernameInput.OnInputFieldSubmit += new QuanovoInputField.OnInputFieldEndEditHandler(OnUsernameSubmited);
		passwordInput.OnInputFieldSubmit += new QuanovoInputField.OnInputFieldEndEditHandler(OnPasswordSubmited); 
		password2Input.OnInputFieldSubmit += new QuanovoInputField.OnInputFieldEndEditHandler(OnPassword2Submited);
		emailInput.OnInputFieldSubmit += new QuanovoInputField.OnInputFieldEndEditHandler(OnEmailSubmited);
	}

	protected void OnEnable()
	{
		base.OnEnable();
		MultiplayerHelper.Instance.OnSetupAccountDetailsResultRecived += new MultiplayerHelper.OnSetupAccountDetailsResultRecivedHandler(OnSetupAccountDetailsResultRecived);
	}

	protected void OnUsernameSubmited(QuanovoInputField sender)
	{
		if(!string.IsNullOrEmpty(sender.text))
		{
			emailInput.Select();
		}
	}

	protected void OnPasswordSubmited(QuanovoInputField sender)
	{
		if(!string.IsNullOrEmpty(sender.text))
		{
			password2Input.Select();
		}
	}

	protected void OnPassword2Submited(QuanovoInputField sender)
	{
	}

	protected void OnEmailSubmited(QuanovoInputField sender)
	{
		if(!string.IsNullOrEmpty(sender.text))
		{
			passwordInput.Select();
		}
	}

	protected override void OnConfirmButtonClicked()
	{
		// string.Equals compares ordinally and case-sensitively, so two empty passwords also count
		// as a match.
		if(string.Equals(passwordInput.text, password2Input.text))
		{
			bool instantOperation = MultiplayerHelper.Instance.SetupAccountDetails(usernameInput.text, emailInput.text, passwordInput.text);
			ShowLoadingOrInternetConnectionProblemPopUp(instantOperation);
		}
		else
		{
			// On a mismatch nothing is sent and a localized error is shown.
			string errorMessage = Localization.Get("PasswordNotMatchKey");
			ShowOperationFailedPopUpWithServerErrorMessage(errorMessage);
		}
	}

	protected void OnSetupAccountDetailsResultRecived(object sender, bool succes, string errorMessage)
	{
		CloseLoadingPopUpWindow();
		if(succes)
		{
			BackToPreviousWindow();
		}
		else
		{
			ShowOperationFailedPopUpWithServerErrorMessage(errorMessage);
		}
	}

	protected void OnDisable()
	{
		base.OnDisable();
		// The unsubscribe is skipped if the helper singleton is already gone.
		if(MultiplayerHelper.IsMultiplayerHelperInstanceActive)
		{
			MultiplayerHelper.Instance.OnSetupAccountDetailsResultRecived -= new MultiplayerHelper.OnSetupAccountDetailsResultRecivedHandler(OnSetupAccountDetailsResultRecived);
		}
	}
}
