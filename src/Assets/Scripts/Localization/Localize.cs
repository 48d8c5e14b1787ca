using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attaching this script to a label will allow for the localization of its text.
/// </summary>
 [RequireComponent(typeof(Text))]
[AddComponentMenu("Quanovo/Localize")]
[ExecuteInEditMode]
public class Localize : MonoBehaviour
{
	/// <summary>
	/// Localization key. If it is empty, the label's current text becomes the key on the first
	/// localization.
	/// </summary>
	[SerializeField] string key;
	bool mStarted = false;
	
	/// <summary>
	/// Localize the widget on enable, but only if it has been started already.
	/// </summary>

	void OnEnable()
	{
		// On first activation OnEnable runs before Start, so skipping it here avoids localizing
		// twice.
		if (mStarted) OnLocalize();
	}

	/// <summary>
	/// Localize the widget on start.
	/// </summary>

	void Start ()
	{
		mStarted = true;
		OnLocalize();
	}
	/// <summary>
	/// Re-localizes immediately, even before Start has run.
	/// </summary>
	public void SetKey(string newKey) {
		key = newKey;
		OnLocalize();
	}

	void OnLocalize()
	{
		// If no key was specified, use the label's current value as the key
		if (string.IsNullOrEmpty(key))
		{
			Text lbl = GetComponent<Text>();
			// The key is stored, so later calls keep using the original text and not the
			// translated result.
			if (lbl != null) key = lbl.text;
		}
		// Set the localized value
		if (!string.IsNullOrEmpty(key)) this.value = Localization.Get(key);
	}

	/// <summary>
	/// Write-only. Null or empty values are ignored and the label keeps its current text.
	/// </summary>
	public string value
	{
		set
		{
			if (!string.IsNullOrEmpty(value))
			{
				Text label = GetComponent<Text>();

				if (label != null)
				{
					
					label.text = value;
				}
			}
		}
	}
}
