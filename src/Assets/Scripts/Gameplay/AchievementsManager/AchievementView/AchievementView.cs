/*
 * Shows one unlocked achievement as a banner. Setup fills in the texts and icon, places the view
 * one height above its anchor and sets it to full opacity. Show then slides it to a target
 * position, holds it, fades it out and raises the hide event. The handler passed to Show receives
 * the view when this sequence ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementView : MonoBehaviour
{
    public delegate void OnAchievementViewHideHanlder(AchievementView sender);
    protected event OnAchievementViewHideHanlder OnAchievementViewHide;

    [SerializeField]
    protected Text titleLabel;
    [SerializeField]
    protected Text descriptionLabel;
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected CanvasGroup canvasGroup;

    RectTransform rectTransform;
    public float Height
    {
        get
        {
            return rectTransform.rect.height;
        }
    }
    /// <summary>
    /// Seconds the banner stays in place between sliding in and fading out.
    /// </summary>
    const float FullVisibleTime = 1.6f;
    #region Mono Behaviour

    protected void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    #endregion
    public void Setup(ComplexAchievementData achievementData)
    {
        titleLabel.text = Localization.Get("AchievementUnlocked");
        descriptionLabel.text = achievementData.Title;
        icon.sprite = achievementData.IconSprite;
        // Starts one full height above the anchor, so the slide in Show comes from there. Setup
        // reads rectTransform, so Awake must have run before it.
        Vector2 startPosition = new Vector2(0, rectTransform.rect.height);
        rectTransform.anchoredPosition = startPosition;
        if(canvasGroup != null)
        {
            canvasGroup.alpha = 1;
        }
    }

    public void Show(Vector2 targetPosition, OnAchievementViewHideHanlder onAchievementViewHideHanlder = null)
    {
        if(!ReferenceEquals(onAchievementViewHideHanlder, null))
        {
            OnAchievementViewHide += onAchievementViewHideHanlder;
        }
        StartCoroutine(achievementPresentation(targetPosition));
    }

    IEnumerator achievementPresentation(Vector2 targetPosition)
    {
        //slide
        yield return StartCoroutine(
            iTweenUI.MoveRectTransformToAnchoredPosition(
                rectTransform, targetPosition, AnimationsConsts.AchievementShowMoveAnimationDuration, this, iTween.EaseType.easeInOutCubic));
        //stay
        yield return new WaitForSeconds(FullVisibleTime);

        if (canvasGroup != null)
        {
            //fade out
            yield return StartCoroutine(
                iTweenUI.FadeOutCanvasGroup(canvasGroup, AnimationsConsts.SlowFadeAnimaitonDuration, this, iTween.EaseType.linear));
        }
        // After the fade, or right after the hold when there is no CanvasGroup, waits for the end
        // of the frame before calling handlers.
        yield return new WaitForEndOfFrame();
        if(OnAchievementViewHide != null)
        {
            OnAchievementViewHide(this);
        }
     }
}
