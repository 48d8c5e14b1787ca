using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Klasa BidOrderView
/// </summary>
public class BidOrderView : MonoBehaviour
{
	#region serializable fields

	/// <summary>
	/// <para>Prefab sluga na gracza.</para>
	/// </summary>
	[SerializeField]
	private GameObject playerBidOrderSlotPrefab;

	/// <summary>
	/// <para>Prefab widoku gracza.</para>
	/// </summary>
	[SerializeField]
	private GameObject playerBidOrderViewPrefab;

	/// <summary>
	/// <para>Używane do ustawiania pozycji graczy na widoku.</para>
	/// </summary>
	[SerializeField]
	private List<RectTransform> positionMarkers;
	#endregion

    /// <summary>
    /// <para>Event do kliknięcia w widok gracza w fazie BidResult.</para>
    /// </summary>
    /// <param name="playerID">Player ID.</param>
    public delegate void OnPlayerOrderViewClickedInBidResultStateHandler(BidOrderView sender, int playerID);

    /// <summary>
    /// <para>Event do kliknięcia w widok gracza w fazie BidResult.</para>
    /// </summary>
    public event OnPlayerOrderViewClickedInBidResultStateHandler OnPlayerOrderViewClickedInBidResultState;

    #region private fields

    /// <summary>
    /// <para>Slogty dla graczy.</para>
    /// </summary>
    private List<PlayerBidOrderSlot> slots = new List<PlayerBidOrderSlot>();

	/// <summary>
	/// <para>Widoki graczy.</para>
	/// </summary>
	private List<PlayerOrderView> playersViews = new List<PlayerOrderView>();

	/// <summary>
	/// <para>Dane graczy.</para>
	/// </summary>
	private List<PlayerInfo> playersData;

	/// <summary>
	/// <para>Zaproponowka dla każdego gracza.</para>
	/// </summary>
	private List<int> bidValues;

	/// <summary>
	/// Określa możliwość interakcji.
	/// </summary>
	private bool interactable;

    /// <summary>
    /// <para>Określa indeks na pozycji graczy od którego widok będzie się zaczynał.</para>
    /// </summary>
    private int startPlayerIndexInPlayerDataList = -1;

    /// <summary>
    /// Half-axes of the ellipse that slots and markers lie on. Y goes with cos, so angle 0 is the
    /// top point (0, 90).
    /// </summary>
    private const float maxPlayerViewPositionY = 90f;
	private const float maxPlayerViewPositionX = 77f;
	#endregion

	#region public fields

	/// <summary>
	/// <para>Określa ID gracza od którego widok będzie się zaczynał.</para>
	/// </summary>
	public int StartPlayerID { get; private set; }

	/// <summary>
	/// <para>Określa tryb zobrazowania.</para>
	/// </summary>
	public BidOrderViewState BidOrderViewState { get; private set;}
	#endregion

    #region public methods

    /// <summary>
    /// <para>Ustawia puste sloty i widoki graczy.</para>
    /// </summary>
    public void Setup(List<PlayerInfo> playersToDisplay, List<int> bidValues, int startPlayerID, BidOrderViewState state, bool interactable)
	{
		this.interactable = interactable;
		// Needs at least two players and a start ID present in the list; otherwise only the
		// interactable flag changes.
		if (playersToDisplay != null && playersToDisplay.Count > 1 && startPlayerID >= 0 &&
            getPlayerIndexOnList(playersToDisplay, startPlayerID) != -1)
        {

            // The caller's list is padded or trimmed in place and then kept, so the caller sees
            // the change.
            if (bidValues == null)
            {
                bidValues = new List<int>();
            }

            //ustaw długość wektora zagadniadania licytacji zgodną z ilością graczy w grze
            if (bidValues.Count != playersToDisplay.Count)
            {
                // Pads with -1 (no bid) up to one entry per player; e.g. 2 values for 4 players
                // become v0, v1, -1, -1.
                for (int i = 0; i < playersToDisplay.Count; i++)
                {
                    if (bidValues.Count == i)
                    {
                        //zanzacz w tym miejscu, że gracz nie uczestniczy w licytacji. pozostaje w niej wybyte -1
                        bidValues.Add(-1);
                    }

                }
                // Drops extra values from the end; 5 values for 4 players lose the last one.
                for (int i = bidValues.Count - 1; i >= playersToDisplay.Count; i--)
                {
                    bidValues.RemoveAt(i);
                }
            }

            playersData = playersToDisplay;
            this.bidValues = bidValues;
            this.BidOrderViewState = state;

            //setup markers positions
            setupMarkersPositions();

            //calculate positions for views and slotw
            List<Vector3> positions = getPositionsListForNumberOfPlayers(playersToDisplay.Count);

            //setup slots
            setupSlots(positions);

            //Setup players
            setupPlayersViews();
            // Placed without animation, so the direction worked out from the old start index has
            // no effect here.
            SetPlayerAsFirst(startPlayerID, false);
        }
    }


