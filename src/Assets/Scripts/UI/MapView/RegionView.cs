/*
 * Shows one map region's pieces as sprites and animations: a start city, per-player city and troop
 * views, good, mountain and coin tokens, an extra point marker, plus glow, selection and movement
 * arrows. RefreshRegionView rebuilds these from the attached Region model, but while any troop
 * animation runs here it defers itself through a coroutine until the region is idle. Move
 * animations are started on the source region's view, which creates or reuses a troop view and
 * hands it to the target region's view. The target either makes it the player's resident view or
 * keeps it in an arriving list until its iTween or ship animation ends. A player's city and troops
 * share one marker slot, claimed lazily and released only when both are gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RegionView : MonoBehaviour
{
    #region inspector

    /// <summary>
    /// Slot markers for per-player cities and troops; when a start city exists, index 0 is its spot
    /// and is skipped for players.
    /// </summary>
    [SerializeField]
    private List<GameObject> markerPositionObjects = new List<GameObject>();

    [SerializeField]
    private GameObject mountainTokenPositionMarker;

    [SerializeField]
    private GameObject goodTokenPositionMarker;

    [SerializeField]
    private GameObject coinTokenPositionMarker;

    [SerializeField]
    private GameObject additionalPointPositionMarker;

	[SerializeField]
	private Region regionModel;

	[SerializeField]
	private SpriteRenderer glow;

	[SerializeField]
	private SpriteRenderer selection;

    [SerializeField]
    private SpriteMask selectionMask;

    /// <summary>
    /// Sea routes to other regions; a move whose target is listed here takes the ship animation.
    /// </summary>
    [SerializeField]
    private List<WaterConnectionInfo> waterConnectionsInfo = new List<WaterConnectionInfo>();

    [System.Serializable]
    protected struct WaterConnectionInfo
    {
        /// <summary>
        /// Region this route leads to, matched by reference against a move's target region.
        /// </summary>
        public Region targetRegion;
        /// <summary>
        /// Local coordinates relative to this region's transform, turned into world positions with
        /// TransformPoint when a ship is animated.
        /// </summary>
        public Vector2 startCords;
        public Vector2 endCords;
    }

    #endregion

    #region fields

    /// <summary>
    /// A value type: every assignment copies it, so fields such as animating must be set before the
    /// copy is stored in troops or upcomingTroops.
    /// </summary>
    protected struct Troops
    {
        public TroopsView View;
        public ShipView ShipView;
        public int PlayerId;
        /// <summary>
        /// True while a move, fade or destroy animation on this view is in progress; it makes
        /// isAnimationRunningInRegion report busy.
        /// </summary>
        public bool animating;

        /// <summary>
        /// Destroys the troop and ship objects it references and clears the references and the
        /// animating flag.
        /// </summary>
        public void Destroy()
        {
            if (View != null)
            {
                Object.Destroy(View.gameObject);
                View = null;
            }
            if (ShipView != null)
            {
                Object.Destroy(ShipView.gameObject);
                ShipView = null;
            }
            animating = false;
        }
    }

    protected struct City
    {
        public CityView view;
        public int PlayerId;
    }
    
    /// <summary>
    /// Indexed by player id; an entry with a null View means the player has no resident view here.
    /// With five entries, player ids must lie in 0..4.
    /// </summary>
    private Troops[] troops = new Troops[5];
    /// <summary>
    /// Troop views of players who already had a resident view here, still travelling in; each is
    /// destroyed when its animation ends instead of replacing the resident one.
    /// </summary>
    private List<Troops> upcomingTroops = new List<Troops>();
	/// <summary>
	/// City view per player id, null when the player has no cities here.
	/// </summary>
	private CityView[] citiesViews = new CityView[5];

	private const int unmarkedPositionIndex = -1;

	/// <summary>
	/// Marker slot index per player id into markerPositionObjects, or unmarkedPositionIndex when
	/// the player holds none.
	/// </summary>
	private int[] markerPositionIndexes = new int[5];

	private CityView startCityView;
	private SpriteRenderer goodToken;
    private SpriteRenderer mountainToken;
    private AdditionalRegionPointView additionalRegionPointView;

    /// <summary>
    /// Grows as needed and never shrinks; chests beyond the current coin count are hidden, not
    /// destroyed.
    /// </summary>
    private List<CoinsChest> coinsChests = new List<CoinsChest>();
	#endregion

	/// <summary>
	/// Duration in seconds of the land move tween and of the fade that runs with it.
	/// </summary>
	private const float moveingTroopsTime = 1.0f;
	/// <summary>
	/// Prefab paths are loaded with Resources.Load, so they are relative to a Resources folder.
	/// </summary>
	private const string troopsPrefabPath = "Troops/Troops";
	private const string moveArrowIconPrefabPath = "Troops/Move Arrow";
	private const string shipPrefabPath = "Troops/Ship";
	private const string cityPrefabPath = "Cities/City";
	private const string coinsChestPrefabPath = "Animation Prefabs/Coins Chest";
	private const string additionalPointPrefabPath = "Additional Region Point";
	

#region properties

	public Region RegionModel
	{
		get
		{
			return regionModel;
		}
	}

    /// <summary>
    /// Busy when any arriving view remains or any resident view is flagged animating;
    /// RefreshRegionView and refreshAfterAnimation both poll this.
    /// </summary>
    public bool isAnimationRunningInRegion()
    {
        bool isAnimationRunningInRegion = upcomingTroops.Count > 0;
        if (!isAnimationRunningInRegion)
        {
            for (int i = 0; i < troops.Length; i++)
            {
                if (troops[i].animating)
                {
                    isAnimationRunningInRegion = true;
                    break;
                }
            }
        }
        return isAnimationRunningInRegion;
    }

    #endregion properties

    void Awake()
	{
        // Without this every entry would default to 0 and all players would look like they held
        // slot 0.
        for (int i = 0; i < markerPositionIndexes.Length; i++)
        {
            markerPositionIndexes[i] = unmarkedPositionIndex;
        }
    }

    void Start () 
    {
        // The markers are only placement guides, so they are hidden at start; their transforms are
        // still read for positions.
        for (int i = 0; i < markerPositionObjects.Count; i++)
        {
            markerPositionObjects[i].SetActive(false);
        }
        if (mountainTokenPositionMarker != null)
        {
            mountainTokenPositionMarker.SetActive(false);
        }
        if (additionalPointPositionMarker != null)
        {
            additionalPointPositionMarker.SetActive(false);
        }
        if (goodTokenPositionMarker != null)
            goodTokenPositionMarker.SetActive(false);
        if (coinTokenPositionMarker != null)
            coinTokenPositionMarker.SetActive(false);
	}


	/// <summary>
	/// Fades the glow sprite toward the color or away from it, via a coroutine run on this
	/// component.
	/// </summary>
	public void SetGlow( bool visible, Color color ) 
	{
		if ( glow != null ) 
		{
			StartCoroutine( Glow.FadeSpriteToColor( glow, visible, color, this ) );
		} 
		else 
		{
			Debug.LogError( "Brak przypisanego obiektu Glow." );
		}
	}

    /// <summary>
    /// Needs additionalRegionPointView, which refreshAdditionalPointMarker creates only for regions
    /// with a mountain token.
    /// </summary>
    public void SetAdditionalPointMarkerColor( Color backColor, Color numberColor )
    {
        additionalRegionPointView.SetColor( backColor, numberColor );
    }

    public void ResetAdditionalPointMarkerColor()
    {
        additionalRegionPointView.ResetColor();
    }

    public void SetSelectionState( bool visible ) 
	{
		if ( selection != null ) 
		{
            // Selection is tinted white at 60 percent alpha; the mask is enabled only while the
            // selection shows.
            Color color = Color.white;
            color.a = 0.6f;
            StartCoroutine(Glow.FadeSpriteToColor(selection, visible, color, this));
            if (selectionMask != null)
            {
                selectionMask.enabled = visible;
            }
		} 
		else 
		{
			Debug.LogError( "Brak przypisanego obiektu Selection." );
		}
	}

	public void RefreshRegionView() 
	{
        GameState gameState = GameState.GameStateInstance;
        if (gameState != null)
        {
            // Refreshing mid-animation would reposition or destroy views still being tweened, so
            // the refresh is postponed until the region is idle.
            if (!isAnimationRunningInRegion())
            {
                refreshCities();
                refreshGoodToken();
                refreshMountainToken();
                refreshTroops();
                refreshCoins();
                refreshAdditionalPointMarker();
            }
            else
            {
                StartCoroutine(refreshAfterAnimation());
            }
        }
	}
    	
	/// <summary>
	/// Must be called on the source region's view. The moving view is either an arriving view of
	/// the same player still held in upcomingTroops, which is taken over, or a new one created at
	/// the player's resident view position with the moved amount.
	/// </summary>
	public void ShowMoveAnimation( int playerID, MoveInfo moveToProceed ) 
	{   
		// Compares GameObjects by reference, so the call only proceeds on the source region's own
		// view.
		if( object.ReferenceEquals( moveToProceed.ActionData.SourceRegion.gameObject, gameObject ))
		{		
            bool haveMoveOperation = false;
            if (troops[playerID].View != null)
			{	
                haveMoveOperation = true;

                GameState gameState = GameState.GameStateInstance;

                // Linear search for the first water connection whose target is the move's target
                // region.
                bool connectedThroughWater = false;
                WaterConnectionInfo waterInfo = new WaterConnectionInfo();
                for (int i = 0; i < waterConnectionsInfo.Count; i++)
                {
                    if (object.ReferenceEquals(moveToProceed.ActionData.TargetRegion, waterConnectionsInfo[i].targetRegion))
                    {
                        waterInfo = waterConnectionsInfo[i];
                        connectedThroughWater = true;
                        break;
                    }
                }

                int upcomingTroopsId = getUpcomingTroopsIdForPlayerId(playerID);
                bool isOtherRegionTroops = (upcomingTroopsId != -1);
                Troops newTroops;
                if (upcomingTroopsId != -1)
                {
                    newTroops = upcomingTroops[upcomingTroopsId];
                    // The arriving view leaves the list only when its amount equals the moved
                    // amount, so it is no longer cleaned up here as an arrival.
                    if (upcomingTroops[upcomingTroopsId].View.Amount == moveToProceed.ActionInfo.Amount)
                    {
                        upcomingTroops.RemoveAt(upcomingTroopsId);
                    }
                    else
                    {
                        Debug.LogError("Adam: jak to pisałem zakładałem, że to zawsze jest prawda bo przesuwany jednostki tylko po 1.");
                    }
                }
                else 
                {
                    newTroops = createNewTroopsObject(playerID, gameState.Players[playerID].PlayerColor, moveToProceed.ActionInfo.Amount, 
                                                      troops[playerID].View.transform.position);
                }

                if (connectedThroughWater)
                {
                    showMoveOverWaterAnimation(playerID, moveToProceed, waterInfo, newTroops);
                }
                else
                {
                    // Refreshes this region's troops first, so the resident view shows the
                    // remaining amount or is removed when none are left.
                    refreshTroops();
                    // isOtherRegionTroops tells the target to restore full alpha on a reused view
                    // that had been fading out in transit.
                    moveToProceed.ActionData.TargetRegion.RegionView.moveNewTroopToRegion(newTroops, isOtherRegionTroops);

                    // Even without a listed water route, a water neighbourhood between the two
                    // regions picks the sailing sound.
                    if (moveToProceed.ActionData.TargetRegion.IsRegionWaterNeighbourOfRegion(moveToProceed.ActionData.SourceRegion))
                    {
                        FxSingleton.Instance.PlayFx(SoundType.SailArmies);
                    }
                    else
                    {
                        FxSingleton.Instance.PlayFx(SoundType.MoveArmies);
                    }
                }
            }

            if (!haveMoveOperation)
            {
                Debug.LogError("Nie znaleziono odpowiedniego obiektu jednostki do przesunięcia.");
            }
        }
		else
		{
			Debug.LogError( "Wywołaj tę metodę na widoku regionu, z którego ma być przemieszczona jednostka.");
		}
	}

    /// <summary>
    /// Sends troops by ship from this source region; the ship's world path comes from the
    /// connection's local start and end points.
    /// </summary>
    private void showMoveOverWaterAnimation(int playerID, MoveInfo moveToProceed, WaterConnectionInfo waterConnectionInfo, Troops troopsToMove) 
	{   
		if( object.ReferenceEquals( moveToProceed.ActionData.SourceRegion.gameObject, gameObject ))
		{		
            bool haveMoveOperation = false;
            if (troops[playerID].View != null)
			{	
                haveMoveOperation = true;

                GameState gameState = GameState.GameStateInstance;

                Vector3 startCordWorldSpace = transform.TransformPoint(waterConnectionInfo.startCords);
                Vector3 endCordWorldSpace = transform.TransformPoint(waterConnectionInfo.endCords);

                if (object.ReferenceEquals(troopsToMove.ShipView, null))
                {
                    // A ship of this player whose start point equals this route's end point is
                    // reused and redirected from where it currently is to the end point.
                    if ((troops[playerID].ShipView != null) &&
                        (troops[playerID].ShipView.StartPosition == endCordWorldSpace))
                    {
                        troopsToMove.ShipView = troops[playerID].ShipView;
                        // Duration scales with the ratio of squared distances, capped at the full
                        // duration. Example: full route squared length 4 and remaining squared
                        // length 1 give 0.25 of ShipAnimationDuration.
                        float basicDifference = (endCordWorldSpace - startCordWorldSpace).sqrMagnitude;
                        startCordWorldSpace = troopsToMove.ShipView.transform.position;
                        float afterBreakMovementDifference = (endCordWorldSpace - startCordWorldSpace).sqrMagnitude;
                        troopsToMove.ShipView.MakeAnimationBetweenPosition(startCordWorldSpace,
                                                                           endCordWorldSpace,
                                                                           Mathf.Min((afterBreakMovementDifference/basicDifference) * 
                                                                                     ShipView.ShipAnimationDuration, 
                                                                                     ShipView.ShipAnimationDuration));
                    }
                    else 
                    {
                        // Otherwise any old ship of this player here is destroyed and a fresh one
                        // sails the full route.
                        if (troops[playerID].ShipView != null)
                        {
                            Object.Destroy(troops[playerID].ShipView.gameObject);
                            troops[playerID].ShipView = null;
                        }
                        
                        troopsToMove.ShipView = ShipView.AnimateShipBetweenPositions(gameState.Players[playerID].PlayerColor, playerID, 
                                                                                       startCordWorldSpace, endCordWorldSpace);
                    }
                }

                FxSingleton.Instance.PlayFx(SoundType.SailArmies);

                // The troop view hides while the ship carries it; the target region positions it
                // and then fades it in or waits for the ship.
                troopsToMove.View.FadeOut(true, null);

                // With one unit the resident view fades out and stays flagged animating until its
                // callback clears the flag, holding refreshes off; otherwise a refresh updates the
                // remaining count.
                if (troops[playerID].View.Amount == 1)
                {
                    troops[playerID].View.FadeOut(true, OnTroopsAnimationEnded);
                    troops[playerID].animating = true;
                }
                else 
                {
                    refreshTroops();
                }
  
                moveToProceed.ActionData.TargetRegion.RegionView.moveNewTroopToRegionByWaterMove(troopsToMove);
            }

            if (!haveMoveOperation)
            {
                Debug.LogError("Nie znaleziono odpowiedniego obiektu jednostki do przesunięcia.");
            }
        }
		else
		{
			Debug.LogError( "Wywołaj tę metodę na widoku regionu, z którego ma być przemieszczona jednostka.");
		}
	}

	public void ShowBuildCityAnimation( int playerId ) 
	{
        // Cities are refreshed without forcing visibility so the new city can appear through its
        // build animation.
        refreshCities(forceVisible: false);

		// With playerId -1 only the cities are refreshed and the sound is played.
		if( playerId != -1 )
        {
            CityView cityView = getCityViewForPlayer( playerId );
            cityView.ShowBuildCityAnimation();
            // The mountain city icon shows only when this player is the region's mountain city
            // owner.
            cityView.MountainCityIconIsVisible = (regionModel.MountainCityPlayerIndex == playerId);
		}
        FxSingleton.Instance.PlayFx(SoundType.BuildCity);
    }

	public void ShowDestroyCityAnimation( int playerId ) 
	{
        // Cities are refreshed here only when the region has a start city view.
        if(startCityView != null )
		{
            refreshCities();
		}
	}


	/// <summary>
	/// Spawn point precedence, later checks winning: region centre, start city, settlers target's
	/// city, then the player's own city. New troops are created there and moved into this region.
	/// </summary>
	public void ShowPlaceNewArmiesAnimation( int playerId, MoveInfo moveToProceed, int settlersTargetPlayerId) 
	{   
		if( playerId != -1 && moveToProceed != null)
		{
            GameState gameState = GameState.GameStateInstance;
            Vector3 startPosition = transform.position;

			if (startCityView != null)
			{
				startPosition = startCityView.transform.position;
			}
			if (settlersTargetPlayerId != -1)
			{
				CityView settlersTargetCityView = getCityViewForPlayer(settlersTargetPlayerId);
				if(settlersTargetCityView!= null)
					startPosition = getCityViewForPlayer(settlersTargetPlayerId).transform.position;
			}
			CityView playerCityView = getCityViewForPlayer(playerId);
			if (playerCityView != null)
            {
                startPosition = playerCityView.transform.position;
            }
            
			Troops troopsBlink = createNewTroopsObject(playerId, gameState.Players[playerId].PlayerColor, moveToProceed.ActionInfo.Amount, 
													   startPosition);

            moveNewTroopToRegion(troopsBlink, false);

            FxSingleton.Instance.PlayFx(SoundType.PlaceNewArmies);
		}
	}


    public void ShowDestroyArmiesAnimation(int playerId)
    {
        if (playerId != -1 )
        {
            // Flagging the view animating holds off refreshes until the destroy animation reports
            // back through OnTroopsAnimationEnded.
            troops[playerId].animating = true;
            troops[playerId].View.ShowDestroyTroopAnimation(OnTroopsAnimationEnded);
            FxSingleton.Instance.PlayFx(SoundType.DestroyArmies);
        }
    }

    public void ShowArrowsAnimationToRegions(int playerID, PlayerColor playerColor, List<Region> targetRegions)
    {
        // Previous arrows are stopped before new ones start, so only one set runs per region.
        StopArrowsAnimation();
        moveArrows = new List<MoveArrow>();
        
        for (int i = 0; i < targetRegions.Count; i++)
        {
            // Expects the player to hold a marker slot already. Each arrow starts at the player's
            // troop position, pushed 0.6 units toward the target region's centre.
            Vector3 startPositon = markerPositionObjects[markerPositionIndexes[playerID]].transform.position + troopsRealitiveToMarkerPosition;
            Vector3 makeStartRadius = (targetRegions[i].transform.position - startPositon);
            startPositon = startPositon + makeStartRadius.normalized * 0.6f;
            moveArrows.AddRange(MoveArrow.CreateMoveArrows(startPositon, targetRegions[i].transform.position, 1.2f, playerColor));
        }
    }

    public void StopArrowsAnimation()
    {
        if (moveArrows != null)
        {
            MoveArrow.StopAnimations(moveArrows);
            moveArrows = null;
        }
    }

    public void ShowCoinsExplosionAnimation()
    {
        for (int i = 0; i < coinsChests.Count; i++)
        { 
            coinsChests[i].ShowCoinsExplosionAnimation();     
        }
    }

    /// <summary>
    /// Polls every frame until the region is idle, then calls RefreshRegionView again, which may
    /// defer once more if a new animation has begun.
    /// </summary>
    IEnumerator refreshAfterAnimation()
    {
        yield return new WaitWhile(() =>
        {
            return isAnimationRunningInRegion();
        });
        RefreshRegionView();
    }

    /// <summary>
    /// With forceVisible false, city visibility is left to the caller's animation.
    /// </summary>
    private void refreshCities(bool forceVisible = true)
    {
        GameState gameState = GameState.GameStateInstance;

        // startowe miasto
        if (regionModel.IsStartCity)
        {
            if (startCityView == null)
            {
                GameObject city = Instantiate(Resources.Load("Cities/StartCity") as GameObject);
                startCityView = city.GetComponent<CityView>();
            }

            startCityView.transform.parent = transform;
            // The start city always occupies marker 0, which getFirstUntakenPositionMarkerIndex
            // skips for players while startCityView exists.
            startCityView.transform.position = markerPositionObjects[0].transform.position;

            if (forceVisible)
            {
                startCityView.SetAsVisible();
            }
        }
        else if (startCityView != null)
        {
            Destroy(startCityView.gameObject);
            startCityView = null;
        }

        // pozostale miasta
        for (int i = 0; i < gameState.Players.Length; i++)
        {
            // Players are iterated up to gameState.Players.Length, which must not exceed the
            // five-entry per-player arrays.
            int cityNumber = regionModel.GetNumberOfCitiesOfPlayerInRegion(i);
            if (cityNumber > 0)
            {
                if (citiesViews[i] == null)
                {
                    GameObject city = Instantiate(Resources.Load(cityPrefabPath) as GameObject);
                    citiesViews[i] = city.GetComponent<CityView>();
                }
                
                citiesViews[i].SetAmount(cityNumber, regionModel.GetCityPowerOfPlayer(i));
                citiesViews[i].SetOwnerPlayerColor(gameState.Players[i].PlayerColor);
                citiesViews[i].transform.parent = transform;
                // Claims or reuses the player's marker slot, offset by
                // cityRealitiveToMarkerPosition.
                citiesViews[i].transform.position = getTargetCityViewPositionForPlayerId(i);

                if (forceVisible)
                {
                    citiesViews[i].SetAsVisible();
                }
            }
            else if (citiesViews[i] != null)
            {
                Destroy(citiesViews[i].gameObject);
                citiesViews[i] = null;
                // The slot is released only when no troop view of this player still uses it.
                if (troops[i].View == null)
                {
                    markerPositionIndexes[i] = unmarkedPositionIndex;
                }
            }
        }
    }

    private void refreshGoodToken()
    {
        GameState gameState = GameState.GameStateInstance;

        // The good token shows only when the region has one and the game mode enables goods
        // tokens.
        if( regionModel.HasGoodToken && gameState.GoodsTokenGame ) 
        {
			if( goodToken == null ) 
			{
				GameObject good = Instantiate( Resources.Load( "Goods/GoodToken" ) as GameObject );
	
				goodToken = good.GetComponent<SpriteRenderer>();	
			}
	        		
            goodToken.transform.parent = transform;
		    goodToken.transform.position = goodTokenPositionMarker.transform.position;

            goodToken.sprite = GlobalConsts.GetGraphicsSpriteOfGoodOnMap( regionModel.GoodToken );
		} 
		else if( goodToken != null ) 
        {       
            Destroy( goodToken.gameObject );
            goodToken = null;
        }
    }

    private void refreshMountainToken()
    {
        GameState gameState = GameState.GameStateInstance;

        // The mountain token is the marker object itself, shown or hidden instead of instantiating
        // a sprite.
        mountainTokenPositionMarker.SetActive(regionModel.MountainToken && gameState.MountainsBuildersSettlersGame);
    }

    private void refreshAdditionalPointMarker()
    {
        if (additionalPointPositionMarker != null)
        {
            // The colour reset happens only on an already existing view when the region has no
            // owner; a newly created view keeps its default.
            if (regionModel.MountainToken)
            {
                if (additionalRegionPointView == null)
                {
                    GameObject additionalPointObject = Instantiate(Resources.Load(additionalPointPrefabPath) as GameObject);                    
                    additionalPointObject.transform.parent = gameObject.transform;
                    additionalPointObject.transform.position = additionalPointPositionMarker.transform.position;
                    additionalRegionPointView = additionalPointObject.GetComponent<AdditionalRegionPointView>();
                }
                else if (regionModel.RegionOwnerId == -1)
                {
                    additionalRegionPointView.ResetColor();
                }
            }
            else if (additionalRegionPointView != null)
            {
                Destroy(additionalRegionPointView.gameObject);
                additionalRegionPointView = null;
            }
            
            // The marker is hidden on every refresh; only its position is used.
            additionalPointPositionMarker.SetActive(false);
        }
    }

    /// <summary>
    /// Runs four passes: update existing resident views, create views for players with troops but
    /// no view, destroy views whose player has none left, then position and store the new views.
    /// Destroying before positioning lets new views take marker slots freed in the same pass.
    /// </summary>
    private void refreshTroops()
    {
        GameState gameState = GameState.GameStateInstance;

        bool[] destroyPlayerTroopsView = new bool[troops.Length];
        // Marks players that already have a resident view so the second pass does not create a
        // duplicate for them.
        bool[] createdTroopsForPlayer = new bool[gameState.Players.Length];

        //aktualizacja na istniejących już viewsach
        for (int i = 0; i < troops.Length; i++)
        {
            if (troops[i].View != null)
            {
                int troopsInRegionForViewPlayerId = regionModel.GetNumberOfTroopsOfPlayerInRegion(troops[i].PlayerId);
                createdTroopsForPlayer[troops[i].PlayerId] = true;

                if (troopsInRegionForViewPlayerId > 0)
                {
                    Debug.Log("troops amount: " + troopsInRegionForViewPlayerId + ", player: " + troops[i].PlayerId + ", region: " + 
                              regionModel.GetFullRegionID().regionId);
                    troops[i].View.SetAmount(troopsInRegionForViewPlayerId);
                    troops[i].View.transform.position = getTargetTroopsViewPositionForPlayerId(troops[i].PlayerId);
                    troops[i].View.UnitLockedIconIsVisible = regionModel.MountainToken;
                    troops[i].View.FadeIn();
                }
                else
                {
                    destroyPlayerTroopsView[i] = true;
                }
            }
        }

        //tworzenie nowych viewsów
        List<Troops> newTroops = new List<Troops>();
        Troops oneNewTroops;
        for (int playerId = 0; playerId < gameState.Players.Length; playerId++)
        {
            if (!createdTroopsForPlayer[playerId])
            {
                int troopsNumber = regionModel.GetNumberOfTroopsOfPlayerInRegion(playerId);
                if (troopsNumber > 0)
                {
                    GameObject troopsObject = Instantiate(Resources.Load(troopsPrefabPath) as GameObject);
                    oneNewTroops.View = troopsObject.GetComponent<TroopsView>();

                    // Parented without keeping world position; the final position is set in the
                    // last pass.
                    oneNewTroops.View.transform.SetParent(this.transform, false);
                    
                    oneNewTroops.PlayerId = playerId;
                    oneNewTroops.animating = false;
                    oneNewTroops.ShipView = null;

                    newTroops.Add(oneNewTroops);

                    oneNewTroops.View.SetAmount(troopsNumber);
                    oneNewTroops.View.SetOwnerPlayerColor(gameState.Players[playerId].PlayerColor);
                    oneNewTroops.View.UnitLockedIconIsVisible = regionModel.MountainToken;
                }
            }
        }

        //niszczenie views
        for (int i = troops.Length - 1; i >= 0; --i)
        {
            if (destroyPlayerTroopsView[i])
            {
                troops[i].Destroy();
                // Releases the slot only if the player has no city view sharing it.
                if (citiesViews[troops[i].PlayerId] == null)
                {
                    markerPositionIndexes[troops[i].PlayerId] = unmarkedPositionIndex;
                }
            }
        }

        //dodawanie nowych views do regionu
        for (int i = 0; i < newTroops.Count; i++)
        {
            newTroops[i].View.transform.position = getTargetTroopsViewPositionForPlayerId(newTroops[i].PlayerId);
            // The new view becomes the player's resident entry, indexed by player id.
            troops[newTroops[i].PlayerId] = newTroops[i];
        }
    }

    private void refreshCoins()
    {
        if (coinTokenPositionMarker != null)
        {
            // Coin chests are laid out in a row from the coin marker, each step 0.91 right and
            // 0.07 down in local space. Example: three coins give x offsets 0, 0.91 and 1.82 from
            // the marker.
            Vector3 realitveVectorPositionToCoinGain = new Vector3(0.91f, -0.07f, 0);
            Vector3 firstCoinPosition = coinTokenPositionMarker.transform.localPosition;

            for (int i = 0; i < regionModel.NumberOfCoinsInRegion; i++)
            {
                // A chest is created only when the list is exactly one short, so the list grows by
                // one per missing index.
                if (coinsChests.Count == i)
                {
                    GameObject objectCoins = Instantiate(Resources.Load(coinsChestPrefabPath) as GameObject, this.transform, false);
                
                    coinsChests.Add(objectCoins.GetComponent<CoinsChest>());
                }
                
                coinsChests[i].transform.localPosition = firstCoinPosition;
                firstCoinPosition += realitveVectorPositionToCoinGain;
                coinsChests[i].SetVisible(true);
            }
            for (int i = regionModel.NumberOfCoinsInRegion; i < coinsChests.Count; i++)
            {                      
                coinsChests[i].SetVisible(false);
            }
        }
    }
    
    /// <summary>
    /// Slot assignment is sticky: a held slot is reused, otherwise the first free one is claimed.
    /// With no free slot it returns Vector3.zero and records nothing.
    /// </summary>
    private Vector3 getMarkerPositionForPlayerId(int playerId)
    {
        Vector3 position = Vector3.zero;
        int freePositionIndex = markerPositionIndexes[playerId];
        if (freePositionIndex == unmarkedPositionIndex)
        {
            freePositionIndex = getFirstUntakenPositionMarkerIndex();
        }

        if (freePositionIndex != unmarkedPositionIndex)
        {
            position = markerPositionObjects[freePositionIndex].transform.position;
            markerPositionIndexes[playerId] = freePositionIndex;
        }
        return position;
    }

    private Vector3 getTargetTroopsViewPositionForPlayerId(int playerId)
    {
        return getMarkerPositionForPlayerId(playerId) + troopsRealitiveToMarkerPosition;        
    }

    private Vector3 getTargetCityViewPositionForPlayerId(int playerId)
    {
        return getMarkerPositionForPlayerId(playerId) + cityRealitiveToMarkerPosition;
    }

    /// <summary>
    /// Linear scan for a slot index no player holds, starting at 1 when a start city exists.
    /// Example: start city present, held indexes {1, -1, 3, -1, -1}: index 1 is held, so index 2 is
    /// returned. Returns unmarkedPositionIndex when all slots are held.
    /// </summary>
    private int getFirstUntakenPositionMarkerIndex() 
    {
        int freePositionIndex = unmarkedPositionIndex;

        int moveIndex = 0;
        if (startCityView != null)
        {
            moveIndex++;
        }

        for (int i = moveIndex; i < markerPositionObjects.Count; i++)
        {
            freePositionIndex = i;
            for (int k = 0; k < markerPositionIndexes.Length; k++)
            {
                if (markerPositionIndexes[k] == i)
                {
                    freePositionIndex = unmarkedPositionIndex;
                    break;
                }
            }

            if (freePositionIndex == i)
            {
                break;
            }
        }

        return freePositionIndex;
    }

    private CityView getCityViewForPlayer(int playerId)
    {
        CityView resultCityView = null;

        if (citiesViews[playerId] != null)
        {
            resultCityView = citiesViews[playerId];
        }

        return resultCityView;
    }

    /// <summary>
    /// Returns the list index of the first arriving entry of this player, or -1.
    /// </summary>
    private int getUpcomingTroopsIdForPlayerId(int playerId)
    {
        int upcomingTroopsId = -1;
        for (int i = 0; i < upcomingTroops.Count; i++)
        {
            if (upcomingTroops[i].PlayerId == playerId)
            {
                upcomingTroopsId = i;
                break;
            }
        }
        return upcomingTroopsId;
    }

    /// <summary>
    /// Created at the given world position without a parent, with its amount set without animation;
    /// callers reparent it.
    /// </summary>
    private Troops createNewTroopsObject( int playerID, PlayerColor playerColor, int amount, Vector3 position )
    {
        Troops newTroops;        

        newTroops.PlayerId = playerID;
        newTroops.animating = false;

        GameObject troopsObject = Instantiate(Resources.Load(troopsPrefabPath) as GameObject, 
                                                                    position, Quaternion.identity);

        newTroops.View = troopsObject.GetComponent<TroopsView>();
        newTroops.View.SetAmount(amount, animated: false);
        newTroops.View.SetOwnerPlayerColor(playerColor);

        newTroops.ShipView = null;

        return newTroops;
    }
    

    /// <summary>
    /// Runs on the target region. If the player already has a resident view here, the incoming one
    /// tweens to it, fades to 0.01 alpha and waits in upcomingTroops until the tween end destroys
    /// it; otherwise it becomes the resident view and tweens to the player's troop position.
    /// </summary>
    private void moveNewTroopToRegion( Troops newTroops, bool upcomingTroopExists = false ) 
	{
        bool isOtherRegionsTroops = false;

        newTroops.View.transform.SetParent(this.transform, worldPositionStays: true);
        // Set on the local copy before it is stored, so the stored entry keeps the flag until
        // OnTroopsAnimationEnded clears it.
        newTroops.animating = true;

        if (upcomingTroopExists)
        {
            // Restores full alpha at once on a reused view that had been fading during an earlier
            // move.
            newTroops.View.FadeBackgroundWithAmountTextToAlpha(1.0f, 0.0f);
        }

        if (troops[newTroops.PlayerId].View != null)
        {
            moveTroopsAnimationOnPosition(newTroops.View, getTargetTroopsViewPositionForPlayerId(newTroops.PlayerId),
                                          destoryOnComplete: true, fade: true);

            upcomingTroops.Add(newTroops);

            isOtherRegionsTroops = true;
        }

        if (!isOtherRegionsTroops)
        {
            troops[newTroops.PlayerId] = newTroops;
            moveTroopsAnimationOnPosition(newTroops.View, getTargetTroopsViewPositionForPlayerId(newTroops.PlayerId));
        }
    }

    /// <summary>
    /// Runs on the target region for ship moves. The view is placed at its final spot at once; with
    /// an existing resident view it waits in upcomingTroops until the ship ends, otherwise it
    /// becomes resident and fades in over 0.8 seconds.
    /// </summary>
    private void moveNewTroopToRegionByWaterMove(Troops newTroops)
    {
        bool isOtherRegionsTroops = false;

        newTroops.View.transform.SetParent(this.transform, worldPositionStays: true);
        newTroops.animating = true;
        newTroops.View.transform.position = getTargetTroopsViewPositionForPlayerId(newTroops.PlayerId);
        float animationAlphaTime = 0.8000001f;

        if (troops[newTroops.PlayerId].View != null)
        {
            newTroops.ShipView.OnShipAnimationEnded += OnShipAnimationEnded;

            upcomingTroops.Add(newTroops);

            isOtherRegionsTroops = true;
        }

        if (!isOtherRegionsTroops)
        {
            troops[newTroops.PlayerId] = newTroops;

            troops[newTroops.PlayerId].View.FadeIn(true, OnTroopsAnimationEnded, animationAlphaTime);
        }
    }

    /// <summary>
    /// Completes the first arriving entry of the ship's player when its ship finishes sailing.
    /// </summary>
    private void OnShipAnimationEnded(ShipView shipView)
    {
        if (shipView != null)
        {
            if (shipView.PlayerId != -1)
            {
                int upcomingTroopsId = getUpcomingTroopsIdForPlayerId(shipView.PlayerId);
                if (upcomingTroopsId != -1)
                {
                    OnTroopsAnimationEnded(upcomingTroops[upcomingTroopsId].View);
                }
            }
        }
    }
    
    /// <summary>
    /// iTween sends the oncomplete message by name to this gameObject with the hashtable, which
    /// reaches the object overload of OnTroopsAnimationEnded, so the name string must match that
    /// method.
    /// </summary>
    private void moveTroopsAnimationOnPosition( TroopsView troopsViewToMove, Vector3 newPosition, bool destoryOnComplete = false, bool fade = false ) 
	{
		Hashtable parameters = new Hashtable();
        parameters.Add("troopsAnimated", troopsViewToMove);

        Hashtable vals = iTween.Hash( "position", newPosition, "time", moveingTroopsTime, "oncomplete", "OnTroopsAnimationEnded",
                                        "oncompleteparams", parameters, "oncompletetarget", this.gameObject );

		iTween.MoveTo(troopsViewToMove.gameObject, vals);

        // The fade runs alongside the move over the same duration.
        if (fade)
        {
            float fadeEndAlpha = 0.01f;
            troopsViewToMove.FadeBackgroundWithAmountTextToAlpha(fadeEndAlpha, moveingTroopsTime);
        }
    }

    private MoveArrow createArrowObject(PlayerColor playerColor, Vector3 position)
    {
        GameObject moveArrowObject = Instantiate(Resources.Load(moveArrowIconPrefabPath) as GameObject, position, Quaternion.identity);
        MoveArrow moveArrow = moveArrowObject.GetComponent<MoveArrow>();
        moveArrow.PlayerColor = playerColor;
        return moveArrow;
    }
    
    /// <summary>
    /// Builds a two-point looping path whose middle point is the midpoint shifted by the swapped x
    /// and y deltas divided by five. Example: arrow at (0,0), target (5,0): offset (0,5)/5 = (0,1),
    /// path (2.5,1) then (5,0), linear at speed 2.
    /// </summary>
    private void moveArrowAnimationOnPostion(GameObject arrow, Vector3 targetPostion)
    {
        Vector3[] path = new Vector3[2];
        path[path.Length - 1] = targetPostion;
        Vector3 halfPoint = new Vector3(targetPostion.y - arrow.transform.position.y, 
                                        targetPostion.x - arrow.transform.position.x, 0);
        halfPoint = halfPoint / 5;
        path[path.Length - 2] = (arrow.gameObject.transform.position + targetPostion)/2 + halfPoint;
        
        Hashtable vals = iTween.Hash("path", path, "speed", 2.0f, "easetype", iTween.EaseType.linear, "orienttopath", true,
                                    "looktime", 0.0f, "looptype", iTween.LoopType.loop);

        iTween.MoveTo(arrow, vals);        
    }

    /// <summary>
    /// Receives iTween's oncomplete hashtable and unwraps the animated view.
    /// </summary>
    private void OnTroopsAnimationEnded(object vals)
    {
        Hashtable parameters = (Hashtable)vals;
        TroopsView troopsAnimated = (TroopsView)parameters["troopsAnimated"];

        OnTroopsAnimationEnded(troopsAnimated);
    }

    /// <summary>
    /// An arriving view is destroyed with its ship and removed from upcomingTroops; a resident view
    /// only gets its animating flag cleared and its ship reference dropped, staying in place.
    /// </summary>
    private void OnTroopsAnimationEnded(TroopsView troopsAnimated)
    {     
        bool wasRemoved = false;

        for (int i = 0; i < upcomingTroops.Count; i++)
        {
            if (object.ReferenceEquals(troopsAnimated, upcomingTroops[i].View))
            {
                upcomingTroops[i].Destroy();
                upcomingTroops.RemoveAt(i);
                wasRemoved = true;
                break;
            }
        }

        if (!wasRemoved)
        {

            for (int i = 0; i < troops.Length; i++)
            {
                if (object.ReferenceEquals(troopsAnimated, troops[i].View))
                {
                    troops[i].animating = false;
                    troops[i].ShipView = null;
                    break;
                }
            }
        }
        
    }

    /// <summary>
    /// Runs in the editor and wires references from child names; marker discovery runs only while
    /// the marker list is empty, so a filled list stays untouched.
    /// </summary>
    void OnValidate()
    {
        regionModel = gameObject.GetComponent<Region>();

        if (markerPositionObjects.Count == 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                if (child.name.Contains("PositionMarker"))
                {
                    // Children whose name contains PositionMarker are sorted: with Token and Good,
                    // Mountain or Coin into token markers, with Region into the extra point
                    // marker, all others into the slot list in child order.
                    if (child.name.Contains("Token"))
                    {
                        if (child.name.Contains("Good"))
                        {
                            goodTokenPositionMarker = child;
                        }
                        else if (child.name.Contains("Mountain"))
                        {
                            mountainTokenPositionMarker = child;
                        }
                        else if (child.name.Contains("Coin"))
                        {
                            coinTokenPositionMarker = child;
                        }
                    }
                    else if (child.name.Contains("Region"))
                    {
                        additionalPointPositionMarker = child;
                    }
                    else
                    {
                        markerPositionObjects.Add(child);
                    }                    
                }
            }
        }

        if (glow == null)
        {
            Transform childTransform = transform.Find("Glow");
            if (childTransform != null)
            {
                glow = childTransform.GetComponent<SpriteRenderer>();
            }
        }
        
        Transform childTransformSelection = transform.Find("Selection");
        if (selection == null && childTransformSelection != null)
        {
            selection = childTransformSelection.GetComponent<SpriteRenderer>();
        }
        if (selectionMask == null && childTransformSelection != null)
        {
            selectionMask = childTransformSelection.GetComponent<SpriteMask>();
            // The mask takes the selection sprite and starts disabled; SetSelectionState enables
            // it.
            if (selectionMask != null && selection != null)
            {
                selectionMask.sprite = selection.sprite;
                selectionMask.enabled = false;
            }
        }
    }

    /// <summary>
    /// Troops sit left of a shared slot and cities right of and slightly above it, so both fit on
    /// one marker.
    /// </summary>
    private static Vector3 troopsRealitiveToMarkerPosition = new Vector3(-0.39f, 0, 0);
    private static Vector3 cityRealitiveToMarkerPosition = new Vector3(0.308f, 0.069f, 0);
    /// <summary>
    /// Null when no arrows run; StopArrowsAnimation relies on this to skip.
    /// </summary>
    private List<MoveArrow> moveArrows;

}
