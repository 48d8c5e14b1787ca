using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pop-up where the local player picks one of the free player colours; picking a colour confirms it.
/// </summary>
public class ColorSelectionPopUp : PopUpWindow
{
    public static ColorSelectionPopUp Instance { get; private set; }

    public delegate void OnColorSelectionPopUpClosedHandler(bool actionConfirmed, PlayerColor selectedPlayerColor);

    [SerializeField]
    private PlayerColorSelectionPanel playerColorSelectionPanel = null;

    private OnColorSelectionPopUpClosedHandler onColorSelectionPopUpClosed;

    protected override void Start()
    {
        base.Start();
        ColorSelectionPopUp.Instance = this;

        if (playerColorSelectionPanel != null)
        {
            playerColorSelectionPanel.OnPlayerColorSelected += OnPlayerColorSelected;
        }
    }

    /// <summary>
    /// availableFlags[i] tells whether the colour of index i (PlayerInfo.GetPlayerColorFromIndex) is free.
    /// </summary>
    public void Show(List<bool> availableFlags, OnColorSelectionPopUpClosedHandler colorSelectionPopUpClosedHandler)
    {
        StartCoroutine(showWhenAble(availableFlags, colorSelectionPopUpClosedHandler));
    }

    public override void Close()
    {
        onColorSelectionPopUpClosed = null;
        base.Close();
    }

    protected override void OnConfirmButtonClicked()
    {
        PlayerColor selectedPlayerColor = playerColorSelectionPanel != null ? playerColorSelectionPanel.SelectedPlayerColor : PlayerColor.NoColor;
        if (selectedPlayerColor != PlayerColor.NoColor)
        {
            notifyAndForgetHandler(true, selectedPlayerColor);
            base.OnConfirmButtonClicked();
        }
    }

    protected override void OnCancelButtonClicked()
    {
        notifyAndForgetHandler(false, PlayerColor.NoColor);
        base.OnCancelButtonClicked();
    }

    private void OnPlayerColorSelected(PlayerColor selectedColor)
    {
        if (IsVisbile)
        {
            OnConfirmButtonClicked();
        }
    }

    private void notifyAndForgetHandler(bool actionConfirmed, PlayerColor selectedPlayerColor)
    {
        OnColorSelectionPopUpClosedHandler handler = onColorSelectionPopUpClosed;
        onColorSelectionPopUpClosed = null;
        if (handler != null)
        {
            handler(actionConfirmed, selectedPlayerColor);
        }
    }

    private IEnumerator showWhenAble(List<bool> availableFlags, OnColorSelectionPopUpClosedHandler colorSelectionPopUpClosedHandler)
    {
        yield return new WaitWhile(() => IsVisbile);

        onColorSelectionPopUpClosed = colorSelectionPopUpClosedHandler;

        if (playerColorSelectionPanel != null)
        {
            playerColorSelectionPanel.Setup(availableFlags);
        }

        showWindow();
    }
}
