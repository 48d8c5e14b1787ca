using UnityEngine;
using UnityEngine.UI;

public class GameSettingsPanel : MonoBehaviour
{
    [SerializeField] private Toggle goodsTokensToggle;
    [SerializeField] private Toggle threeGamesSetToggle;
    [SerializeField] private Toggle mountainsExpansionToggle;
    [SerializeField] private Button lockedMountainsExpansionButton;
    [SerializeField] private Text mountiansPriceLabel;
    [SerializeField] private HorizontalLayoutGroup mountainsBuyControlsContainer;

    //Delegates
    public delegate void OnBuyMountainsExpansionButtonClickedHandler();

    //Events
    /// <summary>
    /// Occurs when 'Buy Mountains' button has been clicked
    /// </summary>
    public event OnBuyMountainsExpansionButtonClickedHandler OnBuyMountainsExpansionButtonClickedEvent;
    /// <summary>
    /// Occurs when locked 'Mountains Expansion' button has been clicked
    /// </summary>
    public event OnBuyMountainsExpansionButtonClickedHandler OnLockedMountainsExpansionButtonClickedEvent;

    /// <summary>
    /// Gets or sets Good Tokens toggle ON/OF state.
    /// </summary>
    public bool GoodTokens
    {
        get
        {
            return goodsTokensToggle.isOn;
        }
        set
        {
            goodsTokensToggle.isOn = value;

        }
    }
        
    /// <summary>
    /// Gets or sets Three Games Set toggle ON/OFF state.
    /// </summary>
    public bool ThreeGamesSet
    {
        get
        {
            return threeGamesSetToggle.isOn;
        }
        set
        {
            threeGamesSetToggle.isOn = value;
        }
    }

    /// <summary>
    /// Gets or sets Mountains Expansion toggle ON/OFF state.
    /// </summary>
    public bool MountainsExpansion
    {
        get
        {
            return mountainsExpansionToggle.isOn;
        }
        set
        {
            mountainsExpansionToggle.isOn = value;
        }
    }

    /// <summary>
    /// The mountains toggle starts on only if it is preferred and also bought. The preference alone
    /// does not turn it on.
    /// </summary>
    private void Awake()
    {
        mountainsExpansionToggle.isOn = GlobalPrefs.MountainsPreferred && GlobalConsts.IsBought(GlobalConsts.GetMountainsExpansionInAppID());
        goodsTokensToggle.isOn = GlobalPrefs.GoodTokensPreferred;
        threeGamesSetToggle.isOn = GlobalPrefs.ThreeGamesSetPreferred;

        if (lockedMountainsExpansionButton != null)
        {
            lockedMountainsExpansionButton.onClick.AddListener(() =>
            {
                OnLockedMountainsExpansionButtonClicked();
            });
        }
    }
    /// <summary>
    /// Overview:
    /// Register purchaser event
    /// 
    /// Implementation:
    /// registers event in purchaser OnAnyPurchaseSucces
    /// </summary>
    private void OnEnable()
    {
        // Refreshing first picks up purchases made while the panel was disabled. Then this also
        // runs before saveGameData, so an unbought expansion is saved as off.
        RefreshMountainsControls();

        Purchaser.Instance.OnAnyPurchaseSucces += OnAnyPurchaseSucces;

        //for now save all game data when settings panel is opened
        saveGameData();
    }
    /// <summary>
    /// Overview:
    /// Remove purchaser event
    /// 
    /// Implementation:
    /// unregisters to event in purchaser OnAnyPurchaseSucces
    /// </summary>
    private void OnDisable()
    {
        // This matches the subscription in OnEnable, so each enable adds exactly one handler.
        Purchaser.Instance.OnAnyPurchaseSucces -= OnAnyPurchaseSucces;
    }

    /// <summary>
    /// locked mountains expansion button has been clicked
    /// </summary>
    private void OnLockedMountainsExpansionButtonClicked()
    {
        // With no subscriber, the click does nothing.
        if (OnLockedMountainsExpansionButtonClickedEvent != null)
        {
            OnLockedMountainsExpansionButtonClickedEvent();
        }
    }

    /// <summary>
    /// buy mountains expansion button has been clicked
    /// </summary>
    private void OnBuyMountainsExpansionButtonClicked()
    {
        if (OnBuyMountainsExpansionButtonClickedEvent != null)
        {
            OnBuyMountainsExpansionButtonClickedEvent();
        }
    }
        
    /// <summary>
    /// Refreshes mountains expansion controls according to its purchase state
    /// </summary>
    public void RefreshMountainsControls()
    {
        bool mountainsExpansionIsBought = GlobalConsts.IsBought(GlobalConsts.GetMountainsExpansionInAppID());

        mountainsExpansionToggle.interactable = mountainsExpansionIsBought;

        if (lockedMountainsExpansionButton != null)
        {
            lockedMountainsExpansionButton.gameObject.SetActive(!mountainsExpansionIsBought);
        }

        // Forcing the toggle off when the expansion is not bought stops a stored preference from
        // enabling the expansion rules. The toggle is also hidden and made non-interactable.
        if (mountainsExpansionIsBought == false)
        {
            mountainsExpansionToggle.isOn = false;
        }

        mountainsExpansionToggle.gameObject.SetActive(mountainsExpansionIsBought);

        mountainsBuyControlsContainer.gameObject.SetActive(!mountainsExpansionIsBought);

        // The price text is always refreshed, even when the buy controls are hidden.
        mountiansPriceLabel.text = Purchaser.Instance.GetPriceStringOfProduct(GlobalConsts.GetMountainsExpansionInAppID());
    }

    /// <summary>
    /// Saving on every change keeps NewGameData in step with the three toggles.
    /// </summary>
    public void OnToggleValueChanged()
    {
        saveGameData();
    }

    /// <summary>
    /// Copies the current toggle states into NewGameData.Instance and overwrites its previous
    /// values.
    /// </summary>
    private void saveGameData()
    {
        NewGameData.Instance.GoodTokens = GoodTokens;
        NewGameData.Instance.ThreeGamesSet = ThreeGamesSet;
        NewGameData.Instance.MountainsExpansionRules = MountainsExpansion;
    } 

    /// <summary>
    /// Runs for any successful purchase, not just the mountains expansion, so the purchase state is
    /// read again each time.
    /// </summary>
    private void OnAnyPurchaseSucces(Purchaser sender)
    {
        RefreshMountainsControls();
    }
}
