using UnityEngine;

/// <summary>
/// The old window for choosing a card's action set; the set is now chosen on the big card, so it never shows.
/// </summary>
public class ChooseActionsPanel : MonoBehaviour
{
    public bool IsWindowVisbile { get; private set; }
}
