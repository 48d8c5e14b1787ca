/*
 * Short-lived component added by iTweenUI for a TextMesh color tween: each interpolated color from
 * iTween is applied to the TextMesh cached in Awake.
 */
using UnityEngine;

public class iTweenTextMeshColorAnimator : iTweenUIAnimator {
    private TextMesh target;

    public override string iTweenAnimantionNameId { get { return "SpriteColor"; } }
    public override string OnAnimationUpdateMethodName { get { return "ChangeColorToColor"; } }

    private void Awake() {
        target = GetComponent<TextMesh> ();
    }

    public void ChangeColorToColor(Color color) {
        target.color = color;
    }

}
