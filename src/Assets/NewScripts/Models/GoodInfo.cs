/*
 * Models a quantity of one good type, with static helpers that treat a List<GoodInfo> as a
 * player's goods collection: merging, taking, looking up and scoring. Scoring reads per-type
 * amount thresholds from GetPointsTiersForGoodType and turns the highest threshold reached into
 * points through the shared pointsOnTiers table. SetupPointsTiersForMap replaces that table, so it
 * must run before scoring for a map. Universal goods score nothing themselves. The universal
 * methods copy the list, reduce it to one entry per basic type, and search every way of assigning
 * each universal good to a basic type to find the highest total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GoodInfo
{
    /// <summary>
    /// NumberOfGoodsTypes sizes the amounts array that also keeps a slot for universal goods. The
    /// universal search requires exactly NumberOfBasicGoodsTypes entries.
    /// </summary>
    public const int NumberOfGoodsTypes = 6;
    public const int NumberOfBasicGoodsTypes = 5;

    /// <summary>
    /// Points per tier index. This is shared static state that SetupPointsTiersForMap swaps.
    /// GetPointsTiersForGoodType sizes its arrays from this length and writes indexes 1 to 4, so
    /// the length must stay 5.
    /// </summary>
    private static int[] pointsOnTiers = new int[] { 0, 1, 2, 3, 6 };
    public static int PointsTiers { get { return pointsOnTiers.Length; } }

    public GoodType GoodType { get; set; }
    public int Amount { get; set; }

    public GoodInfo(GoodInfo goodInfo)
    {
        this.GoodType = goodInfo.GoodType;
        this.Amount = goodInfo.Amount;
    }
    public GoodInfo(GoodType type, int amount)
    {
        this.GoodType = type;
        this.Amount = amount;
    }

    /// <summary>
    /// Resets to the default table first, so a previous map's table never carries over. Maps 6 and
    /// 7 get higher top tiers.
    /// </summary>
    public static void SetupPointsTiersForMap(int mapPrefabNumber)
    {
        pointsOnTiers = new int[] { 0, 1, 2, 3, 6 };
        if (mapPrefabNumber == 6 || mapPrefabNumber == 7)
        {
            pointsOnTiers = new int[] { 0, 1, 2, 4, 7 };
        }
    }
    public static GoodInfo GetNoGoodObject()
    {
        return new GoodInfo(GoodType.NoGood, 0);
    }
    /// <summary>
    /// Subtracts 2 from the enum value, or 1 when universal goods are considered, which moves every
    /// type up one slot. Example: a type with value 2 gets slot 0, or slot 1 with the flag set.
    /// GetGoodTypeFromIndex undoes this when given the same flag.
    /// </summary>
    public static int GetIndexFromGoodType(GoodType goodType, bool universalGoodTypeConsidered = false)
    {
        int index = (int)goodType - 2;
        if (universalGoodTypeConsidered)
        {
            index++;
        }
        return index;
    }
    public static GoodType GetGoodTypeFromIndex(int index, bool universalGoodTypeConsidered = false)
    {
        GoodType goodType = (GoodType)(index + 2);
        if (universalGoodTypeConsidered)
        {
            goodType = (GoodType)(index + 1);
        }
        return goodType;
    }
    public static bool IsGoodTypeBasic(GoodType goodType)
    {
        // Basic means strictly after Universal and up to Ruby in enum order, so the basic types
        // must be declared in one run between them.
        bool goodTypeBasic = ((int)goodType > (int)GoodType.Universal) && ((int)goodType <= (int)GoodType.Ruby);
        return goodTypeBasic;
    }
    public static bool IsGoodTypeBasicOrUniversal(GoodType goodType)
    {
        bool goodTypeBasicOrUniversal = ((int)goodType > (int)GoodType.NoGood) && ((int)goodType <= (int)GoodType.Ruby);
        return goodTypeBasicOrUniversal;
    }
    /// <summary>
    /// Walks tiers 1 to 4 and keeps the points of the last threshold the amount reaches, stopping
    /// at the first one it misses. Example with the default table: Carrot thresholds are 3, 5, 7,
    /// 8, so 6 carrots pass 3 and 5, fail 7, and score pointsOnTiers[2] = 2. Types with no
    /// thresholds score 0.
    /// </summary>
    public static int GetVictoryPointsForGood(GoodInfo goodInfo)
    {
        int victoryPoints = 0;
        int[] pointsTiers = GetPointsTiersForGoodType(goodInfo.GoodType);
        if (pointsTiers != null)
        {
            for (int i = 1; i < pointsTiers.Length; i++)
            {
                if (goodInfo.Amount < pointsTiers[i])
                {
                    break;
                }
                else
                {
                    victoryPoints = pointsOnTiers[i];
                }
            }
        }
        return victoryPoints;
    }
    public static int GetVictoryPointsForTier(int tierId)
    {
        int victoryPoints = 0;

        // An out-of-range id logs an error and gives 0 instead of throwing.
        if(tierId >= 0 && tierId < pointsOnTiers.Length)
        {
            victoryPoints = pointsOnTiers[tierId];
        }
        else
        {
            Debug.LogError("Niepoprawna Id poziomu punktacji zasobów.");
        }

        return victoryPoints;
    }
    /// <summary>
    /// With the flag set, only the first Universal entry's amount is placed by the search. With no
    /// Universal entry, or with the flag off, each entry is scored as it stands.
    /// </summary>
    public static int GetVictoryPointsForGoodsCollection(List<GoodInfo> goods, bool calculateUniversalGoods = false)
    {
        int victoryPoints = 0;
        if (calculateUniversalGoods)
        {
            GoodInfo universalGood = null;
            for (int i = 0; i < goods.Count; i++)
            {
                if (goods[i].GoodType == GoodType.Universal)
                {
                    universalGood = goods[i];
                    break;
                }
            }
            if (universalGood == null)
            {
                victoryPoints = getVictoryPointsForGoodsCollection(goods);
            }
            else
            {
                List<GoodInfo> transformedUniversalGoods;
                victoryPoints = GetVictoryPointsForGoodsAfterAddUniversalGoods(goods, universalGood.Amount, out transformedUniversalGoods);
            }
        }
        else
        {
            victoryPoints = getVictoryPointsForGoodsCollection(goods);
        }
        return victoryPoints;
    }
    public static int GetVictoryPointsForGoodsAfterAddUniversalGoods(List<GoodInfo> goods, int universalGoodsAmount, out List<GoodInfo> transformedUniversalGoods)
    {
        int victoryPoints = 0;
        if (universalGoodsAmount > 0)
        {
            // Takes a shallow copy so the removals and zero entries added next leave the caller's
            // list alone. The GoodInfo objects are still shared, but the search restores every
            // amount it changes.
            goods = goods.GetRange(0, goods.Count);
            AddMissingGoodsToBeZeroAmount(goods, true);
            // The search indexes exactly five entries. Duplicate entries of one basic type make
            // the list longer, so such a list gets an error and an empty transform.
            if (goods.Count == GoodInfo.NumberOfBasicGoodsTypes)
            {
                victoryPoints = getVictoryPointsForGoodsAfterAddUniversalGoods(goods, universalGoodsAmount, out transformedUniversalGoods);
            }
            else
            {
                transformedUniversalGoods = new List<GoodInfo>();
                Debug.LogError("Rozmiar listy jest inny od oczekiwanego.");
            }
        }
        else
        {
            transformedUniversalGoods = new List<GoodInfo>();
            victoryPoints = getVictoryPointsForGoodsCollection(goods);
        }
        return victoryPoints;
    }
    /// <summary>
    /// Walks backwards so RemoveAt doesn't skip the following entry, and marks which basic slots
    /// are present. With removeOthers it also drops non-basic entries. Missing types are appended
    /// with amount 0, so the entry order doesn't follow slot order. Duplicate basic entries are
    /// kept.
    /// </summary>
    public static void AddMissingGoodsToBeZeroAmount(List<GoodInfo> goods, bool removeOthers)
    {
        bool[] existingGoods = new bool[GoodInfo.NumberOfBasicGoodsTypes];
        for (int i = goods.Count - 1; i >= 0; i--)
        {
            if (GoodInfo.IsGoodTypeBasic(goods[i].GoodType))
            {
                existingGoods[GoodInfo.GetIndexFromGoodType(goods[i].GoodType)] = true;
            }
            else
            {
                if (removeOthers)
                {
                    goods.RemoveAt(i);
                }
            }
        }
        for (int i = 0; i < existingGoods.Length; i++)
        {
            if (!existingGoods[i])
            {
                GoodInfo emptyGoodSet = new GoodInfo(GoodInfo.GetGoodTypeFromIndex(i), 0);
                goods.Add(emptyGoodSet);
            }
        }
    }
    /// <summary>
    /// With transformUniversalGoods, universal goods are first folded into basic types by the
    /// search, and the result has five slots. Without it, universal goods keep their own slot in a
    /// six-slot array. Repeated types are summed, and a null collection gives all zeros.
    /// </summary>
    public static int[] GetArrayOfAmountOfGoodsFromCollection(List<GoodInfo> goodsCollection, bool transformUniversalGoods)
    {
        int[] arrayOfAmountOfGoods;
        if (transformUniversalGoods == true)
        {
            arrayOfAmountOfGoods = new int[GoodInfo.NumberOfBasicGoodsTypes];
            goodsCollection = GetGoodsCollectionAfterOptimalTransfromOfUniversalGoods(goodsCollection);
        }
        else
        {
            arrayOfAmountOfGoods = new int[GoodInfo.NumberOfGoodsTypes];
        }
        if (goodsCollection != null)
        {
            for (int i = 0; i < goodsCollection.Count; i++)
            {
                if (GoodInfo.IsGoodTypeBasic(goodsCollection[i].GoodType) ||
                    (!transformUniversalGoods && goodsCollection[i].GoodType == GoodType.Universal))
                {
                    int index = GoodInfo.GetIndexFromGoodType(goodsCollection[i].GoodType, !transformUniversalGoods);
                    arrayOfAmountOfGoods[index] += goodsCollection[i].Amount;
                }
            }
        }
        return arrayOfAmountOfGoods;
    }
    /// <summary>
    /// Builds a new list from the best assignment of the first Universal entry's amount, then
    /// merges in each basic entry of the input as a copy. The input's objects are left unchanged,
    /// and the Universal entry is dropped. Example: Ruby 3 with Universal 1 gives Ruby 4.
    /// </summary>
    public static List<GoodInfo> GetGoodsCollectionAfterOptimalTransfromOfUniversalGoods(List<GoodInfo> goods)
    {
        List<GoodInfo> transformedGoodsCollection;
        if (goods != null)
        {
            int universalAmount = GetAmountOfGoodInCollection(goods, GoodType.Universal);
            GetVictoryPointsForGoodsAfterAddUniversalGoods(goods, universalAmount, out transformedGoodsCollection);
            for (int i = 0; i < goods.Count; i++)
            {
                if (IsGoodTypeBasic(goods[i].GoodType))
                {
                    AddGoodsToGoodsCollection(transformedGoodsCollection, goods[i]);
                }
            }
        }
        else
        {
            transformedGoodsCollection = new List<GoodInfo>();
        }
        return transformedGoodsCollection;
    }
    public static List<GoodInfo> GetOptimalTransformOfUniversalGoodsForGoodsCollection(List<GoodInfo> goods, int universalGoodsAmount)
    {
        List<GoodInfo> transformedUniversalGoods;
        GetVictoryPointsForGoodsAfterAddUniversalGoods(goods, universalGoodsAmount, out transformedUniversalGoods);
        return transformedUniversalGoods;
    }
    /// <summary>
    /// Uses the first Universal entry's amount, or 0 if there is none. An amount of 0 yields an
    /// empty list.
    /// </summary>
    public static List<GoodInfo> GetOptimalTransformOfUniversalGoodsInGoodsCollection(List<GoodInfo> goods)
    {
        int universalGoodsAmount = 0;
        for (int i = 0; i < goods.Count; i++)
        {
            if (goods[i].GoodType == GoodType.Universal)
            {
                universalGoodsAmount = goods[i].Amount;
                break;
            }
        }
        return GetOptimalTransformOfUniversalGoodsForGoodsCollection(goods, universalGoodsAmount);
    }
    /// <summary>
    /// Each required entry is compared only with the first entry of the same type in
    /// baseCollection. An empty checkCollection always counts as contained.
    /// </summary>
    public static bool DoesGoodsCollectionContainsGoodsCollection(List<GoodInfo> baseCollection, List<GoodInfo> checkCollection)
    {
        bool checkCollectionContained = true;
        for (int i = 0; i < checkCollection.Count; i++)
        {
            bool goodTypeFound = false;
            for (int j = 0; j < baseCollection.Count; j++)
            {
                if (baseCollection[j].GoodType == checkCollection[i].GoodType)
                {
                    if (baseCollection[j].Amount >= checkCollection[i].Amount)
                    {
                        goodTypeFound = true;
                    }
                    break;
                }
            }
            if (!goodTypeFound)
            {
                checkCollectionContained = false;
                break;
            }
        }
        return checkCollectionContained;
    }
    /// <summary>
    /// Minimum amounts per tier, with index 0 kept at 0. A new array is built on each call. Types
    /// that aren't scored get null, which callers treat as 0 points.
    /// </summary>
    public static int[] GetPointsTiersForGoodType(GoodType goodType)
    {
        int[] pointsTiers = new int[PointsTiers];

        switch (goodType)
        {
            case GoodType.Tree:
                pointsTiers[1] = 2;
                pointsTiers[2] = 4;
                pointsTiers[3] = 5;
                pointsTiers[4] = 6;
                break;
            case GoodType.Carrot:
                pointsTiers[1] = 3;
                pointsTiers[2] = 5;
                pointsTiers[3] = 7;
                pointsTiers[4] = 8;
                break;
            case GoodType.Iron:
                pointsTiers[1] = 2;
                pointsTiers[2] = 4;
                pointsTiers[3] = 6;
                pointsTiers[4] = 7;
                break;
            case GoodType.Coal:
                pointsTiers[1] = 2;
                pointsTiers[2] = 3;
                pointsTiers[3] = 4;
                pointsTiers[4] = 5;
                break;
            case GoodType.Ruby:
                pointsTiers[1] = 1;
                pointsTiers[2] = 2;
                pointsTiers[3] = 3;
                pointsTiers[4] = 4;
                break;
            default:
                pointsTiers = null;
                break;
        }

        return pointsTiers;
    }
    /// <summary>
    /// Above this amount more goods add no points (8 for Carrot, 4 for Ruby). The search uses it as
    /// a cap, so it never places a universal good past it.
    /// </summary>
    public static int GetMaxAmountOfGoodInSetForGoodType(GoodType goodType)
    {
        int maxAmount = 0;

        int[] pointsTiers = GetPointsTiersForGoodType(goodType);
        if(pointsTiers != null)
        {
            maxAmount = pointsTiers[PointsTiers - 1];
        }

        return maxAmount;
    }
    /// <summary>
    /// Merges into the first entry of the same type and returns that entry's new total. Otherwise
    /// it appends a copy and returns the added amount. A null collection gets 0 and no change.
    /// </summary>
    public static int AddGoodsToGoodsCollection(List<GoodInfo> goodsCollection, GoodInfo goodsToAdd)
    {
        int addedGoodsTotalAmount = 0;

        if (goodsCollection != null)
        {
            bool addingSuccesful = false;
            for (int i = 0; i < goodsCollection.Count; i++)
            {
                if (goodsCollection[i].GoodType == goodsToAdd.GoodType)
                {
                    goodsCollection[i].Amount += goodsToAdd.Amount;
                    addingSuccesful = true;
                    addedGoodsTotalAmount = goodsCollection[i].Amount;
                    break;
                }
            }

            if (!addingSuccesful)
            {
                goodsCollection.Add(new GoodInfo(goodsToAdd));
                addedGoodsTotalAmount = goodsToAdd.Amount;
            }
        }

        return addedGoodsTotalAmount;
    }
    public static void AddGoodsCollectionToGoodsCollection(List<GoodInfo> goodsCollection, List<GoodInfo> goodsCollectionToAdd)
    {
        if(goodsCollectionToAdd != null)
        {
            for (int i = 0; i < goodsCollectionToAdd.Count; i++)
            {
                AddGoodsToGoodsCollection(goodsCollection, goodsCollectionToAdd[i]);
            }
        }
    }
    /// <summary>
    /// Subtracts only when the first entry of that type holds enough. A shortfall or a missing
    /// type, including a null collection, logs an error and returns false with nothing changed.
    /// </summary>
    public static bool TakeGoodsFromGoodsCollection(List<GoodInfo> goodsCollection, GoodInfo goodsToTake)
    {
        bool takingSuccesful = false;
        bool goodTypeFound = false;
        if (goodsCollection != null)
        {
            for (int i = 0; i < goodsCollection.Count; i++)
            {
                if (goodsCollection[i].GoodType == goodsToTake.GoodType)
                {
                    if (goodsCollection[i].Amount >= goodsToTake.Amount)
                    {
                        goodsCollection[i].Amount -= goodsToTake.Amount;
                        takingSuccesful = true;
                    }
                    else
                    {
                        Debug.LogError("Nie można zabrać podanych zasobów w wskazanej ilości: Brak wystarczającej ilości zasobów.");
                    }
                    goodTypeFound = true;
                    break;
                }
            }
        }
        if(!goodTypeFound)
        {
            Debug.LogError("Nie można zabrać podanych zasobów: Brak zasobów danego typu w zestawie.");
        }
        return takingSuccesful;
    }
    public static int GetAmountOfGoodInCollection(List<GoodInfo> goodsCollection, GoodType goodType)
    {
        int amount = 0;
        if (goodsCollection != null)
        {
            for (int i = 0; i < goodsCollection.Count; i++)
            {
                if (goodsCollection[i].GoodType == goodType)
                {
                    amount = goodsCollection[i].Amount;
                    break;
                }
            }
        }

        return amount;
    }
    public static bool IsGoodCollectionEmpty(List<GoodInfo> goodsCollection)
    {
        bool collectionIsEmpty = true;
        for (int i = 0; i < goodsCollection.Count; i++)
        {
            if (goodsCollection[i].Amount > 0)
            {
                collectionIsEmpty = false;
                break;
            }
        }
        return collectionIsEmpty;
    }

    /// <summary>
    /// Each entry is scored on its own, so two entries of the same type are not merged first.
    /// </summary>
    private static int getVictoryPointsForGoodsCollection(List<GoodInfo> goods)
    {
        int victoryPoints = 0;
        for (int i = 0; i < goods.Count; i++)
        {
            victoryPoints += GetVictoryPointsForGood(goods[i]);
        }
        return victoryPoints;
    }
    /// <summary>
    /// Depth-first search. For each of the five entries below its cap, it adds one good, then
    /// recurses with one fewer, or scores the list if that was the last good. Only a strictly
    /// higher score becomes the best, so on ties the earlier entry wins. Example with default
    /// tiers, Ruby 3 and Coal 1 with one universal good: Coal to 2 totals 4 and Ruby to 4 totals 6,
    /// so Ruby wins.
    /// </summary>
    private static int getVictoryPointsForGoodsAfterAddUniversalGoods(List<GoodInfo> goods, int additionalUniversalGoodsAmount, out List<GoodInfo> transformedUniversalGoods)
    {
        int victoryPoints = 0;
        int victoryPointsFromChecked;
        List<GoodInfo> possibleTransformationsOfUniversalGoods = new List<GoodInfo>();
        // Stays empty if no entry can take another good.
        transformedUniversalGoods = possibleTransformationsOfUniversalGoods;
        for (int i = 0; i < GoodInfo.NumberOfBasicGoodsTypes; i++)
        {
            if (goods[i].Amount < GetMaxAmountOfGoodInSetForGoodType(goods[i].GoodType))
            {
                goods[i].Amount++;
                if (additionalUniversalGoodsAmount > 1)
                {
                    victoryPointsFromChecked = getVictoryPointsForGoodsAfterAddUniversalGoods(goods, additionalUniversalGoodsAmount - 1, out possibleTransformationsOfUniversalGoods);
                }
                else
                {
                    victoryPointsFromChecked = getVictoryPointsForGoodsCollection(goods);
                    possibleTransformationsOfUniversalGoods = new List<GoodInfo>();
                }
                if (victoryPointsFromChecked > victoryPoints)
                {
                    victoryPoints = victoryPointsFromChecked;
                    transformedUniversalGoods = possibleTransformationsOfUniversalGoods;
                    AddGoodsToGoodsCollection(transformedUniversalGoods, new GoodInfo(goods[i].GoodType, 1));
                }
                // Undoing the increment before the next type keeps the shared GoodInfo objects
                // unchanged afterwards.
                goods[i].Amount--;
            }
        }
        if (victoryPoints == 0)
        {
            // no good could take another universal good: the goods score as they are
            victoryPoints = getVictoryPointsForGoodsCollection(goods);
        }
        return victoryPoints;
    }
}
