/*
 * Pushes each animated Color into the Text fetched once in Awake from the same object. The update
 * name string must match ChangeTextColorToColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class iTweenUITextColorAnimator : iTweenUIAnimator {
	private Text target;
	public override string iTweenAnimantionNameId { get { return "TextColor"; } }
	public override string OnAnimationUpdateMethodName 	{ get { return "ChangeTextColorToColor"; } }

	void Awake() {
		target = GetComponent<Text>();
	}
	public void ChangeTextColorToColor(Color color) {
		target.color = color;
	}
}
