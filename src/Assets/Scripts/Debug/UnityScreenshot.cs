/*
 * Saves a screenshot named after this object whenever it is clicked.
 */
using UnityEngine;

public class UnityScreenshot : MonoBehaviour 
{
	void OnMouseDown()
	{
		ScreenCapture.CaptureScreenshot(gameObject.name + ".png");	
	}
}
