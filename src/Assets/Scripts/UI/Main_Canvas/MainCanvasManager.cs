using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the canvas scaler's reference resolution tied to the screen's physical height, and exposes
/// the part of the canvas that the edge panels leave uncovered.
/// </summary>
public class MainCanvasManager : MonoBehaviour
{

	#region Delegates

	public delegate void OnMainCanvasReferenceResolutionChangedHandler(MainCanvasManager sender);

	#endregion

	#region Events

	public event OnMainCanvasReferenceResolutionChangedHandler OnMainCanvasReferenceResolutionChanged;

	#endregion

	#region Constants

    /// <summary>
    /// Every computed reference height is clamped into 768..1450 before it is applied.
    /// </summary>
    private const int minimalCustomHeight = 768;
    private const int maximalCustomHeight = 1450;

	#endregion

	#region Serialized properties

	[SerializeField]
	protected RectTransform canvasRectTransform;
	[SerializeField]
	protected CanvasScaler canvasScaler;
	[SerializeField]
	protected RectTransform rightPanel;
	[SerializeField]
	protected RectTransform leftPanel;
	[SerializeField]
	protected RectTransform uppertPanel;
	[SerializeField]
	protected RectTransform bottomPanel;

	#endregion

	#region Private fields

	private Rect visibleScreenSpace;
	private Rect canvasRect;
	private int lastScreenHeightInPixels;
	private int lastScreenWidthInPixels;

	#endregion

	#region Public properties

	/// <summary>
	/// Normalized 0..1 coordinates of the canvas rect. The left and bottom panels set the min
	/// corner, and the right and upper panels set the max corner.
	/// </summary>
	public Rect VisibleScreenSpace { get { return visibleScreenSpace; } }

	public Vector2 ReferenceResolution { get { return canvasScaler.referenceResolution; } }

	#endregion
	
	#region Unity methods

	private void Awake()
	{
        // Runs in Awake so the reference resolution is already set when Start measures the canvas
        // rect.
        refreshUIResolution();
	}

    void Start()
    {
        recalculateVisibleScreenSpace();
    }

    private void Update()
    {
		//jeśli się zmieni orientacja ekranu to refreshujemy wymiary ekranu
		if(lastScreenHeightInPixels != Screen.height 
		   || lastScreenWidthInPixels != Screen.width)
		{
			refreshUIResolution();
		}

		// Checked separately from the screen size, so any change to the canvas rect also refreshes
		// the visible space, including one caused by a new reference resolution.
		if(canvasRect != canvasRectTransform.rect)
		{
			recalculateVisibleScreenSpace();
		}
	}

	#endregion

	#region Private methods

