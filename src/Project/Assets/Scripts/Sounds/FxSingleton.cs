/*
 * Plays sound effects from a single instance that survives scene loads. Instance loads and
 * instantiates the "Sounds/SoundFx" prefab when no instance is registered. The prefab's Awake
 * registers itself, so the same call returns the new object. PlayFx maps a SoundType to one of the
 * serialized clips and plays it as a one-shot on the AudioSource. The volume is taken from
 * GlobalPrefs and updated on its change event.
 */
using System.Collections.Generic;
using UnityEngine;

public class FxSingleton: MonoBehaviour 
{
    [SerializeField]
    private AudioClip clickClip = null;
    [SerializeField]
    private AudioClip cardSelectionClip = null;
    [SerializeField]
    private AudioClip popUpShowClip = null;
    [SerializeField]
    private AudioClip popUpHideClip = null;
    [SerializeField]
    private AudioClip selectArmiesClip = null;
    [SerializeField]
    private AudioClip moveArmiesClip = null;
    [SerializeField]
    private AudioClip sailArmiesClip = null;
    [SerializeField]
    private AudioClip destroyArmiesClip = null;
    [SerializeField]
    private AudioClip recruitArmiesClip = null;
    [SerializeField]
    private AudioClip buildCityClip = null;
    [SerializeField]
    private AudioClip conquerRegionClip = null;
    [SerializeField]
    private AudioClip conquerContinentClip = null;
    [SerializeField]
    private AudioClip decreaseBidValueClip = null;
    [SerializeField]
    private AudioClip increaseBidValueClip = null;
    [SerializeField]
    private AudioClip endBidClip = null;
    [SerializeField]
    private AudioClip coinsChestExplosionClip = null;
    [SerializeField]
    private AudioClip gameEndClip = null;

    private AudioSource audioSource;

    /// <summary>
    /// Set by Awake rather than by CreateFxSingletonIfNotExist, and cleared in OnDestroy when the
    /// registered instance goes away.
    /// </summary>
    private static FxSingleton singletonInstance = null;

    private const string prefabPath = "Sounds/SoundFx";

    public static FxSingleton Instance
    {
        get
        {
            return FxSingleton.CreateFxSingletonIfNotExist();
        }
    }

    public static FxSingleton CreateFxSingletonIfNotExist()
    {
        // Unity's null check also treats a destroyed instance as null, so a new one is created
        // after destruction.
        if (singletonInstance == null)
        {
            GameObject asset = Resources.Load<GameObject>(prefabPath); // Ładujemy prefabrykat
            // Instantiate runs Awake on the new active object before it returns, which is what
            // fills singletonInstance for the return below.
            GameObject.Instantiate(asset); // Uruchamiamy instancję prefabrykatu
        }

        return FxSingleton.singletonInstance;
    }

    public void PlayFx(SoundType soundType)
    {
        playClip(getAudioClipForSoundType(soundType));
    }

    private void Awake()
    {
        // Obsługa singletona
        if (singletonInstance == null)
        {
            singletonInstance = this;
            // The first instance persists across scene loads.
            DontDestroyOnLoad(gameObject);
        }
        else if (singletonInstance != this)
        {
            // Destroy is deferred to the end of the frame, so a duplicate still runs the rest of
            // Awake and subscribes. Its OnDestroy later removes that subscription again.
            Destroy(gameObject);
        }

        audioSource = GetComponent<AudioSource>();

        if (audioSource != null)
        {
            audioSource.mute = false;
            audioSource.volume = GlobalPrefs.SoundFxVolume;
            audioSource.loop = false;
        }

        GlobalPrefs.OnSoundFxOnPrefsChanged += OnSoundFxOnPrefsChanged;
    }

    private void OnSoundFxOnPrefsChanged(float volume)
    {
        if (audioSource != null)
        {
            audioSource.volume = volume;
        }
    }

    private void playClip(AudioClip audioClip)
    {
        if (audioSource != null && audioClip != null)
        {
            // PlayOneShot lets several effects overlap instead of cutting each other off.
            audioSource.PlayOneShot(audioClip);
        }
    }

    /// <summary>
    /// A SoundType with no case returns null, and playClip then plays nothing. BidConfirm reuses
    /// the click clip, and PlaceNewArmies uses the recruit clip.
    /// </summary>
    private AudioClip getAudioClipForSoundType(SoundType soundType)
    {
        AudioClip audioClip = null;

        switch (soundType)
        {
            case SoundType.Click:
                audioClip = clickClip;
                break;
            case SoundType.CardSelection:
                audioClip = cardSelectionClip;
                break;
            case SoundType.PopUpShow:
                audioClip = popUpShowClip;
                break;
            case SoundType.PopUpHide:
                audioClip = popUpHideClip;
                break;
            case SoundType.SelectArmies:
                audioClip = selectArmiesClip;
                break;
            case SoundType.MoveArmies:
                audioClip = moveArmiesClip;
                break;
            case SoundType.SailArmies:
                audioClip = sailArmiesClip;
                break;
            case SoundType.DestroyArmies:
                audioClip = destroyArmiesClip;
                break;
            case SoundType.PlaceNewArmies:
                audioClip = recruitArmiesClip;
                break;
            case SoundType.BuildCity:
                audioClip = buildCityClip;
                break;
            case SoundType.ConquerRegion:
                audioClip = conquerRegionClip;
                break;
            case SoundType.ConquerContinent:
                audioClip = conquerContinentClip;
                break;
            case SoundType.DecreaseBidValue:
                audioClip = decreaseBidValueClip;
                break;
            case SoundType.IncreaseBidValue:
                audioClip = increaseBidValueClip;
                break;
            case SoundType.BidConfirm:
                audioClip = clickClip;
                break;
            case SoundType.EndBid:
                audioClip = endBidClip;
                break;
            case SoundType.CoinsChestExplosion:
                audioClip = coinsChestExplosionClip;
                break;
            case SoundType.GameEnd:
                audioClip = gameEndClip;
                break;
        }

        return audioClip;
    }

    private AudioClip getRandomClipFromList(List<AudioClip> clips)
    {
        AudioClip audioClip = null;

        if ((clips != null) && (clips.Count > 0))
        {
            // The integer Random.Range excludes its upper bound. A list of 3 clips therefore
            // yields an index of 0, 1 or 2; a null or empty list returns null.
            audioClip = clips[Random.Range(0, clips.Count)];
        }

        return audioClip;
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static field, so destroying a duplicate leaves
        // the live instance in place.
        if (this == singletonInstance)
        {
            singletonInstance = null;
        }

        GlobalPrefs.OnSoundFxOnPrefsChanged -= OnSoundFxOnPrefsChanged;
    }
}
