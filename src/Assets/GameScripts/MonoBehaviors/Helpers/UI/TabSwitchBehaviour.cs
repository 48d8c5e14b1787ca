/*
 * Lets Tab and Shift+Tab move UI focus between selectables, using each control's navigation links
 * rather than a fixed list. Each frame Update checks for a Tab press while something is selected,
 * walks up or down from the current selectable, and wraps at either end. It then hands the result
 * to the EventSystem cached in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TabSwitchBehaviour : MonoBehaviour {

    EventSystem system;

    // Use this for initialization
    void Start() {
        // Cached once; Update relies on Start having run first.
        system = EventSystem.current;
    }   

    // Update is called once per frame
    void Update() {
        // Nothing happens when no object has focus, so Tab cannot start navigation on its own.
        if (Input.GetKeyDown(KeyCode.Tab) && system.currentSelectedGameObject != null)
        {
            Selectable nextSelectable = null;
            
            if(Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
            {
                // With Shift held, focus moves against the downward chain by following the Up
                // link.
                nextSelectable = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();

                if(nextSelectable == null)
                {
                    // wraps to the bottom selectable
                    nextSelectable = system.currentSelectedGameObject.GetComponent<Selectable>();
                    // Follows Down links step by step until none is left, so focus lands on the
                    // last control in the chain.
                    while (nextSelectable.FindSelectableOnDown() != null)
                    {
                        nextSelectable = nextSelectable.FindSelectableOnDown();
                    }
                }
            }
            else
            {
                // Forward direction follows the Down link. At the end of the chain it falls back
                // to the EventSystem's first selected object, and only when one is set.
                nextSelectable = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();

                if (nextSelectable == null && system.firstSelectedGameObject != null)
                {
                    nextSelectable = system.firstSelectedGameObject.GetComponent<Selectable>();
                }
            }

            

            if (nextSelectable != null)
            {
                InputField inputfield = nextSelectable.GetComponent<InputField>();
                if (inputfield != null)
                {
                    // Sends the click before the selection change.
                    inputfield.OnPointerClick(new PointerEventData(system));  //if it's an input field, also set the text caret
                }

                system.SetSelectedGameObject(nextSelectable.gameObject, new BaseEventData(system));
            }
        }

    }
}
