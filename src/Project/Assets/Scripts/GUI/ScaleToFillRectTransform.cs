/*
 * Scales a RectTransform uniformly so that it covers a target size completely. It takes the larger
 * of the width and height ratios, so one axis fits exactly and the other may overflow. Start
 * subscribes to canvas reference-resolution changes and to safe-area resizes, since either can
 * change the target size. It then scales once at once and again after the frame has finished, so
 * sizes settled during that frame are used. Only then does InitialFillIsDone become true, and
 * OnDestroy removes both subscriptions.
 */
using System.Collections;
using UnityEngine;

public class ScaleToFillRectTransform : MonoBehaviour 
{
    [SerializeField]
    private RectTransform thisRectTransform = null;

    [SerializeField]
    private RectTransform rectTransformToFitIn = null;

    [SerializeField]
    private MainCanvasManager mainCanvasManager = null;

    [SerializeField]
    private SafeAreaResizer safeAreaResizer = null;

    /// <summary>
    /// Stays false until both passes in Start have run, including the one after the end of the
    /// first frame.
    /// </summary>
    private bool initialiFillIsDone = false;
    public bool InitialFillIsDone { get { return initialiFillIsDone; } }

    private IEnumerator Start() 
    {
        if (mainCanvasManager != null)
        {
            mainCanvasManager.OnMainCanvasReferenceResolutionChanged += OnMainCanvasReferenceResolutionChanged;
        }

        if (safeAreaResizer != null)
        {
            safeAreaResizer.OnSafeAreaResize += OnSafeAreaResized;
        }

        refreshScale();
        yield return new WaitForEndOfFrame();
        refreshScale();
        initialiFillIsDone = true;
    }

    private void OnSafeAreaResized()
    {
        refreshScale();
    }

    private void OnMainCanvasReferenceResolutionChanged(MainCanvasManager sender)
    {
        // Uses the new reference resolution as the target size here, not the current rect of
        // rectTransformToFitIn.
        refreshScale(sender.ReferenceResolution);
    }

    private void refreshScale()
    {
        if (rectTransformToFitIn != null)
        {
            refreshScale(rectTransformToFitIn.rect.size);
        }
    }

    private void refreshScale(Vector2 parentSize)
    {
        if (thisRectTransform != null)
        {
            float scaleX = parentSize.x / thisRectTransform.rect.width;
            float scaleY = parentSize.y / thisRectTransform.rect.height;
            // Example: target 1920x1080 and own rect 1000x1000 give scaleX 1.92 and scaleY 1.08.
            // The larger value, 1.92, is picked, so the width matches and the height overflows
            // instead of leaving a gap.
            float scaleXY = scaleX > scaleY ? scaleX : scaleY;
            // The 0.01 margin makes the result 1.93 in the example, slightly over-covering the
            // target.
            scaleXY += 0.01f; // Zapas
            thisRectTransform.localScale = Vector3.one * scaleXY;
        }
    }

    private void OnDestroy() 
    {
        if (mainCanvasManager != null)
        {
            mainCanvasManager.OnMainCanvasReferenceResolutionChanged -= OnMainCanvasReferenceResolutionChanged;
        }

        if (safeAreaResizer != null)
        {
            safeAreaResizer.OnSafeAreaResize -= OnSafeAreaResized;
        }    
    }
}
