/*
 * Shows a panel's visibility as an arrow at 0 degrees about z when visible and 180 when hidden.
 * Setting VisibleState, or Start, snaps the arrow into place. A button click updates the state, by
 * toggling it or, with a parent panel, by copying the panel's visibility, and then turns the arrow
 * there with an iTween rotation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VisibleSwitch : MonoBehaviour {

    [SerializeField]
    private Image arrowImage;

    [SerializeField]
    private Button switchButton;

    [SerializeField]
    private bool visibleState;

    [SerializeField]
    private EdgePinedPanel parentPanel;

    private const float degreesValueWhenVisible = 0.0f;
    private const float degreesValueWhenHide = 180.0f;

    public bool VisibleState {

        get {
            return this.visibleState;
        }

        set {
            this.visibleState = value;
            this.updateArrowRotation();
        }
    }

    /// <summary>
    /// Falls back to a Button on the same object when none was wired; the listener added here is
    /// removed in OnDestroy.
    /// </summary>
    private void Start() {
        if (object.ReferenceEquals(this.switchButton, null)) {
            this.switchButton = this.GetComponent<Button>();
        }

        if (this.switchButton != null) {
            this.switchButton.onClick.AddListener(this.OnVisibleSwitchButtonClicked);
        }

        this.updateArrowRotation();
    }

    private void OnDestroy() {
        if (this.switchButton != null) {
            this.switchButton.onClick.RemoveListener(this.OnVisibleSwitchButtonClicked);
        }
    }

    private void updateArrowRotation() {
       
        if (this.arrowImage != null) {

            // Only the z angle is replaced, so any x and y rotation set on the arrow is kept.
            Vector3 rotationAngles = this.arrowImage.transform.localRotation.eulerAngles;
            rotationAngles.z = this.visibleState ? VisibleSwitch.degreesValueWhenVisible : VisibleSwitch.degreesValueWhenHide;

            Quaternion rotation = this.arrowImage.transform.localRotation;
            rotation.eulerAngles = rotationAngles;

            this.arrowImage.transform.localRotation = rotation;
        }
    }

    private void OnVisibleSwitchButtonClicked() {

        if (object.ReferenceEquals(this.parentPanel, null)) {
            this.visibleState = !this.visibleState;
        } else {
            this.visibleState = this.parentPanel.IsVisbile;
        }



        if (this.arrowImage != null) {

            Hashtable param = iTween.Hash("z", this.visibleState ? VisibleSwitch.degreesValueWhenVisible : VisibleSwitch.degreesValueWhenHide, "easetype", "linear", "time", AnimationsConsts.ShowHidePanelArrowRotationAnimationDuration, "islocal", true);
            iTween.RotateTo(this.arrowImage.gameObject, param);
        }
    }

}
