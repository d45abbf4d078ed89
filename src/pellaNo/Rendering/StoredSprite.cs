using UnityEngine;
using System;

namespace pellaNo.Rendering
{
/**
* \class SpriteCoordinate
* 
* \brief 
* 
*  Contains all the information for a sprites location and UV rectangle for a sprite
* 
* \desc
**/
public class SpriteCoordinates
{
    public int x;
    public int y;
    public int w;
    public int h;
    public uint imgDataHash;

    public SpriteCoordinates(int _x, int _y, SSpriteInfo _sprite)
    {
        x = _x;
        y = _y;

        w = _sprite.spriteWidth;
        h = _sprite.spriteHeight;
        imgDataHash = (uint)_sprite.hashVal;
    }

    public SpriteCoordinates(int _x, int _y, int _w, int _h, uint _imgDataHash)
    {
        x = _x;
        y = _y;
        w = _w;
        h = _h;
        imgDataHash = _imgDataHash;
    }
}


/**
* \class StoredSprite
* 
* \brief Contains information for sprites we store long term.
* 
* This holds all the information we need to reference a sprite that has been batched into an in game atlas
* and then we use that information to render the sprite.
* 
* \desc
**/
public class StoredSprite
{
    /// <summary>
    /// Holds the sprite parts for one sprite: 1 for SINGLE, 3 for THREE_PATCH and 9 for NINE_PATCH.
    /// When batched, it also holds the atlas position of each part.
    /// </summary>
    public RenderableSprite.SpriteTypes     spriteType                  = RenderableSprite.SpriteTypes.SINGLE;  // Type of sprite (3Patch, 9Patch, etc)
    public SSpriteInfo[]                    sprites                     = null;                                 // AllIDs for the sprite
    public Vector2[]                        spritePositions             = null;                                 // Position for each sprite in the atlas (ingame atlas)
    public bool                             isBatchedIn                 = false;                                // Whether the sprite is batched into the ingame atlas
    public bool                             persistThroughClear         = false;                                // certain sprites need to survive the clearing of the registry
    public int                              numRefs                     = 0;

    public StoredSprite(SSpriteInfo sprite, blBatch2DSpriteEntry[] spriteEntries = null)
    {
        spriteType = RenderableSprite.SpriteTypes.SINGLE;
        sprites = new SSpriteInfo[1];
        sprites[0] = sprite;

        // spriteEntries must have at least as many entries as sprites and be in the same order.
        // spritePositions stays null when the sprite is not batched in.
        if(spriteEntries != null)
        {
            isBatchedIn = true;

            // copy over position of sprite in atlas
            spritePositions = new Vector2[sprites.Length];
            for(int i = 0; i < spritePositions.Length; ++i)
            {
                spritePositions[i] = new Vector2((float)spriteEntries[i].x, (float)spriteEntries[i].y);
            }
        }
    }


    public StoredSprite(ThreePatch threePatch, blBatch2DSpriteEntry[] spriteEntries = null)
    {
        spriteType = RenderableSprite.SpriteTypes.THREE_PATCH;
        sprites = new SSpriteInfo[3];
        for (int i = 0; i < 3; ++i)
        {
            sprites[i] = threePatch.sprites[i];
        }

        if(spriteEntries != null)
        {
            isBatchedIn = true;

            // copy over position of sprite in atlas
            spritePositions = new Vector2[sprites.Length];
            for (int i = 0; i < spritePositions.Length; ++i)
            {
                spritePositions[i] = new Vector2((float)spriteEntries[i].x, (float)spriteEntries[i].y);
            }
        }
    }


    public StoredSprite(NinePatch ninePatch, blBatch2DSpriteEntry[] spriteEntries = null)
    {
        spriteType = RenderableSprite.SpriteTypes.NINE_PATCH;
        sprites = new SSpriteInfo[9];
        for (int i = 0; i < 9; ++i)
        {
            sprites[i] = ninePatch.sprites[i];
        }

        if(spriteEntries != null)
        {
            isBatchedIn = true;

            // copy over position of sprite in atlas
            spritePositions = new Vector2[sprites.Length];
            for (int i = 0; i < spritePositions.Length; ++i)
            {
                spritePositions[i] = new Vector2((float)spriteEntries[i].x, (float)spriteEntries[i].y);
            }
        }
    }

    public StoredSprite(RenderableSprite renderSprite, blBatch2DSpriteEntry[] spriteEntries = null)
    {
        spriteType = renderSprite.SpriteType;

        // The part count follows the RenderableSprite, whatever its type.
        sprites = new SSpriteInfo[renderSprite.Sprites.Length];

        for (int i = 0; i < sprites.Length; ++i)
        {
            sprites[i] = renderSprite.Sprites[i].sprite;
        }

        if(spriteEntries != null)
        {
            isBatchedIn = true;
            // copy over position of sprite in atlas
            spritePositions = new Vector2[sprites.Length];
            for (int i = 0; i < spritePositions.Length; ++i )
            {
                spritePositions[i] = new Vector2((float)spriteEntries[i].x, (float)spriteEntries[i].y);
            }
        }
    }

    public void AddReference()
    {
        ++numRefs;
    }

    public void RemoveReference()
    {
        // The count never goes below zero, so extra RemoveReference calls are ignored.
        if(numRefs > 0)
        {
            --numRefs;
        }
    }
}
}
