using System.Collections;
using UnityEngine;

/// <summary>
/// A panel pinned to an edge of the screen that slides in (visible) and out (hidden).
/// Its place in the scene is its visible position; hidden, it sits hiddenPositionOffset away and its
/// CanvasGroup is transparent and lets the clicks through.
/// </summary>
[RequireComponent(typeof(RectTransform), typeof(CanvasGroup))]
public class EdgePinedPanel : MonoBehaviour
{
    [SerializeField]
    private Vector2 hiddenPositionOffset = new Vector2(0f, -500f);

    private RectTransform panelRectTransform;
    private CanvasGroup panelCanvasGroup;
    private Vector2 visiblePosition;
    private int animationNumber = 0;

    public bool IsVisbile { get; private set; }

    public bool IsAnimating { get; private set; }

    protected virtual void Awake()
    {
        panelRectTransform = transform as RectTransform;
        panelCanvasGroup = GetComponent<CanvasGroup>();
        visiblePosition = panelRectTransform.anchoredPosition;
        IsVisbile = true;
    }

    protected virtual void Start()
    {
        setCanvasGroupVisible(IsVisbile);
    }

    /// <summary>
    /// Puts the panel at once in its visible or hidden position.
    /// </summary>
    protected void setPanelPosition(bool visible)
    {
        animationNumber++;
        iTween.Stop(gameObject, "move");

        IsVisbile = visible;
        IsAnimating = false;
        panelRectTransform.anchoredPosition = getPanelPosition(visible);
        setCanvasGroupVisible(visible);
    }

    /// <summary>
    /// Slides the panel in or out. IsVisbile changes at once, IsAnimating stays true until the panel is in place.
    /// </summary>
    protected void startPanelVisibleAnimation(bool visible)
    {
        IsVisbile = visible;
        StartCoroutine(panelVisibleAnimation(visible));
    }

    private IEnumerator panelVisibleAnimation(bool visible)
    {
        int thisAnimationNumber = ++animationNumber;
        IsAnimating = true;

        if (visible)
        {
            setCanvasGroupVisible(true);
        }

        yield return StartCoroutine(iTweenUI.MoveRectTransformToAnchoredPosition(panelRectTransform, getPanelPosition(visible),
                                                                                 AnimationsConsts.ShowHidePanelAnimationDuration, this));

        if (thisAnimationNumber == animationNumber)
        {
            if (!visible)
            {
                setCanvasGroupVisible(false);
            }
            IsAnimating = false;
        }
    }

    private Vector2 getPanelPosition(bool visible)
    {
        return visible ? visiblePosition : visiblePosition + hiddenPositionOffset;
    }

    private void setCanvasGroupVisible(bool visible)
    {
        panelCanvasGroup.alpha = visible ? 1f : 0f;
        panelCanvasGroup.interactable = visible;
        panelCanvasGroup.blocksRaycasts = visible;
    }
}
