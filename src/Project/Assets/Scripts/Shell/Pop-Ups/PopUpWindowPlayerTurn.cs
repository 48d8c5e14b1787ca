/*
 * Pop-up announcing whose turn it is; it registers itself as the static Instance in Start. Show
 * displays the player's color icon, or the avatar when the avatar accepted that color. The pop-up
 * then dismisses itself through the cancel path after 1.65 seconds, or sooner when tapped. After
 * the fade-out the avatar color is reset.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopUpWindowPlayerTurn : PopUpWindow
{
    [SerializeField]
    private Image playerIconImage = null;
    [SerializeField]
    protected PlayerAvatar playerAvatar = null;

    private const float keepPopUpTime = 1.25f;

    public static PopUpWindowPlayerTurn Instance { get; private set; }

    protected new void Start()
    {
        base.Start();
        PopUpWindowPlayerTurn.Instance = this;
    }

    public void Show(PlayerInfo playerInfo, OnCloseWindowWithConfirmOptionHandler closeWindowWithConfirmOptionHandler = null)
    {
        playerIconImage.sprite = GlobalConsts.GetActivePlayerSptiteFromPlayerColor(playerInfo.PlayerColor);

        playerAvatar.SetPlayerColor(playerInfo.PlayerColor);
        // The icon is hidden whenever the avatar ends up with a real color, so only one of the two
        // is visible.
        var hasAvatar = playerAvatar.PlayerColor != PlayerColor.NoColor;
        playerIconImage.enabled = !hasAvatar;

        if (closeWindowWithConfirmOptionHandler != null)
        {
            OnCloseWindowWithConfirmOption += closeWindowWithConfirmOptionHandler;
        }

        // The pop-up is made clickable at once, unlike the base class, so a tap can dismiss it
        // during the fade-in.
        popUpCanvasGroup.interactable = true;
        popUpCanvasGroup.blocksRaycasts = true;

        showWindow();
        StartCoroutine(closeWindowWithDelay(1.65f));
    }

    protected override void OnCancelButtonClicked()
    {
        popUpCanvasGroup.interactable = false;
        popUpCanvasGroup.blocksRaycasts = false;
        // Stopping the show coroutine clears its flag, so the hide started by the base cancel does
        // not wait for the fade-in to finish.
        cancelShowAnimation();
        base.OnCancelButtonClicked();
    }

    private IEnumerator closeWindowWithDelay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        // Nothing happens if the window has already finished hiding by then.
        if (IsVisbile)
        {
            OnCancelButtonClicked();
        }
    }

    protected override void afterFadeOutWindowOperations()
    {
        base.afterFadeOutWindowOperations();
        // The avatar color is reset, so the next Show starts without the previous player's avatar.
        playerAvatar.SetPlayerColor(PlayerColor.NoColor);
    }
}
