/*
 * Writes each animated Vector2 into the LayoutElement's preferred width (x) and preferred height
 * (y); the target is fetched in Awake from the same object. The update name must match
 * ChangeLayoutElementPreferredSizeToSize.
 */
using UnityEngine;
using UnityEngine.UI;

public class iTweenUILayoutElementPrefferedSizeAnimator : iTweenUIAnimator {
	private LayoutElement target;
	public override string iTweenAnimantionNameId { get { return "LayoutElementPrefferedSize"; } }
	public override string OnAnimationUpdateMethodName	{ get { return "ChangeLayoutElementPreferredSizeToSize"; } }

	void Awake() {
		target = GetComponent<LayoutElement>();
	}
	public void ChangeLayoutElementPreferredSizeToSize(Vector2 size) {
		target.preferredWidth = size.x;
		target.preferredHeight = size.y;
	}
}
