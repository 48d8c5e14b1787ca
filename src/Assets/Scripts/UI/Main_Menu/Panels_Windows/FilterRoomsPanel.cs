/*
 * Holds the room-list filter controls: a map dropdown, a name search field and three buttons that
 * each cycle a filter through no effect, keep rooms with the flag, and keep rooms without it. Any
 * change to these raises OnFilterStateHasChanged with this panel as sender. FilterRoomsList
 * removes non-matching rooms from the given list in place and returns that same list. Button
 * sprites are redrawn from the stored states on enable, on click and when filters are cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FilterRoomsPanel : MonoBehaviour
{
    [SerializeField] private Dropdown mapsDropdown;
    [SerializeField] private InputField searchByNameInput;

    [SerializeField] private Button goodTokensButton;
    [SerializeField] private Button threeGamesSetButton;
    [SerializeField] private Button mountainsButton;

    [SerializeField] private Sprite goodTokensPositiveStateSprite;
    [SerializeField] private Sprite goodTokensNegativeStateSprite;
    [SerializeField] private Sprite goodTokensNoAffectStateSprite;

    [SerializeField] private Sprite threeGamesSetPositiveStateSprite;
    [SerializeField] private Sprite threeGamesSetNegativeStateSprite;
    [SerializeField] private Sprite threeGamesSetNoAffectStateSprite;

    [SerializeField] private Sprite mountainsPositiveStateSprite;
    [SerializeField] private Sprite mountainsNegativeStateSprite;
    [SerializeField] private Sprite mountainsNoAffectStateSprite;

    /// <summary>
    /// The three filter states live only in these fields, not in the buttons, so
    /// updateFiltersSprites must run after any change for the buttons to match.
    /// </summary>
    private TogglesFilterButtonState goodTokenFilterState = TogglesFilterButtonState.NoAffect;
    private TogglesFilterButtonState threeGamesSetFilterState = TogglesFilterButtonState.NoAffect;
    private TogglesFilterButtonState mountainsFilterState = TogglesFilterButtonState.NoAffect;

    //Delegates
    public delegate void OnFilterStateHasChangedHandler(FilterRoomsPanel sender);
    //Events
    public event OnFilterStateHasChangedHandler OnFilterStateHasChanged;

    /// <summary>
    /// Member order matters: getNextStateForState steps by adding 1, giving the cycle NoAffect,
    /// PositiveFilter, NegativeFilter, back to NoAffect.
    /// </summary>
    protected enum TogglesFilterButtonState
    {
        NoAffect = 0, PositiveFilter, NegativeFilter
    }


    /// <summary>
    /// True when the dropdown is off index 0, the search text is non-empty, or any toggle state is
    /// not NoAffect; it reads the controls directly, so they must be assigned.
    /// </summary>
    public bool IsAnyFilterOn
    {
        get
        {
            bool stateIsOn = false;

            if(mapsDropdown.value != 0 || (string.IsNullOrEmpty(searchByNameInput.text) == false) || goodTokenFilterState != TogglesFilterButtonState.NoAffect || threeGamesSetFilterState != TogglesFilterButtonState.NoAffect || mountainsFilterState != TogglesFilterButtonState.NoAffect)
            {
                stateIsOn = true;
            }

            return stateIsOn;
        }
    }

    /// <summary>
    /// Setting the dropdown value and input text from code can invoke their onValueChanged
    /// listeners, raising OnFilterStateHasChanged before the toggle states below are reset;
    /// resetting the toggles raises no event.
    /// </summary>
    public void ClearAllFillters()
    {
        mapsDropdown.value = 0;
        searchByNameInput.text = string.Empty;

        goodTokenFilterState = TogglesFilterButtonState.NoAffect;
        threeGamesSetFilterState = TogglesFilterButtonState.NoAffect;
        mountainsFilterState = TogglesFilterButtonState.NoAffect;

        updateFiltersSprites();
    }

    /// <summary>
    /// Mutates the passed list rather than copying it, so the caller's list loses filtered rooms.
    /// Each active filter removes only non-matching rooms, so the result meets all of them; an
    /// empty list passes through unchanged.
    /// </summary>
    public List<RoomGameInfo> FilterRoomsList(List<RoomGameInfo> roomsListToFilter)
    {
        if (mapsDropdown.value != 0)
        {
            // Loops run backwards so RemoveAt, which shifts later items down, never skips an
            // unchecked room.
            for (int i = roomsListToFilter.Count - 1; i >= 0; i--)
            {
                // Dropdown index equals map number because Awake puts the all-maps option at 0 and
                // map i+1 at index i+1; e.g. value 3 keeps only rooms with MapNumber 3. This holds
                // when the dropdown had no options before Awake, since AddOptions appends.
                if (roomsListToFilter[i].MapNumber != (mapsDropdown.value))
                {
                    roomsListToFilter.RemoveAt(i);
                }
            }
        }

        if(goodTokenFilterState != TogglesFilterButtonState.NoAffect)
        {
            // PositiveFilter keeps rooms whose flag is true and NegativeFilter keeps rooms whose
            // flag is false; the two filters below use the same mapping.
            bool isOn = false;

            if(goodTokenFilterState == TogglesFilterButtonState.PositiveFilter)
            {
                isOn = true;
            }

            for (int i = roomsListToFilter.Count - 1; i >= 0; i--)
            {
                if (roomsListToFilter[i].GoodTokens != isOn)
                {
                    roomsListToFilter.RemoveAt(i);
                }
            }
        }

        if(threeGamesSetFilterState != TogglesFilterButtonState.NoAffect)
        {
            bool isOn = false;

            if(threeGamesSetFilterState == TogglesFilterButtonState.PositiveFilter)
            {
                isOn = true;
            }

            for (int i = roomsListToFilter.Count - 1; i >= 0; i--)
            {
                if (roomsListToFilter[i].ThreeGamesSet != isOn)
                {
                    roomsListToFilter.RemoveAt(i);
                }
            }
        }

        if(mountainsFilterState != TogglesFilterButtonState.NoAffect)
        {
            bool isOn = false;

            if (mountainsFilterState == TogglesFilterButtonState.PositiveFilter)
            {
                isOn = true;
            }

            for (int i = roomsListToFilter.Count - 1; i >= 0; i--)
            {
                if (roomsListToFilter[i].MountainsExpansion != isOn)
                {
                    roomsListToFilter.RemoveAt(i);
                }
            }
        }

        if (string.IsNullOrEmpty(searchByNameInput.text) == false)
        {
            // Both sides are upper-cased with the invariant culture, making this a
            // case-insensitive substring test; e.g. "ab" matches a room named "Table".
            string filterText = searchByNameInput.text.ToUpperInvariant();

            for (int i = roomsListToFilter.Count - 1; i >= 0; i--)
            {
                if (roomsListToFilter[i].DisplayRoomName.ToUpperInvariant().Contains(filterText) == false)
                {
                        roomsListToFilter.RemoveAt(i);
                }
            }
        }

        return roomsListToFilter;
    }

    protected void Awake()
    {

        if (mapsDropdown != null)
        {
            List<string> dropdownOptions = new List<string>();

            // Index 0 is the localized all-maps entry, followed by GlobalConsts.MapsCount names
            // for map numbers 1 upward; FilterRoomsList relies on this layout.
            dropdownOptions.Add(Localization.Get("AllMapsKey"));

            for (int i = 0; i < GlobalConsts.MapsCount; i++)
            {
                dropdownOptions.Add(GlobalConsts.GetMapName(i + 1));
            }

            mapsDropdown.AddOptions(dropdownOptions);
        }
        if (mapsDropdown != null)
        {
            // Both listeners ignore the new value and only forward a change notification;
            // FilterRoomsList and IsAnyFilterOn read the current value themselves.
            mapsDropdown.onValueChanged.AddListener((int newValue) =>
            {
                OnMapsDropdownValueHasChanged();
            });
        }

        if (searchByNameInput != null)
        {
            searchByNameInput.onValueChanged.AddListener((string newValue) =>
            {
                OnSearchByNameInputValueHasChanged();
            });
        }

        if (goodTokensButton != null)
        {
            // All three buttons share OnToggleFillterClicked, which tells them apart by reference.
            goodTokensButton.onClick.AddListener(() =>
            {
                OnToggleFillterClicked(goodTokensButton);
            });
        }
        if (threeGamesSetButton != null)
        {
            threeGamesSetButton.onClick.AddListener(() =>
            {
                OnToggleFillterClicked(threeGamesSetButton);
            });
        }
        if (mountainsButton != null)
        {
            mountainsButton.onClick.AddListener(() =>
            {
                OnToggleFillterClicked(mountainsButton);
            });
        }
    }

    protected void OnEnable()
    {
        // Redraws the button sprites so they show the stored states whenever the panel is enabled.
        updateFiltersSprites();
    }

    protected void updateFiltersSprites()
    {
        goodTokensButton.image.sprite = getGoodTokenFilterSpriteForState(goodTokenFilterState);
        threeGamesSetButton.image.sprite = getThreeGamesSetFilterSpriteForState(threeGamesSetFilterState);
        mountainsButton.image.sprite = getMountainsFilterSpriteForState(mountainsFilterState);
    }

    /// <summary>
    /// A button that is none of the three changes no state but still causes a sprite redraw and the
    /// change event.
    /// </summary>
    protected void OnToggleFillterClicked(Button clickedToggle)
    {
        if(object.ReferenceEquals(clickedToggle, goodTokensButton))
        {
            goodTokenFilterState = getNextStateForState(goodTokenFilterState);
        }
        else if(object.ReferenceEquals(clickedToggle, threeGamesSetButton))
        {
            threeGamesSetFilterState = getNextStateForState(threeGamesSetFilterState);
        }
        else if(object.ReferenceEquals(clickedToggle, mountainsButton))
        {
            mountainsFilterState = getNextStateForState(mountainsFilterState);
        }

        updateFiltersSprites();

        callOnFillterStateHasChanged();
    }

    protected void OnMapsDropdownValueHasChanged()
    {
        callOnFillterStateHasChanged();
    }

    protected void OnSearchByNameInputValueHasChanged()
    {
        callOnFillterStateHasChanged();
    }
    
    /// <summary>
    /// NoAffect (0) becomes PositiveFilter (1), PositiveFilter becomes NegativeFilter (2), and
    /// NegativeFilter wraps to NoAffect instead of stepping past the last member.
    /// </summary>
    protected static TogglesFilterButtonState getNextStateForState(TogglesFilterButtonState state)
    {
        if(state == TogglesFilterButtonState.NegativeFilter)
        {
            state = TogglesFilterButtonState.NoAffect;
        }
        else
        {
            state = state + 1;
        }

        return state;
    }

    protected void callOnFillterStateHasChanged()
    {
        // Skips the call when no handler is subscribed, since invoking a null delegate throws.
        if(OnFilterStateHasChanged != null)
        {
            OnFilterStateHasChanged(this);
        }
    }

    /// <summary>
    /// Any state other than the two handled cases, including NoAffect, returns the no-effect
    /// sprite; the two methods below follow the same pattern for their buttons.
    /// </summary>
    protected Sprite getGoodTokenFilterSpriteForState(TogglesFilterButtonState state)
    {
        Sprite image = goodTokensNoAffectStateSprite;

        switch (state)
        {
            case TogglesFilterButtonState.PositiveFilter:
                image = goodTokensPositiveStateSprite;
                break;
            case TogglesFilterButtonState.NegativeFilter:
                image = goodTokensNegativeStateSprite;
                break;
        }

        return image;
    }

    protected Sprite getThreeGamesSetFilterSpriteForState(TogglesFilterButtonState state)
    {
        Sprite image = threeGamesSetNoAffectStateSprite;

        switch (state)
        {
            case TogglesFilterButtonState.PositiveFilter:
                image = threeGamesSetPositiveStateSprite;
                break;
            case TogglesFilterButtonState.NegativeFilter:
                image = threeGamesSetNegativeStateSprite;
                break;
        }

        return image;
    }

    protected Sprite getMountainsFilterSpriteForState(TogglesFilterButtonState state)
    {
        Sprite image = mountainsNoAffectStateSprite;

        switch (state)
        {
            case TogglesFilterButtonState.PositiveFilter:
                image = mountainsPositiveStateSprite;
                break;
            case TogglesFilterButtonState.NegativeFilter:
                image = mountainsNegativeStateSprite;
                break;
        }

        return image;
    }

}
