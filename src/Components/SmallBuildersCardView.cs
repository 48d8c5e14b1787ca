/*
 * Builds one good slot per required unit of the builders' goods when the card starts, then on each
 * Setup marks slots as filled by matching them against a goods collection one unit at a time.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class SmallBuildersCardView : SmallExpansionCardView {
	[SerializeField]
	private GridLayoutGroup goodSlotViewsGrid;

	private List<GoodSlotView> goodSlotViews = new List<GoodSlotView>();

	protected override void Start () {
		base.Start ();

		List<GoodInfo> buildersGoodsInfo = GameState.GetBuildersGoodsCollection ();
		//create places to take builders goods
		for (int i = 0; i < buildersGoodsInfo.Count; ++i) {
			// Amount counts units, so a good with Amount 3 produces three slots of that good type.
			for (int j = 0; j < buildersGoodsInfo[i].Amount; ++j) {
				GameObject goodSlotViewObject = GameObject.Instantiate (Resources.Load ("Goods/Good Slot")) as GameObject;

				GoodSlotView goodSlotView = goodSlotViewObject.GetComponent<GoodSlotView> ();
				goodSlotView.GoodType = buildersGoodsInfo[i].GoodType;

				goodSlotView.transform.SetParent (this.goodSlotViewsGrid.transform, false);

				goodSlotViews.Add (goodSlotView);
			}
		}
	}

	/// <summary>
	/// Slots are checked in creation order, and each slot that finds at least one unit of its type
	/// passes a single unit to TakeGoodsFromGoodsCollection before the next slot is checked. Later
	/// slots of the same type therefore see only what that call leaves in goodsToFill.
	/// </summary>
	public void Setup(List<GoodInfo> goodsToFill) {
		for (int i = 0; i < this.goodSlotViews.Count; ++i) {
			if (GoodInfo.GetAmountOfGoodInCollection (goodsToFill, this.goodSlotViews [i].GoodType) > 0) {
				GoodInfo.TakeGoodsFromGoodsCollection (goodsToFill, new GoodInfo (this.goodSlotViews [i].GoodType, 1));
				this.goodSlotViews [i].FilledWithGood = true;
			} else {
				this.goodSlotViews [i].FilledWithGood = false;
			}
		}
	}
}
