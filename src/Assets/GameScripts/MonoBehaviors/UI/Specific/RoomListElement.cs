/*
 * One row in a list of online rooms. Setup stores the RoomGameInfo with its room name and map
 * number, sets the map icon, and then calls the virtual setupRightContent. That fills the labels
 * and expansion icons, and Refresh re-runs it with the stored info. The select button raises
 * OnSelectListElement with this row, and the Selectable property forwards to the same button's
 * interactable state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RoomListElement : MonoBehaviour
{
    [SerializeField]
    protected Image mapIcon = null;

    [SerializeField]
    protected Image mapLockedIcon = null;

    [SerializeField]
    protected Text headerLabel = null;

    [SerializeField]
    protected Text mapNameLabel = null;

    [SerializeField]
    protected Text playersAmountLabel = null;

    [SerializeField]
    protected Localize syncStateLocalization = null;

    [SerializeField]
    protected Localize selectButtonLocalization = null;

    [SerializeField]
    protected ButtonWithGraphicsContent selectButton = null;

    //Expansions
    //Goods tokens

    [SerializeField]
    protected Image goodsTokenIcon = null;

    [SerializeField]
    protected Image threeGamesSetIcon = null;

    [SerializeField]
    protected Image mountainsExpansionIcon = null;

    [SerializeField]
    protected Image mountainsExpansionLockedIcon = null;

    public string RoomID
    {
        get;
        private set;
    }

    public int MapNumber
    {
        get;
        private set;
    }

    public RoomGameInfo RoomGameInfo
    {
        get;
        protected set;
    }

    public bool Selectable
    {
        get
        {
            return selectButton.interactable;
        }

        set
        {
            selectButton.interactable = value;
        }
    }
    

    public delegate void OnSelectListElementHandler(RoomListElement sender);
    public event OnSelectListElementHandler OnSelectListElement;

    protected void Awake()
    {
        if (selectButton != null)
        {
            selectButton.onClick.AddListener(() => { OnSelectButtonClicked();});
        }
    }
    
    public virtual void Setup(RoomGameInfo roomGameInfo)
    {
        MapData mapData = GlobalConsts.GetMapData(roomGameInfo.MapNumber);

        this.RoomGameInfo = roomGameInfo;
        // The room's RoomName becomes the row's RoomID.
        this.RoomID = roomGameInfo.RoomName;
        this.MapNumber = roomGameInfo.MapNumber;

        // With an empty sprite name the map icon keeps whatever sprite it already had.
        if (!string.IsNullOrEmpty(mapData.MapIconSpriteName))
        {
            mapIcon.sprite = QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName(mapData.MapIconSpriteName); ;
        }
        // Setup always hides the map lock icon.
        mapLockedIcon.gameObject.SetActive(false);

        setupRightContent();        
    }

    public void Refresh()
    {
        setupRightContent();
    }

    /// <summary>
    /// Overridden in SavedRoomListElement, which calls this first and then adds turn details.
    /// Labels are filled only when RoomGameInfo is set.
    /// </summary>
    protected virtual void setupRightContent()
    {
        MapData mapData = GlobalConsts.GetMapData(MapNumber);

        if (RoomGameInfo != null)
        {
            headerLabel.text = RoomGameInfo.DisplayRoomName;
            mapNameLabel.text = mapData.MapName;
            playersAmountLabel.text = RoomGameInfo.PlayersCount.ToString();
            syncStateLocalization.SetKey(RoomGameInfo.SynchronousGame ? "Synchronous" : "Asynchronous");

            goodsTokenIcon.gameObject.SetActive(RoomGameInfo.GoodTokens);
            threeGamesSetIcon.gameObject.SetActive(RoomGameInfo.ThreeGamesSet);
            mountainsExpansionIcon.gameObject.SetActive(RoomGameInfo.MountainsExpansion);
            // The mountains lock icon is hidden only when the expansion is on. Otherwise its state
            // is left unchanged.
            if(RoomGameInfo.MountainsExpansion)
            {
                mountainsExpansionLockedIcon.gameObject.SetActive(false);
            }
        }
    }

    public void OnSelectButtonClicked()
    {
        if (OnSelectListElement != null)
        {
            OnSelectListElement(this);
        }
    }    
}
