/*
 * Describes the sprites, frames, animations and customization options that make up a scene, and
 * applies customization choices to a FlashScene. SSpriteInfo turns a sprite header's size, hash
 * and name into a file name, loads that sprite file through gtFileManager and parses its
 * fixed-order header. SSpriteHeader carries the compact sprite description read from a scene file,
 * where a name may be written as "sprite$slot". SCustomizationSlot groups SCustomization entries:
 * Init must run after all customizations are added, because it builds the name list that selection
 * indices refer to. ChangeCustomization then replaces, hides or restores sprites on the
 * FlashScene, and can reset other slots through their exclude lists.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;

using pellaNo;
using pellaNo.Utilities;
using pellaNo.Manager;

namespace pellaNo.Rendering
{
    /// <summary>
    /// One sprite loaded from a sprite file: its type, size, hash, four quad vertices, UVs that
    /// every loader here resets to zero, and the buffer offset where its image data starts.
    /// </summary>
    [Serializable]
    public class SSpriteInfo
    {
        /// <summary>
        /// Count comes after the three real kinds, so its value equals their number.
        /// </summary>
        public enum SpriteType
        {
            Texture,
            LinearGradient,
            RadialGradient,
            Count
        }
        /// <summary>
        /// The file code and the version below are passed to every gtFileManager sprite load in
        /// this class.
        /// </summary>
        public static readonly int kBlSpriteFileDataCode = gtHelpers.FourCC('B', 'L', 'S', 'P');

        public static readonly int kBlSpriteFileVersion = 5;

        public SpriteType spriteType;

        public string name;

        /// <summary>
        /// Set by CreateFromSpriteHeader to gtHelpers.Hash of name; ToString prints it next to the
        /// name.
        /// </summary>
        public int hashName;

        /// <summary>
        /// The name the file was loaded under, copied from the passed name or from buffer.FileName.
        /// </summary>
        public string resourceName;

        public int hashVal;

        public int spriteWidth;

        public int spriteHeight;

        public bool isMarker;

        public AtlasManager.blPixelFormat pixelformat;

        /// <summary>
        /// Four corners read from the file; GetBound uses verts[3] as the width/height corner.
        /// </summary>
        public Vector2[] verts;

        public Vector2[] uvs;

        /// <summary>
        /// Buffer position just after the header; in the out-imageData overload, the image size int
        /// is read from this position.
        /// </summary>
        public int imgDataIndex;

        /// <summary>
        /// Allocates the two four-element arrays up front so every loader can assign by index.
        /// </summary>
        public SSpriteInfo()
        {
            verts = new Vector2[4];
            uvs = new Vector2[4];
        }

        //create a unique name for Atlas
        static public string GetBLSPName(int spriteWidth, int spriteHeight, uint spriteHash, string langCode = null)
        {
            // Example: width 64, height 32 and hash 123 give "bl2d_64_32_123.blsp", or
            // "bl2d_64_32_123_en.blsp" with langCode "en". Callers cast int hashes to uint, so a
            // hash of -1 is written as 4294967295.
            if (langCode == null)
            {
                return string.Format("bl2d_{0}_{1}_{2}.blsp", spriteWidth, spriteHeight, spriteHash);
            }
            else
            {
                return string.Format("bl2d_{0}_{1}_{2}_{3}.blsp", spriteWidth, spriteHeight, spriteHash, langCode);
            }
        }

        // Reusing only this SSpriteInfo and updating it.
        public void UpdateWithExternalSpriteData(gtBuffer buffer)
        {
            // Rewinds the buffer itself before parsing; the field order matches the
            // CreateFromExternalSpriteData overloads.
            buffer.BeginRead();
            isMarker = buffer.ReadBool();
            pixelformat = (AtlasManager.blPixelFormat)buffer.ReadInt32();
            spriteWidth = buffer.ReadInt32();
            spriteHeight = buffer.ReadInt32();
            hashVal = buffer.ReadInt32();
            verts[0] = buffer.ReadVector2();
            verts[1] = buffer.ReadVector2();
            verts[2] = buffer.ReadVector2();
            verts[3] = buffer.ReadVector2();
            uvs[0] = Vector2.zero;
            uvs[1] = Vector2.zero;
            uvs[2] = Vector2.zero;
            uvs[3] = Vector2.zero;
            imgDataIndex = buffer.Index;
        }

        public void  UpdateWithExternalSpriteData(string _resourceName)
        {
            gtBuffer buffer = gtBufferManager.GetBufferFromPool();

            // Loads straight from the "ExternalSprites" directory instead of routing through
            // LoadSprite.
            BlErrorCode errCode = gtFileManager.LoadExternalFile("ExternalSprites", _resourceName, SSpriteInfo.kBlSpriteFileDataCode, SSpriteInfo.kBlSpriteFileVersion, buffer, false);
            // kNotBlFile is accepted the same way as kErrNoError; any other code returns before a
            // field is touched, so the instance keeps its old data.
            if (errCode != BlErrorCode.kErrNoError && errCode != BlErrorCode.kNotBlFile)
            {
                return;
            }

            UpdateWithExternalSpriteData(buffer);

            gtBufferManager.FreeBuffer(buffer);
            // resourceName changes only after a successful parse.
            resourceName = _resourceName;
            return;
        }

        public Rect GetBound()
        {
            // Example: verts[3] = (64, 32) gives Rect(0, -32, 64, 32), a box that spans y from -32
            // up to 0.
            return new Rect(0, -verts[3].y, verts[3].x, verts[3].y);
        }

        public static SSpriteInfo CreateFromExternalSpriteData(gtBuffer buffer)
        {
            //the caller gurantee to Seek to the right position
            SSpriteInfo si = new SSpriteInfo();

            // Same field order as UpdateWithExternalSpriteData; the image bytes are not read here.
            si.isMarker = buffer.ReadBlBool();
            si.pixelformat = (AtlasManager.blPixelFormat)buffer.ReadInt32();
            si.spriteWidth = buffer.ReadInt32();
            si.spriteHeight = buffer.ReadInt32();
            si.hashVal = buffer.ReadInt32();
            si.verts[0] = buffer.ReadVector2();
            si.verts[1] = buffer.ReadVector2();
            si.verts[2] = buffer.ReadVector2();
            si.verts[3] = buffer.ReadVector2();
            si.uvs[0] = Vector2.zero;
            si.uvs[1] = Vector2.zero;
            si.uvs[2] = Vector2.zero;
            si.uvs[3] = Vector2.zero;
            si.imgDataIndex = buffer.Index;
            // Filled only because CreateFromExternalSpriteData(string) sets buffer.FileName before
            // it calls this method.
            si.resourceName = buffer.FileName;
            //don't save image data, preventing from static file buffer

            return si;
        }

        /// <summary>
        /// Same header parse, then an int byte count and that many image bytes, which are returned
        /// through imageData.
        /// </summary>
        public static SSpriteInfo CreateFromExternalSpriteData(gtBuffer buffer, out byte[] imageData)
        {
            SSpriteInfo si = new SSpriteInfo();

            si.isMarker = buffer.ReadBlBool();
            si.pixelformat = (AtlasManager.blPixelFormat)buffer.ReadInt32();
            si.spriteWidth = buffer.ReadInt32();
            si.spriteHeight = buffer.ReadInt32();
            si.hashVal = buffer.ReadInt32();
            si.verts[0] = buffer.ReadVector2();
            si.verts[1] = buffer.ReadVector2();
            si.verts[2] = buffer.ReadVector2();
            si.verts[3] = buffer.ReadVector2();
            si.uvs[0] = Vector2.zero;
            si.uvs[1] = Vector2.zero;
            si.uvs[2] = Vector2.zero;
            si.uvs[3] = Vector2.zero;
            si.imgDataIndex = buffer.Index;

            // The size int sits at imgDataIndex, right after the header.
            int rawImgDataSz = buffer.ReadInt32();
            // A negative size returns the buffer to the pool here and yields null with null
            // imageData; the string overload depends on this and skips its own free when it gets
            // null.
            if (rawImgDataSz < 0)
            {
                imageData = null;
                gtBufferManager.FreeBuffer(buffer);
                gtLogger.LogError("rendering", "rawImgDataSz was less than Zero during creation of external sprite with hash name {0}", si.hashName);
                return null;
            }
            imageData = buffer.ReadBytes(rawImgDataSz);
            si.resourceName = buffer.FileName;

            return si;
        }

        /// <summary>
        /// Sets the sprite information with the given sprite header.
        /// </summary>
        /// <param name="_sheader">SSpriteHeader object</param>
        public static SSpriteInfo CreateFromSpriteHeader(SSpriteHeader _sheader)
        {
            // Headers are rejected when the hash is 0, the name is empty, or both sizes are 0; a 0
            // x 16 header still passes because both sizes must be zero to fail.
            if (_sheader.hashValue == 0 || (_sheader.spriteWidth == 0 && _sheader.spriteHeight == 0) || _sheader.spriteName == string.Empty)
            {
                return null;
            }
            SSpriteInfo si = null;

            if (si == null)
            {
                // The file name is derived from size and hash alone, so two headers with equal
                // size and hash load the same file.
                string sprFileName = GetBLSPName(_sheader.spriteWidth, _sheader.spriteHeight, (uint)_sheader.hashValue, null);
                si = CreateFromExternalSpriteData(sprFileName);
                if (si == null)
                {
                    // Logs kFileNotFound for any null result, which includes load errors other
                    // than a missing file.
                    gtLogger.LogError("rendering", BlErrorCode.kFileNotFound, string.Empty);
                    return null;
                }
            }

            if (si != null)
            {
                // The name drops any "$slot" suffix, and hashName is its hash, the same hash
                // OnCustomizationChange passes to HideSprite.
                si.name = _sheader.SpriteName;
                si.hashName = gtHelpers.Hash(si.name);
                return si;
            }

            return null;
        }

        public static SSpriteInfo CreateFromExternalSpriteData(string _resourceName)
        {
            gtBuffer buffer = gtBufferManager.GetBufferFromPool();

            BlErrorCode err = LoadSprite("ExternalSprites", _resourceName, buffer);
            // Set even on failure; on success the buffer overload copies it into resourceName.
            buffer.FileName = _resourceName;
            if ((err != BlErrorCode.kErrNoError) && (err != BlErrorCode.kNotBlFile))
            {
                gtBufferManager.FreeBuffer(buffer);
                return null;
            }

            // The buffer goes back to the pool right after parsing, so the result keeps only the
            // offset imgDataIndex and none of the bytes.
            buffer.BeginRead();
            SSpriteInfo si = CreateFromExternalSpriteData(buffer);
            gtBufferManager.FreeBuffer(buffer);

            return si;
        }

        public static SSpriteInfo CreateFromExternalSpriteData(string _resourceName, out byte[] imageData, bool isLanguage = false)
        {
            gtBuffer buffer = gtBufferManager.GetBufferFromPool();


            // isLanguage is forwarded to the file load unchanged.
            BlErrorCode err = LoadSprite("ExternalSprites", _resourceName, buffer, isLanguage);
            buffer.FileName = _resourceName;
            if ((err != BlErrorCode.kErrNoError) && (err != BlErrorCode.kNotBlFile))
            {
                gtBufferManager.FreeBuffer(buffer);
                imageData = null;
                return null;
            }

            buffer.BeginRead();
            SSpriteInfo si = CreateFromExternalSpriteData(buffer, out imageData);
            if (si != null)
            {
                gtBufferManager.FreeBuffer(buffer);
            }

            return si;
        }

        //would be used by texture atlas too
        public static BlErrorCode LoadSprite(string directory, string _resourceName, gtBuffer buffer, bool isLanguage = false)
        {
            BlErrorCode err;

            // Three routes. Without internal resources, an "ExternalSprites/" prefix is stripped
            // and ".bytes" is appended under the versioned download path; for example,
            // "ExternalSprites/bl2d_64_32_123.blsp" is loaded as "bl2d_64_32_123.blsp.bytes".
            if (!KwGameManager.Instance.useInternalResource)
            {

                _resourceName = _resourceName.Replace("ExternalSprites/", string.Empty);

                err = gtFileManager.LoadExternalFile(AssetDownloader.Instance.GetFullVersionedPathByAssetPath("ExternalSprites"), _resourceName + ".bytes", SSpriteInfo.kBlSpriteFileDataCode, SSpriteInfo.kBlSpriteFileVersion, buffer, isLanguage);

            }
            else if (directory == "ExternalSprites" || string.IsNullOrEmpty(directory))
            {
                // Starts at the parent of the data folder; "/ExternalSprites" is appended only
                // when a directory was given, so an empty directory reads from that parent folder
                // itself.
                string _dataPath = Application.dataPath + "/..";
                if (!string.IsNullOrEmpty(directory))
                {
                    _dataPath += "/ExternalSprites";
                }
                err = gtFileManager.LoadExternalFile(_dataPath, _resourceName + ".bytes", SSpriteInfo.kBlSpriteFileDataCode, SSpriteInfo.kBlSpriteFileVersion, buffer, isLanguage);
            }
            else
            {
                // Any other directory name is loaded as a resource, not from disk.
                err = gtFileManager.LoadFileFromResource(directory, _resourceName, SSpriteInfo.kBlSpriteFileDataCode, SSpriteInfo.kBlSpriteFileVersion, buffer, isLanguage);
            }

            return err;
        }

        // LEGACY: FOR COLOR NON_ATLAS
        public static BlErrorCode LoadSprite(string _resourceName, gtBuffer buffer)
        {
            // Always uses the "ExternalSprites" directory, with isLanguage false.
            return LoadSprite("ExternalSprites", _resourceName, buffer);
        }

        public override string ToString()
        {
            return string.Format("[SSpriteInfo] = \"{0}\" | {1}", name, hashName);
        }
    }

    /// <summary>
    /// Compact sprite description read from a scene file, used to find and load the matching
    /// SSpriteInfo.
    /// </summary>
    [Serializable]
    public class SSpriteHeader
    {
        public SSpriteInfo.SpriteType spriteType;

        public int spriteWidth; //Texture only

        public int spriteHeight; //Texture only

        public int hashValue;

        public string spriteName = string.Empty;

        public Color spriteColor = Color.white; //Linear & Radial Gradient only

        public SSpriteHeader() {}

        /// <summary>
        /// A width, height and hash of -1 mark a customization entry that hides the named sprite
        /// instead of replacing it.
        /// </summary>
        public bool IsEmptyCustomizationSprite { get { return spriteWidth == -1 && spriteHeight == -1 && hashValue == -1; } }

        public string SpriteName
        {
            // The part before the first '$': "hat$head" gives "hat", and a name with no '$' is
            // returned whole.
            get { return spriteName.Split('$')[0]; }
        }

        public string SlotName
        {
            get
            {
                // "hat$head" gives "head", "a$b$c" gives "b", and "hat" gives an empty string.
                string[] parts = this.spriteName.Split('$');
                if (parts.Length > 1)
                    return parts[1];
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// State of one sprite on one frame; FlashSceneData fills one of these per frame record it
    /// reads.
    /// </summary>
    [Serializable]
    public class SSceneFrame
    {
        public bool visible;

        public float depth;

        public Matrix2x3 transform;

        public Color colour;

        public int spriteId;

        public float parallax;

        /// <summary>
        /// FlashSceneData also sets this to -1 on every frame it reads.
        /// </summary>
        public int submeshIndex = -1;
    }

    /// <summary>
    /// A named frame range; both bounds are read as written in the scene file.
    /// </summary>
    [Serializable]
    public class SSceneAnimation
    {
        public string name;

        public int startFrame;

        public int endFrame;
    }

    /// <summary>
    /// A group of alternative customizations; once Init has run, a selection index points into
    /// customizationNames.
    /// </summary>
    [Serializable]
    public class SCustomizationSlot
    {
        /// <summary>
        /// Marks, per sprite name, whether the current selection supplies that sprite, so defaults
        /// are restored only for the names it does not supply.
        /// </summary>
        [Serializable]
        private class S_SelectedCustomization
        {
            public string name;

            public bool isSelected;

            public S_SelectedCustomization(string _name, bool _select)
            {
                name = _name;
                isSelected = _select;
            }

            public void setSelected()
            {
                isSelected = true;
            }
        }

        public string name;

        /// <summary>
        /// Index into customizationNames; subtracting defaultCount gives the index into
        /// customizations.
        /// </summary>
        public int selectedCustomization;

        /// <summary>
        /// Copied from selectedCustomization on every change.
        /// </summary>
        int displayingCustomization = 0;

        public List<SCustomization> customizations = new List<SCustomization>();

        public String[] customizationNames;

        /// <summary>
        /// 1 when Init put "None" at index 0, otherwise 0.
        /// </summary>
        int defaultCount = 0;

        /// <summary>
        /// Base sprite names (the part before '$') that FlashSceneData adds while parsing. Entry i
        /// is paired with sprites[i] of the selected customization.
        /// </summary>
        List<string> spriteNames = new List<string>();

        /// <summary>
        /// Keyed by sprite name; cleared and rebuilt on each selection past the defaults.
        /// </summary>
        Hashtable displayedCustomizations = new Hashtable();

        public Color custColor;

        /// <summary>
        /// Set on a slot that another slot's exclude list has forced back to index 0.
        /// </summary>
        public bool isExcludeChange = false;

        /// <summary>
        /// When true, choosing a default index leaves the displayed sprites as they are.
        /// </summary>
        public bool isMandatory;

        public SCustomizationSlot(string _name)

        {
            name = _name;
        }

        /// <summary>
        /// Returns 0 when there are no customizations; the index goes into customizations directly,
        /// without the defaultCount offset.
        /// </summary>
        public int GetCustomizationUUIDHash(int customizationIndex)
        {
            if (customizations.Count > 0 && customizations[customizationIndex] != null)
            {
                return customizations[customizationIndex].uuid;
            }
            return 0;
        }

        public string GetDisplayedCustomizationName
        {
            // Reads the array built by Init, so Init must run first.
            get { return customizationNames[displayingCustomization]; }
        }

        public int DisplayedCustomization
        {
            get { return displayingCustomization; }
        }

        public void AddSpriteName(string newName)
        {
            spriteNames.Add(newName);
        }

        public String[] GetCustomizationNames()
        {
            return customizationNames;
        }

        /// <summary>
        /// Example: customizations A and B with defaults give ["None", "A", "B"] and defaultCount
        /// 1; without defaults they give ["A", "B"] and 0. Colour and flags are reset either way.
        /// </summary>
        public void Init(bool hasDefaults)
        {
            if (hasDefaults)
            {
                customizationNames = new string[customizations.Count + 1];
                customizationNames[0] = "None";
                defaultCount = 1;
                for (int i = 1; i < customizations.Count + 1; i++)
                {
                    customizationNames[i] = customizations[i - 1].name;
                }
            }
            else
            {
                customizationNames = new string[customizations.Count];
                defaultCount = 0;

                for (int i = 0; i < customizations.Count; i++)
                {
                    customizationNames[i] = customizations[i].name;
                }
            }
            custColor = Color.white;
            isExcludeChange = false;
            isMandatory = false;
        }

       

        /// <summary>
        /// Stores the index, then applies it with the given colour; the other overload uses white.
        /// </summary>
        public void ChangeCustomization(int selected, FlashScene flashScene, Color passedColour)
        {
            selectedCustomization = selected;
            OnCustomizationChange(flashScene, passedColour);

        }

        public void ChangeCustomization(int selected, FlashScene flashScene)
        {
            selectedCustomization = selected;
            OnCustomizationChange(flashScene, Color.white);
        }

        void OnCustomizationChange(FlashScene flashScene, Color passedColour)
        {

            // Colour and display index are updated before any branch, so they change even if
            // applying sprites fails.
            custColor = passedColour;
            displayingCustomization = selectedCustomization;
            // A scene with no default sprites has defaultCount 0, so the selection indexes
            // customizations directly; each header replaces its sprite or, for an empty marker,
            // hides it.
            if (flashScene.GetSceneData().defaultSprites.Length == 0)
            {
                Color colour = custColor;
                foreach (SSpriteHeader sheader in this.customizations[selectedCustomization].sprites)
                {
                    if (!sheader.IsEmptyCustomizationSprite)
                    {
                        SSpriteInfo si = SSpriteInfo.CreateFromSpriteHeader(sheader);
                        if (si != null)
                        {
                            flashScene.ReplaceSprite(si, colour, true);
                        }
                    }
                    else
                    {
                        flashScene.HideSprite(gtHelpers.Hash(sheader.SpriteName));
                    }
                }
            }
            else if (selectedCustomization > defaultCount - 1)
            {
                //CASE1: For sceen with customization slot, change slot
                if (displayedCustomizations != null)
                {
                    // Drops the marks left by the previous selection.
                    displayedCustomizations.Clear();
                }
                else
                {
                    displayedCustomizations = new Hashtable();
                    displayedCustomizations.Clear();
                }
                // Example: with defaultCount 1, selection 2 reads customizations[1]. Names past
                // the end of its sprite list are only recorded as unselected.
                for (int i = 0; i < spriteNames.Count; i++)
                {
                    // Every known name starts out unselected, so a default can be restored for it
                    // later.
                    if (!displayedCustomizations.ContainsKey(spriteNames[i]))
                    {
                        displayedCustomizations[spriteNames[i]] = new S_SelectedCustomization(spriteNames[i], false);

                    }
                    // An exception for one sprite is logged against the scene's GameObject, and
                    // the loop moves on to the next name.
                    try
                    {
                        if (i < customizations[selectedCustomization - defaultCount].sprites.Count)
                        {
                            Color colour = custColor;
                            SSpriteHeader sheader = customizations[selectedCustomization - defaultCount].sprites[i];
                            if (!sheader.IsEmptyCustomizationSprite)
                            {
                                SSpriteInfo si = SSpriteInfo.CreateFromSpriteHeader(sheader);
                                if (si != null)
                                {
                                    //this one is selected (not default) customization, so set it to true here
                                    if (displayedCustomizations.ContainsKey(si.name))
                                    {
                                        ((S_SelectedCustomization)displayedCustomizations[si.name]).isSelected = true;
                                    }
                                    else
                                    {
                                        displayedCustomizations[si.name] = new S_SelectedCustomization(si.name, true);
                                    }
                                    flashScene.ReplaceSprite(si, colour, true);
                                }
                            }
                            else
                            {
                                flashScene.HideSprite(gtHelpers.Hash(sheader.SpriteName));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, flashScene.gameObject);
                    }
                }

                // Default sprites whose names are tracked but not supplied by this selection are
                // put back in white.
                for (int i = 0; i < flashScene.GetSceneData().defaultSprites.Length; i++)
                {
                    SSpriteHeader sheader = flashScene.GetSceneData().defaultSprites[i];
                    if (displayedCustomizations.ContainsKey(sheader.spriteName) && !((S_SelectedCustomization)displayedCustomizations[sheader.spriteName]).isSelected)
                    {
                        SSpriteInfo si = SSpriteInfo.CreateFromSpriteHeader(sheader);
                        if (si != null)
                        {
                            flashScene.ReplaceSprite(si, Color.white, false);
                        }
                    }

                }
                // Exclude Explicit Sprites Display logic
                foreach (SCustomizationSlot slot in flashScene.GetSceneData().slots)
                {
                    // Check for the Exclude tags that are preset in this slot
                    try
                    {
                        // Each slot named in the selected customization's exclude list is reset to
                        // index 0 and reapplied with its own colour. That slot takes this branch
                        // again when its defaultCount is 0 (0 > -1), and the "None" branch when it
                        // is 1.
                        foreach (string excludeSlotSetting in customizations[selectedCustomization - defaultCount].excludeSlots)
                        {
                            if (slot.name == excludeSlotSetting)
                            {
                                slot.selectedCustomization = 0;
                                slot.isExcludeChange = true;
                                slot.OnCustomizationChange(flashScene, slot.custColor);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, flashScene.gameObject);
                    }

                }
            }
            else
            {
                //CASE2, for no customization slot, not select
                if (!isMandatory)
                {
                    // Each tracked name is restored from the first default header with that name.
                    // Matched headers are removed, so a repeated name takes the next match.
                    Color colour = Color.white;
                    List<SSpriteHeader> restSprites = new List<SSpriteHeader>(flashScene.GetSceneData().defaultSprites);

                    for (int i = 0; i < spriteNames.Count; i++)
                    {
                        for (int j = 0; j < restSprites.Count; j++)
                        {
                            if (restSprites[j].spriteName == spriteNames[i])
                            {
                                SSpriteInfo si = SSpriteInfo.CreateFromSpriteHeader(restSprites[j]);
                                if (si != null)
                                {
                                    flashScene.ReplaceSprite(si, colour, false);
                                }
                                restSprites.RemoveAt(j);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One selectable option within a slot, named by the slot it belongs to.
    /// </summary>
    [Serializable]
    public class SCustomization
    {
        public string name;

        public string slot;

        public int uuid;

        /// <summary>
        /// The count read from the file, which includes "exclude" entries; those go to
        /// excludeSlots, so sprites.Count can be smaller.
        /// </summary>
        public int numSprites;

        public List<SSpriteHeader> sprites;

        public List<String> excludeSlots;

        public SCustomization() {}

        /// <summary>
        /// "hat_12" gives 12 and "hat" gives 0; a last segment that is not an integer makes
        /// int.Parse throw FormatException.
        /// </summary>
        public int GetItemId()
        {
            string[] words = name.Split('_');
            if (words.Length > 1)
            {
                //Suppose the last item is id
                return int.Parse(words[words.Length - 1]);
            }
            return 0;
        }

      
    }
}
