/*
 * On Windows players and in the Windows editor, doubles the sensitivity of the ScrollRect on the
 * same object once, at Start; without a ScrollRect nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncreaseScrollSensitivityOnWindows : MonoBehaviour {

    const float windowsScrollSensitivityFactor = 2.0f;

    void Start () {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
            ScrollRect scrollRect = GetComponent<ScrollRect> ();
            if (scrollRect != null) {
                scrollRect.scrollSensitivity *= windowsScrollSensitivityFactor;
            }
        }
    }
}
