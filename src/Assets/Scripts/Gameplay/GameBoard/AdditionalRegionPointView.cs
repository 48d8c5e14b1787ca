/*
 * Tints a board point's background and number sprites, tweening both over half a second. Awake
 * sets the background to the yellow player's content color, and ResetColor restores that color
 * along with a white number.
 */
using UnityEngine;

public class AdditionalRegionPointView : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer back;
    [SerializeField]
    SpriteRenderer number;

    const float durationTime = 0.5f;
    Color defaultColor = Color.clear;

    void Awake()
    {
        defaultColor = GlobalConsts.GetContentColorForPlayerColorAsBackground(PlayerColor.Yellow);
        back.color = defaultColor;
    }
    
    public void SetColor(Color backColor, Color numberColor)
    {
        // Both tweens run at the same time.
        StartCoroutine(iTweenUI.ChangeSpriteColorToColor(back, backColor, durationTime, this));
        StartCoroutine(iTweenUI.ChangeSpriteColorToColor(number, numberColor, durationTime, this));
    }

    public void ResetColor()
    {
        StartCoroutine(iTweenUI.ChangeSpriteColorToColor(back, defaultColor, durationTime, this));
        StartCoroutine(iTweenUI.ChangeSpriteColorToColor(number, Color.white, durationTime, this));
    }
}
