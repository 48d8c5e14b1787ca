/*
 * Lays out RectTransform elements in a horizontal row inside a container and lets the user page
 * through them, with the element nearest the centre treated as current. Elements are placed edge
 * to edge with a fixed spacing, and the picker moves the container, not the elements, so that the
 * chosen element sits at the container's origin. Update drives a small state machine: dragging and
 * inertia follow the ScrollRect, then snapping eases the container to the current element. While
 * the picker snaps or rests, arrow keys and the mouse wheel step one element at a time. Every
 * change of current index goes through setNewCurrentElement, which raises OnCurrentElementChanged
 * and updates the optional PageIndicator.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HorizontalPicker : MonoBehaviour, IDragHandler, IEndDragHandler {

    /// <summary>
    /// Raised from setNewCurrentElement with the new index, and only when the index really changes.
    /// </summary>
    public delegate void OnCurrentElementChangedHandler(int newCurrentElement);
    public event OnCurrentElementChangedHandler OnCurrentElementChanged;

    public int CurrentElementID { get { return currentElementId; } }
    /// <summary>
    /// Indexes the list directly, so it needs at least one element; on an empty picker the List
    /// indexer throws.
    /// </summary>
    public RectTransform CurrentElement { get { return elements [currentElementId]; } }
    /// <summary>
    /// Returns 0 when the list is null instead of throwing.
    /// </summary>
    public int ElementsCount 
    { 
        get 
        { 
            int result = 0;
            if (elements != null) {
                result = elements.Count;
            }
            return result;
        } 
    }

    private const float SnappingSpeedFactor = 5f;
    private const float OutOfBorderSnappingSpeedFactor = 10f;
    /// <summary>
    /// While the ScrollRect speed is at or above this, inertia is left to run; below it the picker
    /// stops the scroll and snaps.
    /// </summary>
    private const float MinInertiaSpeedToDrag = 800;
    /// <summary>
    /// A fling that falls below the drag threshold while still faster than this may advance one
    /// element in the fling direction.
    /// </summary>
    private const float MinInertiaSpeedToChangeElement = 700;
    /// <summary>
    /// Scale given to elements at or beyond about half an element's pitch from the centre.
    /// </summary>
    private const float minScaleOfElements = 0.85f;
    /// <summary>
    /// Fraction of half the pitch around the centre in which an element keeps full scale.
    /// </summary>
    private const float maxScaleDistanceFactor = 0.07f;

    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform elementsContainer;
    [SerializeField]
    private float spacing;
    [SerializeField]
    private PageIndicator pageIndicator;

    /// <summary>
    /// Kept in left-to-right order; each element's anchoredPosition.x is its centre relative to the
    /// container.
    /// </summary>
    private List<RectTransform> elements = new List<RectTransform>();
    private int currentElementId;
    private PickerState state;
   

    /// <summary>
    /// Reparents the element, keeping its world position, then overwrites its anchoredPosition so
    /// it sits right after the last element.
    /// </summary>
    public void AddElement(RectTransform newElement) {
        newElement.SetParent(elementsContainer, true);
        if (elements.Count > 0) {
            Vector2 newPosition = elements [elements.Count - 1].anchoredPosition;
            // Example: last element at x 0 and 200 wide, spacing 20, new element 100 wide gives
            // 100 + 20 + 50 = 170.
            newPosition.x += elements [elements.Count - 1].rect.width / 2 + spacing + newElement.rect.width/2;

            newElement.anchoredPosition = newPosition;
        } else {
            newElement.anchoredPosition = Vector2.zero;
        }

        elements.Add (newElement);

        if (pageIndicator != null) {
            pageIndicator.SetNumberOfPages (elements.Count);
        }

        // Only the new element is rescaled, since adding one moves nothing else.
        updateScaleOfElement (elements.Count - 1);
    }

    /// <summary>
    /// Matches by reference; an element that is not in the list is ignored.
    /// </summary>
    public void RemoveElement(RectTransform elementToRemove, bool destroyAfterRemove = false) {

        for (int i = 0; i < elements.Count; i++) {
            if (object.ReferenceEquals (elements [i], elementToRemove)) {
                RemoveElement (i, destroyAfterRemove);
                break;
            }
        }
    }

    /// <summary>
    /// Out-of-range indices are ignored. After removal the remaining elements are repacked and the
    /// page count is refreshed.
    /// </summary>
    public void RemoveElement(int elementToRemoveId, bool destroyAfterRemove = false) {
        if (elementToRemoveId >= 0 && elementToRemoveId < elements.Count) {
            RectTransform removingElement = elements [elementToRemoveId];
            // Detaches the element from the container, so it no longer sits in the row even when
            // it is not destroyed.
            removingElement.parent = null;
            elements.RemoveAt (elementToRemoveId);
            // When the current element was last, the picker moves, animated, to the new last one.
            // If the list became empty, the index -1 fails the range check in
            // SwitchPickerToElement and nothing happens.
            if (currentElementId >= elements.Count) {
                SwitchPickerToElement (elements.Count - 1);
            }

            RearrangePositions ();

            if (pageIndicator != null) {
                pageIndicator.SetNumberOfPages (elements.Count);
            }

            if (destroyAfterRemove == true) {
                DestroyObject (removingElement.gameObject);
            }
        } 
    }

    /// <summary>
    /// Reorders the list to follow the elements' sibling order in the hierarchy, then repacks
    /// positions from left to right.
    /// </summary>
    public void RearrangePositionsOnSiblingBasis() {
        elements.Sort ((x, y) => {
            int result = 0;
            if(x.GetSiblingIndex() < y.GetSiblingIndex()) {
                result = -1;
            } else {
                result = 1;
            }

            return result;
        });

        RearrangePositions ();
    }

    /// <summary>
    /// Recomputes every x from the first element at 0 using each neighbour's width and the spacing;
    /// y is reset to 0 for the first element and copied from the previous one for the others.
    /// </summary>
    public void RearrangePositions() {
        for (int i = 0; i < elements.Count; ++i) {
            Vector2 newElementPosition = Vector2.zero;
            if (i > 0) {
                newElementPosition = elements [i - 1].anchoredPosition;
                newElementPosition.x += elements [i - 1].rect.width / 2 + spacing + elements [i].rect.width / 2;
            }
            elements [i].anchoredPosition = newElementPosition;
        }
    }

    /// <summary>
    /// Does nothing while the picker is empty, so the index-based helpers are never called on an
    /// empty list.
    /// </summary>
    private void Update() {
        if (elements.Count > 0) {
            switch (state) {
                // At rest only input is polled; elements are not rescaled because nothing moves.
                case PickerState.Snaped:
                    makeScrollAndKeysChecks ();
                    break;
                case PickerState.Snapping:
                    makeScrollAndKeysChecks ();
                    makeSnappingStep ();
                    updateScaleOfElements ();
                    break;
                case PickerState.Dragging:
                    // While the finger drags, the current element follows whichever element is
                    // nearest the centre.
                    updateCurrentPage ();
                    updateScaleOfElements ();
                    break;
                case PickerState.InertiaDragging:
                    // updateCurrentPage runs first, so the inertia step starts from the element
                    // nearest the centre.
                    updateCurrentPage ();
                    makeInertiaDraggingStep ();
                    updateScaleOfElements ();
                    break;
            }
        }
    }

    /// <summary>
    /// An element that is not in the list gives -1, which the index overload rejects.
    /// </summary>
    public void SwitchPickerToElement(RectTransform element, bool animated = true) {
        int elementIndex = -1;
        for (int i = 0; i < elements.Count; i++) {
            if (object.ReferenceEquals (elements [i], element)) {
                elementIndex = i;
                break;
            }
        }

        SwitchPickerToElement (elementIndex, animated);
    }

    /// <summary>
    /// Does nothing for an out-of-range index or the current one, so a non-animated call cannot
    /// re-centre on the current element. Animated calls only set the new index and Snapping; Update
    /// does the movement.
    /// </summary>
    public void SwitchPickerToElement(int elementIndex, bool animated = true) {
        if (elementIndex >= 0 && elementIndex < elements.Count && elementIndex != currentElementId) {
            setNewCurrentElement (elementIndex);

            if (animated == true) {
                state = PickerState.Snapping;
            } else {
                // Jumps the container straight to its final position; state is left as it was.
                Vector2 positionToSnap = getElementsContainerPositionForElement (currentElementId);
                elementsContainer.anchoredPosition = positionToSnap;

                updateScaleOfElements ();
                updateCurrentPage ();
            }

        }
    }

    /// <summary>
    /// Left arrow or a positive wheel delta on either axis steps back, right arrow or a negative
    /// delta steps forward; deltas within 0.1 of zero are ignored. The result is clamped to the
    /// list, so nothing happens at either end.
    /// </summary>
    private void makeScrollAndKeysChecks() {
        int newCurrentElement = currentElementId;

        if (Input.GetKeyDown (KeyCode.LeftArrow) || Input.mouseScrollDelta.x > 0.1f || Input.mouseScrollDelta.y > 0.1f) {
            newCurrentElement -= 1;
        } else if (Input.GetKeyDown (KeyCode.RightArrow) || Input.mouseScrollDelta.x < -0.1f || Input.mouseScrollDelta.y < -0.1f) {
            newCurrentElement += 1;
        }

        newCurrentElement = getValidElementId (newCurrentElement);

        if (currentElementId != newCurrentElement) {
            setNewCurrentElement (newCurrentElement);
            state = PickerState.Snapping;
        }
    }

    /// <summary>
    /// Each frame moves the container a fraction deltaTime * 5 of the remaining distance, about 8%
    /// at 60 fps. Within 1 unit it lands exactly on the target and switches to Snaped.
    /// </summary>
    private void makeSnappingStep() {
        Vector2 snapPositon = getElementsContainerPositionForElement (currentElementId);

        if (Vector2.Distance (snapPositon, elementsContainer.anchoredPosition) < 1.0f) {
            state = PickerState.Snaped;
        } else {
            snapPositon = Vector2.Lerp (elementsContainer.anchoredPosition, snapPositon, Time.deltaTime * SnappingSpeedFactor);
        }

        elementsContainer.anchoredPosition = snapPositon;
    }

    /// <summary>
    /// Negates the element's x so that element ends up at the container's origin; y keeps the
    /// container's current value.
    /// </summary>
    private Vector2 getElementsContainerPositionForElement(int elementId) {
        Vector2 result = elementsContainer.anchoredPosition;
        result.x = -elements [elementId].anchoredPosition.x;

        return result;
    }

    /// <summary>
    /// Picks the element whose centre is nearest the container origin after the container offset is
    /// added. The comparison is strict, so on a tie the lower index wins.
    /// </summary>
    private void updateCurrentPage() {
        int newCurrentElement = 0;

        float middlePosition = elementsContainer.anchoredPosition.x;
        for (int i = 1; i < elements.Count; i++) {
            if (Mathf.Abs (middlePosition + elements [i].anchoredPosition.x) < Mathf.Abs (middlePosition + elements [newCurrentElement].anchoredPosition.x)) {
                newCurrentElement = i;
            }
        }  
            
        setNewCurrentElement (newCurrentElement);
    }

    private void updateScaleOfElements() {
        for (int i = 0; i < elements.Count; i++) {
            updateScaleOfElement (i);
        }
    }

    /// <summary>
    /// Scale depends on the element's distance from the centre. Example: width 200 and spacing 20
    /// give a half pitch of 110 and a full-scale zone of 7.7. At distance 0, t is -7.7 / 110, which
    /// Mathf.Lerp clamps to 0, giving scale 1. At distance 117.7, t is 1, giving 0.85, and that
    /// value holds beyond it.
    /// </summary>
    private void updateScaleOfElement(int id) {
        float containerPosition = Mathf.Abs(elementsContainer.anchoredPosition.x + elements [id].anchoredPosition.x);
        float middlePosition = (elements [id].rect.width + spacing) / 2;
        float maxScalePosition = middlePosition * maxScaleDistanceFactor;
        containerPosition -= maxScalePosition;
        float newLocalScale = Mathf.Lerp (1.0f, minScaleOfElements, containerPosition / middlePosition);

        elements [id].transform.localScale = Vector3.one * newLocalScale;
    }

    /// <summary>
    /// Single place where the current index changes, so the event and the page indicator fire only
    /// on a real change.
    /// </summary>
    private void setNewCurrentElement(int newCurrentElement) {
        if (newCurrentElement != currentElementId) {
            currentElementId = newCurrentElement;
            if (OnCurrentElementChanged != null) {
                OnCurrentElementChanged(currentElementId);
            }

            if (pageIndicator != null) {
                pageIndicator.ActivePageId = currentElementId;
            }
        }
    }

    /// <summary>
    /// Damps the ScrollRect velocity when it pushes past the first element to the right or past the
    /// last element to the left, so overscroll at the ends dies out faster.
    /// </summary>
    private void checkScrollBorders() {
        if ((currentElementId == 0 && scrollRect.velocity.x > 0) || 
            (currentElementId == elements.Count - 1 && scrollRect.velocity.x < 0)) {
            scrollRect.velocity = Vector2.Lerp (scrollRect.velocity, Vector2.zero, Time.deltaTime * OutOfBorderSnappingSpeedFactor);
        }
    }

    /// <summary>
    /// Called each frame after the user releases. Nothing happens until the speed drops below 800,
    /// then the ScrollRect is stopped and snapping takes over, so this branch runs once per fling.
    /// </summary>
    private void makeInertiaDraggingStep() {
        checkScrollBorders ();

        if (scrollRect.velocity.magnitude < MinInertiaSpeedToDrag) {
            // A moderately fast fling may move one element further in its direction, clamped to
            // the list.
            if (scrollRect.velocity.magnitude > MinInertiaSpeedToChangeElement) {
                int newPage = currentElementId;
                // Positive x velocity moves the content right, which brings earlier elements
                // toward the centre.
                if (scrollRect.velocity.x > 0) {
                    --newPage;
                } else {
                    ++newPage;
                }

                newPage = getValidElementId (newPage);

                if (currentElementId != newPage) {
                    Vector2 currentElementPosition = getElementsContainerPositionForElement (currentElementId);
                    Vector2 newElementPosition = getElementsContainerPositionForElement (newPage);

                    // Switches only once the container has covered more than 20% of the gap.
                    // Example: elements 220 apart require the container to be within 176 of the
                    // next element's snap position.
                    if ((newElementPosition - currentElementPosition).magnitude * 0.8f > (newElementPosition - elementsContainer.anchoredPosition).magnitude) {
                        setNewCurrentElement (newPage);
                    }
                }
            }

            scrollRect.StopMovement ();
            state = PickerState.Snapping;
        } 
    }

    /// <summary>
    /// Clamps into 0..Count-1; on an empty list it returns -1.
    /// </summary>
    private int getValidElementId(int id) {
        if (id < 0) {
            id = 0;
        } else if (id >= elements.Count) {
            id = elements.Count - 1;
        }
        return id;
    }

    /// <summary>
    /// Each drag event marks the picker as dragging; the ScrollRect does the actual movement.
    /// </summary>
    public void OnDrag (PointerEventData data) {
        state = PickerState.Dragging;
    }

    /// <summary>
    /// Hands control to makeInertiaDraggingStep on the next Update.
    /// </summary>
    public void OnEndDrag (PointerEventData data) {
        state = PickerState.InertiaDragging;
    }
}