    /// <summary>
    /// <para>Ustawia tryb wyświetlania. Ilość slotów i graczy pozostaje ta sama.</para>
    /// </summary>
    public void SetupState(BidOrderViewState state)
	{		
		BidOrderViewState = state;

		// Slots (the numbered places) are visible only while the first player is being chosen.
		for (int i = 0; i < slots.Count; i++)
		{
            //zauważ że panel ustawienia pierwszego gracza nie używa widoków!
            slots[i].SetupVisible(state == BidOrderViewState.SelectingFirstPlayer);
		}

        setupPlayersViews();
	}

    public void RefreshBidValues(List<int> bidValues)
	{
        // Ignored unless there is one value per player, because the views index bidValues by
        // player position.
        if (playersData != null && bidValues != null && playersData.Count == bidValues.Count)
		{
			this.bidValues = bidValues;
			setupPlayersViews();
		}
	}

    public void HighlightPlayer(int playerID = -1)
	{
        if (playersViews != null)
		{
			for (int i = 0; i < playersViews.Count; i++)
			{
                // Relies on playersViews and playersData having the same length, which
                // setupPlayersViews keeps.
                playersViews[i].WinnerGlowOn = playersData[i].ID == playerID;
			}
		}
	}

   /// <summary>
   /// An ID not in playersData gives index -1; the views then start from index 0, while
   /// StartPlayerID still holds that ID.
   /// </summary>
   public void SetPlayerAsFirst(int playerID, bool animated = false)
	{        
        int previousStartPlayerIndex = startPlayerIndexInPlayerDataList;
        StartPlayerID = playerID;

        //zanzacz na jakim indeksie jest ten gracz
        startPlayerIndexInPlayerDataList = getPlayerIndexOnList(playersData, playerID);

        bool rightSideRotationIsShorter;

        if (previousStartPlayerIndex < startPlayerIndexInPlayerDataList)
        {
            // Forward distance d = new - old index. Going right takes N - d steps, so right is
            // chosen when d >= N - d; e.g. 4 players, index 0 to 3: d = 3 against 1, so right.
            // Ties go right.
            rightSideRotationIsShorter = startPlayerIndexInPlayerDataList - previousStartPlayerIndex >= previousStartPlayerIndex + playersData.Count - startPlayerIndexInPlayerDataList;
        }
        else
        {
            // Going right takes d = old - new steps and is chosen when d <= N - d, which includes
            // an unchanged index.
            rightSideRotationIsShorter = previousStartPlayerIndex - startPlayerIndexInPlayerDataList <= playersData.Count - previousStartPlayerIndex + startPlayerIndexInPlayerDataList;
        }

        refreshPositionsOfPlayersViews(animated, rightSideRotationIsShorter);
	}

	public void RotateBidOrder(bool rightDirection)
	{
		// Right lowers the start index, so every view moves up one slot number.
		int value = rightDirection ? -1 : 1;
        if (playersViews != null && slots != null)
		{

			//uaktualnij ID pierwszego gracza
            startPlayerIndexInPlayerDataList += value;
            // Wraps within 0..Count-1; with 3 views, 2 + 1 becomes 0 and 0 - 1 becomes 2.
            if (startPlayerIndexInPlayerDataList >= playersViews.Count)
			{
                startPlayerIndexInPlayerDataList = 0;
            }
            else if (startPlayerIndexInPlayerDataList < 0)
			{
                startPlayerIndexInPlayerDataList = playersViews.Count - 1;
			}

            //zauważ: w przypadku menad wszystkim jest ID
            StartPlayerID = playersData[startPlayerIndexInPlayerDataList].ID;

            refreshPositionsOfPlayersViews(true, rightDirection);
		}
	}
	#endregion

    #region private methods

    /// <summary>
    /// Returns the first index with this ID, or -1. playersList must not be null, so
    /// SetPlayerAsFirst needs an earlier successful Setup.
    /// </summary>
    private int getPlayerIndexOnList(List<PlayerInfo> playersList, int playerID)
    {
        int playerIndex = -1;

        for (int i = 0; i < playersList.Count; i++)
        {
            if(playersList[i].ID == playerID)
            {
                playerIndex = i;
                break;
            }
        }

        return playerIndex;
    }


