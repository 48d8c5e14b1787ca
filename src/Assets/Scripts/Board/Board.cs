/*
 * A Unity component that holds the game's maps and answers queries over their continents and
 * regions. CreateBoard builds a "Board" GameObject and instantiates one map prefab per map number.
 * GetLogicCopyOfBoard builds a hidden, non-interactive copy for AI use. Regions are addressed by
 * FullRegionID, whose mapId is the map's index in Maps. The counting methods sum the per-map
 * results.
 */
using UnityEngine;
using System.Collections.Generic;

public class Board : MonoBehaviour {

    [SerializeField]
    public List<Map> Maps;

    private static string boardGameObjectName = "Board";

    private Vector2 boardSize = new Vector2(34, 26);
    

    /// <summary>
    /// Returns null and creates nothing when mapNumbers is null. Each number is formatted as two
    /// digits, so 1 loads "Maps/Map 01". The order of mapNumbers sets each map's index in Maps,
    /// which is the mapId in FullRegionID.
    /// </summary>
    public static Board CreateBoard(int[] mapNumbers) { 
        Board board = null;
        if (mapNumbers != null) { 
            GameObject go = new GameObject(boardGameObjectName);
            board = go.AddComponent<Board>();
            List<Map> maps = new List<Map>();
            for (int i = 0; i < mapNumbers.Length; i++) {
                GameObject goMap = (GameObject)Instantiate(Resources.Load("Maps/Map " + mapNumbers[i].ToString("00")));

                goMap.transform.parent = go.transform;
                Map map = goMap.GetComponent<Map>();
                // Each map gets a reference back to its owning board.
                map.Board = board;
                maps.Add(map);
            }
            board.Maps = maps;
        }
        return board;
    }

    public static Board CreateDefaultBoard() {
        int[] mapsNumbers = new int[] { 1 };
        return CreateBoard(mapsNumbers);
    }
    
    public Vector2 BoardSize {
        get { return boardSize; }
        private set { boardSize = value; }
    }

    /// <summary>
    /// Copies each map under a new GameObject and then disables every sprite renderer and 2D
    /// collider in it, so the copy is neither drawn nor hit by physics or clicks. References are
    /// fixed only after every map has been added to the copy.
    /// </summary>
    public static Board GetLogicCopyOfBoard(Board boardToCopy) {
        GameObject go = new GameObject(boardToCopy.gameObject.name+" Copy");
        Board boardCopy = go.AddComponent<Board>();
        boardCopy = go.GetComponent<Board>();
        boardCopy.Maps = new List<Map>();
        for (int i = 0; i < boardToCopy.Maps.Count; i++) {
            boardCopy.Maps.Add( Map.GetLogicCopyOfMap(boardToCopy.Maps[i],boardCopy));
        }
        //turn off collisders and renders
        SpriteRenderer[] renderers = go.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; i++) {
            renderers[i].enabled = false;
        }
        Collider2D[] colliders = go.GetComponentsInChildren<Collider2D>();
        for (int i = 0; i < colliders.Length; i++) {
            colliders[i].enabled = false;
        }

        for (int i = 0; i < boardCopy.Maps.Count; i++) {
            boardCopy.Maps[i].FixReferencesToCurrentTree();
        }
        return boardCopy;
    }
    public Board GetLogicCopyOfBoard() {
        return Board.GetLogicCopyOfBoard(this);
    }

    public List<Region> GetRegions() {
        List<Region> regions = new List<Region>();
        for (int i = 0; i < this.Maps.Count; i++) {
            List<Continent> continents = this.Maps[i].GetContinents();
            for (int j = 0; j < continents.Count; j++) {
                regions.AddRange(continents[j].GetRegions());
            }
        }
        return regions;
    }

    /// <summary>
    /// Returns null when mapId is out of range or the continent is not found. Otherwise it returns
    /// whatever the continent's own lookup gives for regionId.
    /// </summary>
    public Region GetRegion(FullRegionID fullRegionId) {
        Region region = null;
        if (fullRegionId.mapId >= 0 && fullRegionId.mapId < Maps.Count) {
            Continent continent = Maps[fullRegionId.mapId].GetContinent(fullRegionId.continentId);
            if (continent != null) {
                region = continent.GetRegion(fullRegionId.regionId);
            }
        }
        return region;
    }

    public List<Continent> GetContinents() {
        List<Continent> continents = new List<Continent>();
        for (int i=0; i<this.Maps.Count; i++) {
            continents.AddRange(this.Maps[i].GetContinents());
        }
        return continents;
    }
    /// <summary>
    /// Compares by reference, not by value. Returns -1 when the map is not on this board.
    /// </summary>
    public int GetIdOfMapOnBoard(Map map) {
        int id = -1;
        for (int i = 0; i < this.Maps.Count; i++) {
            if (System.Object.ReferenceEquals(this.Maps[i], map)) {
                id=i;
                break;
            }
        }
        return id;
    }
    
    /// <summary>
    /// Returns the first start city in map, continent and region order, or null if there is none.
    /// </summary>
    public Region GetStartRegion() {
        List<Region> regions = GetStartRegions();
        Region region = null;

        if (regions != null && regions.Count > 0) {
            region = regions[0];
        }

        return region;
    }

    /// <summary>
    /// Walks every map, continent and region in order and keeps regions marked IsStartCity.
    /// </summary>
    public List<Region> GetStartRegions() {
        List<Region> startRegions = new List<Region>();
        for (int i = 0; i < this.Maps.Count; i++) {
            List<Continent> continents = this.Maps[i].GetContinents();
            for (int j = 0; j < continents.Count; j++) {
                List<Region> regions = continents[j].GetRegions();
                for(int k=0; k<regions.Count; k++){
                    if (regions[k].IsStartCity) {
                        startRegions.Add(regions[k]);
                    }
                }
            }
        }
        return startRegions;
    }

    public int GetRegionsNumberControlledByPlayer(int playerId) {
        int count = 0;
        for (int i = 0; i < Maps.Count; i++) {
            count += Maps[i].GetRegionsNumberControlledByPlayer(playerId);
        }
        return count;
    }

    /// <summary>
    /// The result has five slots, added element-wise from each map's array, so every map's array
    /// must have at least five entries.
    /// </summary>
    public int[] GetOwnedRegionsNumberArray() {
        int[] results=new int[5];
        for (int i = 0; i < Maps.Count; i++) {
            int[] regionsNumberByPlayers = Maps[i].GetOwnedRegionsNumberArray();
            for (int j = 0; j < results.Length; j++) {
                results[j] += regionsNumberByPlayers[j];
            }
        }
        return results;
    }

    public int GetContinentsNumberControlledByPlayer(int playerId) {
        int count = 0;
        for (int i = 0; i < Maps.Count; i++) {
            count += Maps[i].GetContinentsNumberControlledByPlayer(playerId);
        }
        return count;
    }

    /// <summary>
    /// Same five-slot element-wise sum as GetOwnedRegionsNumberArray, applied to continents.
    /// </summary>
    public int[] GetOwnedContinentsNumberArray() {
        int[] results = new int[5];
        for (int i = 0; i < Maps.Count; i++) {
            int[] continentsDominatedByPlayers = Maps[i].GetOwnedContinentsNumberArray();
            for (int j = 0; j < results.Length; j++) {
                results[j] += continentsDominatedByPlayers[j];
            }
        }
        return results;
    }
}
