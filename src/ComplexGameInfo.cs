using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Klasa przechowująca informacje o stanie rozgrywki, aby móc to zserializować
/// </summary>
[Serializable]
public class ComplexGameInfo : ISerializable
{
    // informacje o planszy
    private int[] mapsNumbers; // numery map, na podstawie numerów zostaną wygenerowane plansze
    // poniżej identyfikator regionu wraz ze słownikiem opisującym jego stan
    private Dictionary<FullRegionID, object> regionsData;

    private GameState gameState;

    /// <summary>
    /// Konstruktor zbliżony do tworzonego przez serializację
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public ComplexGameInfo(SerializationInfo info, StreamingContext context)
    {
        // Keys and types must match those written in GetObjectData. GetValue throws when a key is
        // missing from the stream.
        mapsNumbers = (int[])info.GetValue("mapsNumbers", typeof(int[]));
        regionsData = (Dictionary<FullRegionID, object>)info.GetValue("regionsData", typeof(Dictionary<FullRegionID, object>));
        gameState = (GameState)info.GetValue("gameState", typeof(GameState));
    }
    /// <summary>
    /// Konstruktor przypisujący informacje o rozgrywce z podanego GameState
    /// </summary>
    /// <param name="gameState"></param>
    public ComplexGameInfo(GameState gameState)
    {
        // With a null state every field stays null. With a null Board only gameState is kept, and
        // mapsNumbers and regionsData stay null.
        if (gameState != null)
        {
            this.gameState = gameState;
            if (gameState.Board != null)
            {
                // Zapisanie informacji o planszy
                List<Map> maps = gameState.Board.Maps;
                mapsNumbers = new int[maps.Count];
                for (int i = 0; i < maps.Count; i++)
                {
                    // Only the prefab number of each map is stored. On load the board is rebuilt
                    // from these numbers in the same order.
                    mapsNumbers[i] = maps[i].MapPrefabNumber;
                }

                regionsData = new Dictionary<FullRegionID, object>();
                List<Region> regions = gameState.Board.GetRegions();
                for (int i = 0; i < regions.Count; i++)
                {
                    // Add throws if two regions report the same FullRegionID, so IDs must be
                    // unique across the whole board.
                    regionsData.Add(regions[i].GetFullRegionID(), regions[i].GetDictionaryOfRegion());
                }
            }
        }
    }

    /// <summary>
    /// Generuje informacje o rozgrywce dla wyświetlenia pod ekranem wyboru graczy
    /// </summary>
    public NewGameData StartDataCopy
    {
        get
        {
            NewGameData newData = null;
            // Returns null when there is no game state.
            if (gameState != null)
            {
                newData = new NewGameData();
                newData.GoodTokens = gameState.GoodsTokenGame;
                // Only the first map number goes into the start data.
                newData.MapNumber = mapsNumbers[0];
                newData.MountainsExpansionRules = gameState.MountainsBuildersSettlersGame;
                newData.MultiplayerGame = gameState.MultiplayerGame;
                // True only for a set of exactly three games. Any other count gives false.
                newData.ThreeGamesSet = gameState.GamesAmountInSet == 3;
                List<NewGameData.PlayerData> playersData = new List<NewGameData.PlayerData>();
                // Reads NumberOfPlayers entries, so Players must hold at least that many.
                for (int i = 0; i < gameState.NumberOfPlayers; i++)
                {
                    NewGameData.PlayerData playerData = new NewGameData.PlayerData(gameState.Players[i].Name, 
                        gameState.Players[i].PlayerColor, gameState.Players[i].PlayerType);
                    playersData.Add(playerData);
                }
                newData.PlayersData = playersData;
            }
            return newData;
        }
    }

    /// <summary>
    /// Dodaje pola do info, aby stworzyć utrwalony data object
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("mapsNumbers", mapsNumbers, typeof(int[]));
        info.AddValue("regionsData", regionsData, typeof(Dictionary<FullRegionID, object>));
        info.AddValue("gameState", gameState, typeof(GameState));
    }
    /// <summary>
    /// Sprawdza czy gra przed chwilą utworzona z tego complecGameInfo została zamknięta w trakcie
    /// </summary>
    /// <returns></returns>
    public bool IsGameUnfinished()
    {
        bool isUnfinished = false;
        if (gameState != null)
        {
            // A null state counts as finished.
            isUnfinished = !gameState.IsSetOfGamesEnded;
        }
        return isUnfinished;
    }

    /// <summary>
    /// Ustawia rozgrywkę aby kontynuować grę zakończoną/zapisaną
    /// </summary>
    /// <param name="complexGameInfo"></param>
    public static void SetupGameFromGameInfo(ComplexGameInfo complexGameInfo)
    {
        // tworzenie planszy na podstawie map
        Board board = Board.CreateBoard(complexGameInfo.mapsNumbers);
        // dostosowanie planszy do stanu zserializowanej gry
        foreach (var region in complexGameInfo.regionsData)
        {
            // Regions are matched by full ID on the freshly built board, so the stored map numbers
            // must produce the same region layout as when saved.
            Region boardRegion = board.GetRegion(region.Key);
            // The as cast passes null when the stored value is not a Dictionary<object, object>.
            boardRegion.SetupRegionFromDictionary(region.Value as Dictionary<object, object>);
        }
        // przekazanie gameStae
        complexGameInfo.gameState.SetThisInstanceAsCurrent(board);
    }
}
