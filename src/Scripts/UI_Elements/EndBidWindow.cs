using UnityEngine;

/// <summary>
/// The old window with the bid results; BidAndOrderPanel shows them now.
/// </summary>
public class EndBidWindow : MonoBehaviour
{
}
