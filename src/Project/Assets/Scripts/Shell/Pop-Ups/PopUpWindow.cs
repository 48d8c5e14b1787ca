/*
 * Base class for modal pop-ups, shown and hidden through a required CanvasGroup. Start hides the
 * pop-up and hooks the buttons and the background click detector. showWindow runs a coroutine that
 * grows the main window from a tenth of its size, fades the group in and spins an optional rays
 * image. Close runs the reverse coroutine. Confirm reports true and cancel or a background click
 * reports false to OnCloseWindowWithConfirmOption, then closes. The two proceeding flags let only
 * one show and one hide run at a time, and a hide first waits for a running show to finish.
 * Subclasses add Show methods that subscribe a handler and call showWindow.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class PopUpWindow : MonoBehaviour 
{
    /// <summary>
    /// Assigned in Start, so calling showWindow before Start runs would dereference null.
    /// </summary>
    protected CanvasGroup popUpCanvasGroup = null;
    [SerializeField]
    protected Transform mainWindowTransform = null;
    [SerializeField]
    protected Text TitleLabel = null;
    [SerializeField]
    protected Text MessageLabel = null;
    [SerializeField]
    protected Button CancelButton = null;
    [SerializeField]
    protected Button ConfirmButton = null;
    [SerializeField]
    protected UIOnClickEventDetector bakcgroundClickDetector = null;
    [SerializeField]
    protected Image raysInBackgroundImage = null;
    /// <summary>
    /// Turns true at the start of the show animation and false only at the very end of the hide
    /// animation, so it stays true while the window fades out.
    /// </summary>
    public bool IsVisbile { get; private set; }

    [SerializeField]
    protected bool silencePopUp = false;

    public delegate void OnCloseWindowWithConfirmOptionHandler(bool userConfirmedAction);
    /// <summary>
    /// Close clears this while the window is visible, so handlers from one showing are not called
    /// again on the next one.
    /// </summary>
    protected event OnCloseWindowWithConfirmOptionHandler OnCloseWindowWithConfirmOption;

    private bool proceedingHideAnimation = false;
    private bool proceedingShowAnimation = false;
    private IEnumerator showAnimation;
    /// <summary>
    /// The scale the window grows from when shown and shrinks back to when hidden.
    /// </summary>
    private Vector3 initialScale = Vector3.one * 0.1f;

    protected virtual void Start() 
    {
        popUpCanvasGroup = GetComponent<CanvasGroup>();
        // The pop-up starts invisible and lets clicks pass through until the first show.
        popUpCanvasGroup.alpha = 0;
        popUpCanvasGroup.interactable = false;
        popUpCanvasGroup.blocksRaycasts = false;

        if (CancelButton != null)
        {
            CancelButton.onClick.AddListener(OnCancelButtonClicked);
        }

        if (ConfirmButton != null)
        {
            ConfirmButton.onClick.AddListener(OnConfirmButtonClicked);
        }

        if (bakcgroundClickDetector != null)
        {
            bakcgroundClickDetector.OnClick += OnBackgroundClicked;
        }

        IsVisbile = false;
    }

    protected virtual void OnDestroy() 
    {
    }
    
    public virtual void Close()
    {
        // Close does nothing when the window is not visible. The subscribers are dropped right
        // after the hide coroutine starts; that coroutine waits for any running show before it
        // hides.
        if (IsVisbile)
        {
            StartCoroutine(closeWindowAnimation());
            OnCloseWindowWithConfirmOption = null;
        }
    }

    protected virtual void OnCancelButtonClicked()
    {
        // The handler runs before Close, because Close clears the event.
        if (OnCloseWindowWithConfirmOption != null)
        {
            OnCloseWindowWithConfirmOption(false);
        }

        Close();
    }

    protected virtual void OnConfirmButtonClicked()
    {
        if (OnCloseWindowWithConfirmOption != null)
        {
            OnCloseWindowWithConfirmOption(true);
        }

        Close();
    }

    /// <summary>
    /// A click on the background is handled exactly like cancel.
    /// </summary>
    protected virtual void OnBackgroundClicked(GameObject clickedGameObject)
    {
        OnCancelButtonClicked();
    }

    protected void showWindow()
    {
        // StartCoroutine runs the coroutine up to its first yield at once. IsVisbile is therefore
        // already true when this returns, and a second call in the same frame is ignored.
        if (!IsVisbile)
        {
            // The enumerator is kept so that cancelShowAnimation can stop this particular run.
            showAnimation = showWindowAnimation();
            StartCoroutine(showAnimation);
        }
    }

    protected IEnumerator showWindowAnimation()
    {
        if (!proceedingShowAnimation)
        {
            proceedingShowAnimation = true;

            if (!silencePopUp)
                FxSingleton.Instance.PlayFx(SoundType.PopUpShow);

            IsVisbile = true;
            // Raycasts are blocked at once, so clicks behind the pop-up are caught during the
            // fade-in. The controls only become interactable once the fade has finished.
            popUpCanvasGroup.blocksRaycasts = true;

            if (raysInBackgroundImage != null)
            {
                // The rays rotate by -1 on z every 90 seconds in an endless linear loop. This
                // keeps going until afterFadeOutWindowOperations stops the rotate tween.
                Hashtable raysAnimationHash = iTween.Hash("time", 90f,
                                                          "z", -1f,
                                                          "easetype", iTween.EaseType.linear,
                                                          "looptype", iTween.LoopType.loop);
                iTween.RotateBy(raysInBackgroundImage.gameObject, raysAnimationHash);
            }

            if (mainWindowTransform != null)
            {
                mainWindowTransform.localScale = initialScale;
                Hashtable windowAnimationHash = iTween.Hash("time", 0.4f,
                                                            "scale", Vector3.one,
                                                            "easetype", iTween.EaseType.easeOutBack,
                                                            "looptype", iTween.LoopType.none);
                iTween.ScaleTo(mainWindowTransform.gameObject, windowAnimationHash);
            }

            yield return StartCoroutine(iTweenUI.FadeInCanvasGroup(popUpCanvasGroup, 0.4f, this, iTween.EaseType.linear));
            yield return new WaitForEndOfFrame(); // Uzyskujemy pewność prawidłowego wyliczenia pozycji raycasterów

            // The end state is set explicitly after the fade: fully opaque, and interactable only
            // from this point on.
            popUpCanvasGroup.alpha = 1;
            popUpCanvasGroup.interactable = true;
            proceedingShowAnimation = false;
        }
    }

    protected IEnumerator closeWindowAnimation()
    {
        yield return new WaitWhile(() => proceedingShowAnimation);  // Najpierw czekamy na zakończnie animacji pokazywania

        // Ignores a second hide request while one is already running.
        if (!proceedingHideAnimation)
        {
            proceedingHideAnimation = true;

            if (!silencePopUp)
                FxSingleton.Instance.PlayFx(SoundType.PopUpHide);

            popUpCanvasGroup.interactable = false;

            if (mainWindowTransform != null)
            {
                // The scale is reset to full size first, so the shrink always starts from the same
                // size even if the grow tween did not finish.
                mainWindowTransform.localScale = Vector3.one;
                Hashtable windowAnimationHash = iTween.Hash("time", 0.4f,
                                                            "scale", initialScale,
                                                            "easetype", iTween.EaseType.easeInBack,
                                                            "looptype", iTween.LoopType.none);
                iTween.ScaleTo(mainWindowTransform.gameObject, windowAnimationHash);
            }

            yield return StartCoroutine(iTweenUI.FadeOutCanvasGroup(popUpCanvasGroup, 0.4f, this, iTween.EaseType.linear));
            // Subclass cleanup runs after the fade but before raycasts are released and IsVisbile
            // is cleared.
            afterFadeOutWindowOperations();
            yield return new WaitForEndOfFrame(); // Uzyskujemy pewność prawidłowego wyliczenia pozycji raycasterów

            popUpCanvasGroup.blocksRaycasts = false;
            popUpCanvasGroup.alpha = 0;
            // IsVisbile is cleared last, so code waiting on it resumes only when the hide is
            // completely finished.
            IsVisbile = false;

            proceedingHideAnimation = false;
        }
    }

    protected virtual void afterFadeOutWindowOperations()
    {
        if (raysInBackgroundImage != null)
        {
            iTween.Stop(raysInBackgroundImage.gameObject, "rotate");
        }
    }

    protected void cancelShowAnimation()
    {
        // Awaryjne zakończenia procesu pokazywania okna
        proceedingShowAnimation = false;
        // Clearing the flag lets a pending closeWindowAnimation get past its wait. Stopping the
        // coroutine leaves the canvas group in whatever state the show had reached.
        StopCoroutine(showAnimation);
    }
}
