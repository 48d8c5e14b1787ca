using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the player choose another player (whose army to destroy, whom the Settlers go to): one button a player.
/// A choice closes the panel and is reported by OnPlayerSelected.
/// </summary>
public class ChoosePlayerPanel : EdgePinedPanel
{
    public delegate void OnPlayerSelectedHandler(int playerId);

    public event OnPlayerSelectedHandler OnPlayerSelected;

    [SerializeField]
    private Button playerButtonPrefab;

    private List<Button> playerButtons = new List<Button>();

    protected override void Start()
    {
        base.Start();
        setPanelPosition(false);
    }

    public void ShowWindowAndSetupPlayersToChoose(List<int> playerIds, PlayerInfo[] allPlayers)
    {
        for (int i = 0; i < playerButtons.Count; i++)
        {
            Destroy(playerButtons[i].gameObject);
        }
        playerButtons.Clear();

        for (int i = 0; i < playerIds.Count; i++)
        {
            PlayerInfo player = allPlayers[playerIds[i]];
            Button playerButton = Instantiate(playerButtonPrefab, transform, false);
            playerButton.name = player.Name;

            Text playerButtonLabel = playerButton.GetComponentInChildren<Text>();
            if (playerButtonLabel != null)
            {
                playerButtonLabel.text = player.Name;
            }

            int playerId = player.ID;
            playerButton.onClick.AddListener(() => OnPlayerButtonClicked(playerId));
            playerButtons.Add(playerButton);
        }

        if (!IsVisbile)
        {
            startPanelVisibleAnimation(true);
        }
    }

    public void Close()
    {
        if (IsVisbile)
        {
            startPanelVisibleAnimation(false);
        }
    }

    private void OnPlayerButtonClicked(int playerId)
    {
        if (IsVisbile)
        {
            Close();

            if (OnPlayerSelected != null)
            {
                OnPlayerSelected(playerId);
            }
        }
    }
}
