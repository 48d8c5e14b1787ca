using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pop-up asking the user for a text (a name, a password, a search phrase).
/// </summary>
public class InputPopUpWindow : PopUpWindow
{
    public static InputPopUpWindow Instance { get; private set; }

    public delegate void OnInputPopUpClosedHandler(bool actionConfirmed, string text);

    [SerializeField]
    private InputField inputField = null;
    [SerializeField]
    private Text placeholderLabel = null;

    private OnInputPopUpClosedHandler onInputPopUpClosed;

    protected override void Start()
    {
        base.Start();
        InputPopUpWindow.Instance = this;
    }

    private void Update()
    {
        if (IsVisbile && Input.GetKeyDown(KeyCode.Return))
        {
            OnConfirmButtonClicked();
        }
    }

    public void Show(InputField.ContentType contentType, string placeholderText, OnInputPopUpClosedHandler inputPopUpClosedHandler, string title = null)
    {
        StartCoroutine(showWhenAble(contentType, placeholderText, inputPopUpClosedHandler, title));
    }

    public override void Close()
    {
        onInputPopUpClosed = null;
        base.Close();
    }

    protected override void OnConfirmButtonClicked()
    {
        notifyAndForgetHandler(true);
        base.OnConfirmButtonClicked();
    }

    protected override void OnCancelButtonClicked()
    {
        notifyAndForgetHandler(false);
        base.OnCancelButtonClicked();
    }

    private void notifyAndForgetHandler(bool actionConfirmed)
    {
        OnInputPopUpClosedHandler handler = onInputPopUpClosed;
        onInputPopUpClosed = null;
        if (handler != null)
        {
            handler(actionConfirmed, inputField != null ? inputField.text : string.Empty);
        }
    }

    private IEnumerator showWhenAble(InputField.ContentType contentType, string placeholderText, OnInputPopUpClosedHandler inputPopUpClosedHandler, string title)
    {
        yield return new WaitWhile(() => IsVisbile);

        onInputPopUpClosed = inputPopUpClosedHandler;

        if (inputField != null)
        {
            inputField.contentType = contentType;
            inputField.text = string.Empty;
        }

        if (placeholderLabel != null)
        {
            placeholderLabel.text = placeholderText;
        }

        if (TitleLabel != null)
        {
            TitleLabel.gameObject.SetActive(!string.IsNullOrEmpty(title));
            TitleLabel.text = title;
        }

        showWindow();
    }
}
