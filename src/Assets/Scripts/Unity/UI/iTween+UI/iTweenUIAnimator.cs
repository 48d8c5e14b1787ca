/*
 * Base for components that iTween drives through string method names. On completion the animator
 * removes only itself, not its GameObject.
 */
using UnityEngine;

public abstract class iTweenUIAnimator : MonoBehaviour {

	public const string OnAnimationCompletedMethodName = "OnAnimationCopleted";

	public abstract string iTweenAnimantionNameId { get; }
	public abstract string OnAnimationUpdateMethodName { get; }

	public void OnAnimationCopleted() {
		Destroy(this);
	}
}
