/*
 * Plays the configured sound effect through FxSingleton when this object is clicked, unless
 * SilentButton is set. Start reuses an existing UIOnClickEventDetector or adds one if there is
 * none.
 */
using UnityEngine;

public class PlaySoundOnClick : MonoBehaviour 
{
	[SerializeField]
	private SoundType soundType = SoundType.Click;

	private UIOnClickEventDetector clickEventDetector;

	private bool silentButton = false;

	public bool SilentButton 
	{
		get
		{
			return silentButton;
		}

		set
		{
			silentButton = value;
		}
	}

	private void Start()
	{
		clickEventDetector = GetComponent<UIOnClickEventDetector>();

		if (object.ReferenceEquals (clickEventDetector, null)) {
			clickEventDetector = gameObject.AddComponent<UIOnClickEventDetector> ();
		}

		clickEventDetector.OnClick += OnClick;
	}

	protected void OnClick(GameObject clickedGameObject)
	{
		// The sound plays only when the reported GameObject is this component's own object.
		if (!silentButton && object.ReferenceEquals (clickedGameObject, gameObject)) {
			FxSingleton.Instance.PlayFx (soundType);
		}
	}
}
