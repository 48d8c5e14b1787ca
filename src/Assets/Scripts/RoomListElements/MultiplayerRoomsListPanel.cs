/*
 * Displays a list of room entries and re-raises their clicks as its own events, so an owner can
 * react to selection, abandoning, and map or mountains purchases without touching the elements.
 * UpdateDisplayingList reuses existing element objects, instantiates new ones from the prefab as
 * the list grows and destroys the surplus when it shrinks. Each new element is wired once, at
 * creation, according to whether it is a saved or an open room entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerRoomsListPanel : MonoBehaviour
{
	[SerializeField]
	protected GameObject roomListElementPrefab;
	[SerializeField]
	protected RectTransform listContainerTransform;

	/// <summary>
	/// Kept in display order; after UpdateDisplayingList, index i shows currentList[i].
	/// </summary>
	protected List<RoomListElement> rooms = new List<RoomListElement>();

	public delegate void OnRoomSelectedHandler(RoomListElement selectedRoom);
	public event OnRoomSelectedHandler OnRoomSelected;
	public event OnRoomSelectedHandler OnRoomAbandonSelected;
	public delegate void OnBuyMapClickedHandler(int mapNumber);
	public event OnBuyMapClickedHandler OnBuyMapClicked;
	public delegate void OnBuyMountainsClickedHandler();
	public event OnBuyMountainsClickedHandler OnBuyMountainsClicked;

	public int DisplayingRoomsCount
	{
		get
		{
			return rooms.Count;
		}
	}

	protected void Awake()
	{
	}

	protected void Start()
	{
	}

	/// <summary>
	/// Zeroes the container's vertical anchored position each time the panel is shown, keeping the
	/// horizontal one, so the list starts scrolled to the top.
	/// </summary>
	protected void OnEnable()
	{
		Vector2 localContainerSpaceanchoredPosition = listContainerTransform.anchoredPosition;
		localContainerSpaceanchoredPosition.y = 0.0f;
		listContainerTransform.anchoredPosition = localContainerSpaceanchoredPosition;
	}

	protected void OnDisable()
	{
	}

	protected void OnDestroy()
	{
	}

	protected virtual void OnListElementSelected(RoomListElement sender)
	{
		// Each forwarding method checks for subscribers first, so raising an event with none
		// attached does nothing.
		if(OnRoomSelected != null)
		{
			OnRoomSelected(sender);
		}
	}

	public virtual void UpdateDisplayingList(List<RoomGameInfo> currentList, bool isAnyFiltrOn, bool selectable)
	{
		for(int i = 0; i < currentList.Count; ++i)
		{
			if (rooms.Count <= i)
			{
				GameObject newListElementGameObject = Instantiate(roomListElementPrefab, listContainerTransform, false);
				rooms.Add(newListElementGameObject.GetComponent<RoomListElement>());
				// Handlers are attached only when an element is created; reused elements keep
				// theirs, so nothing is subscribed twice.
				rooms[i].OnSelectListElement += new RoomListElement.OnSelectListElementHandler(OnListElementSelected);

				SavedRoomListElement newSavedElement = rooms[i] as SavedRoomListElement;
				OpenRoomListElement newOpenElement = rooms[i] as OpenRoomListElement;
				// An element is wired either as a saved or as an open room entry. The open check
				// uses UnityEngine.Object's bool conversion, which is false when the component is
				// missing.
				if (newSavedElement != null)
				{
					newSavedElement.OnSelectAbandonOptionOnListElement += new SavedRoomListElement.OnSelectAbandonOptionOnListElementHandler(OnSelectAbandonOptionOnListElement);
				}
				else if (newOpenElement)
				{
					newOpenElement.OnBuyMapClicked += new OpenRoomListElement.OnBuyMapClickedHandler(OnSelectBuyMapOnListElement);
					newOpenElement.OnBuyMountainsClicked += new OpenRoomListElement.OnBuyMountainsClickedHandler(OnSelectBuyMountainsOnListElement);
				}
			}
			rooms[i].Setup(currentList[i]);
			rooms[i].Selectable = selectable;
		}
		// Trims from the end so indices stay valid while removing. For example, 5 elements and 3
		// rooms destroy indices 4 then 3, and an empty list destroys all of them. Each entry
		// leaves the list before its GameObject is destroyed.
		for(int i = rooms.Count - 1; i >= currentList.Count; --i)
		{
			GameObject elementToDelete = rooms[i].gameObject;
			rooms.RemoveAt(i);
			Destroy(elementToDelete);
		}
	}

	protected void OnSelectAbandonOptionOnListElement(RoomListElement sender)
	{
		if (OnRoomAbandonSelected != null)
		{
			OnRoomAbandonSelected(sender);
		}
	}

	protected void OnSelectBuyMapOnListElement(int mapNumber)
	{
		if (OnBuyMapClicked != null)
		{
			OnBuyMapClicked(mapNumber);
		}
	}

	protected void OnSelectBuyMountainsOnListElement()
	{
		if (OnBuyMountainsClicked != null)
		{
			OnBuyMountainsClicked();
		}
	}

}
