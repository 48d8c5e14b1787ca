/*
 * One purchasable item in a shop list. Setup stores the in-app product id, and Refresh shows the
 * buy buttons, price and discount from the bought state and the price string Purchaser returns.
 * Either buy button raises OnBuyClicked with this element, so the list can tell which item was
 * chosen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PurchasableListElement : MonoBehaviour
{
    [SerializeField]
    private Button buyButton;

    [SerializeField]
    private Button buyButtonWithLockIcon;

    [SerializeField]
    private Image priceTicket;

    [SerializeField]
    private Text priceLabel;

    [SerializeField]
    private Image promoTicket;

    [SerializeField]
    private Text promoLabel;

    private int profitPercent = 0;

    private string inAppId = string.Empty;

    public delegate void OnPurchasableListElementEventHandler(PurchasableListElement sender);
    public event OnPurchasableListElementEventHandler OnBuyClicked;

    private void Awake()
    {
        if (buyButton != null)
        {
            buyButton.onClick.AddListener(() => { OnBuyButtonClicked(); });
        }

        if (buyButtonWithLockIcon != null)
        {
            buyButtonWithLockIcon.onClick.AddListener(() => { OnBuyButtonClicked(); });
        }
    }

    /// <summary>
    /// Must run before Refresh, because inAppId starts out empty.
    /// </summary>
    public void Setup(string inAppId, int profitPercent = 0)
    {
        this.inAppId = inAppId;
        Refresh(profitPercent);
    }
    
    public void Refresh(int profitPercent = 0)
    {
        bool isBought = GlobalConsts.IsBought(inAppId);
        this.profitPercent = profitPercent;

        // Both buy buttons share the same visibility, and both are hidden once the product counts
        // as bought.
        buyButton.gameObject.SetActive(!isBought);
        buyButtonWithLockIcon.gameObject.SetActive(!isBought);

        priceLabel.text = Purchaser.Instance.GetPriceStringOfProduct(inAppId);
        // The price ticket appears only when Purchaser returns a non-empty price and the item is
        // not bought.
        priceTicket.gameObject.SetActive(!string.IsNullOrEmpty(priceLabel.text) && !isBought);

        promoTicket.gameObject.SetActive(profitPercent > 0);
        // The label is always set even when its ticket is hidden. A profitPercent of 25 gives
        // "-25%".
        promoLabel.text = "-" + profitPercent.ToString() + "%";
    }

    private void OnBuyButtonClicked()
    {
        if(OnBuyClicked != null)
        {
            OnBuyClicked(this);
        }
    }
}
