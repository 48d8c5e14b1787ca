/*
 * Short-lived component added by iTweenUI for a sprite color tween: iTween calls
 * ChangeSpriteColorToColor with each interpolated color, applied to the SpriteRenderer cached in
 * Awake.
 */
using UnityEngine;

public class iTweenSpriteColorAnimator : iTweenUIAnimator {
    private SpriteRenderer target;

    public override string iTweenAnimantionNameId { get { return "SpriteColor"; } }
    public override string OnAnimationUpdateMethodName { get { return "ChangeSpriteColorToColor"; } }

    private void Awake() {
        target = GetComponent<SpriteRenderer> ();
    }

    public void ChangeSpriteColorToColor(Color color) {
        target.color = color;
    }

}
