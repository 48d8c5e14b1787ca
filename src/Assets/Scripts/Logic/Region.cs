/*
 * Tracks one board region's game state: city and troop counts per player slot, good and mountain
 * tokens, coins and connections to other regions. Methods that change troops or cities call
 * checkForNewOwner, which recomputes the strongest player from GetPowerOfPlayerInRegion and raises
 * OnRegionOwnerHasChanged when the result differs. State can be saved to and loaded from a
 * dictionary keyed by short strings. GetLogicCopyOfRegion builds a detached copy on a new
 * GameObject, and FixReferencesToCurrentTree must then retarget its connections to regions of its
 * own board. The public Copy arrays let callers stage troop counts and commit them with
 * SaveOwnedTroopsCopyAsCurrent.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RegionView))]
public class Region : MonoBehaviour
{
    /// <summary>
    /// Raised from OnMouseUpAsButton with this region as the argument.
    /// </summary>
    public delegate void OnRegionClickedHandler(Region clickedRegion);
    public event OnRegionClickedHandler OnRegionClicked;

    /// <summary>
    /// Raised by checkForNewOwner only when the recomputed owner differs from the previous one;
    /// either id is -1 when no single player has the highest power.
    /// </summary>
    public delegate void OnRegionOwnerHasChangedHandler(Region region, int newOwnerId, int previousOwnerId);
    public event OnRegionOwnerHasChangedHandler OnRegionOwnerHasChanged; 

    /// <summary>
    /// Raised by TakeAllCoins, and only when at least one coin was actually taken.
    /// </summary>
    public delegate void OnCoinsTakenInRegionHandler(Region region);
    public event OnCoinsTakenInRegionHandler OnCoinsTakenInRegion;

    /// <summary>
    /// Assigned in Start, so it is null before Start has run.
    /// </summary>
    public RegionView RegionView { get; private set; }

    [SerializeField]
    private Continent continent;

    [SerializeField]
    private bool hasGoodToken;
    public bool HasGoodToken { get { return hasGoodToken; } }


    /// <summary>
    /// Depends on the starting coin count, so a region emptied by TakeAllCoins is still a coin
    /// region; HasAnyCoin tracks the current count instead.
    /// </summary>
    public bool IsCoinRegion { get { return coinsInRegionOnStart > 0;} }
    public bool HasAnyCoin { get { return NumberOfCoinsInRegion > 0;} }

    /// <summary>
    /// Restored to coinsInRegionOnStart by ResetCoins and set to 0 by TakeAllCoins.
    /// </summary>
    public int NumberOfCoinsInRegion { get; protected set;}
    [SerializeField]
    private bool isStartCity;
    [SerializeField]
    private int coinsInRegionOnStart;

    [SerializeField]
    private List<Connection> connections;

    // Not Serializable Variables



    private const string startCityKey = "sc";
    /// <summary>
    /// These keys, together with startCityKey, name the entries written by GetDictionaryOfRegion
    /// and read by SetupRegionFromDictionary, so both methods must use the same set.
    /// </summary>
    private const string ownedCitiesKey = "oc";
    private const string ownedTroopsKey = "ot";
    private const string firstCityPlayerIndexKey = "fcpi";
    private const string goodTokenKey = "gt";
    private const string mountainTokenKey = "mt";
    private const string coinsInRegionOnStartKey = "crs";
    private const string numberOfCoinsInRegionKey = "ncr";

    public bool IsStartCity
    {
        get
        {
            return isStartCity;
        }
        set
        {
            isStartCity = value;
        }
    }

    public Continent Continent
    {
        get
        {
            return continent;
        }
    }

    public GoodType GoodToken
    {
        get
        {
            return goodToken;
        }
        set
        {
            // A good is stored only in regions flagged with hasGoodToken; otherwise the error is
            // logged and the stored good stays unchanged.
            if (hasGoodToken)
            {
                goodToken = value;
            }
            else
            {
                debugErrorMessage("This region has no Token!");
            }
        }
    }
    private GoodType goodToken;

    public bool MountainToken { get; set; }

    /// <summary>
    /// Indexed by player id, with five slots; getPlayerWithMaxPowerInRegion and
    /// GetLogicCopyOfRegion loop over exactly five entries.
    /// </summary>
    private int[] ownedCities = new int[5];
    private int[] ownedTroops = new int[5];
    /// <summary>
    /// -1 means no single player currently has the highest power.
    /// </summary>
    private int regionOwnerId = -1;

    public int MountainCityPlayerIndex
    {
        // Reports the first city's player only while the mountain token is present and returns -1
        // otherwise, so removing the token hides the index without clearing it.
        get
        {
            if (MountainToken)
            {
                return firstCityPlayerIndex;
            }
            else
            {
                return -1;
            }
        }
        // Writes firstCityPlayerIndex whether or not the mountain token is set.
        private set
        {
            firstCityPlayerIndex = value;
        }
    }

    public bool IsMountainCityInRegion
    {
        get
        {
            return (MountainCityPlayerIndex != -1);
        }
    }

    /// <summary>
    /// Player whose city was built while the region had no city; cleared to -1 when that player's
    /// cities reach zero or all cities are removed. With a mountain token this player gets one
    /// extra power.
    /// </summary>
    private int firstCityPlayerIndex = -1;

    public int RegionOwnerId
    {
        get
        {
            return regionOwnerId;
        }
    }

    private void Start()
    {
        RegionView = GetComponent<RegionView>();
    }

    /// <summary>
    /// Creates a new GameObject with the same name and copies the counters, tokens and coins into
    /// it. The per-player arrays are filled element by element, so the copy never shares them with
    /// the source, and the source arrays must have at least five elements. The copied connections
    /// still have to be retargeted with FixReferencesToCurrentTree once the whole copied tree
    /// exists.
    /// </summary>
    public static Region GetLogicCopyOfRegion(Region regionToCopy, Continent parentContinent = null)
    {
        GameObject regionObject = new GameObject(regionToCopy.gameObject.name);
        Region newRegion = regionObject.AddComponent<Region>();

        // ReferenceEquals bypasses UnityEngine.Object's overloaded equality and tests for a real
        // null reference.
        if(Object.ReferenceEquals(parentContinent,null))
        {
            newRegion.continent = regionToCopy.continent;
            regionObject.transform.parent = regionToCopy.transform.parent;
        }
        else
        {
            newRegion.continent = parentContinent;
            regionObject.transform.parent = parentContinent.transform;
        }

        newRegion.hasGoodToken = regionToCopy.hasGoodToken;
        newRegion.isStartCity = regionToCopy.isStartCity;
        newRegion.coinsInRegionOnStart = regionToCopy.coinsInRegionOnStart;

        // Uses the protected setter, which is reachable here because this is a static method of
        // the same class.
        newRegion.NumberOfCoinsInRegion = regionToCopy.NumberOfCoinsInRegion;

        newRegion.connections = new List<Connection>();

        for (int i = 0; i < regionToCopy.connections.Count; i++)
        {
            newRegion.connections.Add(new Connection(regionToCopy.connections[i]));
        }

        newRegion.goodToken = regionToCopy.goodToken;

        newRegion.ownedCities = new int[5];
        newRegion.ownedTroops = new int[5];

        for (int i = 0; i < 5; i++)
        {
            newRegion.ownedCities[i] = regionToCopy.ownedCities[i];
            newRegion.ownedTroops[i] = regionToCopy.ownedTroops[i];
        }

        newRegion.regionOwnerId = regionToCopy.regionOwnerId;
        newRegion.firstCityPlayerIndex = regionToCopy.firstCityPlayerIndex;

        newRegion.MountainToken = regionToCopy.MountainToken;


        return newRegion;
    }

    /// <summary>
    /// Looks up each target's FullRegionID (map, continent and region indices) on the board reached
    /// through this region's continent. The connection is replaced with one pointing to the region
    /// found there, and its over-water flag is kept. This only works once this region's continent,
    /// map and board are set and the board holds regions at the same indices.
    /// </summary>
    public void FixReferencesToCurrentTree()
    {
        for (int i = 0; i < connections.Count; i++)
        {
            FullRegionID fullRegionID = connections[i].TargetRegion.GetFullRegionID();

            Region newReferenceRegion = continent.Map.Board.GetRegion(fullRegionID);

            connections[i] = new Connection(newReferenceRegion, connections[i].IsOverWaterConnection);
        }
    }

    /// <summary>
    /// Does nothing on a null dictionary. A missing key leaves the matching field unchanged. Values
    /// are unboxed with direct casts, so each stored object must be exactly bool, int[], int or
    /// GoodType, otherwise an InvalidCastException is thrown. The arrays are taken by reference and
    /// are shared with the dictionary afterwards. The good is written to the field directly and
    /// skips the hasGoodToken check in GoodToken.
    /// </summary>
    public void SetupRegionFromDictionary(Dictionary<object,object> dictionary)
    {
        if(!Object.ReferenceEquals(dictionary,null))
        {
            object outValue = null;

            if(dictionary.TryGetValue(startCityKey, out outValue))
            {
                isStartCity = (bool) outValue;
            }

            if (dictionary.TryGetValue(ownedCitiesKey, out outValue))
            {
                ownedCities = (int[])outValue;
            }

            if (dictionary.TryGetValue(ownedTroopsKey, out outValue))
            {
                ownedTroops = (int[])outValue;
            }

            if (dictionary.TryGetValue(firstCityPlayerIndexKey, out outValue))
            {   
                firstCityPlayerIndex= (int)outValue;
            }

            if (dictionary.TryGetValue(goodTokenKey, out outValue))
            {   
                goodToken = (GoodType)outValue;
            }

            if (dictionary.TryGetValue(mountainTokenKey, out outValue))
            {   
                MountainToken = (bool)outValue;
            }

            if (dictionary.TryGetValue(coinsInRegionOnStartKey, out outValue))
            {
                coinsInRegionOnStart = (int)outValue;
            }

            if (dictionary.TryGetValue(numberOfCoinsInRegionKey, out outValue))
            {
                NumberOfCoinsInRegion = (int)outValue;
            }

            // The owner is derived rather than stored, so it is recomputed from the loaded counts
            // first, and only then is the continent asked to run its own check.
            checkForNewOwner();
            continent.CheckForNewOwner();
        }
    } 

    /// <summary>
    /// The arrays are added by reference, not copied. The region owner, hasGoodToken and the
    /// connections are not written; loading recomputes the owner from the saved counts.
    /// </summary>
    public Dictionary<object,object> GetDictionaryOfRegion()
    {
        Dictionary<object, object> regionDict = new Dictionary<object, object>();

        regionDict.Add(startCityKey, isStartCity);
        regionDict.Add(ownedCitiesKey, ownedCities);
        regionDict.Add(ownedTroopsKey, ownedTroops);
        regionDict.Add(firstCityPlayerIndexKey, firstCityPlayerIndex);
        regionDict.Add(goodTokenKey, goodToken);
        regionDict.Add(mountainTokenKey, MountainToken);
        regionDict.Add(coinsInRegionOnStartKey, coinsInRegionOnStart);
        regionDict.Add(numberOfCoinsInRegionKey, NumberOfCoinsInRegion);

        return regionDict;
    }

    /// <summary>
    /// Returns the live list, so changes made by a caller change this region's connections.
    /// </summary>
    public List<Connection> GetRegionConnections()
    {
        return connections;
    }

    /// <summary>
    /// Gives 1 point, or 2 when the region holds the mountain token.
    /// </summary>
    public int GetVictoryPointsNumberForControllingRegion()
    {
        int vpNumber = 1;

        if (MountainToken == true)
        {
            vpNumber++;
        }

        return vpNumber;
    }

    /// <summary>
    /// Over-water connections count only when waterNeigbourIncluded is true. For example, a region
    /// reached only across water returns false by default and true with the flag set.
    /// </summary>
    public bool IsRegionNeighbourOfRegion(Region region,bool waterNeigbourIncluded = false)
    {
        bool result = false;

        for (int i = 0; i < connections.Count; i++)
        {
            if (connections[i].TargetRegion == region)
            {
                if(waterNeigbourIncluded)
                {
                    result = true;
                    break;
                }
                else 
                {
                    if(!connections[i].IsOverWaterConnection)
                    {
                        result = true;
                        break;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Only a connection that crosses water to the given region returns true; a land connection to
    /// it does not.
    /// </summary>
    public bool IsRegionWaterNeighbourOfRegion(Region region)
    {
        bool result = false;

        for (int i = 0; i < connections.Count; i++)
        {
            if (connections[i].TargetRegion == region)
            {
                if(connections[i].IsOverWaterConnection)
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Adds one entry per matching connection, so a target reached by several connections appears
    /// more than once.
    /// </summary>
    public List<Region> GetListOfNeighbours(bool waterNeigboursIncluded = false)
    {
        List<Region> neighbours = new List<Region>();

        for (int i = 0; i < connections.Count; i++)
        {
            if(waterNeigboursIncluded)
            {
                neighbours.Add(connections[i].TargetRegion);   
            }
            else
            {
                if(!connections[i].IsOverWaterConnection)
                {
                    neighbours.Add(connections[i].TargetRegion);   
                }
            }

        }

        return neighbours;
    }

    /// <summary>
    /// The connection is appended without checking for an existing connection to the same target.
    /// </summary>
    public void AddNewConnection(Region targetRegion, bool overWaterConnection)
    {
        Connection newConnection = new Connection(targetRegion, overWaterConnection);

        connections.Add(newConnection);
    }

    /// <summary>
    /// A start city allows any valid player to recruit; otherwise the player needs at least one
    /// city here. If that fails and settlersTargetPlayerId is given, the result is whether that
    /// other player could recruit here. The recursive call uses the default -1, so it goes only one
    /// level deep. An invalid playerId returns false even in a start city.
    /// </summary>
    public bool CanPlayerRecruitInRegion(int playerId,int settlersTargetPlayerId = -1)
    {
        bool result = isStartCity;

        if (playerId < 0 || playerId >= ownedCities.Length)
        {
            debugErrorMessage("Podano niepoprawny ID gracza.");
            result = false;
        }
        else
        {
            if (result == false)
            {
                result = ownedCities[playerId] > 0;

                if (result == false && settlersTargetPlayerId != -1) 
                {
                    result = CanPlayerRecruitInRegion(settlersTargetPlayerId);
                }

            }
        }

        return result;
    }

    /// <summary>
    /// With a mountain token one troop is subtracted from the count, so at least two are needed.
    /// For example, one troop gives 0 and the result is false. After that the region needs any
    /// connection, or a land connection when water moves are excluded.
    /// </summary>
    public bool CanPlayerMoveTroopsFromRegion(int playerId, bool moveOverWaterIncluded)
    {
        int numberOfTroops = GetNumberOfTroopsOfPlayerInRegion(playerId);

        if(MountainToken)
        {
            numberOfTroops--;
        }

        bool result = numberOfTroops > 0;

        if (result == true)
        {
            if (moveOverWaterIncluded)
            {
                result = connections.Count > 0;
            }
            else
            {
                result = false;

                for (int i = 0; i < connections.Count; i++)
                {
                    if(!connections[i].IsOverWaterConnection)
                    {
                        result = true;
                        break;
                    }

                }
            }
        }

        return result;
    }

    /// <summary>
    /// A normal city is any city other than the mountain city, so a region whose only city is the
    /// mountain city returns false.
    /// </summary>
    public bool IsAnyNormalCityInRegion()
    {
        bool result = false;

        for (int i = 0; i < ownedCities.Length; i++)
        {
            if (GetNumberOfNormalCitiesOfPlayerInRegion(i) > 0)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    public bool IsAnyCityInRegion()
    {
        bool result = false;

        for (int i = 0; i < ownedCities.Length; i++)
        {
            if (ownedCities[i] > 0)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Power is troops plus cities times the map's CityPower, plus one for the first-city player
    /// when the mountain token is present. For example, if CityPower were 2, three troops and one
    /// city would give 5, or 6 with the mountain bonus.
    /// </summary>
    public int GetPowerOfPlayerInRegion(int playerId)
    {
        int result = 0;

        if (playerId < 0 || playerId >= ownedTroops.Length)
        {
            debugErrorMessage("Podano niepoprawny ID gracza.");
        }
        else
        {
            result = ownedTroops[playerId] + ownedCities[playerId] * continent.Map.CityPower;

            if(MountainToken && firstCityPlayerIndex == playerId)
            {
               result += 1;
            }
        }

        return result;
    }

    /// <summary>
    /// Same as GetPowerOfPlayerInRegion but leaves out troops, so only cities and the mountain
    /// bonus count.
    /// </summary>
    public int GetCityPowerOfPlayer(int playerId)
    {
        int result = 0;

        if (playerId < 0 || playerId >= ownedTroops.Length)
        {
            debugErrorMessage("Podano niepoprawny ID gracza.");
        }
        else
        {
            result = ownedCities[playerId] * continent.Map.CityPower;

            if(MountainToken && firstCityPlayerIndex == playerId)
            {
               result += 1;
            }
        }

        return result;
    }

    public int GetNumberOfTroopsOfPlayerInRegion(int playerId)
    {
        int result = 0;

        if (playerId < 0 || playerId >= ownedTroops.Length)
        {
            debugErrorMessage("Podano niepoprawny ID gracza.");
        }
        else
        {
            result = ownedTroops[playerId];
        }

        return result;
    }

    public int GetNumberOfCitiesOfPlayerInRegion(int playerId)
    {
        int result = 0;

        if (playerId < 0 || playerId >= ownedCities.Length)
        {
            debugErrorMessage("Podano niepoprawny ID gracza.");
        }
        else
        {
            result = ownedCities[playerId];
        }

        return result;
    }

    /// <summary>
    /// The mountain city is subtracted from the player's total. For example, two cities including
    /// the mountain city give 1.
    /// </summary>
    public int GetNumberOfNormalCitiesOfPlayerInRegion(int playerId)
    {
        int result = GetNumberOfCitiesOfPlayerInRegion(playerId);

        if (playerId == MountainCityPlayerIndex)
        {
            result--;
        }

        return result;
    }

    /// <summary>
    /// Returns the cached owner from the last checkForNewOwner call, not a fresh calculation.
    /// </summary>
    public int GetWinningPlayerInRegion()
    {
        return regionOwnerId;
    }

    /// <summary>
    /// Player ids are listed in ascending order.
    /// </summary>
    public List<int> GetPlayersWithTroopsInRegion()
    {
        List<int> result = new List<int>();

        for (int i = 0; i < ownedTroops.Length; i++)
        {
            if(ownedTroops[i] > 0)
            {
                result.Add(i);
            }
        }

        return result;
    }

    /// <summary>
    /// Unlike AddCityOfPlayerToRegion, this checks neither the count's sign nor the player's troops
    /// and never sets firstCityPlayerIndex. The id is not range-checked.
    /// </summary>
    public int AddCitiesOfPlayerToRegion(int playerId, int numberOfNewCities)
    {
        ownedCities[playerId] += numberOfNewCities;

        checkForNewOwner();

        return ownedCities[playerId];
    }

    /// <summary>
    /// A negative amount is rejected with an error and the count is left unchanged. The return
    /// value is the player's troop count after the call.
    /// </summary>
    public int AddTroopsOfPlayerToRegion(int playerId, int numberOfNewTroops)
    {
        if(numberOfNewTroops>=0)
        {
            ownedTroops[playerId] += numberOfNewTroops;

            checkForNewOwner();
        }
        else
        {
            debugErrorMessage("Próba dodania ujemnej ilości żołnierzy do regionu! Jak chcesz Odejmować żołnierzy skorzystaj z RemoveTroopsOfPlayerFromRegion");
        }

        return ownedTroops[playerId];
    }

    public int RemoveTroopsOfPlayerFromRegion(int playerId, int numberOfRemovedTroops)
    {
        if(numberOfRemovedTroops>=0)
        {
            // A result below zero is clamped to 0 after logging, and the owner is recomputed in
            // either case.
            ownedTroops[playerId] -= numberOfRemovedTroops;

            if(ownedTroops[playerId] < 0)
            {
                debugErrorMessage("Negative Number Of troops in region! 0 value to number of troops will be assigned.");
                ownedTroops[playerId] = 0;
            }

            checkForNewOwner();
        }
        else
        {
            debugErrorMessage("Próba usunięcia ujemnej ilości żołnierzy z regionu! Jak chcesz Dodać żołnierzy skorzystaj z AddTroopsOfPlayerToRegion");
        }

        return ownedTroops[playerId];
    }

    public bool CanPlayerBuildCityInRegion(int playerId)
    {
        // A player must have at least one troop in the region to build here; the id is not
        // range-checked.
        return ownedTroops[playerId] > 0;
    }

    public int AddCityOfPlayerToRegion(int playerId,int numberOfNewCities = 1)
    {
        if(numberOfNewCities >= 0)
        {
            if (CanPlayerBuildCityInRegion(playerId)) 
            {
                // The first-city marker is set only when the region has no city at all, so a later
                // builder never replaces it.
                if(!IsAnyCityInRegion())
                {
                    firstCityPlayerIndex = playerId;
                }

                ownedCities[playerId] += numberOfNewCities;

                checkForNewOwner();
            }
            else
            {
                debugErrorMessage("Gracz " + playerId + " nie moze budowac miasta w regionie: " + GetStringId());
            }
        }
        else
        {
            debugErrorMessage("Próba dodania ujemnej ilości miast do regionu! Jak chcesz usunąć miasta skorzystaj z RemoveCityOfPlayerFromRegion");
        }

        return ownedCities[playerId];
    }

    /// <summary>
    /// firstCityPlayerIndex is cleared only when that player's count reaches exactly zero.
    /// </summary>
    public int RemoveCityOfPlayerFromRegion(int playerId,int numberOfRemovedCities = 1)
    {
        if(numberOfRemovedCities >= 0)
        {
            ownedCities[playerId] -= numberOfRemovedCities;

            if(ownedCities[playerId] < 0)
            {
                debugErrorMessage("Negative Number Of cities in region!");
            }

            if(ownedCities[playerId] == 0 && firstCityPlayerIndex == playerId)
            {
                firstCityPlayerIndex = -1;
            }

            checkForNewOwner();
        }
        else
        {
            debugErrorMessage("Próba usunięcia ujemnej ilości miast z regionu! Jak chcesz dodać miasta skorzystaj z AddCityOfPlayerToRegion");
        }

        return ownedCities[playerId];
    }

    /// <summary>
    /// After regionOwnerId is set to -1, RemoveAllTroopAndCities recomputes -1 because all powers
    /// tie at 0. So a reset raises no owner-changed event, even though the owner did change.
    /// </summary>
    public void ResetRegion()
    {
        regionOwnerId = -1;

        RemoveAllTokens();
        RemoveAllTroopAndCities();
        ResetCoins();
    }

    public void ResetCoins()
    {
        NumberOfCoinsInRegion = coinsInRegionOnStart;
    }

    public int TakeAllCoins()
    {
        int coinsNumber = NumberOfCoinsInRegion;

        NumberOfCoinsInRegion = 0;

        // Taking coins from an empty region returns 0 and raises no event.
        if(coinsNumber > 0 && OnCoinsTakenInRegion != null)
        {
            OnCoinsTakenInRegion(this);
        }

        return coinsNumber;
    }

    public void RemoveAllTroopAndCities()
    {
        // Uses ownedCities.Length for both arrays, so the two arrays must have the same length.
        for (int i = 0; i < ownedCities.Length; i++)
        {
            ownedCities[i] = 0;
            ownedTroops[i] = 0;
        }
        firstCityPlayerIndex = -1;

        checkForNewOwner();
    }

    public void RemoveAllTokens()
    {
        // Writes the field directly, so it works even when hasGoodToken is false. The owner is not
        // recomputed here; ResetRegion recomputes it later through RemoveAllTroopAndCities.
        goodToken = GoodType.NoGood;
        MountainToken = false;
    }


    /// <summary>
    /// Raises the event only on an actual change; recomputing the same owner is silent.
    /// </summary>
    private void checkForNewOwner()
    {
        int previousRegionOwner = regionOwnerId;

        regionOwnerId = getPlayerWithMaxPowerInRegion();

        if(regionOwnerId != previousRegionOwner && OnRegionOwnerHasChanged != null)
       {
           OnRegionOwnerHasChanged(this, regionOwnerId, previousRegionOwner);
       }
    }

    /// <summary>
    /// A tie for the highest power sets the result to -1, but a later strictly higher power
    /// replaces it. For example, powers 3,3,5,0,0 give 0, then -1, then 2. Powers 0,0,0,0,0 give -1
    /// because the second player already ties at 0.
    /// </summary>
    private int getPlayerWithMaxPowerInRegion()
    {
        int idOfPlayerWithMaxPower = -1;
        int maxPower = -1;

        for (int i=0;i < 5; i++)
        {
            int currentPower = GetPowerOfPlayerInRegion(i);

            if(maxPower < currentPower)
            {
                maxPower = currentPower;
                idOfPlayerWithMaxPower = i;
            }
            else if (maxPower == currentPower)
            {
                idOfPlayerWithMaxPower = -1;
            }
        }

        return idOfPlayerWithMaxPower;
    }

    /// <summary>
    /// Unity calls this when the mouse button is released over the same collider it was pressed on.
    /// Clicks are dropped while CameraScroll says they should be ignored.
    /// </summary>
    private void OnMouseUpAsButton()
    {
        if(!CameraScroll.ShouldClickOnMapBeIgnored())
        {
            Debug.Log("Clicked: " + GetStringId());

            if (OnRegionClicked != null)
            {
                OnRegionClicked.Invoke(this);
            }
        }
    }

    private void debugErrorMessage(string message)
    {
        Debug.LogError(string.Format("{0} Region: {1}", message, GetStringId()));
    }

    /// <summary>
    /// Needs continent and continent.Map to be set; otherwise it throws, and every error message
    /// built by debugErrorMessage would throw too.
    /// </summary>
    public string GetStringId()
    {
        return gameObject.name + " On Continent: " + continent.gameObject.name + " On Map: " + continent.Map.gameObject.name; 
    }

    /// <summary>
    /// Combines three indices: the region on its continent, the continent on its map and the map on
    /// the board. FixReferencesToCurrentTree resolves the same indices on another board.
    /// </summary>
    public FullRegionID GetFullRegionID()
    {
        FullRegionID fullRegionID;

        int regionOnContID = continent.GetIdOfRegionOnContinent(this);
        int contOnMapID = continent.Map.GetIdOfContinentOnMap(continent);
        int mapID = continent.Map.Board.GetIdOfMapOnBoard(continent.Map);

        fullRegionID.regionId = regionOnContID;
        fullRegionID.continentId = contOnMapID;
        fullRegionID.mapId = mapID;

        return fullRegionID;
    }

    /// <summary>
    /// Runs in the editor when serialized values change and keeps the starting coin count from
    /// going below zero.
    /// </summary>
    void OnValidate()
    {
        if (coinsInRegionOnStart < 0)
        {
            coinsInRegionOnStart = 0;
        }
    }


    /// <summary>
    /// Staging copies for callers. The Update methods fill them from the live state, and only the
    /// troop copy can be written back, through SaveOwnedTroopsCopyAsCurrent.
    /// </summary>
    public int[] OwnedTroopsCopy = new int[5];
    public int[] OwnedCitiesCopy = new int[5];

    public int NumberOfCoinsInRegionCopy = 0;

    public double heuristicMaxNumberOfControlPoints;
    public double[] heuristicNumberOfControlPoints;
    public int heuristicWinningPlayerID;
    public double heuristicControlDelta;
    public string StringID;
    public int WhatToDestroyIndex;
    public int IndRegWithGoods;
    public double HeuristicValue;

    /// <summary>
    /// The copy array must be at least as long as ownedTroops, or the loop throws.
    /// </summary>
    public void UpdateOwnedTroopsCopyToCurrentState()
    {
        for (int i = 0; i < ownedTroops.Length; i++)
        {
            OwnedTroopsCopy[i] = ownedTroops[i];
        }
    }

    public void UpdateOwnedCitiesCopyToCurrentState()
    {
        for (int i = 0; i < ownedCities.Length; i++)
        {
            OwnedCitiesCopy[i] = ownedCities[i];
        }
    }

    public void UpdateNumberOfCoinsInRegionCopyToCurrentState()
    {
        NumberOfCoinsInRegionCopy = NumberOfCoinsInRegion;
    }

    /// <summary>
    /// Every entry is validated before any is written, so a rejected copy leaves ownedTroops
    /// untouched. It returns false when the copy is null, has the wrong length or holds a negative
    /// count. On success the owner is recomputed and may raise OnRegionOwnerHasChanged.
    /// </summary>
    public bool SaveOwnedTroopsCopyAsCurrent()
    {
        bool result = false;

        if (OwnedTroopsCopy != null && OwnedTroopsCopy.Length == ownedTroops.Length)
        {
            result = true;

            for (int i = 0; i < OwnedTroopsCopy.Length; i++)
            {
                if (OwnedTroopsCopy[i] < 0)
                {
                    debugErrorMessage("Próba przypisania ujemnej ilości graczy w regionie!");

                    result = false;
                    break;
                }
            }

            if (result)
            {
                for (int i = 0; i < ownedTroops.Length; i++)
                {
                    ownedTroops[i] = OwnedTroopsCopy[i];
                }
                checkForNewOwner();
            }
        }
        else
        {
            debugErrorMessage("OwnedTroopsCopy jest null, lub jej długość jest nieprawidłowa.");
        }

        return result;
    }
}
