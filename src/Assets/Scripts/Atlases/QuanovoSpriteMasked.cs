/*
 * Switches the sprite to the masked shader and gives it the stencil value of the QuanovoSpriteMask
 * above it. The value arrives either pushed by the mask's Start or pulled here in Start, so it
 * ends up set whichever Start runs first.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class QuanovoSpriteMasked : MonoBehaviour {
	protected SpriteRenderer spriteRenderer;
	protected int stencilReferenceValue;
	protected Shader shader;

	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
		shader = Shader.Find("Sprites/Custom/SpriteMasked");
		spriteRenderer.material.shader = shader;
	}

	void Start() {
		// Looks up the mask only when none has pushed a value yet.
		if(stencilReferenceValue == 0) {
			QuanovoSpriteMask spriteMask = GetComponentInParent<QuanovoSpriteMask>();
			if(spriteMask != null) {
				SetStencilReferenceValue(spriteMask.StencilReferenceValue);
			}
		}
	}

	public void SetStencilReferenceValue(int newStencilReference) {
		// Calls made before Awake, while spriteRenderer is still null, are ignored and the Start
		// lookup covers them. Repeating the same value skips the material write.
		if(spriteRenderer!=null && (stencilReferenceValue != newStencilReference)) {
			stencilReferenceValue = newStencilReference;
			spriteRenderer.material.SetInt(QuanovoSpriteMask.StencileReferenceValueShaderParamName, stencilReferenceValue);
		}
	}

}
