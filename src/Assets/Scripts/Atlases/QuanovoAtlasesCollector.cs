/*
 * Serves as a lazily created global holder of the sprite atlas packers assigned in the Inspector.
 * The first read of Instance loads a prefab from Resources and instantiates it. The clone's Awake
 * registers itself as the singleton during Instantiate, so the reference can be returned at once.
 * Any later copy destroys itself, and OnDestroy clears the static field so that the next access
 * loads the prefab again.
 */
using UnityEngine;

public class QuanovoAtlasesCollector : MonoBehaviour {
    /// <summary>
    /// Set only by Awake on the first live copy and cleared by that copy's OnDestroy; null means
    /// the prefab must be loaded again.
    /// </summary>
    private static QuanovoAtlasesCollector singletonInstance = null;

    [SerializeField] private QuanovoSpritePacker uiSpritesPacker;
    [SerializeField] private QuanovoSpritePacker goodsSpritesPacker;
    [SerializeField] private QuanovoSpritePacker onMapElementsPacker;
    [SerializeField] private QuanovoSpritePacker langugagesIconsSpritesPacker;
    [SerializeField] private QuanovoSpritePacker troopsFramesPacker;
    [SerializeField] private QuanovoSpritePacker mapsPacker;
    [SerializeField] private QuanovoSpritePacker mapsLowPacker;
    [SerializeField] private QuanovoSpritePacker achievementsIconsPacker;
    [SerializeField] private QuanovoSpritePacker crosspromotionPacker;

    public static QuanovoAtlasesCollector Instance {
        get {
            return CreateInstanceIfNeeded();
        }
    }

    public static QuanovoAtlasesCollector CreateInstanceIfNeeded() {
        if (singletonInstance == null) {
            // The clone returned by Instantiate is not kept here, because Awake on its component
            // fills singletonInstance, and that field is what gets returned.
            Instantiate(Resources.Load<GameObject>(prefabPath));
            Debug.Log("QuanovoAtlasesCollector załadowany");
        }

        return singletonInstance;
    }

    public QuanovoSpritePacker UIAtlas {
        get { return uiSpritesPacker; }
    }
    public QuanovoSpritePacker GoodsAtlas {
        get { return goodsSpritesPacker; }
    }
    public QuanovoSpritePacker OnMapElementsAtlas {
        get { return onMapElementsPacker; }
    }
    public QuanovoSpritePacker LangugagesAtlas {
        get { return langugagesIconsSpritesPacker; }
    }

    public QuanovoSpritePacker TroopsFramesAtlas {
        get { return troopsFramesPacker; }
    }

    public QuanovoSpritePacker MapsAtlas { get { return mapsPacker; } }
    public QuanovoSpritePacker MapsLowAtlas { get { return mapsLowPacker; } }

    public QuanovoSpritePacker AchievementsIconsAtlas {
        get { return achievementsIconsPacker; }
    }

    public QuanovoSpritePacker CrosspromotionPacker {
        get { return crosspromotionPacker; }
    }

    /// <summary>
    /// A second copy, whether placed in a scene or instantiated again, removes its whole
    /// GameObject, so only one set of atlases stays reachable.
    /// </summary>
    void Awake() {
        if (singletonInstance == null)
            singletonInstance = this;
        else if (singletonInstance != this)
            Destroy(gameObject);
    }

   

    void OnDestroy() {
        if (this == singletonInstance)
            singletonInstance = null;
    }

    /// <summary>
    /// Path relative to a Resources folder, without extension, as Resources.Load expects.
    /// </summary>
    const string prefabPath = @"Atlases/Atlases Collector";
}
