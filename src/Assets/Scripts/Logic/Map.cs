/*
 * Holds one map's settings and its continents, and answers ownership questions by adding up each
 * continent's per-player region counts and winners over player slots 0 to 4. GetLogicCopyOfMap
 * builds a new GameObject with the same settings and copies of the continents.
 * FixReferencesToCurrentTree passes straight on to each continent. A click on the map raises
 * OnMapClicked unless CameraScroll says to ignore it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour {

    public delegate void OnMapClickedHandler(Map clickedMap);
    public event OnMapClickedHandler OnMapClicked;

    public int MapPrefabNumber { get { return mapPrefabNumber; } }
    public Board Board { get; set; }
    public bool IsSeaMap { get { return isSeaMap; } }
    public int CityPower { get { return cityPower; } }
    public bool IsCrystalMap { get { return isCrystalMap; } }

    [SerializeField]
    private int mapPrefabNumber = 0;
    [SerializeField]
    private bool isSeaMap = false;
    [SerializeField]
    private bool isCrystalMap = false;

    [SerializeField]
    private List<Continent> continents = null;

    public const int DefaultCityPower = 1;
    [SerializeField]
    private int cityPower = DefaultCityPower;
    #region MonoBehaviour

    /// <summary>
    /// Sets each continent's local z to -0.01 and keeps x and y, so the continents sit just off the
    /// map's plane in depth.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < continents.Count; i++)
        {
            Vector3 continentPosition = continents[i].transform.localPosition;
            continentPosition.z = -0.01f;
            continents[i].transform.localPosition = continentPosition;
        }
    }

    #endregion

    //================================
    // Metody statyczne
    //================================
    public static Map GetLogicCopyOfMap(Map mapToCopy, Board parentBoard = null)
    {
        GameObject mapGameObject = new GameObject(mapToCopy.gameObject.name);

        Map logicMapCopy = mapGameObject.AddComponent<Map>();

        logicMapCopy.mapPrefabNumber = mapToCopy.mapPrefabNumber;
        logicMapCopy.isSeaMap = mapToCopy.isSeaMap;
        logicMapCopy.cityPower = mapToCopy.cityPower;
        logicMapCopy.isCrystalMap = mapToCopy.isCrystalMap;

        // ReferenceEquals tests only for a real null reference, skipping Unity's overloaded ==.
        // Without a parent board, the copy shares the original's board and transform parent.
        if (object.ReferenceEquals(parentBoard, null))
        {
            logicMapCopy.Board = mapToCopy.Board;
            mapGameObject.transform.parent = mapToCopy.transform.parent;
        }
        else
        {
            logicMapCopy.Board = parentBoard;
            mapGameObject.transform.parent = parentBoard.transform;
        }

        logicMapCopy.continents = new List<Continent>();
        // Each continent is copied with the new map as its owner, so the copy doesn't point at the
        // original's continents.
        for (int i = 0; i < mapToCopy.continents.Count; i++)
        {
            logicMapCopy.continents.Add(Continent.GetLogicCopyOfContinent(mapToCopy.continents[i], logicMapCopy));
        }

        return logicMapCopy;
    }

    //================================
    // Update
    //================================
    public void FixReferencesToCurrentTree()
    {
        for (int i = 0; i < continents.Count; i++)
        {
            continents[i].FixReferencesToCurrentTree();
        }
    }

    //================================
    // Region Info
    //================================
    public List<Continent> GetContinents()
    {
        // A new list is returned, so callers can't add or remove the map's continents. The
        // continent objects themselves are shared.
        return continents.GetRange(0, continents.Count);
    }
    public Continent GetContinent(int Id)
    {
        Continent continent = null;
        if (Id >= 0 && Id < continents.Count)
        {
            continent = continents[Id];
        }
        return continent;
    }
    public int GetIdOfContinentOnMap(Continent continent)
    {
        int id = -1;
        for (int i = 0; i < continents.Count; i++)
        {
            // Matches by object identity. Returns -1 when the continent isn't on this map.
            if (object.ReferenceEquals(continents[i], continent))
            {
                id = i;
                break;
            }
        }

        return id;
    }
    public int GetWinningPlayerOnMap()
    {
        int playerId = -1;
        int maxOwnedRegionsNumber = -1;
        int[] ownedRegionsNumberArray = GetOwnedRegionsNumberArray();

        // Only a strictly larger count takes the lead, and a tie with the current maximum clears
        // the winner. Example counts 3, 5, 5, 2, 0: player 1 leads, player 2 ties, and the result
        // is -1.
        for (int i = 0; i < 5; i++)
        {
            if (maxOwnedRegionsNumber < ownedRegionsNumberArray[i])
            {
                maxOwnedRegionsNumber = ownedRegionsNumberArray[i];
                playerId = i;
            }
            else if (maxOwnedRegionsNumber == ownedRegionsNumberArray[i])
            {
                playerId = -1;
            }
        }

        return playerId;
    }

    public int GetRegionsNumberControlledByPlayer(int playerId)
    {
        int regionsNumber = 0;

        for (int i = 0; i < continents.Count; i++)
        {
            regionsNumber += continents[i].GetRegionsNumberControlledByPlayer(playerId);
        }

        return regionsNumber;
    }
    public int[] GetOwnedRegionsNumberArray()
    {
        // Five player slots. Each continent's array is read at indexes 0 to 4.
        int[] regionsArray = new int[5];
        for (int i = 0; i < continents.Count; i++)
        {
            int[] continentRegionsArray = continents[i].GetOwnedRegionsNumberArray();
            for (int j = 0; j < regionsArray.Length; j++)
            {
                regionsArray[j] += continentRegionsArray[j];
            }
        }

        return regionsArray;
    }

    public int GetContinentsNumberControlledByPlayer(int playerId)
    {
        int continentNumber = 0;

        for (int i = 0; i < continents.Count; i++)
        {
            if (continents[i].GetWinningPlayerOnContinent() == playerId)
            {
                continentNumber++;
            }
        }

        return continentNumber;
    }
    public int[] GetOwnedContinentsNumberArray()
    {
        int[] continentsArray = new int[5];
        for (int i = 0; i < continents.Count; i++)
        {
            int playerId = continents[i].GetWinningPlayerOnContinent();
            // Continents with no winner (-1) are skipped. A winner's id is used as the slot index.
            if (playerId != -1)
            {
                continentsArray[playerId]++;
            }
        }
        return continentsArray;
    }

    /// <summary>
    /// Unity calls this when the mouse is released over the same collider it was pressed on.
    /// </summary>
    private void OnMouseUpAsButton()
    {
        if (!CameraScroll.ShouldClickOnMapBeIgnored())
        {
            Debug.Log("Clicked map: " + gameObject.name);
            if (OnMapClicked != null)
            {
                OnMapClicked(this);
            }
        }
    }
}
