using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Guarantees a ContinentView on the same object, so GetComponent in Start finds one.
/// </summary>
[RequireComponent(typeof(ContinentView))]
public class Continent : MonoBehaviour
{
    [SerializeField]
    private Map map;
    [SerializeField]
    private List<Region> regions;

    /// <summary>
    /// Importance of the continent defined as input into map generator algorithm.
    /// Assigned in the scene view.
    /// </summary>
    public double Importance;
    /// <summary>
    /// Liczba punktów zwycięstwa jaką zdobywa gracz za kontrolowanie całego kontynentu.
    /// Wartość przechowywana w kontynencie, jednak ustalana w czasie generownia map. 
    /// Grafika wartości nie jest zintegrowana z kontynentem
    /// </summary>
    [SerializeField]
    private int victoryPointsForContinent = 1;
    /// <summary>
    /// Gracz (Id gracza), który posiada większość regionów w obrębie kontynentu.
    /// </summary>
    private int continentOwnerId = -1;

    /// <summary>
    /// Raised only when the computed owner differs from the previous one. newOwnerId is -1 when no
    /// single player leads.
    /// </summary>
    public delegate void OnContinentOwnerHasChangedHandler(Continent continent, int newOwnerId, int previousOwnerId);
    public event OnContinentOwnerHasChangedHandler OnContinentOwnerHasChanged;

    public ContinentView ContinentView
    {
        get;
        private set;
    }
    public Map Map
    {
        get { return map; }
    }
    public int NumberOfRegions
    {
        get { return regions.Count; }
    }

    /// <summary>
    /// ContinentView stays null until Start runs. The subscriptions make every region owner change
    /// re-evaluate the continent owner.
    /// </summary>
    private void Start()
    {
        ContinentView = GetComponent<ContinentView>();
        for (int i = 0; i < regions.Count; i++)
        {
            regions[i].OnRegionOwnerHasChanged += OnRegionOwnerHasChanged;
        }
    }

    /// <summary>
    /// Zwraca wersję kontynentu ze stanem kontynentu bez informacji o grafice
    /// </summary>
    /// <param name="continentToCopy"></param>
    /// <param name="parentMap"></param>
    /// <returns></returns>
    public static Continent GetLogicCopyOfContinent(Continent continentToCopy, Map parentMap = null)
    {
        GameObject continentObject = new GameObject(continentToCopy.gameObject.name);
        Continent newContinent = continentObject.AddComponent<Continent>();
        // Without a parent map the copy shares the original's map and sits under the same
        // transform parent. With one, the copy is attached to that map.
        if (object.ReferenceEquals(parentMap, null))
        {
            newContinent.map = continentToCopy.map;
            continentObject.transform.parent = continentToCopy.transform.parent;
        }
        else
        {
            newContinent.map = parentMap;
            continentObject.transform.parent = parentMap.transform;
        }
        newContinent.regions = new List<Region>();
        for (int i = 0; i < continentToCopy.regions.Count; i++)
        {
            // Region copies get the new continent as owner. Their other references are repointed
            // later by FixReferencesToCurrentTree.
            newContinent.regions.Add(Region.GetLogicCopyOfRegion(continentToCopy.regions[i], newContinent));
        }
        newContinent.victoryPointsForContinent = continentToCopy.victoryPointsForContinent;
        newContinent.continentOwnerId = continentToCopy.continentOwnerId;
        return newContinent;
    }
    /// <summary>
    /// Pomocnicza funkcja naprawiania referencji regionów po przypisaniu logic copy kontynentu. 
    /// Wywoływana przez LogicCopy mapy na rzecz wszystkich kontynentów
    /// </summary>
    public void FixReferencesToCurrentTree()
    {
        for (int i = 0; i < regions.Count; i++)
        {
            regions[i].FixReferencesToCurrentTree();
        }
    }

    /// <summary>
    /// Metoda, która zwróci listę wszystkich regionów jakie należą do danego kontynentu.
    /// </summary>
    /// <returns> Metoda zwraca listę regionów, obecnych na lądzie reprezentowanym przez dany policygon. </returns>
    public List<Region> GetRegions()
    {
        // Returns the internal list, not a copy, so changes made by callers affect the continent.
        return regions;
    }

