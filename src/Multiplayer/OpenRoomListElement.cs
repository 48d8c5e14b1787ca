/*
 * A room list entry for open rooms. Setup keeps the room's password, and setupRightContent shows a
 * lock icon for password-protected rooms and labels the select button. The buy button raises an
 * event asking listeners to sell the missing map or the mountains expansion.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenRoomListElement : RoomListElement
{
    [SerializeField]
    protected Image roomLockedIcon;

    [SerializeField]
    protected Button buyButton;

    [SerializeField]
    protected Localize buyButtonLocalization;

    protected const string joinLocalizationKey = "JoinKey";
    protected const string buyMapLocalizationKey = "BuyMapKey";
    protected const string buyExtensionLocalizationKey = "BuyExtension";


    public string Password { get; private set; }

    public delegate void OnBuyMapClickedHandler(int mapNumber);
    public delegate void OnBuyMountainsClickedHandler();

    public event OnBuyMapClickedHandler OnBuyMapClicked;
    public event OnBuyMountainsClickedHandler OnBuyMountainsClicked;

    public override void Setup(RoomGameInfo roomGameInfo)
    {
        base.Setup(roomGameInfo);

        Password = roomGameInfo.Password;
    }

    protected void Awake()
    {
        base.Awake();

        // The buy button is optional; without it, no purchase events can fire.
        if (buyButton != null)
        {
            buyButton.onClick.AddListener(() => OnBuyButtonClicked());
        }
    }

    protected override void setupRightContent()
    {
        base.setupRightContent();

        string localizationKey = buyMapLocalizationKey;

        localizationKey = joinLocalizationKey;

        // Any non-empty password marks the room as locked.
        roomLockedIcon.gameObject.SetActive(!string.IsNullOrEmpty(RoomGameInfo.Password));

        // When the local player owns every in-app the room needs, the select button gets the join
        // label; otherwise its label is left unchanged.
        if (RoomGameInfo.HasLocalPlayerAllRequiredInApps())
        {
            selectButton.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(false);
            selectButtonLocalization.SetKey(localizationKey);
        }
        else
        {
            selectButton.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(false);
        }
    }

    protected virtual void OnBuyButtonClicked()
    {
        // The map is checked first, so a player missing both the map and the expansion is offered
        // the map. With the map owned, OnBuyMountainsClicked fires only if the room uses the
        // mountains expansion and it is not bought; with both owned, nothing happens.
        if (!GlobalConsts.IsMapBought(MapNumber))
        {
            if (OnBuyMapClicked != null)
            {
                OnBuyMapClicked.Invoke(MapNumber);
            }
        }
        else
        {
            if (RoomGameInfo.MountainsExpansion && !GlobalConsts.IsBought(GlobalConsts.GetMountainsExpansionInAppID()))
            {
                if (OnBuyMountainsClicked != null)
                {
                    OnBuyMountainsClicked.Invoke();
                }
            }
        }
    }

}
