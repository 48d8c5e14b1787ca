/*
 * Main-menu window for setting up a local game with 2 to 5 players. Each row is a
 * PlayerListElement prefab held in the players list, and the window subscribes to each row's
 * remove, select and type-change events. On enable, preferred settings are loaded if the current
 * list could not start a game. The list is then padded to two rows, and confirming stores the rows
 * in NewGameData and loads the game. Colors are tracked as a six-slot availability list built from
 * the rows, and AI names are picked so that no two rows share one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayersListWindow : MainMenuWindowTemplate
{
    [SerializeField]
    private GameObject playerListElementPrefab = null;

    [SerializeField]
    private Button addPlayerButton = null;

    [SerializeField]
    private Button randomButton = null;

    [SerializeField]
    private LayoutGroup playersListContainer = null;

    /// <summary>
    /// Row order matches the order of the data sent to NewGameData.
    /// </summary>
    private List<PlayerListElement> players = new List<PlayerListElement>();

    /// <summary>
    /// Index into players of the last row clicked, set in OnSelectPlayer.
    /// </summary>
    private int selectedPlayerId = -1;

    protected void Awake()
    {
        base.Awake();

        // ReferenceEquals checks for a real null and ignores Unity's destroyed-object equality, so
        // an unassigned field skips the listener.
        if (!ReferenceEquals(randomButton, null))
        {
            randomButton.onClick.AddListener(() => {
                OnRandomButtonClicked();
            });
        }

        if (!ReferenceEquals(addPlayerButton, null))
        {
            addPlayerButton.onClick.AddListener(() =>
            {
                OnAddPlayerButtonClicked();
            });
        }
    }

    protected void Start()
    {
        base.Start();
    }

    protected void OnEnable()
    {
        base.OnEnable();
        
        // An illegal list (wrong size or no human) is replaced with the stored preferred setup. A
        // legal list from an earlier visit is kept as is.
        if (!isCurrentPlayersListLegalForStartGame())
        {
            loadPreferredPlayerSettings();
        }

        // The stored setup may hold fewer than two players, so rows are added until the minimum is
        // met.
        while (players.Count < 2)
        {
            addNewPlayer();
        }

        updateButtonsStatus();
    }

    protected void OnDisable()
    {
        base.OnDisable();
    }


    protected void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OnAddPlayerButtonClicked()
    {
        // Five is the upper limit, matching isCurrentPlayersListLegalForStartGame and
        // updateButtonsStatus.
        if (5 > players.Count)
        {
            addNewPlayer();
        }
    }

    protected override void OnConfirmButtonClicked()
    {
        base.OnConfirmButtonClicked();
        
        if(isCurrentPlayersListLegalForStartGame())
        {
            // Colors are finalized here: getCurrentPlayerDataList gives a random free color to any
            // row still without one.
            List<NewGameData.PlayerData> playersDataList = getCurrentPlayerDataList();

            NewGameData.Instance.PlayersData = playersDataList;
            // The preferred data is saved before ShufflePlayersData is called.
            NewGameData.Instance.SaveCurrentDataAsPreferred();
            NewGameData.Instance.ShufflePlayersData();
            SceneLoader.Instance.LoadNewGame(NewGameData.Instance);
        }
    }

    private bool isCurrentPlayersListLegalForStartGame()
    {
        // Legal means 2 to 5 rows with at least one Human. The confirm button's interactable state
        // uses the same rule.
        return players.Count >= 2 
            && players.Count <= 5
            && isAnyHumanOnPlayerList();
    }

    protected void addNewPlayer()
    {
        // The new row takes the add button's sibling index, which moves the button one slot down,
        // so the button always stays after the last row.
        int siblingIndex = addPlayerButton.transform.GetSiblingIndex();
        GameObject listElementGO = Instantiate(playerListElementPrefab, playersListContainer.transform, false);
        listElementGO.transform.SetSiblingIndex(siblingIndex);        

        PlayerListElement listElement = listElementGO.GetComponent<PlayerListElement>();
        // A random free color is set first. The human branch below may replace it with the stored
        // preferred color.
        listElement.PlayerColor = getRandomAvailableColor();

        // Only the first row becomes Human. It takes its name and color from stored prefs, and
        // every later row starts as an easy AI with a unique name.
        if (isAnyHumanOnPlayerList())
        {
            listElement.PlayerType = PlayerType.AIEasy;
            listElement.PlayerName = getUniqueAIPlayerNameForColor(listElement.PlayerColor);
        }
        else
        {
            NewGameData.PlayerData playerData = GlobalPrefs.GetHumanPlayerPreferredData();                        
            listElement.PlayerName = playerData.PlayerName;
            listElement.PlayerType = PlayerType.Human;

            // The preferred color is used only if no other row holds it. Otherwise the random
            // color from above stays.
            if(getColorsAvailableFlags()[(int)playerData.PlayerColor])
            {
                listElement.PlayerColor = playerData.PlayerColor;
            }

            // If the stored name is still the localized default, a pop-up asks the player for a
            // name. OnNamePopUpClosed writes the answer back.
            if (listElement.PlayerName.Equals(Localization.Get("HumanName")))
            {
                InputPopUpWindow.Instance.Show(InputField.ContentType.Name, "...", OnNamePopUpClosed, Localization.Get("EnterYourName"));
            }
        }

        players.Add(listElement);

        listElement.OnRemovePlayer += OnRemovePlayer;
        listElement.OnSelectPlayer += OnSelectPlayer;
        listElement.OnPlayerTypeChanged += OnPlayerTypeChanged;

        updateButtonsStatus();
    }

    /// <summary>
    /// Renames only the first Human row. A confirmed empty answer restores the localized default
    /// name, and a cancel leaves the name unchanged.
    /// </summary>
    private void OnNamePopUpClosed(bool actionConfirmed, string name)
    {
        if(actionConfirmed)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (PlayerType.Human == players[i].PlayerType)
                {
                    if (string.IsNullOrEmpty(name))
                    {
                        players[i].PlayerName = Localization.Get("HumanName");
                    }
                    else
                    {
                        players[i].PlayerName = name;
                    }
                    break;
                }
            }
        }
    }

    private void removePlayer(int id)
    {
        // OnRemovePlayer takes the row out of players before the object is destroyed, so callers
        // that loop must go from the highest index down.
        PlayerListElement listElement = players[id];
        
        OnRemovePlayer(listElement);
        Destroy(listElement.gameObject);
    }

    protected bool isAnyHumanOnPlayerList()
    {
        bool result = false;

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].PlayerType == PlayerType.Human)
            {
                result = true;
                break;
            }
        }

        return result;
    }
    
    /// <summary>
    /// Tries names from the highest index down to 0 and returns the first one no row uses. For a
    /// count of 3 it tries indices 2, 1 and 0. If all are taken, it returns the default name for
    /// the gender linked to the color.
    /// </summary>
    protected string getUniqueAIPlayerNameForColor(PlayerColor playercolor)
    {
        bool isMale = GlobalConsts.GetGenderForPlayerColor(playercolor);
        string nameResult = GlobalConsts.GetDefaultAIPlayerName(isMale);
        bool hasSameNameAnother;
        string newCandidateName;
        int counter = 0;

        if (isMale)
        {
            counter = GlobalConsts.AiMaleNamesCount;
        }
        else
        {
            counter = GlobalConsts.AiFemaleNamesCount;
        }

        do
        {
            hasSameNameAnother = false;
            // Decrementing before the lookup means the first index tried is the count minus 1.
            counter--;
            newCandidateName = GlobalConsts.GetAIPlayerName(counter, isMale);

            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].PlayerName.Equals(newCandidateName))
                {
                    hasSameNameAnother = true;
                    break;
                }
            }

        } while (hasSameNameAnother && counter > 0);

        if (!hasSameNameAnother)
        {
            nameResult = newCandidateName;
        }
        
        return nameResult;
    }

    protected void OnRemovePlayer(PlayerListElement playerListElement)
    {
        players.Remove(playerListElement);
        updateButtonsStatus();
    }

    /// <summary>
    /// Clicking a row cycles its color to the next free one. The search starts above the current
    /// color, then wraps to start from 1. For example, with color 3, colors 4 and 5 taken and 1
    /// free, the row gets color 1.
    /// </summary>
    protected void OnSelectPlayer(PlayerListElement sender)
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] == sender)
            {
                selectedPlayerId = i;
                //Changing player's color during selection
                //Search for the next available color
                //Starting left-to-right from current player's position
                List<bool> availableColorsIDs = getColorsAvailableFlags();
                bool colorRightFromCurFound = false;
                PlayerColor newColor = players[i].PlayerColor;
                
                //Right side
                for (int j = (int)players[i].PlayerColor + 1; j < availableColorsIDs.Count; j++)
                {
                    if (availableColorsIDs[j])
                    {
                        colorRightFromCurFound = true;
                        newColor = (PlayerColor)j;
                        break;
                    }
                }

                //If nothing to the right, left side
                if (!colorRightFromCurFound)
                {
                    //No NoColor for AI choice
                    for (int j = 1; j < (int)players[i].PlayerColor; j++)
                    {
                        if (availableColorsIDs[j])
                        {
                            colorRightFromCurFound = true;
                            newColor = (PlayerColor)j;
                            break;
                        }
                    }
                }

                players[i].PlayerColor = newColor;
                // When no free color exists, the color is unchanged and an AI row keeps its name.
                // When the color changes, an AI row gets a name matched to the gender of the new
                // color.
                if (PlayerType.Human != players[i].PlayerType && colorRightFromCurFound)
                {
                    players[i].PlayerName = getUniqueAIPlayerNameForColor(players[i].PlayerColor);
                }                            

                break;
            }            
        }
    }

    private void OnPlayerTypeChanged(PlayerListElement sender)
    {
        updateButtonsStatus();
    }

    /// <summary>
    /// Builds a random table: it clears all rows, adds 2 to 5 new rows (Random.Range with ints
    /// excludes 6), then gives each non-Human row a random type.
    /// </summary>
    private void OnRandomButtonClicked()
    {
        //deleting all the players
        for (int i = players.Count - 1; i >= 0; i--)
        {
            // Goes from the last index down because removePlayer shrinks the list.
            removePlayer(i);
        }

        //adding necessary amount of new players
        int amountOfPlayers = Random.Range(2, 6);
        while (players.Count < amountOfPlayers)
        {
            addNewPlayer();
        }

        //changing non-human players' types randomly
        for (int i = 0; i < players.Count; i++)
        {
            if(PlayerType.Human != players[i].PlayerType)
            {
                // The int overload picks 1, 2 or 3 and never 4.
                players[i].PlayerType = (PlayerType)Random.Range(1, 4);
            }
        }

        updateButtonsStatus();
    }

    /// <summary>
    /// Returns six flags indexed by PlayerColor value, all true to start. A slot is cleared for
    /// each color above NoColor that a row holds, so NoColor rows never block a slot.
    /// </summary>
    protected List<bool> getColorsAvailableFlags()
    {
        List<bool> result = new List<bool>();
        for (int i = 0; i < 6; i++)
        {
            result.Add(true);            
        }

        for (int i = 0; i < players.Count; i++)
        {
            if (PlayerColor.NoColor < players[i].PlayerColor)
            {
                result[(int)players[i].PlayerColor] = false;
            }
        }

        return result;
    }

    protected List<PlayerColor> getUntakenColorsList()
    {
        List<bool> availableColorsFlag = getColorsAvailableFlags();
        List<PlayerColor> result = new List<PlayerColor>();
        // Starts at 1, so index 0 is never offered as a color.
        for (int i = 1; i < availableColorsFlag.Count; i++)
        {
            if (availableColorsFlag[i])
            {
                result.Add((PlayerColor)i);
            }
        }

        return result;
    }

    protected PlayerColor getRandomAvailableColor()
    {
        // Returns NoColor when all slots from 1 to 5 are taken.
        PlayerColor resultColor = PlayerColor.NoColor;
        List<PlayerColor> availableColors = getUntakenColorsList();

        if (availableColors.Count > 0)
        {
            resultColor = availableColors[Random.Range(0, availableColors.Count)];
        }

        return resultColor;
    }

    protected void updateButtonsStatus()
    {
        // confirmButton comes from MainMenuWindowTemplate.
        addPlayerButton.interactable = players.Count < 5;
        confirmButton.interactable = isCurrentPlayersListLegalForStartGame();
    }

    private List<NewGameData.PlayerData> getCurrentPlayerDataList()
    {
        List<NewGameData.PlayerData> result = new List<NewGameData.PlayerData>();
        NewGameData.PlayerData playerData;

        for (int i = 0; i < players.Count; i++)
        {
            playerData = new NewGameData.PlayerData
            {
                PlayerName = players[i].PlayerName,
                PlayerColor = players[i].PlayerColor,
                PlayerType = players[i].PlayerType
            };

            // Updating the row as well as the data marks the color taken, so later rows in this
            // loop cannot draw the same random color.
            if(players[i].PlayerColor == PlayerColor.NoColor)
            {
                players[i].PlayerColor = getRandomAvailableColor();
                playerData.PlayerColor = players[i].PlayerColor;
            }

            result.Add(playerData);
        }

        return result;
    }

    private void loadPreferredPlayerSettings()
    {
        List<NewGameData.PlayerData> preferedPlayersDataList = GlobalPrefs.GetPlayersPreferredData();
        setPlayerListFromList(preferedPlayersDataList);
    }

    /// <summary>
    /// Resizes the rows to match playersDataList. Extra rows are removed from the end, and new rows
    /// are added when the index reaches the current count. Every row is then overwritten with the
    /// stored color, name and type, which replaces any values addNewPlayer chose.
    /// </summary>
    private void setPlayerListFromList(List<NewGameData.PlayerData> playersDataList)
    {        
        for (int i = players.Count - 1; i >= playersDataList.Count; i--)
        {
            removePlayer(i);
        }

        for (int i = 0; i < playersDataList.Count; i++)
        {
            if(players.Count == i)
            {
                addNewPlayer();
            }

            players[i].PlayerColor = playersDataList[i].PlayerColor;
            players[i].PlayerName = playersDataList[i].PlayerName;
            players[i].PlayerType = playersDataList[i].PlayerType;
        }

        updateButtonsStatus();        
    }
}
