/*
 * Fades a sprite to one of two serialized colors over 0.4 seconds; by default these are fully
 * transparent black and black at alpha 0.137. Start falls back to the SpriteRenderer on the same
 * object when none is assigned.
 */
using UnityEngine;

public class SelectionShade : MonoBehaviour {
	private const float fadeAnimationDuration = 0.4f;

	[SerializeField]
	private SpriteRenderer spriteRenderer;

	[SerializeField]
	private Color fadeOutColor = new Color(0f, 0, 0, 0.0f);
	[SerializeField]
	private Color fadeInColor = new Color(0f, 0, 0, 0.137f);



	// Use this for initialization
	void Start () {
		if(this.spriteRenderer == null) {
			this.spriteRenderer = this.GetComponent<SpriteRenderer> ();
		}
	}

	public void FadeIn() {
		this.StartCoroutine (iTweenUI.ChangeSpriteColorToColor (
			this.spriteRenderer, this.fadeInColor, SelectionShade.fadeAnimationDuration, this, 0.0f));
	}

	public void FadeOut() {		
		this.StartCoroutine (iTweenUI.ChangeSpriteColorToColor (
			this.spriteRenderer, this.fadeOutColor, SelectionShade.fadeAnimationDuration, this, 0.0f));
	}
}
