/*
 * Indexes the Inspector-assigned sprites by their name in Awake, so that GetSpriteByName can look
 * them up in constant time.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuanovoSpritePacker : MonoBehaviour {
	[SerializeField] private List<Sprite> spritesInAtlas;
	private Dictionary<string, Sprite> dictionaryOfSprites;


	void Awake () {
		dictionaryOfSprites = new Dictionary<string, Sprite>();
		for(int i=0; i<spritesInAtlas.Count; i++) {
			// Two sprites with the same name make Dictionary.Add throw.
			dictionaryOfSprites.Add(spritesInAtlas[i].name, spritesInAtlas[i]);
		}
	}

	public Sprite GetSpriteByName(string name) {
		Sprite spriteToReturn;

		// Unknown names return null rather than throwing.
		dictionaryOfSprites.TryGetValue(name, out spriteToReturn);
		return spriteToReturn;

	}
}
