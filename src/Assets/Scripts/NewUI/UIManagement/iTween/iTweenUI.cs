/*
 * Wraps iTween in coroutines that move RectTransforms and animate layout sizes, colors and alpha.
 * Moves use iTween.MoveTo directly. Every other tween adds a typed iTweenUIAnimator component that
 * iTween calls back by method name on each update and on completion. Before a value tween starts,
 * any animator of the same type already on the object is told to complete, its tween is stopped by
 * name, and the coroutine waits frame by frame until the component is gone. Each coroutine then
 * waits the full duration plus one end of frame, so a caller that yields on it resumes after the
 * animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class iTweenUI {

    /// <summary>
    /// Keys of iTween's named-argument hashtable.
    /// </summary>
    public const string iTweenName = "name";
    public const string iTweenTime = "time";
    public const string iTweenIsLocal = "islocal";
    public const string iTweenPosition = "position";
    public const string iTweenScale = "scale";
    public const string iTweenFrom = "from";
    public const string iTweenTo = "to";
    public const string iTweenOnUpdateTarget = "onupdatetarget";
    public const string iTweenOnUpdate = "onupdate";
    public const string iTweenOnCompleteTarget = "oncompletetarget";
    public const string iTweenOnCompleteParams = "oncompleteparams";
    public const string iTweenOnComplete = "oncomplete";
    public const string iTweenEaseType = "easetype";
    public const string iTweenLoopType = "looptype";
    public const string iTweenDelay = "delay";
    public const string iTweenAlpha = "alpha";

    /// <summary>
    /// Remembers the latest color requested per sprite, so a call still waiting for an older
    /// animation to be cleared tweens toward the newest request.
    /// </summary>
    static Dictionary<SpriteRenderer, Color> spritesToChangeColor = new Dictionary<SpriteRenderer, Color>();

    /// <summary>
    /// Needs a MonoBehaviour to host the nested coroutine, since this class is static.
    /// </summary>
    public static IEnumerator MoveRectTransformToAnchoredPosition(RectTransform rectTransform, Vector2 anchoredPosition, float animationDuration, MonoBehaviour requester, iTween.EaseType easeType = iTween.EaseType.easeInOutCubic) {

        // Example: localPosition (50, 0, 0) with anchoredPosition (10, 0, 0) gives an offset of
        // 40, so anchored x 100 becomes local x 140. This assumes anchors and pivot do not change
        // during the move.
        Vector3 targetPosition = GetTransformLocalPositionFromAnchoredPosition (rectTransform, anchoredPosition);

        yield return requester.StartCoroutine (MoveRectTransformToLocalPosition (rectTransform, targetPosition, animationDuration, easeType));
    }

    public static IEnumerator MoveRectTransformToLocalPosition(RectTransform rectTransform, Vector3 targetPosition, float animationDuration, iTween.EaseType easeType = iTween.EaseType.easeInOutCubic) {

        // Stops any running move on the object and waits a frame so the new MoveTo does not
        // compete with it.
        iTween.Stop (rectTransform.gameObject, "move");
        yield return new WaitForEndOfFrame ();

        // When the object is already there, the coroutine ends at once without waiting the
        // duration.
        if (targetPosition != rectTransform.localPosition) {

            Hashtable iTweenHash = iTween.Hash (iTweenIsLocal, true, iTweenTime, animationDuration, iTweenPosition, targetPosition, iTweenEaseType, easeType);

            iTween.MoveTo (rectTransform.gameObject, iTweenHash);

            yield return new WaitForSeconds (animationDuration);
            yield return new WaitForEndOfFrame ();
        }
    }

    public static IEnumerator ChangeLayoutElementPreferredSizeToSize(LayoutElement layoutElement, Vector2 size, float animationDuration, iTween.EaseType easeType = iTween.EaseType.easeInOutCubic) {

        // Runs on the LayoutElement itself, so that component must be active to host the
        // coroutine.
        yield return layoutElement.StartCoroutine (removeOldAnimationfromGameObjectIfExist<iTweenUILayoutElementPrefferedSizeAnimator> (layoutElement.gameObject));
        Vector2 startSize = new Vector2 (layoutElement.preferredWidth, layoutElement.preferredHeight);

        if (startSize != size) {
            Hashtable iTweenHash = iTween.Hash (iTweenFrom, startSize, iTweenTo, size, iTweenEaseType, easeType);

            startITweenValueAnimation<iTweenUILayoutElementPrefferedSizeAnimator> (iTweenHash, layoutElement.gameObject, animationDuration);

            yield return new WaitForSeconds (animationDuration);
            yield return new WaitForEndOfFrame ();
        }
    }

    public static IEnumerator ChangeLayoutElementMinSizeToSize(LayoutElement layoutElement, Vector2 size, float animationDuration) {

        yield return layoutElement.StartCoroutine (removeOldAnimationfromGameObjectIfExist<iTweenUILayoutElementMinSizeAnimator> (layoutElement.gameObject));
        Vector2 startSize = new Vector2 (layoutElement.minWidth, layoutElement.minHeight);

        if (startSize != size) {
            // No ease type is passed, so iTween's default easing applies.
            Hashtable iTweenHash = iTween.Hash (iTweenFrom, startSize, iTweenTo, size);

            startITweenValueAnimation<iTweenUILayoutElementMinSizeAnimator> (iTweenHash, layoutElement.gameObject, animationDuration);

            yield return new WaitForSeconds (animationDuration);
            yield return new WaitForEndOfFrame ();
        }
    }

    // color of sprite can be changed only in that method
    public static IEnumerator ChangeSpriteColorToColor(SpriteRenderer sprite, Color color, float animationDuration, MonoBehaviour requester, float delay = 0.0f) {

        // Recorded before waiting so a later call can replace the target while this one is still
        // clearing the old animation.
        spritesToChangeColor [sprite] = color;

        yield return requester.StartCoroutine (removeOldAnimationfromGameObjectIfExist<iTweenSpriteColorAnimator> (sprite.gameObject));

        Color spriteColor;
        if (spritesToChangeColor.TryGetValue(sprite, out spriteColor) && spriteColor != sprite.color) {
            Hashtable iTweenHash = iTween.Hash (iTweenFrom, sprite.color, iTweenTo, spriteColor);

            // The delay goes into the hash only when positive; the wait below still covers it.
            if (delay > 0.0f)
                iTweenHash.Add (iTweenDelay, delay);
            
            startITweenValueAnimation<iTweenSpriteColorAnimator> (iTweenHash, sprite.gameObject, animationDuration);

            yield return new WaitForSeconds (animationDuration  + delay);
            yield return new WaitForEndOfFrame();
        }
    }

    // color of TextMesh can be changed only in that method
    public static IEnumerator ChangeTextMeshColorToColor(TextMesh textMesh, Color color, float animationDuration, MonoBehaviour requester, float delay = 0.0f) {

        yield return requester.StartCoroutine(removeOldAnimationfromGameObjectIfExist<iTweenTextMeshColorAnimator>(textMesh.gameObject));

        // The start color is read after the old tween is cleared, so the new tween starts from
        // wherever the old one stopped.
        if (color != textMesh.color) {
            Hashtable iTweenHash = iTween.Hash (iTweenFrom, textMesh.color, iTweenTo, color);

            if (delay > 0.0f)
                iTweenHash.Add (iTweenDelay, delay);

            startITweenValueAnimation<iTweenTextMeshColorAnimator> (iTweenHash, textMesh.gameObject, animationDuration);

            yield return new WaitForSeconds (animationDuration  + delay);
            yield return new WaitForEndOfFrame();
        }
    }

    // color of image can be changed only in that method
    public static IEnumerator ChangeImageColorToColor(Image image, Color color, float animationDuration, iTween.EaseType easeType = iTween.EaseType.linear) {

        yield return image.StartCoroutine (removeOldAnimationfromGameObjectIfExist<iTweenUIColorAnimator> (image.gameObject));

        if (color != image.color) {
            Hashtable iTweenHash = iTween.Hash (iTweenFrom, image.color, iTweenTo, color, iTweenEaseType, easeType);

            startITweenValueAnimation<iTweenUIColorAnimator> (iTweenHash, image.gameObject, animationDuration);

            yield return new WaitForSeconds (animationDuration);
            yield return new WaitForEndOfFrame();
        }
    }

    // color of text can be changed only in that method
    public static IEnumerator ChangeTextColorToColor(Text text, Color color, float animationDuration, iTween.EaseType easeType = iTween.EaseType.linear) {

        yield return text.StartCoroutine (removeOldAnimationfromGameObjectIfExist<iTweenUITextColorAnimator> (text.gameObject));

        if (color != text.color) {
            Hashtable iTweenHash = iTween.Hash (iTweenFrom, text.color, iTweenTo, color, iTweenEaseType, easeType);

            startITweenValueAnimation<iTweenUITextColorAnimator> (iTweenHash, text.gameObject, animationDuration);

            yield return new WaitForSeconds (animationDuration);
            yield return new WaitForEndOfFrame();
        }
    }

    // alpha of image can be changed only in that method
    public static IEnumerator FadeImageToAlpha(Image image, float alpha, float animationDuration, iTween.EaseType easeType = iTween.EaseType.linear) {

        // Keeps the current RGB and changes only alpha, through the color tween, so a running
        // color tween on the image is replaced too.
        Color color = image.color;
        color.a = alpha;
        yield return image.StartCoroutine (ChangeImageColorToColor (image, color, animationDuration, easeType));
    }

    // alpha of text can be changed only in that method
    public static IEnumerator FadeTextToAlpha(Text text, float alpha, float animationDuration, MonoBehaviour requester, iTween.EaseType easeType = iTween.EaseType.linear) {

        Color color = text.color;
        color.a = alpha;
        yield return text.StartCoroutine (ChangeTextColorToColor (text, color, animationDuration, easeType));
    }

    /// <summary>
    /// Fades to full opacity without touching RGB.
    /// </summary>
    public static IEnumerator FadeInImage(Image image, float animationDuration, iTween.EaseType easeType = iTween.EaseType.linear) {
        yield return image.StartCoroutine (FadeImageToAlpha (image, 1.0f, animationDuration, easeType));
    }

    public static IEnumerator FadeOutImage(Image image, float animationDuration, iTween.EaseType easeType = iTween.EaseType.linear) {
        yield return image.StartCoroutine (FadeImageToAlpha (image, 0.0f, animationDuration, easeType));
    }

    // alpha of of CanvasGroup can be changed only in that method
    public static IEnumerator FadeCanvasGroupToAlpha(CanvasGroup canvasGroup, float alpha, float animationDuration, MonoBehaviour requester, iTween.EaseType easeType = iTween.EaseType.linear) {

        // Animates the CanvasGroup's float alpha rather than a color; an already matching alpha
        // returns at once.
        yield return requester.StartCoroutine (removeOldAnimationfromGameObjectIfExist<iTweenUICanvasGroupAlphaAnimator> (canvasGroup.gameObject));

        if (alpha != canvasGroup.alpha) {
            Hashtable iTweenHash = iTween.Hash (iTweenFrom, canvasGroup.alpha, iTweenTo, alpha, iTweenEaseType, easeType);

            startITweenValueAnimation<iTweenUICanvasGroupAlphaAnimator> (iTweenHash, canvasGroup.gameObject, animationDuration);
            
            yield return new WaitForSeconds (animationDuration);
            yield return new WaitForEndOfFrame();
        }
    }

    // alpha of of CanvasGroup can be changed only in that method
    public static IEnumerator FadeInCanvasGroup(CanvasGroup canvasGroup, float animationDuration, MonoBehaviour requester, iTween.EaseType easeType = iTween.EaseType.linear) {
        yield return requester.StartCoroutine (FadeCanvasGroupToAlpha (canvasGroup, 1.0f, animationDuration, requester, easeType));
    }

    // alpha of of CanvasGroup can be changed only in that method
    public static IEnumerator FadeOutCanvasGroup(CanvasGroup canvasGroup, float animationDuration, MonoBehaviour requester, iTween.EaseType easeType = iTween.EaseType.linear) {
        yield return requester.StartCoroutine (FadeCanvasGroupToAlpha (canvasGroup, 0.0f, animationDuration, requester, easeType));
    }

    /// <summary>
    /// Adds the current difference between localPosition and anchoredPosition3D to the requested
    /// anchored position.
    /// </summary>
    public static Vector3 GetTransformLocalPositionFromAnchoredPosition(RectTransform rectTransform, Vector2 anchoredPosition) {

        Vector3 targetPosition = anchoredPosition;
        Vector3 difference = rectTransform.transform.localPosition - rectTransform.anchoredPosition3D;

        return targetPosition + difference;
    }

    /// <summary>
    /// Loops until no component of type T is left, calling OnAnimationCopleted and stopping the
    /// tween by the animator's name on each pass, then waiting a frame before checking again.
    /// </summary>
    private static IEnumerator removeOldAnimationfromGameObjectIfExist<T>(GameObject gameObject) where T : iTweenUIAnimator {
        
        iTweenUIAnimator oldAnimator = gameObject.GetComponent<T> ();

        while (oldAnimator != null) {
            oldAnimator.OnAnimationCopleted ();
            iTween.StopByName (gameObject, oldAnimator.iTweenAnimantionNameId);

            yield return new WaitForEndOfFrame ();

            oldAnimator = gameObject.GetComponent<T> ();
        }
    }

    /// <summary>
    /// The caller's hash must not already hold the name, time, update or completion keys, since
    /// Hashtable.Add throws on duplicate keys. iTween sends each interpolated value to the
    /// animator's update method and calls OnAnimationCopleted on the same object when the tween
    /// ends.
    /// </summary>
    private static void startITweenValueAnimation<T>(Hashtable iTweenHash, GameObject gameObject, float animationDuration) where T : iTweenUIAnimator {

        iTweenUIAnimator animator = gameObject.AddComponent<T> ();

        if (animator != null) {

            iTweenHash.Add (iTweenName, animator.iTweenAnimantionNameId);
            iTweenHash.Add (iTweenTime, animationDuration);
            iTweenHash.Add (iTweenOnUpdateTarget, gameObject); 
            iTweenHash.Add (iTweenOnUpdate, animator.OnAnimationUpdateMethodName); 
            iTweenHash.Add (iTweenOnCompleteTarget, gameObject); 
            iTweenHash.Add (iTweenOnComplete, "OnAnimationCopleted"); 

            iTween.ValueTo (gameObject, iTweenHash);
        }
    }
}
