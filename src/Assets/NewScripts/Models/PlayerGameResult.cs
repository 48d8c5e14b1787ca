/*
 * One player's standing at the end of a game: place, points by source, goods and board figures.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class PlayerGameResult
{
    public int Place;
    public List<GoodInfo> OwnedGoods;
    public List<GoodInfo> OwnedGoodsFromTokens;
    public int TotalVPs;
    public int RegionsVPs;
    public int ContinentsVPs;
    public int GoodsVPs;
    public int OwnedRegions;
    public int Money;
    public int TroopsOnBoard;

    /// <summary>
    /// A default-built result starts with empty goods lists rather than null ones.
    /// </summary>
    public PlayerGameResult()
    {
        OwnedGoods = new List<GoodInfo>();
        OwnedGoodsFromTokens = new List<GoodInfo>();
    }
    /// <summary>
    /// Each GoodInfo is copied into new lists sized to the input, so later changes to the caller's
    /// goods don't alter the recorded result.
    /// </summary>
    public PlayerGameResult(int place, List<GoodInfo> ownedGoods, List<GoodInfo> ownedGoodsFromTokens, int totalVPs, int regionsVPs, int continentsVPs, int goodsVPs, int ownedRegions, int money, int troopsOnBoard)
    {
        this.Place = place;
        this.OwnedGoods = new List<GoodInfo>(ownedGoods.Count);
        this.OwnedGoodsFromTokens = new List<GoodInfo>(ownedGoodsFromTokens.Count);
        this.TotalVPs = totalVPs;
        this.RegionsVPs = regionsVPs;
        this.ContinentsVPs = continentsVPs;
        this.GoodsVPs = goodsVPs;
        this.OwnedRegions = ownedRegions;
        this.Money = money;
        this.TroopsOnBoard = troopsOnBoard;

        for (int i = 0; i < ownedGoods.Count; i++)
        {
            this.OwnedGoods.Add(new GoodInfo(ownedGoods[i]));
        }
        for (int i = 0; i < ownedGoodsFromTokens.Count; i++)
        {
            this.OwnedGoodsFromTokens.Add(new GoodInfo(ownedGoodsFromTokens[i]));
        }
    }
}