    /// <summary>
    /// <para>Ustawia pozycje markerów.</para>
    /// </summary>
    private void setupMarkersPositions()
    {
        // Spreads all markers evenly round the ellipse, clockwise from the top; e.g. 8 markers lie
        // 45° apart. Needs at least one marker; the first one only serves as a template.
        Vector2 pos = positionMarkers[0].anchoredPosition;

        float angle = Mathf.PI * 2 / positionMarkers.Count;
        float tick = 0f;
        for (int i = 0; i < positionMarkers.Count; i++)
        {
            pos.y = maxPlayerViewPositionY * Mathf.Cos(tick);
            pos.x = maxPlayerViewPositionX * Mathf.Sin(tick);

            positionMarkers[i].anchoredPosition = pos;

            tick += angle;
        }
    }

    /// <summary>
    /// Reuses the existing slots, creates the missing ones and destroys the surplus, ending with
    /// one slot per position. Places are numbered from 1.
    /// </summary>
    private void setupSlots(List<Vector3> positions)
	{
		//blank slots
		for (var i = 0; i < positions.Count; i++)
		{
			if (slots.Count == i)
			{
				// Parenting with worldPositionStays false keeps the prefab's local layout under
				// this view.
				var slotGo = Instantiate(playerBidOrderSlotPrefab, transform, false);
				slots.Add(slotGo.GetComponent<PlayerBidOrderSlot>());
			}
			slots[i].SetupPlace(i + 1);
            slots[i].SetupVisible(BidOrderViewState == BidOrderViewState.SelectingFirstPlayer);
			slots[i].SetToLocalPosition(positions[i]);
		}

		//delete unused slots
		for (int i = slots.Count - 1; i >= positions.Count; i--)
		{
			var slotGo = slots[i].gameObject;
			slots.RemoveAt(i);
			// Taken out of the list first, because Destroy only takes effect at the end of the
			// frame.
			Destroy(slotGo);
		}
	}

	
	private void setupPlayersViews()
	{
		if(playersData != null)
		{
			PlayerInfo player;
			//create needed players views
            for (int i = 0; i < playersData.Count; i++)
			{
				player = playersData[i];
				if (playersViews.Count == i)
				{
                    var viewGo = Instantiate(playerBidOrderViewPrefab, transform, false);
					playersViews.Add(viewGo.GetComponent<PlayerOrderView>());
					// Subscribed only when the view is created; reused views keep their
					// subscription.
					playersViews[i].OnPlayerOrderViewClicked += OnPlayerViewOrderClicked;
					// Fix for Unity 2017.1, old dialog button claims the clicks.
					viewGo.transform.SetSiblingIndex(1);
				}
				// bidValues needs an entry for each player: Setup pads it and RefreshBidValues
				// checks its count.
				playersViews[i].Setup(player, bidValues[i]);
				playersViews[i].SetupState(BidOrderViewState, interactable);
            }

			//Destroy unneeded players views
			for (int i = playersViews.Count - 1; i >= playersData.Count; i--)
			{
				var viewGo = playersViews[i].gameObject;				
				playersViews.RemoveAt(i);
				Destroy(viewGo);
			}
		}	

	}

	/// <summary>
	/// <para>Ustawia widoki graczy na pozycji rozpoczeczzcej rozgrywkę.</para>
	/// </summary>
	private void refreshPositionsOfPlayersViews(bool animated = false, bool rightDirectionAnimation = true)
	{
        // View k steps after the start goes into slot k, wrapping; e.g. 4 players with start 2
        // puts views 2, 3, 0, 1 in slots 0 to 3. An invalid start index counts from 0.
        int curItemIndex = startPlayerIndexInPlayerDataList;
		if (curItemIndex < 0 || curItemIndex >= playersData.Count)
		{
			curItemIndex = 0;
		}

		for (int i = 0; i < slots.Count; i++)
		{
			List<Vector3> path = null;
			if (animated)
			{
				// The path is worked out from where the view stands before the move.
				path = getPositionsOnPathFromPositonToPosition(
					playersViews[curItemIndex].transform.localPosition,
					slots[i].RectTransform.localPosition,
					rightDirectionAnimation);
			}
            playersViews[curItemIndex].SetToLocalPosition(slots[i].RectTransform.localPosition, animated, path);
            curItemIndex += 1;
            if (curItemIndex >= playersData.Count)
            {
                curItemIndex = 0;
            }

		}
	}

