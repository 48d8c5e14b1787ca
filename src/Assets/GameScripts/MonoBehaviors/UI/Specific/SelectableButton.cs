/*
 * Wraps a Button with a separate selection marker object. Interactable, onClick and Image forward
 * to the button, while Selected only toggles the marker, so both states can be set apart.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectableButton : MonoBehaviour {
	[SerializeField]
	protected Button mainButton;

	[SerializeField]
	protected GameObject selectionGamemObject;

	public bool Interactable {
		get{
			return mainButton.interactable;
		}
		set{
			mainButton.interactable = value;
		}
	}

	public bool Selected {
		get{
			return selectionGamemObject.activeSelf;
		}
		set{
			selectionGamemObject.SetActive(value);
		}
	}

	public Button.ButtonClickedEvent onClick {
		get{
			return mainButton.onClick;
		}		
		set{
			mainButton.onClick = value;
		}
	}

	public Image Image {
		get{
			return mainButton.image;
		}		
		set{
			mainButton.image = value;
		}
	}
}