    public Region GetRegion(int Id)
    {
        Region region = null;
        // Id is the position in the list. Out-of-range values give null instead of throwing.
        if(Id >= 0 && Id < regions.Count)
        {
            region = regions[Id];
        }
        return region;
    }

    /// <summary>
    /// Metoda zwracająca liczbę punktów zwycięstwa, którą otrzymuje panujący nad danym kontynentem.
    /// </summary>
    /// <returns></returns>
    public int GetVictoryPointsNumberForControllingContinent()
    {
        return victoryPointsForContinent;
    }
    public int GetWinningPlayerOnContinent()
    {
        return continentOwnerId;
    }
    /// <summary>
    /// Metoda zliczająca regiony na danym kontynencie, w których wygrywa podany gracz.
    /// </summary>
    /// <returns>Liczba regionów kontrolowanych przez gracza.</returns>
    public int GetRegionsNumberControlledByPlayer(int playerId)
    {
        int regionNumber = 0;
        for (int i = 0; i < regions.Count; i++)
        {
            if(regions[i].GetWinningPlayerInRegion() == playerId)
            {
                regionNumber++;
            }
        }
        return regionNumber;
    }

    public int[] GetOwnedRegionsNumberArray()
    {
        // There is one slot per player id, so ids from GetWinningPlayerInRegion must lie in 0..4.
        // Regions with -1 are skipped. Example: winners 0, 2, 2, -1 give {1, 0, 2, 0, 0}.
        int[] result = new int[5];
        for(int i = 0; i < regions.Count; i++)
        {
            int playerId = regions[i].GetWinningPlayerInRegion();
            if(playerId != -1)
            {
                result[playerId]++;
            }
        }
        return result;
    }
    /// <summary>
    /// Funkcja zwracająca pozycję w tabeli podanego regionu lub -1, jeżeli region nie istnieje na kontynencie
    /// </summary>
    /// <param name="region"></param>
    /// <returns></returns>
    public int GetIdOfRegionOnContinent(Region region)
    {
        int result = -1;
        for (int i = 0; i < regions.Count; i++)
        {
            // Compares by reference, so a logic copy of a region is not found on the original
            // continent.
            if (object.ReferenceEquals(regions[i], region))
            {
                result = i;
                break;
            }
        }
        return result;
    }

    public void CheckForNewOwner()
    {
        int previousOwnerId = continentOwnerId;
        continentOwnerId = getPlayerWithMaxRegionsNumber();
        // The null check avoids invoking an event that has no subscribers.
        if(continentOwnerId != previousOwnerId && OnContinentOwnerHasChanged != null)
        {
            OnContinentOwnerHasChanged(this, continentOwnerId, previousOwnerId);
        }
    }

    private void OnRegionOwnerHasChanged(Region region, int newOwnerId, int previousOwnerId)
    {
        CheckForNewOwner();
    }

    /// <summary>
    /// Zwraca gracza z największą liczbą regionów na kontynencie lub -1 przy remisie
    /// </summary>
    private int getPlayerWithMaxRegionsNumber()
    {
        int ContinentOwnerId = -1;
        int maxPlayerRegions = -1;
        int[] playerRegions = GetOwnedRegionsNumberArray();
        for (int i = 0; i < 5; i++)
        {
            // A strictly higher count takes the lead, and an equal count resets the owner to -1
            // until someone exceeds it. Example: {2, 3, 3, 0, 0} gives -1 and {2, 2, 3, 0, 0}
            // gives 2. All zeros give -1, because player 1 ties player 0's zero.
            if (maxPlayerRegions < playerRegions[i])
            {
                maxPlayerRegions = playerRegions[i];
                ContinentOwnerId = i;
            }
            else if (maxPlayerRegions == playerRegions[i])
            {
                ContinentOwnerId = -1;
            }
        }
        return ContinentOwnerId;
    }
}
