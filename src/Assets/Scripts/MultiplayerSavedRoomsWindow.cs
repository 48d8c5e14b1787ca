/*
 * Lists the player's saved online games, asking MultiplayerHelper to refresh them each time the
 * window is shown. Abandoning a saved entry deletes that game on the server by its room ID.
 * Element reuse and joining come from the base list window; this class adds a count label and the
 * abandon wiring.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MultiplayerSavedRoomsWindow : MultiplayerRoomsListWindow
{
	[SerializeField]
	private MainMenuWindowTemplate openRoomsWindow;

	protected void Awake()
	{
		base.Awake();
	}

	protected void Start()
	{
		base.Start();
	}

	protected void OnEnable()
	{
		base.OnEnable();

		// The refresh is requested each time the window is shown.
		MultiplayerHelper.Instance.RefreashSavedRoomsList();

		previousWindow = null;
	}

	protected void OnDisable()
	{
		base.OnDisable();
	}

	protected void OnDestroy()
	{
		base.OnDestroy();
	}

	public void OnJoinORCreateRoomButtonClicked()
	{
		switchToWindow(openRoomsWindow);
	}

	public override void UpdateDisplayingList(List<RoomGameInfo> currentList, bool isAnyFiltrOn, bool selectable)
	{
		base.UpdateDisplayingList(currentList, isAnyFiltrOn, selectable);
		// The count shows the incoming list size, which the base call has just matched the element
		// count to.
		listElementsCountLabel.text = Localization.Get("SavedGamesKey") + " " + currentList.Count;
		bool abandonEnabled = true;
		for (int i = 0; i < rooms.Count; ++i)
		{
			SavedRoomListElement savedRoom = rooms[i] as SavedRoomListElement;
			if (savedRoom != null)
			{
				savedRoom.AbandonEnabled = abandonEnabled;
				// Removing before adding keeps exactly one subscription per element, because this
				// method runs again on elements reused across refreshes.
				savedRoom.OnSelectAbandonOptionOnListElement -= OnSelectAbandonOptionOnListElement;
				savedRoom.OnSelectAbandonOptionOnListElement += OnSelectAbandonOptionOnListElement;
			}
		}
	}

	void OnSelectAbandonOptionOnListElement(RoomListElement sender)
	{
		MultiplayerHelper.Instance.deleteGameOnServer(sender.RoomID);
	}

}
