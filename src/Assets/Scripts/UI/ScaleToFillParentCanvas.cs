using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

/////////////////////////////////////////////////////////////////////////////////////////

/// <summary>
/// Attach this component on RectTransform component, that has parent component of Canvas type, and RectTransform's scale will change so this RectTransform will be as big as parent Canvas component
/// </summary>
public class ScaleToFillParentCanvas : MonoBehaviour
{
    public bool InitialFillIsDone
    {
        get
        {
            return initialiFillIsDone;
        }
    }

    private RectTransform rectTransfrom;
    private Canvas parentCanvas;
    private MainCanvasManager mainCanvasManager;
    private bool initialiFillIsDone;

    /////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Called when script instance is being loaded.
    /// </summary>
    IEnumerator Start()
    {
        // Get components
        rectTransfrom = GetComponent<RectTransform>();
        parentCanvas = GetComponentInParent<Canvas>();

        // If parent canvas object has been found and if this object is on canvas
        if (parentCanvas != null)
        {
            // Try to get 'MainCanvasManager' component
            mainCanvasManager = parentCanvas.GetComponent<MainCanvasManager>();

            // If manager exists
            if (mainCanvasManager != null)
            {
                // Register a handler for changes of hardware aspect ratio
                mainCanvasManager.OnMainCanvasReferenceResolutionChanged += OnMainCanvasReferenceResolutionChanged;
            }
        }

        // ... start refreshing the scale
        refreshScale();

        yield return new WaitForEndOfFrame();

        refreshScale();

        initialiFillIsDone = true;
    }

    /// <summary>
    /// Called when main canvas screen hardware changes resolution
    /// </summary>
    /// <param name="sender">sender</param>
    private void OnMainCanvasReferenceResolutionChanged(MainCanvasManager sender)
    {
        // When resolution changed, refresh our scale immediately
        refreshScale(sender.ReferenceResolution);
    }

    /// <summary>
    /// Refreshes this transform's scale
    /// </summary>
    private void refreshScale()
    {
        if (parentCanvas != null)
        {
            // Get canvas' RectTransform
            RectTransform parentCanvasRectTransfrom = parentCanvas.GetComponent<RectTransform>();
            refreshScale(parentCanvasRectTransfrom.rect.size);
        }
    }

    /// <summary>
    /// Refreshes this transform's scale by given parent canvas size
    /// </summary>
    /// <param name="parentSize">parent canvas size</param>
    private void refreshScale(Vector2 parentSize)
    {
        if (rectTransfrom != null)
        {
            float scaleByWidth = parentSize.x / rectTransfrom.rect.width;
            float scaleByHeight = parentSize.y / rectTransfrom.rect.height;

            float scaleToFitParent = scaleByWidth > scaleByHeight ? scaleByWidth : scaleByHeight;
            scaleToFitParent = scaleToFitParent + 0.01f;

            rectTransfrom.localScale = Vector3.one * scaleToFitParent;
        }
    }

    /// <summary>
    /// Called before being destroyed
    /// </summary>
    void OnDestroy()
    {
        if (mainCanvasManager != null)
        {
            mainCanvasManager.OnMainCanvasReferenceResolutionChanged -= OnMainCanvasReferenceResolutionChanged;
        }
    }
}
