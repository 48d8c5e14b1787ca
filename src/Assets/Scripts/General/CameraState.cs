/// <summary>
/// What CameraScroll is doing with the camera.
/// </summary>
public enum CameraState
{
    none = 0,
    draging,
    animating,
    following,
    inertiaDrag,
    pinchZoom,
    zoomOut
}
