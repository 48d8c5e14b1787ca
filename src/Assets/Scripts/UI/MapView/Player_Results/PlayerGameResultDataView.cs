/*
 * Adds goods and victory-point breakdowns to the base player result labels. It feeds the result's
 * owned goods, goods from tokens, and region, continent and goods points into two child views.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerGameResultDataView : PlayerResultDataView {
	
	#region Serialized properties

		[SerializeField]
		protected PlayerVictoryPointsAndGoodsView playerGoodsAndVictoryPointsView;
		[SerializeField]
		private PlayerVictoryPointsView victoryPointsView;

	#endregion

	#region Public methods

		public override void SetupLabels(PlayerInfo playerInfo, PlayerGameResult playerGameResult)
		{
			base.SetupLabels(playerInfo, playerGameResult);

			List<GoodInfo> ownedGoods;
			List<GoodInfo> ownedGoodsFromTokens;
			int goodsVPs = 0, regionsVPs = 0, continentsVPs = 0;

			// A null result still refreshes both views, with empty goods lists and zero points.
			if (playerGameResult != null)
			{
				ownedGoods = playerGameResult.OwnedGoods;

				ownedGoodsFromTokens = playerGameResult.OwnedGoodsFromTokens;

				goodsVPs = playerGameResult.GoodsVPs;

				regionsVPs = playerGameResult.RegionsVPs;
				continentsVPs = playerGameResult.ContinentsVPs;
			}
			else
			{
				ownedGoods = new List<GoodInfo>();
				ownedGoodsFromTokens = new List<GoodInfo>();
			}

			// Animation on the goods view is switched off before it is refreshed with all goods
			// shown.
			this.playerGoodsAndVictoryPointsView.Animated = false;

			this.playerGoodsAndVictoryPointsView.Refresh(ownedGoods
				, ownedGoodsFromTokens
				, PlayerVictoryPointsAndGoodsView.GoodsViewVisibleState.AllGoods);

			this.victoryPointsView.Refresh(regionsVPs, continentsVPs, goodsVPs);
		}

	#endregion

}
