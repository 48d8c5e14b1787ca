/*
 * Settlers expansion card whose cost icon shows 2. Setup marks it unaffordable only while the icon
 * is active in the hierarchy, and the icon is hidden once the card is used.
 */
using UnityEngine;

public class SmallSettlersCardView : SmallExpansionCardView {
	#region member variables
	[SerializeField]
	private CardCostIcon cardCostIcon;
	#endregion

	protected override void Start () {
		this.cardCostIcon.Setup (2);

		base.Start ();
	}

	public void Setup(bool unaffordable) {
		if (this.cardCostIcon.gameObject.activeInHierarchy) {
			this.cardCostIcon.Setup (2, unaffordable);
		}
	}

	public override void SetUsedStatus (bool used)
	{
		base.SetUsedStatus (used);

		this.cardCostIcon.gameObject.SetActive (!used);
	}
}
