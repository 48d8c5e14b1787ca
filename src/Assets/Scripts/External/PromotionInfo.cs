using System;
using System.Collections.Generic;

/// <summary>
/// Kind of a cross-promoted app offer; a higher value is a stronger offer.
/// </summary>
public enum CrossPromoType
{
    Regular = 0,
    New,
    Sale
}

[Serializable]
public class PromotionInfo
{
    public CrossPromoType CrossPromoType = CrossPromoType.Regular;

    public static string GetLocalizationKeyForCrossPromoType(CrossPromoType crossPromoType)
    {
        return "CrossPromo" + crossPromoType.ToString();
    }
}

[Serializable]
public class PromotionInfoList
{
    public List<PromotionInfo> PromotionsList = new List<PromotionInfo>();
}
