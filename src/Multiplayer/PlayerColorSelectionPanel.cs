/*
 * Builds five PlayerColorButton children from a prefab, one per colour index, and reports which
 * one the player clicks. Setup enables each button according to the availability list and clears
 * the previous selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerColorSelectionPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject colorButtonPrefab;

    private List<PlayerColorButton> colorsButtons = new List<PlayerColorButton>();

    public PlayerColor SelectedPlayerColor { get; private set; }

    public delegate void OnPlayerColorSelectedHandler(PlayerColor selectedColor);

    public event OnPlayerColorSelectedHandler OnPlayerColorSelected;

    void OnEnable()
    {
        createColorButtonsIfNeeded();
    }

    public void Setup(List<bool> avaiableColors)
    {
        createColorButtonsIfNeeded();

        // avaiableColors is read by button index, so it needs at least five entries or the
        // indexing throws.
        for (int i = 0; i < colorsButtons.Count; i++)
        {
            colorsButtons[i].Interactable = avaiableColors[i];
        }

        SelectedPlayerColor = PlayerColor.NoColor;
    }

    private void createColorButtonsIfNeeded()
    {
        if(colorsButtons.Count < 5)
        {
            // The loop starts from the current count, so repeated calls from OnEnable and Setup
            // never duplicate buttons. With a count of 0 it creates indices 0 to 4; with 5 it
            // creates nothing.
            for (int i = colorsButtons.Count; i < 5; i++)
            {
                GameObject newButton = Instantiate(colorButtonPrefab, transform, false);
                PlayerColorButton playerColorButton = newButton.GetComponent<PlayerColorButton>();
                PlayerColor playerColor = PlayerInfo.GetPlayerColorFromIndex(i);

                playerColorButton.OnPlayerColorButtonClicked += OnColorButtonClicked;
                playerColorButton.PlayerColor = playerColor;

                colorsButtons.Add(playerColorButton);
            }
        }
    }

    private void OnColorButtonClicked(PlayerColor newColor)
    {
        // Kept so that PlayerSettingsWindow can read the pick when the player confirms.
        SelectedPlayerColor = newColor;

        if (OnPlayerColorSelected != null)
        {
            OnPlayerColorSelected.Invoke(newColor);
        }
    }
}
