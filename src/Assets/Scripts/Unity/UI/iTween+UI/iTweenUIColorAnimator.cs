/*
 * Pushes each animated Color into the Image fetched once in Awake from the same object. The update
 * name string must match ChangeImageColorToColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class iTweenUIColorAnimator : iTweenUIAnimator {
	private Image target;
	public override string iTweenAnimantionNameId { get { return "ImageColor"; } }
	public override string OnAnimationUpdateMethodName 	{ get { return "ChangeImageColorToColor"; } }

	void Awake() {
		target = GetComponent<Image>();
	}
	public void ChangeImageColorToColor(Color color) {
		target.color = color;
	}
}