	/// <summary>
	/// <para>Zwraca listę pozycji rozmieszczonych równomiernie na elipsie, dla zadanej liczby graczy.</para>
	/// </summary>
	private List<Vector3> getPositionsListForNumberOfPlayers(int numberOfPlayers)
	{
		// The same ellipse as the markers, split by the player count instead; e.g. 3 players at
		// 0°, 120° and 240°, top first. Each point is converted through marker 0 so that slots and
		// markers share one space.
		List<Vector3> toReturn = new List<Vector3>();

		Vector2 pos = positionMarkers[0].anchoredPosition;

        float angle = Mathf.PI * 2 / numberOfPlayers;
		float tick = 0f;
		while (toReturn.Count < numberOfPlayers)
		{
			pos.y = maxPlayerViewPositionY * Mathf.Cos(tick);
			pos.x = maxPlayerViewPositionX * Mathf.Sin(tick);

            toReturn.Add(iTweenUI.GetTransformLocalPositionFromAnchoredPosition(positionMarkers[0], pos));
			

			tick += angle;
		}

		return toReturn;
	}

	/// <summary>
	/// Returns the markers strictly between start and target in the chosen direction, then the
	/// target. Right walks up the marker indices (clockwise), wrapping from the last marker to 0.
	/// </summary>
	private List<Vector3> getPositionsOnPathFromPositonToPosition(Vector3 startPosition, Vector3 targetPosition, bool rightDirection)
	{
		List<Vector3> toReturn = new List<Vector3>();
		//collect positions on path
        int markerIndexOnPath = getClosestPositionMarkerIndexToPosition(startPosition);
        int targetMarkerIndex = getClosestPositionMarkerIndexToPosition(targetPosition);

		if (rightDirection)
		{
            if (targetMarkerIndex < markerIndexOnPath)
			{
				for (int i = markerIndexOnPath + 1; i < positionMarkers.Count; i++)
				{
					toReturn.Add(positionMarkers[i].localPosition);
				}
				// -1 makes the next loop continue from marker 0 after the wrap.
				markerIndexOnPath = -1;
			}
            for (int i = markerIndexOnPath + 1; i < targetMarkerIndex; i++)
			{
				toReturn.Add(positionMarkers[i].localPosition);
			}
		}
		else
		{
            if (targetMarkerIndex > markerIndexOnPath)
			{
				for (int i = markerIndexOnPath - 1; i >= 0; i--)
				{
					toReturn.Add(positionMarkers[i].localPosition);
				}
				// Count makes the next loop continue from the last marker after the wrap.
				markerIndexOnPath = positionMarkers.Count;
			}
            for (int i = markerIndexOnPath - 1; i > targetMarkerIndex; i--)
			{
				toReturn.Add(positionMarkers[i].localPosition);
			}
		}
		// The exact slot position ends the path, since with fewer players than markers it can lie
		// between markers.
		toReturn.Add(targetPosition);

		return toReturn;
	}

	/// <summary>
	/// Nearest marker by distance; ties keep the lower index. Needs at least one marker.
	/// </summary>
	private int getClosestPositionMarkerIndexToPosition(Vector3 position)
	{
		float distanceToClosestPositionMarker = Vector3.Distance(position, positionMarkers[0].localPosition);
		int indexOfClosestPositionMarker = 0;

		for (int i = 1; i < positionMarkers.Count; i++)
		{
			var distance = Vector3.Distance(position, positionMarkers[i].localPosition);
			if (distance < distanceToClosestPositionMarker)
			{
				distanceToClosestPositionMarker = distance;
				indexOfClosestPositionMarker = i;
			}
		}
		return indexOfClosestPositionMarker;
	}
	#endregion


    #region Player view callbacks

    private void OnPlayerViewOrderClicked(PlayerOrderView sender)
	{
		// Clicks in the Bid state are ignored; PlayerOrderView.SetupState also keeps the button
		// non-interactable there.
		int index = playersViews.IndexOf(sender);
        if (BidOrderViewState == BidOrderViewState.SelectingFirstPlayer)
		{
			if (index != -1)
			{
                SetPlayerAsFirst(playersData[index].ID, true);
			}
        }
        else if (BidOrderViewState == BidOrderViewState.BidResult) //sprawdź czy to ni jest panel weryfikacja bida.
        {
            if (index != -1)
            {
                if (OnPlayerOrderViewClickedInBidResultState != null)
                {
                    OnPlayerOrderViewClickedInBidResultState.Invoke(this, playersData[index].ID);
                }
            }
        }
    }
    #endregion
}
