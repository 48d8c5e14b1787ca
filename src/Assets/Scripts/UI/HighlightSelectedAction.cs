/*
 * Flashes a button's Image to its pressed color and back with two iTween value tweens that report
 * each step to onColorUpdated. The first half of duration is a wait, the tween to the pressed
 * color takes the next quarter and the tween back takes the last quarter.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;


public class HighlightSelectedAction : MonoBehaviour
{
    private Image image;

    public void Highlight(float duration)
    {
        if( image == null)
        {
            image = GetComponent<Image>();
        }

        Color defaultColor = image.color;
        Color targetColor = GetComponent<Button>().colors.pressedColor;

        // Example: duration 2 gives a 1-second delay, then 0.5 s to the pressed color starting at
        // 1 s, then 0.5 s back starting at 1.5 s.
        float firstAnimationDelay = duration*0.5f;
        duration -= firstAnimationDelay;

        //first animation
        Hashtable hashTable = new Hashtable();
        hashTable.Add("from", defaultColor);
        hashTable.Add("to", targetColor);
        hashTable.Add("time", duration*0.5f);
        hashTable.Add("onupdate", "onColorUpdated");
        hashTable.Add("delay", firstAnimationDelay);

        iTween.ValueTo(gameObject, hashTable);

        //second animation
        hashTable.Clear();
        hashTable.Add("from", targetColor);
        hashTable.Add("to", defaultColor);
        hashTable.Add("time", duration*0.5f);
        hashTable.Add("onupdate", "onColorUpdated");
        hashTable.Add("delay", firstAnimationDelay + duration * 0.5f);
        iTween.ValueTo(gameObject, hashTable);       

    }

    /// <summary>
    /// Reached by iTween through the "onupdate" name, so renaming this method breaks both tweens.
    /// </summary>
    private void onColorUpdated(Color color)
    {
        image.color = color;
    }


}
