using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class SafeAreaResizer : MonoBehaviour 
{
    [SerializeField]
    private MainCanvasManager mainCanvasManager = null;

    [SerializeField]
    private RectTransform safeAreaTransform = null;

    private ScreenOrientation lastOrientation;

    public delegate void OnSafeAreaResizeEventHandler();
    public event OnSafeAreaResizeEventHandler OnSafeAreaResize;

    private void Awake()
    {
        if (safeAreaTransform == null)
        {
            // Falls back to a child named "SafeArea" when the field is not set in the inspector.
            safeAreaTransform = transform.Find("SafeArea") as RectTransform;
        }
    }

    private void Start() 
    {
        applySafeArea();
    }

    private void OnEnable()
    {
        mainCanvasManager.OnMainCanvasReferenceResolutionChanged += OnReferencedResolutionChanged;
    }

    private void OnDisable()
    {
        mainCanvasManager.OnMainCanvasReferenceResolutionChanged -= OnReferencedResolutionChanged;
    }

    private void OnReferencedResolutionChanged(MainCanvasManager sender)
    {
        applySafeArea();
    }

    private void Update() 
    {
        // Orientation is polled every frame, and the layout is reapplied only when it changes.
        if (Screen.orientation != lastOrientation)
        {
            lastOrientation = Screen.orientation;
            applySafeArea();
        }    
    }

    private void applySafeArea()
    {
        if (safeAreaTransform != null)
        {
            Rect safeArea = Screen.safeArea; // Pozycja safe area w back buffer (pozycja na ekranie w pikselach w układzie punkt tu levy dolny)
            Vector2 referenceResolutionSize = mainCanvasManager.ReferenceResolution; // Rozmiar całego ekranu w jednostach referencyjnych Canvas
            Vector2 screenSize = new Vector2(Screen.width, Screen.height); // Rozmiar ekranu w pikselach

            Vector2 newSafeAreaSize = safeArea.size; // Rozmiar safearea w pikselach
            // Converts pixels to reference units. Example: a 2200 px safe width on a 2436 px
            // screen with reference width 1920 gives 2200 * 1920 / 2436 ≈ 1734.
            newSafeAreaSize.x = newSafeAreaSize.x * referenceResolutionSize.x / screenSize.x; // Konwersja rozmiaru z pikseli dla osi x
            // Vertical insets are ignored; the height is not taken from the safe area.
            newSafeAreaSize.y = referenceResolutionSize.y; // Konwersja rozmiaru z pikseli dla osi y
            // In the example, 1920 - 1734 = 186 units are cut from the width.
            float emptyArea = referenceResolutionSize.x - newSafeAreaSize.x; // szerokość safearea w jednostach referencyjnych równa sie referencyjnej szerokości rozmiarów wyświetlacza minus referencyjna szerokośc safearea

            // Centered anchors and pivot make sizeDelta the real size. The cut width is split
            // evenly left and right, whatever the safe area's x offset.
            safeAreaTransform.anchorMin = new Vector2(0.5f, 0.5f);
            safeAreaTransform.anchorMax = new Vector2(0.5f, 0.5f);
            safeAreaTransform.pivot = new Vector2(0.5f, 0.5f);
            // Gives the same value as computed above: (reference width - emptyArea, reference
            // height).
            newSafeAreaSize = referenceResolutionSize - new Vector2(emptyArea, 0); // Chcemy aby nasz transform miał rozmiar taki jak urządzenie ma ścieków wyświetlacza

            safeAreaTransform.anchoredPosition = new Vector2(0, 0);
            safeAreaTransform.sizeDelta = newSafeAreaSize;
        }

        // Raised even when there is no transform to resize, so listeners refresh on every call.
        if (OnSafeAreaResize != null)
        {
            OnSafeAreaResize();
        }
    }
}
