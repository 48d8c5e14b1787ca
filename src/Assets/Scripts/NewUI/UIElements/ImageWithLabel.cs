/*
 * Shows a sprite next to a localized label and sizes the image's LayoutElement.
 * SpriteLocalizationDefinitionsPair holds the sprite together with a list of localization
 * definitions whose texts are joined into the label. FullLocalizationDefinition turns one key,
 * plus optional format-argument keys, into text through Localization.Get. ImageWithLabel keeps one
 * pair and routes every change through OnValidate, which Unity also calls when inspector values
 * change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct SpriteLocalizationDefinitionsPair {
    public Sprite Sprite;
    public List< FullLocalizationDefinition > LocalizationDefinitions;

    /// <summary>
    /// Wraps a single key as a definition with no format arguments.
    /// </summary>
    public SpriteLocalizationDefinitionsPair(Sprite sprite, string key) {
        Sprite = sprite;

        LocalizationDefinitions = new List<FullLocalizationDefinition> ();
        LocalizationDefinitions.Add (new FullLocalizationDefinition (key));
    }

    /// <summary>
    /// A null key list gives an empty definition list, so the label becomes empty rather than
    /// failing.
    /// </summary>
    public SpriteLocalizationDefinitionsPair(Sprite sprite, List<string> keys) {
        List<FullLocalizationDefinition> localizationDefinitionsList = new List<FullLocalizationDefinition> ();

        if (keys != null) {
            for (int i = 0; i < keys.Count; ++i) {
                localizationDefinitionsList.Add (new FullLocalizationDefinition (keys [i]));
            }
        }


        Sprite = sprite;
        LocalizationDefinitions = localizationDefinitionsList;
    }

    /// <summary>
    /// Stores the given list itself, so later changes to that list show up in the next refresh.
    /// </summary>
    public SpriteLocalizationDefinitionsPair(Sprite sprite, List<FullLocalizationDefinition> localizationDefinitions) {
        Sprite = sprite;
        LocalizationDefinitions = localizationDefinitions;
    }

    /// <summary>
    /// Appends each definition's text followed by a space, so a non-empty result ends with a
    /// trailing space; a null list gives an empty string.
    /// </summary>
    public string GetReadyString() {
        string result = string.Empty;

        if (LocalizationDefinitions != null) {
            for (int i = 0; i < LocalizationDefinitions.Count; ++i) {
                result += LocalizationDefinitions [i].GetReadyString () + " ";
            }
        }

        return result;
    }
}

[System.Serializable]
public struct FullLocalizationDefinition {
    public string LocalizationKey;
    public List<string> KeysForFormatedLocalizedString;

    public FullLocalizationDefinition(string key) {
        LocalizationKey = key;
        KeysForFormatedLocalizedString = null;
    }

    public FullLocalizationDefinition(string key, List<string> keysForFormatedLocalizedString) {
        LocalizationKey = key;
        KeysForFormatedLocalizedString = keysForFormatedLocalizedString;
    }

    /// <summary>
    /// With format keys, each key is localized and the results fill the placeholders of the
    /// localized main string. For example, a main string "{0} x {1}" gets the localized texts of
    /// the first and second keys. Without format keys, only the main key is localized.
    /// </summary>
    public string GetReadyString() {
        string result;

        if (LocalizationKey != null && KeysForFormatedLocalizedString != null && KeysForFormatedLocalizedString.Count > 0) {
            // Works on an array copy, so the serialized key list is not overwritten with localized
            // text.
            string[] keys = KeysForFormatedLocalizedString.ToArray ();
            for (int i = 0; i < keys.Length; ++i) {
                keys [i] = Localization.Get (keys [i]);
            }
            result = string.Format (Localization.Get (LocalizationKey), keys);
        } else {
            result = Localization.Get (LocalizationKey);
        }

        return result;
    }
}

public class ImageWithLabel : MonoBehaviour {

    /// <summary>
    /// Both setters write into the pair field in place and refresh the image, label and size at
    /// once.
    /// </summary>
    public Sprite ImageSprite { 
        get {
            return spriteLocalizationDefinitionsPair.Sprite;
        } 

        set { 
            spriteLocalizationDefinitionsPair.Sprite = value;
            OnValidate ();
        } 
    }

    /// <summary>
    /// The getter returns the stored list; changing that list directly does not refresh the label
    /// until OnValidate runs again.
    /// </summary>
    public List< FullLocalizationDefinition > FullLocalizationDefinition { 
        get {
            return spriteLocalizationDefinitionsPair.LocalizationDefinitions;
        } 
        set {
            spriteLocalizationDefinitionsPair.LocalizationDefinitions = value;
            OnValidate ();
        } 
    }

    [ SerializeField ]
    private HorizontalLayoutGroup layoutGroup;
    [ SerializeField ]
    private Image image;
    [ SerializeField ]
    private LayoutElement imageLayoutElement;
    [ SerializeField ]
    private bool customImageDimensions;
    [ SerializeField ]
    private Vector2 imageSize;
    [ SerializeField ]
    private Text label;
    [ SerializeField ]
    private SpriteLocalizationDefinitionsPair spriteLocalizationDefinitionsPair;

    /// <summary>
    /// Refreshes on enable so values set while the object was inactive become visible.
    /// </summary>
    protected void OnEnable() {
        OnValidate ();
    }

    public void Setup(SpriteLocalizationDefinitionsPair spriteLocDefPair) {
        spriteLocalizationDefinitionsPair = spriteLocDefPair;
        OnValidate ();
    }

    /// <summary>
    /// Each reference is checked for null, so partly wired prefabs still update whatever is
    /// present.
    /// </summary>
    private void OnValidate() {
        if (image != null) {
            image.sprite = spriteLocalizationDefinitionsPair.Sprite;
        }

        if (label != null) {
            label.text = spriteLocalizationDefinitionsPair.GetReadyString ();
        }

        if (imageLayoutElement != null) {
            if (customImageDimensions == false) {
                if (image != null && image.sprite != null) {
                    // Starts from the sprite's size in texture pixels. Example: a 64x64 sprite
                    // with 200 pixels per unit and a reference of 100 gives 32x32.
                    imageSize = image.sprite.rect.size;

                    // есле спрайт маштабируется вместе с канвасом, то нужно посчитать правильное расстояние по факту
                    if (image.canvas != null) {
                        CanvasScaler canvasScaler = image.canvas.GetComponent<CanvasScaler> ();
                        if (canvasScaler != null) {
                            imageSize *= canvasScaler.referencePixelsPerUnit / image.sprite.pixelsPerUnit;
                        }
                    }
                } else {
                    // With no sprite the image collapses to zero size.
                    imageSize = Vector2.zero;
                }
            }

            // Min and preferred are set equal, so the layout neither shrinks the image below that
            // size nor prefers another one.
            imageLayoutElement.minWidth = imageSize.x;
            imageLayoutElement.minHeight = imageSize.y;

            imageLayoutElement.preferredWidth = imageSize.x;
            imageLayoutElement.preferredHeight = imageSize.y;
        }

    }
}
