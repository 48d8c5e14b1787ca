using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Singleton tooltip that waits, fades in, follows its trigger's movement and is shifted to stay
/// inside the parent canvas.
/// </summary>
public class Tooltip : MonoBehaviour
{
    public static Tooltip Instance { get; private set; }

    [SerializeField] private CanvasGroup tooltipCanvasGroup;
    [SerializeField] private Text label;
    private const float delayBeforeShow = 0.9f;

    private RectTransform rectTransform;
    private RectTransform parentCanvasRectTransform;

    private TooltipState state;
    RectTransform parentObjectTransform;

    private bool dismissed = true;
    private float timeCounterToShow = delayBeforeShow;

    private Vector2 prevPosition = Vector2.zero;

    void Awake()
    {
        // The first instance wins; any later one destroys its whole GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();

        Canvas parentCanvas = GetComponentInParent<Canvas>();

        if (parentCanvas != null)
        {
            parentCanvasRectTransform = parentCanvas.GetComponent<RectTransform>(); 
        }
    }

    /// <summary>
    /// Calling Show while Dismissing reverses the fade from the current alpha without repeating the
    /// delay. While FadeingIn or FullVisible, only the text and position change.
    /// </summary>
    public void Show(string textToShow, Vector2 position, Vector2 transformPivot, RectTransform parentObjectTransform)
    {
        label.text = textToShow;
        rectTransform.pivot = transformPivot;
        transform.position = position;
        this.parentObjectTransform = parentObjectTransform;
        // This is the baseline for Update, which moves the tooltip by the trigger's displacement
        // each frame.
        prevPosition = parentObjectTransform.position;

        switch (state)
        {
            case TooltipState.None:
            case TooltipState.Waiting:
                state = TooltipState.Waiting;
                timeCounterToShow = delayBeforeShow;
                break;
            case TooltipState.Dismissing:
                state = TooltipState.FadeingIn;
                break;
        }

        // Clamping waits until the end of the frame, so the rect corners reflect the new text and
        // pivot.
        StartCoroutine(fixPositionToParentCanvas());
    }

    public void Dismiss()
    {
        switch (state)
        {
            case TooltipState.Waiting:
            case TooltipState.None:
                state = TooltipState.None;
                break;
            case TooltipState.FadeingIn:
            case TooltipState.FullVisible:
                state = TooltipState.Dismissing;
                break;
        }
    }

    private IEnumerator fixPositionToParentCanvas()
    {
        yield return new WaitForEndOfFrame();

        if (state != TooltipState.None && parentCanvasRectTransform != null)
        {
            Vector3[] tooltipRectCorners = new Vector3[4];
            Vector3[] parentRectCorners = new Vector3[4];
            Vector3 newPosition = transform.position;

            rectTransform.GetWorldCorners(tooltipRectCorners);
            parentCanvasRectTransform.GetWorldCorners(parentRectCorners);

            // Left and bottom overflow win over right and top. So a tooltip wider than the canvas
            // is aligned to the left edge. Example: tooltip left at -20 and canvas left at 0 moves
            // it right by 20.
            if (tooltipRectCorners[0].x < parentRectCorners[0].x)
            {
                newPosition.x += parentRectCorners[0].x - tooltipRectCorners[0].x;
            }
            else if (tooltipRectCorners[2].x > parentRectCorners[2].x)
            {
                newPosition.x += parentRectCorners[2].x - tooltipRectCorners[2].x;
            }

            if (tooltipRectCorners[0].y < parentRectCorners[0].y)
            {
                newPosition.y += parentRectCorners[0].y - tooltipRectCorners[0].y;
            }
            else if (tooltipRectCorners[2].y > parentRectCorners[2].y)
            {
                newPosition.y += parentRectCorners[2].y - tooltipRectCorners[2].y;
            }

            transform.position = newPosition;
        }
    }

    void Update()
    {
        if (parentObjectTransform != null)
        {
            Vector2 parentObjectPosition = parentObjectTransform.position;
            // The Vector2 difference widens with z = 0, so depth is never changed.
            Vector3 diff = parentObjectPosition - prevPosition;
            transform.position += diff;
            prevPosition = parentObjectPosition;
        }

        switch (state)
        {
            case TooltipState.Waiting:
                // The tooltip waits 0.9 s (delayBeforeShow) before it starts fading in.
                timeCounterToShow -= Time.deltaTime;
                if (timeCounterToShow <= 0)
                {
                    state = TooltipState.FadeingIn;
                }
                break;
            case TooltipState.FadeingIn:
                // Dividing by 0.4 makes a full fade from 0 to 1 take about 0.4 s. The same rate is
                // used for fading out.
                tooltipCanvasGroup.alpha += Time.deltaTime / 0.4f;
                if (tooltipCanvasGroup.alpha >= 1)
                {
                    state = TooltipState.FullVisible;
                }
                break;
            case TooltipState.Dismissing:
                tooltipCanvasGroup.alpha -= Time.deltaTime / 0.4f;
                if (tooltipCanvasGroup.alpha <= 0)
                {
                    state = TooltipState.None;
                }
                break;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
