/*
 * Sprite lookup by name: each of the three subclasses publishes its latest awakened instance as a
 * static Instance and clears it on destroy, while the base class indexes its sprite list by name
 * in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaSpriteManager : UGuiListSpriteManager
{
    public static GachaSpriteManager Instance { get; set; }

    private void Awake()
    {
        Instance = this;
    }
    private void OnDestroy()
    {
        Instance = null;
    }
}

public class QuestUISpriteManager : UGuiListSpriteManager
{
	public static QuestUISpriteManager Instance { get; set; }

	private void Awake()
	{
		Instance = this;
	}
	private void OnDestroy()
	{
		Instance = null;
	}
}

public class RankingSpriteManager : UGuiListSpriteManager
{
	public static RankingSpriteManager Instance { get; set; }

	private void Awake()
	{
		Instance = this;
	}
	private void OnDestroy()
	{
		Instance = null;
	}
}

public class UGuiListSpriteManager : MonoBehaviour
{
    public List<Sprite> lstSprite;

    private Dictionary<string, Sprite> spriteDict;

    /// <summary>
    /// Lookups need Start to have run, since spriteDict is built here.
    /// </summary>
    void Start()
    {
        if (spriteDict == null)
            spriteDict = new Dictionary<string, Sprite>();

        spriteDict.Clear();

        for (int i = 0; i < lstSprite.Count; i++)
        {
            var sprite = lstSprite[i];
            // For duplicate names the first sprite in the list wins.
            if (!spriteDict.ContainsKey(sprite.name))
            {
                spriteDict.Add(sprite.name, sprite);
            }
        }
    }

    public Sprite GetSpriteByName(string spriteName)
    {
        Sprite resultSprite = null;

        // Unknown names return null.
        if (spriteDict.ContainsKey(spriteName))
        {
            spriteDict.TryGetValue(spriteName, out resultSprite);
            return resultSprite;
        }
        return resultSprite;
    }
}
