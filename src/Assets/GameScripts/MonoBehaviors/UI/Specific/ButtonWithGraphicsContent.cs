using UnityEngine.UI;

/// <summary>
/// A Button whose face is made of several graphics (icon and label children) instead of one.
/// </summary>
public class ButtonWithGraphicsContent : Button
{
}
