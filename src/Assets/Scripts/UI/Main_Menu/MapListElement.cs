/*
 * One entry in the map list. It shows a map's icon, name, description, price and bought state,
 * taken from GlobalConsts and Purchaser, and raises OnMapClicked or OnBuyMapClicked for the owning
 * list. Setup sets MapNumber and must come first; Refresh can be called again later to update the
 * text, price and buy buttons. The info button fades the main content out to reveal the
 * description, and the close button fades it back in. The CanvasGroup's blocksRaycasts flag
 * records which of the two states is shown and decides which of those two buttons is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MapListElement : MonoBehaviour
{
	//----- serialized -----
	[SerializeField]
	private Image mapIcon = null;
	[SerializeField]
	private Text mapNameLabel = null;
	[SerializeField]
	private Text mapDescriptionLabel = null;
	[SerializeField]
	private Button mapButton = null;
	[SerializeField]
	private Button buyMapButton = null;
	[SerializeField]
	private Button lockButton = null;
	[SerializeField]
	private Button infoButton = null;
	[SerializeField]
	private Button closeInfoButton = null;
	[SerializeField]
	private Image priceTicket = null;
	[SerializeField]
	private Text priceLabel = null;
	[SerializeField]
	private GameObject newRulesContainer = null;
	[SerializeField]
	private CanvasGroup mainContentCanvasGroup = null;
	//----- normal -----
	public delegate void OnMapSelectHandler(MapListElement sender);
	public event OnMapSelectHandler OnMapClicked;
	public event OnMapSelectHandler OnBuyMapClicked;

	public int MapNumber { get; private set; }

	/// <summary>
	/// This is the minimum best-fit size for the description text. Refresh raises it to 18 when
	/// IsAsianLanguageExeptKoreanSet is true.
	/// </summary>
	private const int defaultMinFontSize = 16;

	//------ Awake, OnEnable itp ----------
	private void Awake()
	{
		if (buyMapButton != null)
		{
			buyMapButton.onClick.AddListener(delegate ()
			{
				OnBuyMapButtonClicked();
			});
		}

		if (lockButton != null)
		{
			// The lock button acts as a second buy button and raises the same event.
			lockButton.onClick.AddListener(delegate ()
			{
				OnBuyMapButtonClicked();
			});
		}

		if (mapButton != null)
		{
			mapButton.onClick.AddListener(delegate ()
			{
				OnMapButtonClicked();
			});
		}

		if (infoButton != null)
		{
			infoButton.onClick.AddListener(delegate ()
			{
				OnInfoButtonClicked();
			});
		}

		if (closeInfoButton != null)
		{
			closeInfoButton.onClick.AddListener(delegate ()
			{
				OnCloseInfoButtonClicked();
			});
		}
	}

	/// <summary>
	/// The content is reset without animation, so it is already fully opaque on the first frame.
	/// </summary>
	private void OnEnable()
	{
		//zawsze, gdy dostajemy się do MapsWindow po włączeniu gry to mapa jest bez opisu
		setMapDescriptionVisibility(false, false);
	}

	//----------------------
	//ustawia info

	public void Setup(int mapNumber)
	{
		// MapNumber is set before Refresh because Refresh reads all its data through it.
		// MapsWindow passes numbers starting at 1.
		MapNumber = mapNumber;
		Refresh();

		MapData mapData = GlobalConsts.GetMapData(MapNumber);
		// When the map data has no sprite name, the icon keeps its current sprite.
		if (!string.IsNullOrEmpty(mapData.MapSpriteName))
		{
			mapIcon.sprite = QuanovoAtlasesCollector.Instance.MapsLowAtlas.GetSpriteByName(mapData.MapSpriteName);
		}
		if (newRulesContainer != null)
		{
			newRulesContainer.SetActive(mapData.HasAdditionalRules());
		}
	}

	//siebie
	public void Refresh()
	{
		MapData mapData = GlobalConsts.GetMapData(MapNumber);
		mapNameLabel.text = mapData.MapName;
		mapDescriptionLabel.text = mapData.MapDescription;
		if (GlobalPrefs.IsAsianLanguageExeptKoreanSet())
		{
			mapDescriptionLabel.resizeTextMinSize = 18;
		}
		else
		{
			mapDescriptionLabel.resizeTextMinSize = defaultMinFontSize;
		}
		// Both the buy and the lock buttons disappear once the map is bought.
		buyMapButton.gameObject.SetActive(!mapData.IsBought);
		lockButton.gameObject.SetActive(!mapData.IsBought);

		priceLabel.text = Purchaser.Instance.GetPriceStringOfProduct(GlobalConsts.GetMapInAppID(MapNumber));
		// The price ticket shows only for an unbought map whose price string from Purchaser is
		// non-empty.
		priceTicket.gameObject.SetActive(!string.IsNullOrEmpty(priceLabel.text) && !mapData.IsBought);

		refreshInfoButtons();
	}

	//------ logika -----------
	public void OnMapButtonClicked()
	{
		// A click counts only when the content is fully opaque. Clicks while the description is
		// shown, or during a fade, are ignored.
		if (mainContentCanvasGroup.alpha == 1f && OnMapClicked != null)
		{
			OnMapClicked(this);
		}
	}

	private void OnBuyMapButtonClicked()
	{
		if (OnBuyMapClicked != null)
		{
			OnBuyMapClicked(this);
		}
	}

	private void OnInfoButtonClicked()
	{
		setMapDescriptionVisibility(true, true);
	}

	private void OnCloseInfoButtonClicked()
	{
		setMapDescriptionVisibility(false, true);
	}

	private void setMapDescriptionVisibility(bool visible, bool animated = true)
	{
		if (mainContentCanvasGroup != null)
		{
			// blocksRaycasts changes at once, before any fade, and refreshInfoButtons reads it, so
			// the buttons swap immediately. For example, visible true gives target alpha 0 with
			// raycasts off.
			mainContentCanvasGroup.blocksRaycasts = !visible;
			float alphaValue = visible ? 0f : 1f;
			if (animated)
			{
				StartCoroutine(iTweenUI.FadeCanvasGroupToAlpha(mainContentCanvasGroup, alphaValue, 0.4f, this, iTween.EaseType.linear));
			}
			else
			{
				mainContentCanvasGroup.alpha = alphaValue;
			}
			refreshInfoButtons();
		}
	}

	private void refreshInfoButtons()
	{
		if (mainContentCanvasGroup != null)
		{
			// Because hasDescription is fixed at true, the info button shows exactly when the
			// content blocks raycasts, and the close button shows exactly when it does not.
			bool hasDescription = true;
			if (infoButton != null)
			{
				infoButton.gameObject.SetActive(hasDescription && mainContentCanvasGroup.blocksRaycasts);
			}
			if (closeInfoButton != null)
			{
				closeInfoButton.gameObject.SetActive(hasDescription && !mainContentCanvasGroup.blocksRaycasts);
			}
		}
	}
}
