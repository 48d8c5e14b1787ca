using UnityEngine;

/// <summary>
/// The continent on the board: its glow shows the colour of the player who rules it.
/// </summary>
public class ContinentView : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer glow;

    public void SetGlow(bool visible, Color color)
    {
        if (glow != null)
        {
            StartCoroutine(Glow.FadeSpriteToColor(glow, visible, color, this));
        }
        else
        {
            Debug.LogError("No glow sprite assigned to the continent view.");
        }
    }
}
