public enum PickerState
{
    Snaped = 0,
    Snapping,
    Dragging,
    InertiaDragging
}
