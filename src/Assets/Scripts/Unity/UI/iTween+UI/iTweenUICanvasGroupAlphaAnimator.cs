/*
 * Applies each alpha value from the animation to the CanvasGroup fetched in Awake from the same
 * object. The update name string must match ChangeCanvasGroupAlpha.
 */
using UnityEngine;

public class iTweenUICanvasGroupAlphaAnimator : iTweenUIAnimator {
	private CanvasGroup target;
	public override string iTweenAnimantionNameId { get { return "CanvasGroupAlpha"; } }
	public override string OnAnimationUpdateMethodName	{ get { return "ChangeCanvasGroupAlpha"; } }

	void Awake() {
		target = GetComponent<CanvasGroup>();
	}
	public void ChangeCanvasGroupAlpha(float alpha) {
		target.alpha = alpha;
	}
}
