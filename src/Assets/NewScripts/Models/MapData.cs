/*
 * Plain value record for one map entry: its number, texts, sprite names, purchase id and owned
 * flag.
 */
using UnityEngine;

public struct MapData
{
    public int MapNumber;

    public string MapName;
    public string MapDescription;

    public string InAppID;

    public string MapIconSpriteName;
    public string MapSpriteName;

    public bool IsBought;

    public bool HasAdditionalRules()
    {
        bool hasAdditionalRules = false;
        // Maps numbered above 3 report extra rules.
        if(MapNumber > 3)
        {
            hasAdditionalRules = true;
        }
        return hasAdditionalRules;
    }
}