	private void refreshUIResolution()
	{
		bool isLowResolutionMode = false;

		if(isLowResolutionMode)
		{
			//dostosowanio UI do ekranów o wysokości 768px
			float desiredHeightByPixels = 768 + 100;
			Vector2 vec = canvasScaler.referenceResolution;
			vec.y = desiredHeightByPixels;
			canvasScaler.referenceResolution = vec;
		}

		if(!isLowResolutionMode)
		{
			Vector2 refReso = canvasScaler.referenceResolution;

			float dpiScreen = Screen.dpi;
			float screenRatio = ((float)Screen.width) / ((float)Screen.height);

			// Unity reports dpi as 0 when it is unknown. Then only standalone gets a new height,
			// and other platforms keep the current one, subject to the clamp.
			if(dpiScreen != 0)
			{
				// use dpi because645 it get needed size to reference resolution uses pixels
				float diagonalPixels = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
				float diagonalInches = diagonalPixels / dpiScreen;

				// diagonalInches represent a diagonal of propotionate right triangle with sides height (height of screen) and width baser on screenRatio
				// indicate hypotenuse of this triangle as h and side length as x where width = x * screenRatio and height = x
				// construct a pytagorean theorem in form h * h = (x * screenRatio) * (x * screenRatio) + x * x
				//                                         h * h = x * x * screenRatio * screenRatio + x * x
				// 										   h * h = x * x * (screenRatio * screenRatio + 1)
				//                                         x * x = h * h / (screenRatio * screenRatio + 1)
				// x = Sqrt(h * h / (screenRatio * screenRatio + 1))

				float sideLenghtOfTheRealTriangle = Mathf.Sqrt((diagonalInches * diagonalInches)
				                                                   / (screenRatio * screenRatio + 1));

				// sideLenghtOfTheRealTriangle works out to Screen.height / dpi in inches. For
				// example, 1080 px at 160 dpi gives 6.75.
				if(PlatformVerifier.IsCurrentPlatformAnyAndroidPlatform()
				   || PlatformVerifier.IsCurrentPlatform(PlatformVerifier.PlatformType.iOS))
				{
					if(sideLenghtOfTheRealTriangle > 2.4f)
					{
						// Grows by 45 per inch above 2.4. For example, 6.75 in gives 45 * 4.35 +
						// 768 = 963.75.
						refReso.y = 45f * (sideLenghtOfTheRealTriangle - 2.4f) + minimalCustomHeight;
					}
					else
					{
						refReso.y = minimalCustomHeight;
					}
				}
				else if(PlatformVerifier.IsStandalonePlatform())
				{
					// 100 per inch. For example, 6.75 in gives 675, which the clamp raises to 768.
					refReso.y = 100f * sideLenghtOfTheRealTriangle;
				}
				else
				{
					Debug.LogWarning("Nieznany typ urządzenia");
				}
			}
			else if(PlatformVerifier.IsStandalonePlatform())
			{
				// For example, a 900 px high window gives 1170.
				refReso.y = Screen.height * 1.3f;
			}


			// clamp reference resolution values to be inside the acceptable area
			if(refReso.y < minimalCustomHeight)
			{
				refReso.y = minimalCustomHeight;
			}
			else if(refReso.y > maximalCustomHeight)
			{
				refReso.y = maximalCustomHeight;
			}
			// Width follows the screen's aspect ratio. For example, 16:9 at 963.75 high gives
			// about 1713 wide.
			refReso.x = screenRatio * refReso.y;

			// Listeners fire only on a real change. The canvases are forced to update first, so
			// handlers see the new layout.
			if(canvasScaler.referenceResolution != refReso)
			{
				canvasScaler.referenceResolution = refReso;
				Canvas.ForceUpdateCanvases();
				if(OnMainCanvasReferenceResolutionChanged != null)
				{
					OnMainCanvasReferenceResolutionChanged(this);
				}
			}
		}

		// Stored on every call so Update only refreshes again after the screen size really
		// changes.
		lastScreenHeightInPixels = Screen.height;
		lastScreenWidthInPixels = Screen.width;
	}

	private void recalculateVisibleScreenSpace()
	{
		canvasRect = canvasRectTransform.rect;
		Vector2 minimalPosInsideScreen = Vector2.zero;
		Vector2 maximalPosInsideScreen = Vector2.one;
		Vector2 canvasCenterPos = canvasScaler.referenceResolution / 2;

		if(rightPanel != null)
		{
			// For example, a 1000 wide canvas with a 200 wide right panel gives max x = 0.8.
			maximalPosInsideScreen.x = Mathf.Min(1, (canvasRect.width - rightPanel.rect.width) 
			                                     / canvasRect.width);
		}
		if(leftPanel != null)
		{
			minimalPosInsideScreen.x = Mathf.Max(0, leftPanel.rect.width / canvasRect.width);
		}
		if(uppertPanel != null)
		{
			maximalPosInsideScreen.y = Mathf.Min(1, (canvasRect.height - uppertPanel.rect.height) 
			                                     / canvasRect.height);
		}
		if(bottomPanel != null)
		{
			minimalPosInsideScreen.y = Mathf.Max(0, bottomPanel.rect.height / canvasRect.height);
		}

		visibleScreenSpace.min = minimalPosInsideScreen;
		visibleScreenSpace.max = maximalPosInsideScreen;
	}
	#endregion

}
