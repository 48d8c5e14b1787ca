/*
 * Base window for room lists. UpdateDisplayingList keeps one element per incoming room, reusing,
 * creating and destroying element objects as the list changes. Clicking an element joins that room
 * through MultiplayerHelper. Subclasses can override selection, joining and list updating.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerRoomsListWindow : MultiplayerWindowTemplate
{
	[SerializeField]
	protected GameObject roomListElementPrefab;
	[SerializeField]
	protected RectTransform listContainerTransform;
	[SerializeField]
	protected Text listElementsCountLabel;
	[SerializeField]
	protected MainMenuWindowTemplate roomWindow;

	protected List<RoomListElement> rooms = new List<RoomListElement>();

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
		// Scrolls the list back to the top each time the window is shown by zeroing the
		// container's vertical anchored position.
		Vector2 localContainerSpaceanchoredPosition = listContainerTransform.anchoredPosition;
		localContainerSpaceanchoredPosition.y = 0.0f;
		listContainerTransform.anchoredPosition = localContainerSpaceanchoredPosition;
	}

	protected void OnDisable()
	{
		base.OnDisable();
	}

	protected void OnDestroy()
	{
		base.OnDestroy();
	}

	protected virtual void OnListElementSelected(RoomListElement sender)
	{
		joinToRoom(sender.RoomID);
	}

	protected virtual void joinToRoom(string roomID)
	{
		// JoinToRoom's result goes straight to the popup helper, so the window keeps no join state
		// of its own.
		bool instantOperation = MultiplayerHelper.Instance.JoinToRoom(roomID);
		ShowLoadingOrInternetConnectionProblemPopUp(instantOperation);
	}

	public virtual void UpdateDisplayingList(List<RoomGameInfo> currentList, bool isAnyFiltrOn, bool selectable)
	{
		for(int i = 0; i < currentList.Count; ++i)
		{
			if (rooms.Count <= i)
			{
				GameObject newListElementGameObject = Instantiate(roomListElementPrefab, listContainerTransform, false);
				rooms.Add(newListElementGameObject.GetComponent<RoomListElement>());
				// The selection handler is attached once, when the element is created, so a reused
				// element is never subscribed twice.
				rooms[i].OnSelectListElement += new RoomListElement.OnSelectListElementHandler(OnListElementSelected);
			}
			rooms[i].Setup(currentList[i]);
			rooms[i].Selectable = selectable;
		}
		// Surplus elements are removed from the end, list entry first and then the GameObject; an
		// empty list clears everything.
		for(int i = rooms.Count - 1; i >= currentList.Count; --i)
		{
			GameObject elementToDelete = rooms[i].gameObject;
			rooms.RemoveAt(i);
			Destroy(elementToDelete);
		}
	}
}
