/*
 * Gives name-based access to a list of sprites set in the Inspector through a static instance.
 * Awake publishes the instance and Start builds the name lookup, so GetSpriteByName needs Start to
 * have run first; OnDestroy clears the instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContactSpriteManager : MonoBehaviour {

    public List<Sprite> lstSprite;

    Dictionary<string, Sprite> spriteDict;

    #region Singleton

    public static ContactSpriteManager Instance { get; set; }

    #endregion

    void Awake() {
        Instance = this;
    }

    void Start() {

        if (spriteDict == null) {
            spriteDict = new Dictionary<string, Sprite>();
        }
        // Rebuilt from lstSprite each time; when two sprites share a name, the first one in the
        // list is kept.
        spriteDict.Clear();
        for (int i = 0; i < lstSprite.Count; ++i) {
            var sprite = lstSprite[i];
            if (!spriteDict.ContainsKey(sprite.name)) {
                spriteDict.Add(sprite.name, sprite);
            }
        }
    }

    /// <summary>
    /// Returns null and logs a message when the name is not in the lookup.
    /// </summary>
    public Sprite GetSpriteByName(string spriteName) {
        Sprite result = null;
        if (spriteDict.ContainsKey(spriteName)) {
            if (spriteDict.TryGetValue(spriteName, out result)) {
            } else {
                Debug.Log(spriteName + " Not exits sprite in list");
            }
        } else {
            Debug.Log(spriteName + "Not exits sprite in list");
        }
        return result;
    }

    void OnDestroy() {
        Instance = null;
    }

}
