/*
 * Writes each animated Vector2 into the LayoutElement's minimum width (x) and minimum height (y);
 * the target is fetched in Awake from the same object. The update name must match
 * ChangeLayoutElementMinSizeToSize.
 */
using UnityEngine;
using UnityEngine.UI;

public class iTweenUILayoutElementMinSizeAnimator : iTweenUIAnimator {
	private LayoutElement target;
	public override string iTweenAnimantionNameId { get { return "LayoutElementMinSize"; } }
	public override string OnAnimationUpdateMethodName	{ get { return "ChangeLayoutElementMinSizeToSize"; } }

	void Awake() {
		target = GetComponent<LayoutElement>();
	}
	public void ChangeLayoutElementMinSizeToSize(Vector2 size) {
		target.minWidth = size.x;
		target.minHeight = size.y;
	}
}
