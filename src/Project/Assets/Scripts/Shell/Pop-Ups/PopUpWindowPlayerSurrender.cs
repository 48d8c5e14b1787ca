/*
 * Pop-up announcing that a player surrendered; it registers itself as the static Instance in
 * Start. Show formats the localized title with the player's name, sets up the player header,
 * optionally subscribes the close handler and opens the window.
 */
using UnityEngine;

public class PopUpWindowPlayerSurrender : PopUpWindow
{
    [SerializeField]
    private PlayerResultHeader playerView = null;

    public static PopUpWindowPlayerSurrender Instance { get; private set; }

    protected new void Start()
    {
        base.Start();
        PopUpWindowPlayerSurrender.Instance = this;
    }

    public void Show(PlayerInfo playerInfo, OnCloseWindowWithConfirmOptionHandler closeWindowWithConfirmOptionHandler = null)
    {
        // The player's name is passed as the first format argument of the localized string.
        TitleLabel.text = string.Format(Localization.Get("SurrenderedKey"), playerInfo.Name);
        playerView.Setup(playerInfo);

        if (closeWindowWithConfirmOptionHandler != null)
        {
            OnCloseWindowWithConfirmOption += closeWindowWithConfirmOptionHandler;
        }

        showWindow();
    }
}
