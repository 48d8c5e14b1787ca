/*
 * Shows the Builders expansion card with one slot for each good unit in the Builders goods
 * collection, and marks slots as filled from a goods list given at setup. Awake builds the slots
 * once, instantiating a prefab per unit and adding it to the grid. The goods-list Setup passes the
 * Builders card action to the base card setup. It then walks the slots in order, checking the list
 * for each slot's type and taking one unit of it when present. The inherited Setup overload that
 * takes actions only logs an error.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BigBuildersCardView : BigExpansionCardView
{
	#region serializable fields

	[SerializeField]
	private GridLayoutGroup goodSlotViewsGrid;
	private List<GoodSlotView> goodSlotViews = new List<GoodSlotView>();

	#endregion

	#region unity methods

	protected virtual void Awake()
	{
		expansionCardType = ExpansionCardType.Builders;

		List<GoodInfo> goodsCollection = GameState.GetBuildersGoodsCollection();

		for (int i = 0; i < goodsCollection.Count; i++)
		{
			// A good with Amount 3 yields three slots of its type.
			for (int j = 0; j < goodsCollection[i].Amount; j++)
			{
				GameObject newSlot = Instantiate(Resources.Load("Goods/Good Slot") as GameObject);
				GoodSlotView goodSlotView = newSlot.GetComponent<GoodSlotView>();
				goodSlotView.GoodType = goodsCollection[i].GoodType;
				// Passing false keeps the slot's local transform values, not its world position,
				// so the grid can lay it out.
				goodSlotView.transform.SetParent(goodSlotViewsGrid.transform, false);
				goodSlotViews.Add(goodSlotView);
			}
		}
	}

	public override void Setup(int cost, bool unaffordable, List<ActionInfo> actionsSet, bool locked)
	{
		Debug.LogError("Tej karty nie można wywołać z tą wersją funkcji.");
	}

	/// <summary>
	/// <para>Setups the card view.Położenie towarów na slotach zostanie zatwierdzone w ActionAdministrator.UseExpansionCard().</para>
	/// </summary>
	/// <param name="goodsToFill">Goods to fill the slots with.</param>
	public void Setup(int cost, bool unaffordable, List<GoodInfo> goodsToFill, bool locked)
	{
		List<ActionInfo> actionsSet = new List<ActionInfo>();
		actionsSet.Add(GameState.BuildersCardAction);
		base.Setup(cost, unaffordable, actionsSet, locked);

		for (int i = 0; i < goodSlotViews.Count; i++)
		{
			if (GoodInfo.GetAmountOfGoodInCollection(goodsToFill, goodSlotViews[i].GoodType) > 0)
			{
				GoodInfo.TakeGoodsFromGoodsCollection(goodsToFill, new GoodInfo(goodSlotViews[i].GoodType, 1));
				goodSlotViews[i].FilledWithGood = true;
			}
			else
			{
				goodSlotViews[i].FilledWithGood = false;
			}
		}
	}

	#endregion
}
