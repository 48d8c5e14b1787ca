/*
 * Keeps one player's state across games: money, troops and cities held off the board, goods held,
 * per-turn bonus flags and a list of results from finished games. It also defines FullRegionID, a
 * value key for a region made of map, continent and region ids. PreparePlayerToNewGame must run
 * before a game because the constructor never creates the goods lists or sets the troop and city
 * counts. During play, the Spend and Add methods guard each count, and the goods methods pass the
 * work to static GoodInfo helpers. At the end, AddGameResult files a result by game index for
 * later summing or lookup. Saving and loading go through ISerializable, using string keys that
 * must match in both directions.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Klasa przechowuje istotne informacje - takie jak typ gracza, miejsce w grze, zdobyte dobra i posiadane zasoby
/// </summary>
[System.Serializable]
public class PlayerInfo : ISerializable {

	/// <summary>
	/// Set only by the constructor and carried through serialization under its own key.
	/// </summary>
	int startAmountOfmoney;

	#region Properties

	/// <summary>
	/// Stays null until PreparePlayerToNewGame creates it, so the goods methods and OwnedGoods need
	/// that call first.
	/// </summary>
	private List<GoodInfo> ownedGoods;
	/// <summary>
	/// Tracks goods that came from tokens. AddGoodsToPlayer also adds each of these to ownedGoods,
	/// so this collection is kept as a subset of it.
	/// </summary>
	private List<GoodInfo> ownedGoodsFromTokens;

	/// <summary>
	/// Indexed by game id. Slots can be null where AddGameResult padded past missing ids.
	/// </summary>
	private List<PlayerGameResult> resultsFromFinishedGames;

	public int ID { get; private set; }				// id gracza
	public int Money { get; private set; }			// ilość pieniędzy jaką posiada gracz
	public int AvailableTroops { get; private set; }						// w posiadaniu (nie na mapie)
	public int AvailableCities { get; private set; }						// w posiadaniu (nie na mapie)

	/// <summary>
	/// Derived rather than stored, so it is correct only while AvailableTroops stays within 0..18;
	/// the Spend and Add methods enforce that range.
	/// </summary>
	public int TroopsOnBoardNumber { get { return StartNumberOfTroops - AvailableTroops; } }
	public int CitiesOnBoardNumber { get { return StartNumberOfCities - AvailableCities; } }

	public string Name { get; private set; }							// Nazwa gracza
	public PlayerColor PlayerColor { get; private set; }			// Kolor używany przez gracza w grze (kolor jego wojsk i pionka w grze), po kolorze można jednoznacznie stwierdzić który gracz wygrał
    public PlayerType PlayerType { get; private set; }      // Typ gracza - człowiek, komputer lub niezdefiniowany

	public bool Surrendered { get; set; }						// Zmienna określa czy gracz poddał grę czy nie
	public bool PlayerUsedWaterConnection { get; set; }			// Informuje czy gracz wykorzystał już w bieżącej turze bonusową akcję
	public bool PlayerUsedAddShipToRegularMovementAction { get; set; }

	public List<PlayerGameResult> ResultsFromFinishedGames {
		get {
			// Returns a new list built with GetRange, so callers can't change the stored list. The
			// PlayerGameResult objects inside are still shared.
			return resultsFromFinishedGames.GetRange(0, resultsFromFinishedGames.Count);
		}
		private set {
			resultsFromFinishedGames = value;
		}
	}

	public int FinishedGamesResultsCount { get { return resultsFromFinishedGames.Count; } }

	/// <summary>
	/// Each getter returns a shallow copy: adding to the list has no effect, but the GoodInfo
	/// objects are the live ones. GetOwnedGoodsHardCopy clones the elements too.
	/// </summary>
	public List<GoodInfo> OwnedGoods { get { return ownedGoods.GetRange(0, ownedGoods.Count); } }
	public List<GoodInfo> OwnedGoodsFromTokens { get { return ownedGoodsFromTokens.GetRange(0, ownedGoodsFromTokens.Count); } }

	public static int GetIndexFromPlayerColor (PlayerColor playerColor) {
		// Turns a color into a zero-based index by subtracting one, so the color whose value is 1
		// maps to index 0. GetPlayerColorFromIndex reverses this.
		return (int)playerColor - 1;
	}

	public static PlayerColor GetPlayerColorFromIndex (int index) {
		return (PlayerColor)(index + 1);
	}
	#endregion

	#region Constructor
	
	/// <summary>
	/// Deserialization constructor. Each key must match the one written in GetObjectData; a renamed
	/// key makes GetValue fail on load.
	/// </summary>
	public PlayerInfo(SerializationInfo info, StreamingContext context)
	{
		startAmountOfmoney = (int)info.GetValue("startAmountOfmoney", typeof(int));
		ownedGoods = (List<GoodInfo>)info.GetValue("ownedGoods", typeof(List<GoodInfo>));
		ownedGoodsFromTokens = (List<GoodInfo>)info.GetValue("ownedGoodsFromTokens", typeof(List<GoodInfo>));
		resultsFromFinishedGames = (List<PlayerGameResult>)info.GetValue("resultsFromFinishedGames", typeof(List<PlayerGameResult>));
		ID = (int)info.GetValue("ID", typeof(int));
		Money = (int)info.GetValue("Money", typeof(int));
		AvailableTroops = (int)info.GetValue("AvailableTroops", typeof(int));
		AvailableCities = (int)info.GetValue("AvailableCities", typeof(int));
		Name = (string)info.GetValue("Name", typeof(string));
		PlayerColor = (PlayerColor)info.GetValue("PlayerColor", typeof(PlayerColor));
		PlayerType = (PlayerType)info.GetValue("PlayerType", typeof(PlayerType));
		Surrendered = (bool)info.GetValue("Surrendered", typeof(bool));
		PlayerUsedWaterConnection = (bool)info.GetValue("PlayerUsedWaterConnection", typeof(bool));
		PlayerUsedAddShipToRegularMovementAction = (bool)info.GetValue("PlayerUsedAddShipToRegularMovementAction", typeof(bool));
	}

	public const int StartNumberOfTroops = 18;
	public const int StartNumberOfCities = 3;

	// konstruktor instancji gracza z początkowymi wartościami (pieniądze, przypisany identyfikator gracza i nazwa)
	public PlayerInfo(string name, PlayerColor color, int Id, int startMoney, PlayerType playerType = PlayerType.Human, List<PlayerGameResult> resultsFromPreviousGames = null)
	{
		Name = name;
		PlayerColor = color;
		Money = startMoney;
		ID = Id;

        PlayerType = playerType;

		Surrendered = false;
		PlayerUsedWaterConnection = false;
		PlayerUsedAddShipToRegularMovementAction = false;

		// A list passed in is kept by reference, so later results are appended to the caller's own
		// list.
		if (resultsFromPreviousGames == null) {
			ResultsFromFinishedGames = new List<PlayerGameResult>();
		} else {
			ResultsFromFinishedGames = resultsFromPreviousGames;
		}

		startAmountOfmoney = startMoney;
	}

	#endregion

	#region Preparing and cleaning playerInfo

	/// <summary>
	/// Writes every field under a fixed key, and the deserialization constructor reads the same
	/// keys back.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext context) {

		info.AddValue("startAmountOfmoney",		startAmountOfmoney,		typeof(int));
		info.AddValue("ownedGoods",				ownedGoods,				typeof(List<GoodInfo>));
		info.AddValue("ownedGoodsFromTokens", 	ownedGoodsFromTokens,	typeof(List<GoodInfo>));
		info.AddValue("resultsFromFinishedGames", resultsFromFinishedGames, typeof(List<PlayerGameResult>));
		info.AddValue("ID",						ID,						typeof(int));
		info.AddValue("Money",					Money,					typeof(int));
		info.AddValue("AvailableTroops",		AvailableTroops,		typeof(int));
		info.AddValue("AvailableCities",		AvailableCities,		typeof(int));
		info.AddValue("Name",					Name,					typeof(string));
		info.AddValue("PlayerColor",			PlayerColor,			typeof(PlayerColor));
		info.AddValue("PlayerType",				PlayerType,				typeof(PlayerType));
		info.AddValue("Surrendered",			Surrendered,			typeof(bool));
		info.AddValue("PlayerUsedWaterConnection",	PlayerUsedWaterConnection,	typeof(bool));
		info.AddValue("PlayerUsedAddShipToRegularMovementAction", PlayerUsedAddShipToRegularMovementAction, typeof(bool));
	}

	/// <summary>
	/// Resets the per-game state, fills troops (18) and cities (3) to their maximum, and replaces
	/// both goods lists. ID, name, color, Surrendered and past results are left as they are.
	/// </summary>
	public void PreparePlayerToNewGame (int startMoney) {

		Money = startMoney;
		AvailableTroops = StartNumberOfTroops;
		AvailableCities = StartNumberOfCities;
		PlayerUsedWaterConnection = false;
		PlayerUsedAddShipToRegularMovementAction = false;

		ownedGoods = new List<GoodInfo>();
		ownedGoodsFromTokens = new List<GoodInfo>();
	}

	/// <summary>
	/// Method deletes all information about previous games played by player on this device.
	/// </summary>
	public void CleanFinishedGamesResults () {
		// Empties the stored list in place, so a list handed to the constructor is emptied too.
		resultsFromFinishedGames.Clear();
	}

	#endregion

	#region Spend/Add Money, Troops and Cities

	/// <summary>
	/// Fails on a negative amount or one larger than Money, logs the error and leaves Money
	/// unchanged. For example, with Money 5, SpendMoney(7) returns false and Money stays 5.
	/// </summary>
	public bool SpendMoney(int amount)
	{
		bool result = false;
		if ((amount >= 0) && (Money >= amount))
		{
			Money -= amount;			
			result = true;
		}
		else
		{
			logErrorString("Podano niepoprawna ilość monet do wydania.");
		}
		return result;
	}

	/// <summary>
	/// The same guard as SpendMoney, applied to troops held off the board.
	/// </summary>
	public bool SpendTroops(int amount)
	{
		bool result = false;
		if ((amount >= 0 ) && (AvailableTroops >= amount))
		{
			AvailableTroops -= amount;
			result = true;
		}
		else
		{
			logErrorString("Podano niepoprawna ilość wojsk do zrekrutowania.");
		}
		return result;
	}

	public bool SpendCities(int amount)
	{
		bool result = false;
		if ((amount >= 0 ) && (AvailableCities >= amount))
		{
			AvailableCities -= amount;
			result = true;
		}
		else
		{
			logErrorString("Podano niepoprawna ilość miast do wybudowania.");
		}
		return result;
	}
	
	/// <summary>
	/// Only negative amounts are rejected. Unlike troops and cities, money has no upper limit.
	/// </summary>
	public bool AddAvailableMoney(int amount)
	{
		bool result = false;
		if ((amount >= 0))
		{
			Money += amount;
			result = true;
		}
		else
		{
			logErrorString("Podano niepoprawna ilość monet do dodania.");
		}
		return result;
	}

	public bool AddAvailableTroops(int amount)
	{
		bool result = false;
		// Troops are capped at the starting count. With 16 available, adding 3 would give 19,
		// which is over 18, so the call fails and nothing changes.
		if ((amount >= 0) && (AvailableTroops + amount <= StartNumberOfTroops))
		{
			AvailableTroops += amount;
			result = true;
		} 
		else
		{
			logErrorString("Podano niepoprawna ilość wojsk.");
		}
		return result;
	}

	public bool AddAvailableCities(int amount)
	{
		bool result = false;
		// Cities are capped at StartNumberOfCities (3) in the same way.
		if ((amount >= 0) && (AvailableCities + amount <= StartNumberOfCities))
		{
			AvailableCities += amount;
			result = true;
		}
		else
		{
			logErrorString("Podano niepoprawna ilość miast.");
		}
		return result;
	}
	#endregion

	#region Add goods to playerInfo and Take goods from playerInfo

	/// <summary>
	/// Dodaje dobra do gracza (goodInfo). Zwraca przydzielony numer sufiksu.
	/// </summary>
	public int AddGoodsToPlayer(GoodInfo goodInfo, bool goodsFromToken = false) {
		// Returns 0 when nothing is added. Otherwise it returns the suffix from the ownedGoods
		// insertion; any suffix from the token collection is ignored.
		int suffix = 0;
		if (goodInfo.GoodType != GoodType.NoGood) {

			if (goodsFromToken) {
				GoodInfo.AddGoodsToGoodsCollection(ownedGoodsFromTokens, goodInfo);
			}

			suffix = GoodInfo.AddGoodsToGoodsCollection(ownedGoods, goodInfo);
		} else {
			Debug.LogError("Próba dodania zasobu typu NoGood do gracza!");
		}
		return suffix;
	}

    /// <summary>
    /// Usuwa dobra z kolekcji gracza.
    /// </summary>
    /// <param name="goodInfo">Które dobra mają być usunięte.</param>
    /// <param name="goodsFromToken">Jeśli true - dobra zostaną odjęte również z dóbr zdobytych z żetonów.</param>
    /// <returns>Jeśli false - usunięcie dobra zakończyło się błędem (nie posiada dobra o takiej ilości).</returns>
	public bool TakeGoodsFromPlayer(GoodInfo goodInfo, bool goodsFromToken = false) {

		// Removal works like a small transaction: token goods are taken first, then owned goods.
		bool result = true;
		if (goodsFromToken) {
			result = GoodInfo.TakeGoodsFromGoodsCollection(ownedGoodsFromTokens, goodInfo);
		}

		if (result) {
			result = GoodInfo.TakeGoodsFromGoodsCollection(ownedGoods, goodInfo);

			// When removal from ownedGoods fails, the token goods just taken are added back, so
			// the two collections stay in step.
			if ((result == false) && (goodsFromToken)) {
				GoodInfo.AddGoodsToGoodsCollection(ownedGoodsFromTokens, goodInfo);
			}
		}

		if (result == false) {
			logErrorString("Błąd usunięcia zasobów z kolekcji gracza.");
		}
		return result;
	}

	public int GetAmountOfGood(GoodType goodType, bool onlyGoodsFromTokens = false){
		
		int amount;
		if (onlyGoodsFromTokens) {
			amount = GoodInfo.GetAmountOfGoodInCollection(ownedGoodsFromTokens, goodType);
		} else {
			amount = GoodInfo.GetAmountOfGoodInCollection(ownedGoods, goodType);
		}

		return amount;
	}

	public int GetVictoryPointsFromGood(GoodType goodType)
	{
		int vpNumber = 0;
		GoodInfo foundGoodInfo = null;
		// The loop has no break, so when several entries share the type, the last one is scored.
		// If none match, the result is 0.
		for (int i = 0; i < ownedGoods.Count; i++) {
			if (ownedGoods[i].GoodType == goodType) {
				foundGoodInfo = ownedGoods[i];
			}
		}

		if (foundGoodInfo != null) {
			vpNumber = GoodInfo.GetVictoryPointsForGood(foundGoodInfo);
		}

		return vpNumber;
	}

	public int GetVictoryPointFromOwnedGoods(bool calculateUniversalGoods)
	{
		return GoodInfo.GetVictoryPointsForGoodsCollection(ownedGoods, calculateUniversalGoods);
	}

	public List<GoodInfo> GetOptimalTransformedUniversalGoods ()
	{
		return GoodInfo.GetOptimalTransformOfUniversalGoodsInGoodsCollection(ownedGoods);
	}

	#endregion

	#region Getting GameResults (after first game)

	/// <summary>
	/// The result is stored at index gameId.
	/// </summary>
	public void AddGameResult (int gameId, int place, int globalVPs, int regionsVPs, int continentsVPs, int goodsVPs, int ownedRegions, int troopsOnBoard) {

		PlayerGameResult result = new PlayerGameResult(place, ownedGoods, ownedGoodsFromTokens, globalVPs, regionsVPs, continentsVPs, goodsVPs, ownedRegions, Money, troopsOnBoard);

		// A new slot is created when gameId is at or past the end. With Count 2 and gameId 4,
		// nulls fill slots 2 and 3 (each logging a warning), then the result goes into slot 4.
		if (resultsFromFinishedGames.Count <= gameId) {

			while (resultsFromFinishedGames.Count < gameId) {
				resultsFromFinishedGames.Add(null);
				Debug.LogWarning("Dodawanie pustych wyników ze względu na wysokie gameId - na pewno wszystko jest ok?");
			}

			resultsFromFinishedGames.Add(result);

		} else if (resultsFromFinishedGames.Count > gameId) {

			// An existing slot is overwritten, so recording the same game again replaces its
			// result.
			resultsFromFinishedGames[gameId] = result;
		}
	}

	public List<GoodInfo> GetOwnedGoodsHardCopy () {
		List<GoodInfo> goodsInfos = new List<GoodInfo>();
		for (int i = 0; i < ownedGoods.Count; i++) {
			// Uses the GoodInfo copy constructor, so changing the returned goods does not affect
			// the player.
			goodsInfos.Add(new GoodInfo(ownedGoods[i]));
		}

		return goodsInfos;
	}

	public PlayerGameResult GetSummedGamesResult () {
		
		PlayerGameResult summedResults = new PlayerGameResult();
		// Place is not summed, so it is left at 0 in the total.
		summedResults.Place = 0;

		for (int i = 0; i < resultsFromFinishedGames.Count; i++) {
			// Skips the null padding added by AddGameResult.
			if (resultsFromFinishedGames[i] == null) {
				continue;
			}
			GoodInfo.AddGoodsCollectionToGoodsCollection(summedResults.OwnedGoods, resultsFromFinishedGames[i].OwnedGoods);
			GoodInfo.AddGoodsCollectionToGoodsCollection(summedResults.OwnedGoodsFromTokens, resultsFromFinishedGames[i].OwnedGoodsFromTokens);

			summedResults.TotalVPs += resultsFromFinishedGames[i].TotalVPs;
			summedResults.RegionsVPs += resultsFromFinishedGames[i].RegionsVPs;
			summedResults.ContinentsVPs += resultsFromFinishedGames[i].ContinentsVPs;
			summedResults.GoodsVPs += resultsFromFinishedGames[i].GoodsVPs;
			summedResults.OwnedRegions += resultsFromFinishedGames[i].OwnedRegions;
			summedResults.Money += resultsFromFinishedGames[i].Money;
			summedResults.TroopsOnBoard += resultsFromFinishedGames[i].TroopsOnBoard;
		}

		return summedResults;
	}

	public PlayerGameResult GetGameResult (int gameId) {

		PlayerGameResult result = null;

		// Returns null for an index out of range, and also for a padded slot.
		if (gameId >= 0 && gameId < resultsFromFinishedGames.Count) {
			result = resultsFromFinishedGames[gameId];
		}
		return result;
	}
	#endregion

	#region Logi

	/// <summary>
	/// Wypisuje log błędu poprzedzony nazwą gracza.
	/// Zwraca text.
	/// </summary>
	private string logErrorString(string message) {

		string text = "Gracz " + Name + ": "+ message;
		Debug.LogError(text);

		return text;
	}

	#endregion
}

// FullRegionID jest strukturą wykorzystywaną do identyfikacji regionu. 
// FullRegionID umożliwia zidentyfikowanie poszczególnych regionów, aby łatwo znaleźć ich pozycje w tablicach.
[System.Serializable]
public struct FullRegionID
{
	public int mapId; // unikatowy numer określający mapę
	public int continentId; // unikatowy numer określający kontynent
	public int regionId; // unikatowy numer określający region

	public FullRegionID(int mapId, int continentId, int regionId)
	{
		this.mapId = mapId;
		this.continentId = continentId;
		this.regionId = regionId;
	}

	/// <summary>
	/// Uses -1 in all three fields to mean no region.
	/// </summary>
	public static FullRegionID InvalidID {
		get {
			FullRegionID result;
			result.mapId = -1;
			result.continentId = -1;
			result.regionId = -1;
			return result;
		}
	}

	/// <summary>
	/// Two ids are equal only when the map, continent and region ids all match.
	/// </summary>
	public static bool operator == (FullRegionID r1, FullRegionID r2)
	{
		if (r1.mapId != r2.mapId)
			return false;
		if (r1.continentId != r2.continentId)
			return false;
		if (r1.regionId != r2.regionId)
			return false;
		return true;
	}

	public static bool operator != (FullRegionID r1, FullRegionID r2)
	{
		if (r1.mapId != r2.mapId)
			return true;
		if (r1.continentId != r2.continentId)
			return true;
		if (r1.regionId != r2.regionId)
			return true;
		return false;
	}

	/// <summary>
	/// Returns false for any object that is not a FullRegionID. Otherwise it uses the == operator.
	/// </summary>
	public override bool Equals (object o) {
		bool result = false;
		if (o.GetType() == typeof(FullRegionID)) {
			FullRegionID other = (FullRegionID)o;
			result = this == other;
		}

		return result;
	}

	public override int GetHashCode() {

		// Packs the ids into decimal bands. For example, map 2, continent 3, region 45 gives
		// 2003045. The bands overlap once continent or region ids reach 1000.
		int hashCode = mapId * 1000000;
		hashCode += continentId * 1000;
		hashCode += regionId;
		return hashCode;
	}
}
