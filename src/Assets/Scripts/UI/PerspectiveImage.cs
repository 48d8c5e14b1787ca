/*
 * Tilts the images under this object by its rotation. Refresh gives every active child Image a
 * PerspectiveImageEffect. Each frame, Update copies this RectTransform's world X and Y Euler
 * angles into any effect whose stored rotation differs, then marks that image's vertices dirty so
 * the UI rebuild runs the effect again. Images added later are only picked up after calling
 * Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PerspectiveImage : MonoBehaviour {
    protected RectTransform rectTransform;
    private List<PerspectiveImageEffect> effectsList = new List<PerspectiveImageEffect>();

    void Start() {
        rectTransform = GetComponent<RectTransform>();
        Refresh();
    }

    public void Refresh() {
        Image[] imagesInChilds = GetComponentsInChildren<Image>();
        // Cleared first so repeated calls do not list an effect twice.
        effectsList.Clear();
        for (int i = 0; i < imagesInChilds.Length; i++) {
            PerspectiveImageEffect cmp = imagesInChilds[i].GetComponent<PerspectiveImageEffect>();
            if (cmp == null) {
                cmp = imagesInChilds[i].gameObject.AddComponent<PerspectiveImageEffect>();
            }
            effectsList.Add(cmp);
        }
    }

    void Update() {
        for (int i = 0; i < effectsList.Count; i++) {
            bool changed = false;
            Vector2 rotation = effectsList[i].Rotation;
            if (rotation.x != rectTransform.rotation.eulerAngles.x) {
                rotation.x = rectTransform.rotation.eulerAngles.x;
                changed = true;
            }
            if (rotation.y != rectTransform.rotation.eulerAngles.y) {
                rotation.y = rectTransform.rotation.eulerAngles.y;
                changed = true;
            }

            if (changed) {
                Image image = effectsList[i].GetComponent<Image>();
                effectsList[i].Rotation = rotation;
                // Without SetVerticesDirty the new rotation would not reach the mesh until
                // something else rebuilt it.
                image.SetVerticesDirty();
            }
        }
    }
}
