/*
 * Pans and zooms the main orthographic camera over a 2D board, and keeps it inside the board's
 * edges. Each frame, Update records which touches began over UI, then runs one step method based
 * on cameraState: drag, inertia, pinch, keyframe animation, following or zoom-out. The mouse wheel
 * zooms around the cursor. Every move is clamped by snapCameraPositionToLevelFrame against
 * cameraCurrentBorderRect, so recalculateScreenWorldSize must run after any change of orthographic
 * size. Start polls until an object named "Board" exists, and Update does nothing before that.
 * Static helpers tell other code whether a pointer is over GUI and whether a map click should be
 * ignored because the camera is moving.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Allows scroll camera.
/// </summary>
public class CameraScroll : MonoBehaviour
{
	#region fields

	/// <summary>
	/// Used as the SmoothDamp smoothing time when following, and as the minimum duration in seconds
	/// of one keyframe animation segment.
	/// </summary>
	protected float damping = 1; 

	/// <summary>
	/// Added only along world x (Vector3.right), so the followed point leads the target by this
	/// many world units to the right.
	/// </summary>
	public float lookAheadFactor = 3;                         // determines how much the camera will look ahead
	/// <summary>
	/// Anchors of the current drag. makeDraging resets one axis of both when the camera hits a
	/// border, so reversing direction moves the camera at once.
	/// </summary>
	private Vector2 startDragPosition;
	private Vector3 startCameraPosition;
	/// <summary>
	/// World width and height of the part of the screen left visible by the UI, from
	/// recalculateScreenWorldSize.
	/// </summary>
	private Vector2 screenWorldSize;
	/// <summary>
	/// Camera centre minus the centre of the UI-visible area, in world units. Used as the fixed
	/// camera coordinate on an axis where the board fits the view.
	/// </summary>
	private Vector2 screenWorldDeltaPosition;

	/// <summary>
	/// Raw camera positions for StartAnimation. The animation itself runs over snapedKeyFrames,
	/// which holds these clamped, with close neighbours merged.
	/// </summary>
	[SerializeField]
	private List<Vector2> keyFrames = new List<Vector2>();

	private List<Vector2> snapedKeyFrames = new List<Vector2>();

	/// <summary>
	/// Bounds for pinch, wheel and setCameraSize. defaultCameraSize is both the zoom-out tween
	/// target and the size at which makeZoomOut stops.
	/// </summary>
	private const float minCameraSize = 5.5f;
	private const float maxCameraSize = 17;
	private const float defaultCameraSize = 14;

	private Board board;
	private GameplayController gameplayController;

	private CameraState cameraState = CameraState.none;
	/// <summary>
	/// Keyed by fingerId: true if that touch began over UI, kept until it ends or is cancelled. A
	/// finger that started on UI therefore still counts as over GUI after sliding onto the map.
	/// Static so the static IsMouseOverGUI can read it.
	/// </summary>
	private static Dictionary<int, bool> touchesStartedOverGUI = new Dictionary<int, bool>();
	/// <summary>
	/// Index of the current segment's end frame. The segment runs from snapedKeyFrames[keyFrameID -
	/// 1] to snapedKeyFrames[keyFrameID].
	/// </summary>
	private int keyFrameID;
	private GameObject targetObject;

	/// <summary>
	/// SmoothDamp velocity state, zeroed when following or an animation starts.
	/// </summary>
	private Vector3 m_CurrentVelocity;

	private int maxScrollDeltaHistory = 1;
	private float zoomOutTime = 2.0f;
	/// <summary>
	/// Latest size written by the iTween zoom-out callback; makeZoomOut applies it each frame.
	/// </summary>
	private float zoomOutCameraSize = 1;

	/// <summary>
	/// Camera position after the first clamp in Start; StartZoomOut tweens back to it.
	/// </summary>
	private Vector2 defaultCameraPositon = new Vector2(0, 0);


	/// <summary>
	/// Fraction 0..1 of the current segment covered by the animation.
	/// </summary>
	private float animationPositionFactor = 0;
	private float animationAcceleration = 0;
	/// <summary>
	/// Seconds in the current half of the segment; reset when the first half reaches 0.5.
	/// </summary>
	private float animationTimeCounter = 0;
	private float pinchDistaceAtStart;
	private float orthographicCameraSizeAtLevelStart;
	private float orthographicCameraSizeAtStartZooming = 0;

	/// <summary>
	/// Turns pinch distance change in pixels into orthographic size, e.g. fingers moving 100 px
	/// closer add 1 to the size.
	/// </summary>
	private const float zoomSpeed = 0.01f;

	/// <summary>
	/// Squared pixel distance a pointer must move to count as a drag.
	/// </summary>
	private float sensitiveDragDetecionFactor;
	/// <summary>
	/// World offset applied in the last drag frame; inertia reapplies it each frame while it
	/// decays.
	/// </summary>
	private Vector2 lastDragDelta;

	/// <summary>
	/// Seconds since inertia began, also used as the Lerp fraction of the decay.
	/// </summary>
	private float inertiaTime;

	Rect cameraCurrentBorderRect;

	/// <summary>
	/// The first touch screen position at start.
	/// </summary>
	private Vector2 touch0PositionAtStart = Vector2.zero;
	/// <summary>
	/// The second touch screen position at start.
	/// </summary>
	private Vector2 touch1PositionAtStart = Vector2.zero;
	#endregion
	#region static methods
	/// <summary>
	/// Gets the camera scroll instance.
	/// </summary>
	public static CameraScroll CameraScrollInstance {get; private set;}

	public CameraState State {get{ return cameraState; }}
	/// <summary>
	/// Set once the pointer has moved past sensitiveDragDetecionFactor since the drag began; reset
	/// in startDraging.
	/// </summary>
	public bool WasDragged {get; private set;}

	/// <summary>
	/// Starts the scroll animation to the region, or to the middle of two regions.
	/// </summary>
	/// <param name="regionView">Region view.</param>
	/// <param name="secondRegionView">Second region view.</param>
	public void StartScrollAnimationToRegion(RegionView regionView, RegionView secondRegionView = null)
	{
		// With two regions the target is their midpoint, then it is shifted by
		// screenWorldDeltaPosition.
		Vector2 regionPosition = regionView.transform.position;
		if (secondRegionView != null) {
			Vector2 secondRegionPosition = secondRegionView.transform.position;
			regionPosition += secondRegionPosition;
			regionPosition /= 2;
		}
		// Replaces any keyframes with exactly two, the current position and the target;
		// StartAnimation may still merge them if they are close.
		keyFrames.Clear();
		keyFrames.Add(transform.position);
		keyFrames.Add(regionPosition - screenWorldDeltaPosition);
		StartAnimation();
	}
	#endregion
	#region unity methods
	void Awake()
	{
		// A quarter of an inch (0.1 × dpi) squared, at least 3 px. For example, dpi 326 gives
		// 32.6² ≈ 1063, and unknown dpi gives 6² = 36.
		if (Screen.dpi > 0) {
			Debug.Log("DPI: " + Screen.dpi);
			float dpi = Screen.dpi * 0.1f;
			if (dpi < 3) dpi = 3;
			sensitiveDragDetecionFactor = dpi * dpi;
		}else{
			sensitiveDragDetecionFactor = 6 * 6;
		}
	}

	/// <summary>
	/// Runs as a coroutine so it can wait one frame at a time for the board. The instance is
	/// published before the wait.
	/// </summary>
	IEnumerator Start () 
	{
		gameplayController = GetComponent<GameplayController>();
		CameraScrollInstance = this;

		while (board == null) {
			GameObject boardGameObject = GameObject.Find("Board");
			if (boardGameObject != null) {
				board = boardGameObject.GetComponent<Board>();
			}
			if (board == null) {
				yield return new WaitForEndOfFrame();
			}
		}

		// Must come before the first clamp, because clamping reads the border rect computed here.
		recalculateScreenWorldSize();

		transform.position = snapCameraPositionToLevelFrame(transform.position);

		defaultCameraPositon = transform.position;

		Vector2 screenSize = new Vector2(Screen.width, Screen.height);

		yield break;
	}

	private void snapKeyFramesToWorldFrame()
	{
		snapedKeyFrames.Clear();
		for (int i = 0; i < keyFrames.Count; i++) {
			snapedKeyFrames.Add(snapCameraPositionToLevelFrame(keyFrames[i]));
		}
	}

	/// <summary>
	/// Joins the close snap frames and delete the old frames.
	/// </summary>
	private void joinCloseSnapedKeyFrames()
	{
		// i advances only when the next frame is kept, so a run of close frames collapses onto its
		// first. Example: visible area 20×12 gives a threshold of 5×3; for frames
		// (0,0),(4,2),(10,0), (4,2) is removed and (10,0) kept.
		for (int i = 0; i < snapedKeyFrames.Count - 1; ) {
			Vector2 delta = snapedKeyFrames[i] - snapedKeyFrames[i + 1];
			delta.x = Mathf.Abs(delta.x);
			delta.y = Mathf.Abs(delta.y);
			Vector2 worldArea = screenWorldSize / 4;
			if (delta.x > worldArea.x || delta.y > worldArea.y) {
				i++;
				continue;
			}
			snapedKeyFrames.RemoveAt(i + 1);
		}
	}

	/// <summary>
	/// Updates frame per frame.
	/// </summary>
	void Update () 
	{
		EventSystem eventSystem = EventSystem.current;

		//Deleting touch from the Dictionary if this touch was ended
		//Adding touch to Dictionary with whether it did start over GUI
		if (!ReferenceEquals(eventSystem, null)) {
			// Recording at TouchPhase.Began fixes whether the touch counts as starting on GUI for
			// its whole life.
			for (int i = 0; i < Input.touchCount; i++) {
				if (Input.touches [i].phase == TouchPhase.Began) {
					touchesStartedOverGUI[Input.touches[i].fingerId] = eventSystem.IsPointerOverGameObject(Input.touches[i].fingerId);
				}else if (Input.touches [i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled) {
					touchesStartedOverGUI.Remove(Input.touches[i].fingerId);
				}
			}
		}


		if (board != null) {
			// A second finger switches to pinch from any other state, unless a pointer is over
			// GUI.
			if (Input.touchCount > 1 && cameraState != CameraState.pinchZoom && ! IsMouseOverGUI()) {
				Debug.Log("start pinch zoom");
				startPinchZoom ();
			}

			switch (cameraState) {
			case CameraState.none:
				if (MouseButtonIsDown (0)) {
					startDraging ();
				}
				break;
			case CameraState.draging:
				makeDraging ();
				break;
			case CameraState.animating:
				makeAnimationStep ();
				break;
			case CameraState.following:
				if (ReferenceEquals(targetObject, null)) {
					cameraState = CameraState.none;
					return;
				}
				// A new press interrupts following; returning also skips wheel handling this
				// frame.
				if (MouseButtonIsDown (0)) {
					startDraging ();
					return;
				}
				makeFollowStep ();
				break;
			case CameraState.inertiaDrag:
				if (MouseButtonIsDown (0)) {
					startDraging ();
					return;
				}
				makeInertiaAnimationStep ();
				break;
			case CameraState.pinchZoom:
				makePinchZoom ();
				break;
			case CameraState.zoomOut:
				if (MouseButtonIsDown (0)) {
					// Stops the zoom-out tweens so they stop writing size and position during the
					// drag.
					unregisterItweenScript();
					startDraging ();
				} else {							
					makeZoomOut ();
				}
				break;
			}
			// Each wheel unit changes the size by 0.5 and keeps the world point under the cursor
			// fixed. Any running zoom-out is cancelled.
			if (Input.mouseScrollDelta.y != 0) {
				if (gameplayController == null || !gameplayController.IsAnyPopUpActive) {
					if (! IsMouseOverGUI ()) {	
						float newCameraSize = Camera.main.orthographicSize - Input.mouseScrollDelta.y / 2;
						setCameraSizeWithCentering (newCameraSize, 1, true);
						if (cameraState == CameraState.zoomOut) {
							unregisterItweenScript();
							cameraState = CameraState.none;
						}
					}
				}
			}
		}
	}

	private void startDraging()
	{
		// While a popup is active the press is ignored and the state does not change.
		if (gameplayController == null || !gameplayController.IsAnyPopUpActive) {
			WasDragged = false;
			cameraState = CameraState.draging;
			startDragPosition = Input.mousePosition;
			startCameraPosition = transform.position;
		}
	}

	/// <summary>
	/// The camera sits at its drag-start position minus the pointer's world-space travel.
	/// </summary>
	private void makeDraging()
	{	
		if (Input.GetMouseButton (0) && Input.touchCount < 2) {
			Vector2 currentMousePosition = Input.mousePosition;
			Vector2 currentDelta = currentMousePosition - startDragPosition;

			if (currentDelta.sqrMagnitude >= sensitiveDragDetecionFactor) {
				WasDragged = true;
			}

			// Subtracting the world point of screen zero leaves only the pixel-to-world scale,
			// turning the pixel delta into a world delta.
			currentDelta = Camera.main.ScreenToWorldPoint(currentDelta) -
				Camera.main.ScreenToWorldPoint(Vector2.zero);
			Rect cameraBorderRect = getCameraCurrentBorderRect ();
			Vector3 newPosition = startCameraPosition;
			newPosition.x -= currentDelta.x;
			newPosition.y -= currentDelta.y;
			// On reaching a border while moving toward it, that axis is re-anchored at the border
			// and current pointer. Overshoot is dropped, so moving back responds immediately.
			if (currentDelta.x > 0) {
				if (newPosition.x <= cameraBorderRect.min.x) {
					startCameraPosition.x = cameraBorderRect.min.x;
					startDragPosition.x = currentMousePosition.x;
					currentDelta.x = 0;
				}
			} else {
				if (newPosition.x >= cameraBorderRect.max.x) {
					startCameraPosition.x = cameraBorderRect.max.x;
					startDragPosition.x = currentMousePosition.x;
					currentDelta.x = 0;
				}
			}

			if (currentDelta.y > 0) {
				if (newPosition.y <= cameraBorderRect.min.y) {
					startCameraPosition.y = cameraBorderRect.min.y;
					startDragPosition.y = currentMousePosition.y;
					currentDelta.y = 0;
				}
			} else {
				if (newPosition.y >= cameraBorderRect.max.y) {
					startCameraPosition.y = cameraBorderRect.max.y;
					startDragPosition.y = currentMousePosition.y;
					currentDelta.y = 0;
				}
			}

			newPosition = startCameraPosition;
			newPosition.x -= currentDelta.x;
			newPosition.y -= currentDelta.y;

			lastDragDelta = newPosition - transform.position;

			transform.position = newPosition;
		} else {
			// The button was released or a second finger appeared; inertia may take over.
			cameraState = CameraState.none;

			considerInertiaScroll();
		}

	}

	private void startPinchZoom () {
		if (gameplayController == null || !gameplayController.IsAnyPopUpActive) {
			cameraState = CameraState.pinchZoom;
		}
	}

	#region new pinch zoom method
	/// <summary>
	/// With one finger left, the pinch becomes a drag; with none, it stops.
	/// </summary>
	private void makePinchZoom () {
		if (Input.touchCount < 2) {
			if (Input.touchCount == 1) {
				startDraging();
			} else {
				cameraState = CameraState.none;
			}
			return;
		}
		Vector2 screenSize = new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight);
		Touch touch0 = Input.GetTouch(0);
		Touch touch1 = Input.GetTouch(1);
		// Each finger's position in the previous frame.
		Vector2 touch0PosInitial = touch0.position - touch0.deltaPosition;
		Vector2 touch1PosInitial = touch1.position - touch1.deltaPosition;

		float initialDist = (touch0PosInitial - touch1PosInitial).magnitude;
		float currentDist = (touch0.position - touch1.position).magnitude;
		// Positive when the fingers move closer, which enlarges the size (zooms out).
		float zoomFactor = initialDist - currentDist;

		// (p0 + p1 − screen) × size / height is the world offset of the finger midpoint from the
		// view centre. Adding the old offset, resizing, then subtracting the new offset keeps the
		// content under the old midpoint under the new one, giving zoom and pan together.
		Camera.main.transform.position += Camera.main.transform.TransformDirection(
			(touch0PosInitial + touch1PosInitial - screenSize) *
			Camera.main.orthographicSize / screenSize.y);
		Camera.main.orthographicSize += zoomFactor * zoomSpeed;
		Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, minCameraSize, maxCameraSize);
		Camera.main.transform.position -= Camera.main.transform.TransformDirection(
			(touch0.position + touch1.position - screenSize) *
			Camera.main.orthographicSize / screenSize.y);
		recalculateScreenWorldSize ();
		transform.position = snapCameraPositionToLevelFrame(transform.position);
	}

	/// <summary>
	/// Reads touches 0 and 1, so two touches must be present.
	/// </summary>
	private Vector2 getPinchPositionInWorldSpace() {
		Vector2 touch0PosInWorldSpace = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
		Vector2 touch1PosInWorldSpace = Camera.main.ScreenToWorldPoint(Input.touches[1].position);
		Vector2 position = (touch0PosInWorldSpace + touch1PosInWorldSpace) / 2;
		return position;
	}
	#endregion

	/// <summary>
	/// Starts the following.
	/// </summary>
	public void StartFollowing () {
		// Does nothing when there is no target, leaving the state as it was.
		if (ReferenceEquals(targetObject, null)) {
			return;
		}
		m_CurrentVelocity = Vector3.zero;
		cameraState = CameraState.following;
	}

	/// <summary>
	/// Ends the following.
	/// </summary>
	public void EndFollowing () {
		if (cameraState == CameraState.following) {	
			cameraState = CameraState.none;
		}
	}

	/// <summary>
	/// Makes the camera follow step.
	/// </summary>
	private void makeFollowStep () {
		Vector3 lookAhead = lookAheadFactor * Vector3.right; 
		Vector3 targetScreenPosition = targetObject.transform.position + lookAhead;

		targetScreenPosition.z = transform.position.z;
		targetScreenPosition = snapCameraPositionToLevelFrame (targetScreenPosition);
		// Stops as soon as the clamped target is reached exactly, which also holds when the target
		// lies beyond a border.
		if (targetScreenPosition == transform.position) {
			return;
		}
		Vector3 newPosition = Vector3.SmoothDamp(transform.position, targetScreenPosition, ref m_CurrentVelocity, damping); 

		transform.position = snapCameraPositionToLevelFrame(newPosition);
	}

	/// <summary>
	/// Starts the animation to the keyframes in the collection.
	/// </summary>
	public void StartAnimation () {
		// Fewer than two frames after merging means no animation, and the state does not change.
		// Otherwise the camera jumps to the first frame.
		snapKeyFramesToWorldFrame();		
		joinCloseSnapedKeyFrames();
        if (snapedKeyFrames.Count <= 1) {
			return;
		}
		Vector3 initialPos = snapedKeyFrames[0];
		initialPos.z = transform.position.z;
		transform.position = initialPos;
		keyFrameID = 1;
		animationPositionFactor = 0.0f;
		animationAcceleration = 0;
		animationTimeCounter = 0;
		m_CurrentVelocity = Vector3.zero;
		cameraState = CameraState.animating;
	}

	
	/// <summary>
	/// Makes the animation step.
	/// </summary>
	private void makeAnimationStep () {
		if (keyFrameID >= snapedKeyFrames.Count) {
			cameraState = CameraState.none;
			return;
		}
		
		Vector3 prevPos = snapedKeyFrames[keyFrameID - 1];
		prevPos.z = transform.position.z;
		Vector3 nextPos = snapedKeyFrames[keyFrameID];
		nextPos.z = transform.position.z;

		// At least damping seconds, and longer for long segments, e.g. a distance of 30 gives 5 s.
		float recomendedTime = Mathf.Max(damping, Vector2.Distance(prevPos, nextPos) / 6);

		// Recomputed every frame. For T = 2 this is 1.75, so the first phase reaches 0.5 after
		// about 0.76 s. The second phase is clamped to 1 after about 0.35 s more.
		animationAcceleration = 3.5f * 2 / (recomendedTime * recomendedTime);
		animationTimeCounter += Time.deltaTime;
		if (animationPositionFactor < 0.5f) {
			animationPositionFactor = animationAcceleration * animationTimeCounter * animationTimeCounter / 2;
			if (animationPositionFactor >= 0.5f) {
				animationTimeCounter = 0;
			}
		} else {
			animationPositionFactor = 0.5f + animationAcceleration * 
				animationTimeCounter * (recomendedTime - animationTimeCounter) / 2;
		}
		if (animationPositionFactor > 1) {
			animationPositionFactor = 1;
		}
		Vector3 newPosition = Vector3.Lerp(prevPos, nextPos, animationPositionFactor);

		// rough equality
		if (Vector2.Distance(newPosition, nextPos) <= 0.01f || prevPos == nextPos) { 
			keyFrameID++;
			animationPositionFactor = 0.0f;
			animationAcceleration = 0;
			animationTimeCounter = 0;
			newPosition = nextPos;
		}
		
		transform.position = snapCameraPositionToLevelFrame(newPosition);
	}

	/// <summary>
	/// Makes the inertia animation step.
	/// </summary>
	private void makeInertiaAnimationStep () {
		Vector3 newPosition = transform.position;
		newPosition.x += lastDragDelta.x;
		newPosition.y += lastDragDelta.y;

		// Lerp clamps its fraction, so the first frame keeps the full delta. Once inertiaTime
		// reaches 1 the delta becomes exactly zero and the loop below ends.
		lastDragDelta = Vector3.Lerp(lastDragDelta, Vector3.zero, inertiaTime);
		inertiaTime += Time.deltaTime;

		transform.position = snapCameraPositionToLevelFrame(newPosition);

		if (lastDragDelta == Vector2.zero) {
			cameraState = CameraState.none;
		}
	} 

	/// <summary>
	/// Considers the inertia scroll.
	/// </summary>
	private void considerInertiaScroll()
	{
		// Only a real drag whose last frame moved starts inertia.
		if (WasDragged) {
			if (lastDragDelta != Vector2.zero) {
				inertiaTime = 0;
				cameraState = CameraState.inertiaDrag;
			}
		}
	}

	/// <summary>
	/// Sets the size of the camera.
	/// </summary>
	/// <param name="cameraSize">Camera size.</param>
	private void setCameraSize (float cameraSize) {
		// Clamped to the size range. Border data and position are refreshed because the visible
		// world extent changed.
		if (cameraSize < minCameraSize) {
			cameraSize = minCameraSize;
		}else if (cameraSize > maxCameraSize) {
			cameraSize = maxCameraSize;
		}
		Camera.main.orthographicSize = cameraSize;
		recalculateScreenWorldSize ();
		transform.position = snapCameraPositionToLevelFrame(transform.position);
	}

	/// <summary>
	/// Reads the world point under the pointer before and after resizing, and moves the camera by
	/// moveFactor times the difference; 1 keeps that point fixed. The final clamp can override it
	/// near edges.
	/// </summary>
	private void setCameraSizeWithCentering (float cameraSize, float moveFactor, bool scrollZoom = false) {
		Vector2 movablePoint;
		if (scrollZoom) {
			movablePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		} else {
			movablePoint = getPinchPositionInWorldSpace();
		}
		setCameraSize (cameraSize);
		if (scrollZoom) {
			movablePoint -= (Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition);
		} else {
			movablePoint -= getPinchPositionInWorldSpace();
		}
		movablePoint *= moveFactor;
		moveCameraByVector (movablePoint);
		transform.position = snapCameraPositionToLevelFrame(transform.position);
	}

	private void recalculateScreenWorldSize () {
		// Whole-screen corners in world space. VisibleScreenSpace is read as viewport coordinates
		// of the area the UI leaves visible.
		Vector2 screenSpaceStart = Camera.main.ViewportToWorldPoint(Vector2.zero);
		Vector2 screenSpaceEnd = Camera.main.ViewportToWorldPoint(Vector2.one);
		Vector2 gameScreenStart = screenSpaceStart;
		Vector2 gameScreenEnd = screenSpaceEnd;
		if (gameplayController != null) {
			gameScreenStart = Camera.main.ViewportToWorldPoint(gameplayController.MainCanvasManager
				.VisibleScreenSpace.min);
			gameScreenEnd = Camera.main.ViewportToWorldPoint(gameplayController.MainCanvasManager
				.VisibleScreenSpace.max);
		}
	
		// Example: screen x spans −10..10 and the visible area is viewport 0..0.8, i.e. −10..6.
		// Then the delta is (0 + −4)/2 = −2, negated to 2, and the width is 16.
		screenWorldDeltaPosition = (gameScreenStart - screenSpaceStart + (gameScreenEnd - screenSpaceEnd)) / 2;
		screenWorldDeltaPosition *= -1;
		screenWorldSize = gameScreenEnd - gameScreenStart;

		recalculateCameraCurrentBorderRect();
	}

	/// <summary>
	/// Recalculates the camera current border in the world space.
	/// </summary>
	private void recalculateCameraCurrentBorderRect ()
	{
		// The camera may move by board size minus visible size on each axis, never negative. The
		// rect is centred on screenWorldDeltaPosition, e.g. board 40 and visible 16 give x from
		// −12 to +12 around it.
		Vector2 size = new Vector2(Mathf.Max(board.BoardSize.x - screenWorldSize.x, 0), 
			Mathf.Max(board.BoardSize.y - screenWorldSize.y, 0));
		Vector2 center = new Vector2(screenWorldDeltaPosition.x - size.x / 2, 
			screenWorldDeltaPosition.y - size.y / 2);
		cameraCurrentBorderRect = new Rect(center, size);
	}

	/// <summary>
	/// Gets the camera current border in the world space.
	/// </summary>
	private Rect getCameraCurrentBorderRect ()
	{
		return cameraCurrentBorderRect;
	}

	/// <summary>
	/// Snap camera position to level frame.
	/// </summary>
	/// <returns>The camera position to level frame.</returns>
	/// <param name="cameraPosition">Camera position.</param>
	private Vector3 snapCameraPositionToLevelFrame (Vector3 cameraPosition) {
		Rect cameraCurrentBorderRect = getCameraCurrentBorderRect();
		// When the visible area covers the board on an axis, that axis is pinned to
		// screenWorldDeltaPosition; otherwise it is clamped to the border rect.
		if (screenWorldSize.x >= board.BoardSize.x) {
			cameraPosition.x = screenWorldDeltaPosition.x;
		} else {
			if (cameraPosition.x < cameraCurrentBorderRect.min.x) {
				cameraPosition.x = cameraCurrentBorderRect.min.x;
			} else if (cameraPosition.x > cameraCurrentBorderRect.max.x) {
				cameraPosition.x = cameraCurrentBorderRect.max.x;
			}
		}
		if (screenWorldSize.y >= board.BoardSize.y) {
			cameraPosition.y = screenWorldDeltaPosition.y;
		} else {
			if (cameraPosition.y < cameraCurrentBorderRect.min.y) {
				cameraPosition.y = cameraCurrentBorderRect.min.y;
			} else if (cameraPosition.y > cameraCurrentBorderRect.max.y) {
				cameraPosition.y = cameraCurrentBorderRect.max.y;
			}
		}
		return cameraPosition;
	}

	#endregion
	#region static methods

	/// <summary>
	/// Determines whether any mouse button is down.
	/// </summary>
	/// <returns><c>true</c> if any mouse button is down; otherwise, <c>false</c>.</returns>
	/// <param name="button">Button.</param>
	public static bool MouseButtonIsDown (int button) {
		// Checks only the given button, for a press in this frame, and returns false when any
		// pointer is over GUI.
		bool mouseButtonDown = Input.GetMouseButtonDown(button);
		if (IsMouseOverGUI ()) {
			mouseButtonDown = false;
		}
		return mouseButtonDown;
	}

	/// <summary>
	/// Determines whether mouse over GUI.
	/// </summary>
	/// <returns><c>true</c> if mouse over GUI; otherwise, <c>false</c>.</returns>
	public static bool IsMouseOverGUI () {
		// True if the mouse is over a UI object, or any current touch began over UI or is over UI
		// now. Without an EventSystem it is always false.
		bool isPointerOverGUI = false;
		EventSystem eventSystem = EventSystem.current;
		if (ReferenceEquals (eventSystem, null)) {
			return isPointerOverGUI;
		}
		if (eventSystem.IsPointerOverGameObject ()) {
			isPointerOverGUI = true;
		}else{
			Touch[] allTouches = Input.touches;
		
			//Iteration through all TOUCHES present on the screen
			foreach (Touch aTouch in allTouches) {
				int aFingerId = aTouch.fingerId;
			
				//If this finger started over GUI, the pointer counts as over GUI
				if (touchesStartedOverGUI.ContainsKey(aFingerId) && touchesStartedOverGUI[aFingerId]) {
					isPointerOverGUI = true;
				}
				//Otherwise we consider if it is over GUI in current frame
				else if (eventSystem.IsPointerOverGameObject(aFingerId)) {
					isPointerOverGUI = true;
				}
			}
		}

		return isPointerOverGUI;
	}

	/// <summary>
	/// Determines whether click on map should be ignored. The result should be used
	/// to ignore clicking on the map cause of scrolling. if user is dragging or zooming
	/// we dont need to perform action when he released his finger.
	/// </summary>
	/// <returns><c>true</c> if click on map should be ignored; otherwise, <c>false</c>.</returns>
	public static bool ShouldClickOnMapBeIgnored () {
		// Over GUI: ignore. Dragging: ignore only after the threshold was passed. Any other state
		// except none: ignore. Without an instance, only the GUI check counts.
		bool shouldClickOnMapBeIgnored = IsMouseOverGUI ();
		if (!shouldClickOnMapBeIgnored && 
			!ReferenceEquals (CameraScrollInstance, null)) {
			if (CameraScrollInstance.State == CameraState.draging && 
				CameraScrollInstance.WasDragged) {
				shouldClickOnMapBeIgnored = true;
			}else if (CameraScrollInstance.State != CameraState.draging) {
				shouldClickOnMapBeIgnored = CameraScrollInstance.State != CameraState.none;
			}
		}
		return shouldClickOnMapBeIgnored;
	}
	
	#endregion
	
	#region zoom out world views
	/// <summary>
	/// Starts zooming out world from current state to default zoom value
	/// </summary>
	public void StartZoomOut() {
		// Two tweens run at once. The size goes from minCameraSize, not the current size, to the
		// default over 1.6 s after a 0.4 s delay. The position moves to defaultCameraPositon over
		// 1.6 s without delay and without clamping.
		cameraState = CameraState.zoomOut;
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", minCameraSize, 
			"to", defaultCameraSize, 
			"time", zoomOutTime * 0.8f, 
			"onupdatetarget", gameObject, 
			"onupdate", "zoomOutOnUpdateCallback", 
			"easetype", iTween.EaseType.easeInOutQuint,
			"delay", zoomOutTime * 0.2f
			));
		Vector2 cameraPos = transform.position;
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", cameraPos, 
			"to", defaultCameraPositon,
			"time", zoomOutTime * 0.8f, 
			"onupdatetarget", gameObject, 
			"onupdate", "moveCameraToPosition", 
			"easetype", iTween.EaseType.easeInOutQuint
			));
	}
	
	/// <summary>
	/// Callback when changing camera size in iTween
	/// </summary>
	/// <param name="cameraSize">Camera size.</param>
	private void zoomOutOnUpdateCallback(float cameraSize) {
		zoomOutCameraSize = cameraSize;
	}
	
	/// <summary>
	/// makes zooming step
	/// </summary>
	private void makeZoomOut() {
		// Until the tween begins, this applies the previous zoomOutCameraSize, clamped up to the
		// minimum. The state ends once the size reaches the default.
		if (Camera.main.orthographicSize < defaultCameraSize) {
			setCameraSize(zoomOutCameraSize);
		} else {
			cameraState = CameraState.none;
		}
	}

	/// <summary>
	/// Maximize curren world to screen
	/// </summary>
	/// <param name="region"></param>
	public void SetPositionToRegion(RegionView region) {
		// Resetting to 1 makes a later zoom-out hold the minimum size during its tween delay. The
		// camera state is left unchanged.
		zoomOutCameraSize = 1;
		setCameraSize(minCameraSize);
		Vector3 regionPosition = region.transform.position;
		regionPosition.z = transform.position.z;
		regionPosition = snapCameraPositionToLevelFrame(regionPosition);
		transform.position = regionPosition;
	}

	/// <summary>
	/// removes callback from iTween
	/// </summary>
	private void unregisterItweenScript() {
		// Stops every iTween on this object, both the size and the position tween.
		iTween.Stop(gameObject);
	}

	/// <summary>
	/// Moves camera to specified position.
	/// </summary>
	/// <param name="cameraPosition">Camera position.</param>
	private void moveCameraToPosition(Vector2 cameraPosition) {

		// Not clamped to the border, so a position tween can move the camera past it.
		Vector3 newPostion = cameraPosition;
		newPostion.z = transform.position.z;
		transform.position = newPostion;
	}

	/// <summary>
	/// Moves movie camera by vector.
	/// </summary>
	/// <param name="diff"></param>
	private void moveCameraByVector(Vector2 diff) {
		Vector3 camPos = diff;
		// Zeroed so the camera's depth is kept.
		camPos.z = 0;
		transform.position += camPos;
	}
	#endregion
}
