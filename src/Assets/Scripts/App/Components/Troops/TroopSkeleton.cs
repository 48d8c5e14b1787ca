/*
 * Dresses a troop rig in sprites that match a player colour. SetOwnerPlayerColor turns the colour
 * into a sprite set number and builds one sprite name per body part as prefix plus that number. It
 * appends "_m" for the miniature variant and looks every name up in the on-map elements atlas.
 * Mirrored left and right parts share one name, so both sides get the same sprite. The Animator
 * field is exposed read-only through a property.
 */
using UnityEngine;

public class TroopSkeleton : MonoBehaviour {

	/// <summary>
	/// Renderers for each rig part, wired in the Inspector; SetOwnerPlayerColor writes the sprite
	/// of every one of them with no null check, so each must be assigned.
	/// </summary>
	[SerializeField]
	private Animator animator;

	[SerializeField]
	private SpriteRenderer body;

	[SerializeField]
	private SpriteRenderer head;

	[SerializeField]
	private SpriteRenderer armL;

	[SerializeField]
	private SpriteRenderer armR;

	[SerializeField]
	private SpriteRenderer forearmL;

	[SerializeField]
	private SpriteRenderer forearmR;

	[SerializeField]
	private SpriteRenderer handL;

	[SerializeField]
	private SpriteRenderer handR;

	[SerializeField]
	private SpriteRenderer shield;

	[SerializeField]
	private SpriteRenderer thighsL;

	[SerializeField]
	private SpriteRenderer thighsR;

	[SerializeField]
	private SpriteRenderer calfL;

	[SerializeField]
	private SpriteRenderer calfR;

	[SerializeField]
	private SpriteRenderer footL;

	[SerializeField]
	private SpriteRenderer footR;

	[SerializeField]
	private SpriteRenderer weapon;

	[SerializeField]
	private SpriteRenderer weaponHand;

	/// <summary>
	/// Goes after the set number, so the number always sits between the part prefix and this
	/// suffix.
	/// </summary>
	private const string miniatureNameSuffix = "_m";

	/// <summary>
	/// Per-part name prefixes; the set number follows directly, e.g. "arm_" with set 3 gives
	/// "arm_3".
	/// </summary>
	private const string bodyName = "body_";
	private const string headName = "head_";
	private const string armName = "arm_";
	private const string forearmName = "forearm_";
	private const string handName = "hand_";
	private const string shieldName = "shield_";
	private const string thighsName = "thighs_";
	private const string calfName = "calf_";
	private const string footName = "foot_";
	private const string weaponName = "weapon_";

	public Animator Animator {
		get
		{
			return this.animator;
		}
	}

	/// <summary>
	/// Rebuilds every part name from scratch on each call, so switching colour or miniature mode
	/// simply overwrites the previous sprites. Example: a colour that maps to set 2, with miniature
	/// true, gives "body_2_m", "head_2_m" and so on.
	/// </summary>
	public void SetOwnerPlayerColor(PlayerColor playerColor, bool miniature)
	{
		int setNumber = GlobalConsts.GetSptiteSetNumberFromPlayerColor(playerColor);
		string bodyName = TroopSkeleton.bodyName + setNumber;
		string headName = TroopSkeleton.headName + setNumber;
		string armName = TroopSkeleton.armName + setNumber;
		string forearmName = TroopSkeleton.forearmName + setNumber;
		string handName = TroopSkeleton.handName + setNumber;
		string shieldName = TroopSkeleton.shieldName + setNumber;
		string thighsName = TroopSkeleton.thighsName + setNumber;
		string calfName = TroopSkeleton.calfName + setNumber;
		string footName = TroopSkeleton.footName + setNumber;
		string weaponName = TroopSkeleton.weaponName + setNumber;

		if (miniature) {
			bodyName += TroopSkeleton.miniatureNameSuffix;
			headName += TroopSkeleton.miniatureNameSuffix;
			armName += TroopSkeleton.miniatureNameSuffix;
			forearmName += TroopSkeleton.miniatureNameSuffix;
			handName += TroopSkeleton.miniatureNameSuffix;
			shieldName += TroopSkeleton.miniatureNameSuffix;
			thighsName += TroopSkeleton.miniatureNameSuffix;
			calfName += TroopSkeleton.miniatureNameSuffix;
			footName += TroopSkeleton.miniatureNameSuffix;
			weaponName += TroopSkeleton.miniatureNameSuffix;
		}

		this.body.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(bodyName);
		this.head.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(headName);
		// Left and right limbs are looked up by the same name, so both receive one and the same
		// sprite.
		this.armL.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(armName);
		this.armR.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(armName);
		this.forearmL.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(forearmName);
		this.forearmR.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(forearmName);
		this.handL.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(handName);
		this.handR.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(handName);
		this.shield.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(shieldName);
		this.thighsL.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(thighsName);
		this.thighsR.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(thighsName);
		this.calfL.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(calfName);
		this.calfR.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(calfName);
		this.footL.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(footName);
		this.footR.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(footName);
		// The weapon and the hand holding it both take the weapon_ sprite.
		this.weapon.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(weaponName);
		this.weaponHand.sprite = QuanovoAtlasesCollector.Instance.OnMapElementsAtlas.GetSpriteByName(weaponName);
	}

	public void SetAsMiniatureOfSkeleton(TroopSkeleton mainSkeleton)
	{
	}
}
