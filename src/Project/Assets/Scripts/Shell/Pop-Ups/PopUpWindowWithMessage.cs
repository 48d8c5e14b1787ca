/*
 * Standard message box with an optional title. Show hands the work to a coroutine that first waits
 * until any message currently visible has closed. It then fills the labels, sets up the buttons
 * and opens the window, so calls made while a box is open are shown after it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Standardowe okno z napisem i przyciskiem anuluj/potwierdź
/// </summary>
public class PopUpWindowWithMessage : PopUpWindow 
{
    public static PopUpWindowWithMessage Instance { get; private set; }

    protected new void Start()
    {
        base.Start();
        PopUpWindowWithMessage.Instance = this;
    }

    public void Show(string message, string title = null, OnCloseWindowWithConfirmOptionHandler closeWindowWithConfirmOptionHandler = null)
    {
        StartCoroutine(showWhenAble(message, title, closeWindowWithConfirmOptionHandler));
    }

    private IEnumerator showWhenAble(string message, string title = null, OnCloseWindowWithConfirmOptionHandler closeWindowWithConfirmOptionHandler = null)
    {
        yield return new WaitWhile(() => IsVisbile);    // Jeżeli okno jest już widoczne, czekamy aż zostanie zamknięte

        MessageLabel.text = message;

        // A null or empty title hides the title label completely.
        TitleLabel.gameObject.SetActive(!string.IsNullOrEmpty(title));
        TitleLabel.text = title;

        // A cancel button appears only when a handler is given. Example: Show("text") with no
        // handler opens the box with the cancel button hidden.
        if (closeWindowWithConfirmOptionHandler != null)
        {
            OnCloseWindowWithConfirmOption += closeWindowWithConfirmOptionHandler;
            CancelButton.gameObject.SetActive(true);
        }
        else
        {
            CancelButton.gameObject.SetActive(false);
        }

        showWindow();
    }
}
