/*
 * Gives each mask sprite its own stencil reference value from a static pool of 255 slots and sets
 * it on a custom mask shader. In Start the mask passes the same value to every QuanovoSpriteMasked
 * below it. OnDestroy frees the slot so another mask can take it.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class QuanovoSpriteMask : MonoBehaviour {
	public const string StencileReferenceValueShaderParamName ="_StencilRefValue";
	const int maxStencilReferenceNumber =255 ;
	/// <summary>
	/// Slot i holds i+1 while taken and 0 while free, so values run from 1 to 255 and 0 means
	/// "none". The pool is static, so it persists across scenes until masks are destroyed.
	/// </summary>
	static int[] usedStencilReferencesValues =new int[maxStencilReferenceNumber];
	protected SpriteRenderer spriteRenderer;
	public int StencilReferenceValue { get;  protected set; }
	protected Shader shader;

	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
		StencilReferenceValue = 0;

		// Takes the first free slot, so freed values are reused lowest first.
		for(int i=0; i< usedStencilReferencesValues.Length; i++) {
			if(usedStencilReferencesValues[i] == 0) {
				StencilReferenceValue = i+1;
				usedStencilReferencesValues[i] = StencilReferenceValue;
				break;
			}
		}

		// All 255 slots are taken, so this mask keeps 0 and frees nothing when it is destroyed.
		if(StencilReferenceValue == 0) {
			Debug.LogError("Brak wolnych wartości referencyjnych stencil!");
		}

		shader = Shader.Find("Sprites/Custom/SpriteMask");
		spriteRenderer.material.shader = shader;
		spriteRenderer.material.SetInt(StencileReferenceValueShaderParamName, StencilReferenceValue);
	}

	void Start() {
		QuanovoSpriteMasked[] squadSpriteMaskedSprites = GetComponentsInChildren<QuanovoSpriteMasked>();
		if(squadSpriteMaskedSprites!=null) {
			for(int i=0; i<squadSpriteMaskedSprites.Length; i++) {
				// The lookup also returns components on this same GameObject.
				squadSpriteMaskedSprites[i].SetStencilReferenceValue(StencilReferenceValue);
			}
		}
	}

	void OnDestroy() {
		if(this.StencilReferenceValue!=0) {
			usedStencilReferencesValues[this.StencilReferenceValue-1] = 0;
		}
	}
}
