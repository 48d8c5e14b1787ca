/*
 * Extends Unity's InputField so that listeners learn why editing ended: a submit, a cancel, or the
 * touch-screen keyboard closing some other way. While the field is focused, Update copies the
 * on-screen keyboard's state into three flags. OnSelect clears those flags at the start of each
 * edit. The onEndEdit listener added in Start combines the flags with the keys pressed in that
 * frame and raises one of the three events. Update also moves focus to a neighbouring control when
 * Tab is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class QuanovoInputField : InputField

{
	public delegate void OnInputFieldEndEditHandler(QuanovoInputField sender);
	public event OnInputFieldEndEditHandler OnInputFieldSubmit;
	public event OnInputFieldEndEditHandler OnInputFieldCanceled;
	public event OnInputFieldEndEditHandler OnTouchScreenKeyboardClosedByTouchOutiside;

	/// <summary>
	/// Update only ever sets these flags to true and OnSelect resets them, so they describe the
	/// current editing session only.
	/// </summary>
	protected bool touchScreenKeyboardWasPresent = false;
	protected bool touchScreenKeyboardCanceled = false;
	protected bool touchScreenKeyboardDone = false;

	private EventSystem system;

	// Start is called before the first frame update
	protected void Start()
	{
		base.Start();
		system = EventSystem.current;
		onEndEdit.AddListener(delegate (string val)
		{
			// The key checks come first, so Return wins over any touch keyboard state. A touch
			// keyboard counts as a submit only if it was shown, was not canceled and reported
			// done.
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetButtonDown("Submit") || (touchScreenKeyboardWasPresent && !touchScreenKeyboardCanceled && touchScreenKeyboardDone))
			{
				if (OnInputFieldSubmit != null)
				{
					OnInputFieldSubmit(this);
				}
			}
			else if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Cancel") || (touchScreenKeyboardWasPresent && touchScreenKeyboardCanceled))
			{
				if (OnInputFieldCanceled != null)
				{
					OnInputFieldCanceled(this);
				}
			}
			else if (touchScreenKeyboardWasPresent && !touchScreenKeyboardCanceled && !touchScreenKeyboardDone)
			{
				// The remaining case is a keyboard that was shown but was neither done nor
				// canceled.
				if (OnTouchScreenKeyboardClosedByTouchOutiside != null)
				{
					OnTouchScreenKeyboardClosedByTouchOutiside(this);
				}
			}
		});
	}

	public override void OnSubmit(BaseEventData eventData)
	{
		base.OnSubmit(eventData);
	}

	public override void OnSelect(BaseEventData eventData)
	{
		touchScreenKeyboardWasPresent = false;
		touchScreenKeyboardCanceled = false;
		touchScreenKeyboardDone = false;

		base.OnSelect(eventData);
	}

	private void Update()
	{
		// Tab prefers the right-hand navigation target and falls back to the one below. If neither
		// is set, focus stays where it is.
		if (Input.GetKeyDown(KeyCode.Tab) && isFocused)
		{
			Selectable nextSelectable = null;
			if (navigation.selectOnRight != null)
			{
				nextSelectable = navigation.selectOnRight;
			}
			else if (navigation.selectOnDown != null)
			{
				nextSelectable = navigation.selectOnDown;
			}

			if (nextSelectable != null)
			{
				nextSelectable.Select();
			}
		}

		// m_Keyboard is the base InputField's touch-screen keyboard. Its state is recorded every
		// frame so the flags still hold it when onEndEdit runs.
		if (isFocused && m_Keyboard != null)
		{
			if (m_Keyboard.active && !touchScreenKeyboardWasPresent)
			{
				touchScreenKeyboardWasPresent = true;
			}
			if (m_Keyboard.wasCanceled)
			{
				touchScreenKeyboardCanceled = true;
			}
			if (m_Keyboard.done)
			{
				touchScreenKeyboardDone = true;
			}
		}
	}


}
