/*
 * Lets a player change their type and colour. Setup loads the current values and the colour
 * availability, and the type button cycles forward. Confirming raises OnPlayerSettingsConfirmed
 * with the chosen colour and type, then returns to the previous window. The lifecycle methods only
 * forward to the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
public class PlayerSettingsWindow : MainMenuWindowTemplate
{
    [SerializeField]
    private PlayerColorSelectionPanel playerColorSelectionPanel;

    [SerializeField]
    private Text playerTypeLabel;

    private PlayerType currentPlayerType;

    private PlayerColor currentPlayerColor;

    public delegate void OnPlayerSettingsConfirmedHandler(PlayerSettingsWindow sender, PlayerColor color, PlayerType type);
    public event OnPlayerSettingsConfirmedHandler OnPlayerSettingsConfirmed;

    protected void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected void Start()
    {
        base.Start();
    }

    protected void OnEnable()
    {
        base.OnEnable();
    }

    protected void OnDisable()
    {
        base.OnDisable();
    }

    protected void OnDestroy()
    {
        base.OnDestroy();
    }

    public void Setup(PlayerType playerType, PlayerColor playerColor, List<bool> avaiableColors)
    {
        currentPlayerType = playerType;
        currentPlayerColor = playerColor;
        // The panel's Setup resets its selection to NoColor, which is what lets confirm fall back
        // to currentPlayerColor.
        playerColorSelectionPanel.Setup(avaiableColors);

        playerTypeLabel.text = GlobalConsts.GetPlayerTypeName(currentPlayerType);
    }

    public void OnChangePlayerTypeButtonClicked()
    {
        // Cycles forward only: one step past the last type wraps to Human.
        currentPlayerType++;

        if (currentPlayerType >= PlayerType.Count)
        {
            currentPlayerType = PlayerType.Human;
        }


        playerTypeLabel.text = GlobalConsts.GetPlayerTypeName(currentPlayerType);
    }

    public void OnConfirmButtonClicked()
    {
        if (OnPlayerSettingsConfirmed != null)
        {
            // with no colour picked the player keeps his own
            PlayerColor selectedColor = playerColorSelectionPanel.SelectedPlayerColor;
            OnPlayerSettingsConfirmed.Invoke(this, selectedColor != PlayerColor.NoColor ? selectedColor : currentPlayerColor, currentPlayerType);
        }

        // Runs even when there are no subscribers, so confirming always closes the window.
        BackToPreviousWindow();
    }
}
