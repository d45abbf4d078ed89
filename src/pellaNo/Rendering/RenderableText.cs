using UnityEngine;
using System;
using System.Collections.Generic;

using pellaNo.Objects;
using pellaNo.Manager;

/**
* \class RenderableText
* 
* \brief Represents InGame, always on Text Objects. 
* 
* Contains data necessary for a renderer thread to draw the text.
* 
* \desc
**/
namespace pellaNo.Rendering
{
    /// <summary>
    /// Text object whose glyphs and inline icons live in one mesh owned by this component. Call
    /// Initialize before any other method, because it fetches the MeshFilter that every mesh
    /// operation reads.
    /// </summary>
    public class RenderableText : gtSceneObject
    {
        #region Variables
        /// <sumamry>
        /// Marks the start of a format control string
        /// </summary>
        public static readonly string kFontControlCode_Start                = "#^#";

        /// <summary>
        /// Command control string for setting both top and bottom vert colors
        /// </summary>
        public static readonly string kFontControlCode_SetAllColors         = "SAC";

        /// <summary>
        /// Command control string for setting top vert colors
        /// </summary>
        public static readonly string kFontControlCode_SetTopColor          = "STC";

        /// <summary>
        /// Command control string for setting bottom vert colors
        /// </summary>
        public static readonly string kFontControlCode_SetBottomColor       = "SBC";

        /// <summary>
        /// Command control string for setting shadow colors
        /// </summary>
        public static readonly string kFontControlCode_SetShadowColor       = "SSC";

        /// <summary>
        /// Command control string for rendering in line sprites
        /// </summary>
        public static readonly string kFontControlCode_RenderInlineIcon     = "RII";

        private LocalSprite       spriteTextField         = null;

        private List<SCharacterInfo>  characters          = new List<SCharacterInfo>();

        private gtFontRenderer.TextAlign  textAlign       = gtFontRenderer.TextAlign.LEFT;

        private SceneCamera.Alignments    anchor          = SceneCamera.Alignments.MIDDLE_CENTER;

        private Vector2   textPosition                    = Vector2.zero;

        private Vector2   textRealDimensions              = Vector2.zero;

        private Vector2   textDimensions                  = Vector2.zero;

        private bool      flipped                         = false;

        private bool      updateLocalPosition             = false;

        private int       fontSize                        = 0;

        private float     maxWidth                        = 0.0f;

        private float     lineSpacing                     = 0.0f;

        private Font      font                            = null;

        private MeshFilter    textMeshFilter              = null;

        private Color     currTopCol                      = Color.white;

        private Color     currBottomCol                   = Color.white;

        /// <summary>
        /// Colour overlay
        /// </summary>
        private Color     color                           = Color.white;

        private string    currText                        = string.Empty;
        #endregion

        #region Properties
        public override Vector2 Dimensions
        {
            get { return (textDimensions); }
            set { textDimensions = value; }
        }

        public override Color Colour
        {
            get { return (color); }
            set { color = value; }
        }

        public List<SCharacterInfo> Characters
        {
            get { return (characters); }
            set { characters = value; }
        }

        public gtFontRenderer.TextAlign TextAlign
        {
            get { return (textAlign); }
            set { textAlign = value; }
        }

        public SceneCamera.Alignments TextAnchor
        {
            get { return (anchor); }
            set { anchor = value; }
        }

        public Vector2 RealDimensions
        {
            get { return (textRealDimensions); }
            set{ textRealDimensions = value; }
        }

        public Vector2 TextPosition
        {
            get { return (textPosition); }
            set{ textPosition = value; }
        }

        public bool UpdateLocalPosition
        {
            get { return (updateLocalPosition); }
            set { updateLocalPosition = value; }
        }

        public int FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }

        public float LineSpacing
        {
            get { return lineSpacing; }
            set { lineSpacing = value; }
        }

        public float MaxWidth
        {
            get { return maxWidth; }
            set { maxWidth = value; }
        }
        #endregion

        #region Public Methods
        public void Initialize(string text, SFont _font, Vector2 _pos, Color _color, SceneCamera.Alignments _anchor, 
                gtFontRenderer.TextAlign _textAlign, float _maxWidth, float _lineSpacing, LocalSprite textFieldSprite = null)
        {

            // The font and its size are taken from the SFont before anything else, because
            // ResetCharacters builds every glyph from this font.
            font =  _font.font;
            fontSize = _font.GetFontSize();

            // The font material is shared, not copied, so every text using this font draws with
            // the same material.
            GetComponent<Renderer>().sharedMaterial = font.material;

            textMeshFilter = GetComponent<MeshFilter>();

            // Save off color and position data
            textPosition = _pos;
            color = _color;
            anchor = _anchor;

            // ResetCharacters needs textMeshFilter, so it has to run after
            // GetComponent<MeshFilter>() above.
            ResetCharacters(text);

            spriteTextField = textFieldSprite;           

            // Process the text to build up a list of sprite IDs and associated positions
            gtFontRenderer.UpdateText(this, textPosition, color, anchor, _textAlign, 
                    _maxWidth, _lineSpacing);
        }

        public void UpdatePosition(Vector3 pos)
        {
            // This reuses the stored textAlign, maxWidth and lineSpacing, which Initialize leaves
            // untouched, so they must already be set through the properties.
            gtFontRenderer.UpdateText(this, pos, color, anchor, textAlign, maxWidth, lineSpacing);
        }

        public void ChangeFont(SFont _font)
        {
            font = _font.font;
            fontSize = _font.GetFontSize();

            GetComponent<Renderer>().sharedMaterial = font.material;
            // Glyphs are rebuilt from currText so the existing string picks up the new font
            // metrics.
            ResetCharacters(currText);
        }
    
        /// <summary>
        /// Rebuilds the mesh and the character list from scratch. Any icon sprites made by an
        /// earlier call are destroyed first, and colour codes start again from white.
        /// </summary>
        public void ResetCharacters(string text)
        {
            // reset cached cols
            currTopCol = currBottomCol = Color.white;

            // The object name gets a prefix and is cut short. For example, "(Text)" plus 40
            // characters is 46 long, so it keeps 26 characters and adds "...", giving 29.
            string strippedText = "(Text)" + text;
            if (strippedText.Length > 30)
            {
                strippedText = strippedText.Remove(26);
                strippedText += "...";
            }
            gameObject.name = strippedText;

            List<int> indicies = new List<int>();

            // destroy existing mesh instance and sprites
            if (textMeshFilter.mesh)
            {
                Destroy(textMeshFilter.mesh);
            }

            // Inline icons are child sprite objects, not mesh quads, so they have to be destroyed
            // separately from the mesh.
            for (int i = 0; i < characters.Count; ++i)
            {
                if (characters[i].sprite != null)
                {
                    DestroyObject(characters[i].sprite.gameObject);
                }
            }

            // create a new mesh for the text
            textMeshFilter.mesh = new Mesh();

            // mesh isn't going to be created perframe, allow optimizations on the mesh
            if (gtGameManager.instance != null && gtGameManager.instance.CurrentRenderer != gtGameManager.GfxDeviceRenderer.kGfxRendererD3D11)
            {
                // MarkDynamic is skipped under D3D11 and is also skipped when there is no game
                // manager instance.
                textMeshFilter.mesh.MarkDynamic();
            }

            // set correct size for verts
            textMeshFilter.mesh.vertices = new Vector3[(4 * text.Length)];
            textMeshFilter.mesh.colors = new Color[(4 * text.Length)];
            textMeshFilter.mesh.uv = new Vector2[(4 * text.Length)];

            for (int i = 0; i < text.Length; i++)
            {
                // Two triangles per quad, using the corner order 0-2-1 and 2-3-1. Unused quads
                // stay degenerate at zero.
                indicies.Add(0 + (i * 4));
                indicies.Add(2 + (i * 4));
                indicies.Add(1 + (i * 4));
                indicies.Add(2 + (i * 4));
                indicies.Add(3 + (i * 4));
                indicies.Add(1 + (i * 4));
            }

            // set number of indicies
            textMeshFilter.mesh.triangles = indicies.ToArray();
            textMeshFilter.mesh.Optimize();
            textMeshFilter.mesh.RecalculateBounds();
            textMeshFilter.mesh.RecalculateNormals();

            // build character array.. this is how we will render the mesh
            int cur = 0;
            characters.Clear();
            // Each ConsumeCharacter call moves cur forward by at least one character or by a whole
            // control code. A null charInfo means that step produced nothing to draw.
            while (cur < text.Length)
            {
                SCharacterInfo charInfo;
                cur = ConsumeCharacter(ref text, cur, out charInfo);
                if (charInfo != null)
                {
                    characters.Add(charInfo);
                }
            }

            // text can grow while parsing, so size the mesh to its final length
            if (4 * text.Length > textMeshFilter.mesh.vertices.Length)
            {
                textMeshFilter.mesh.vertices = new Vector3[(4 * text.Length)];
                textMeshFilter.mesh.colors = new Color[(4 * text.Length)];
                textMeshFilter.mesh.uv = new Vector2[(4 * text.Length)];
                for (int i = indicies.Count / 6; i < text.Length; i++)
                {
                    indicies.AddRange(new int[] { 0 + (i * 4), 2 + (i * 4), 1 + (i * 4), 2 + (i * 4), 3 + (i * 4), 1 + (i * 4) });
                }
                textMeshFilter.mesh.triangles = indicies.ToArray();
                textMeshFilter.mesh.RecalculateBounds();
            }

            // text is passed by ref into ConsumeCharacter, so an error message inserted for a
            // missing sprite becomes part of currText.
            currText = text;
        }

        public string GetCurrentText()
        {
            return currText;
        }

        public void AttachToMarker(Marker marker, bool useMarkerSortLayer = false, int sortOrderOffset = 0, bool useMarkerObjectLayer = false, bool useLocalTransform = false)
        {
            // The base call does not take useLocalTransform. Only this override records it.
            base.AttachToMarker(marker, useMarkerSortLayer, sortOrderOffset, useMarkerObjectLayer);

            // if we attach to a marker we set it to update it's transform
            updateLocalPosition = useLocalTransform;
        }

        public void AttachToParent(Transform parent, bool useParentSortLayer = false, int sortOrderOffset = 0, 
                bool useParentObjectLayer=false, bool useLocalTransform = false)
        {
            base.AttachToParent(parent, useParentSortLayer, sortOrderOffset, useParentObjectLayer);
            updateLocalPosition = useLocalTransform;
        }

        public override void DetachFromMarker()
        {
            // call base function to detach us
            base.DetachFromMarker();

            // if we detach, we don't update local transform anymore...
            updateLocalPosition = false;
        }

        public void DetachFromParent()
        {
            transform.parent = null;
            // if we detach, we don't update local transform anymore...
            updateLocalPosition = false;
        }

        /// <summary>
        /// Toggles the flipped flag and rebuilds the mesh. Each call reverses the previous one.
        /// </summary>
        public void FlipSprite()
        {
            flipped = !flipped;
            UpdateTextMesh();
        }

        public void ShowSprite()
        {
            if (!gameObject.activeSelf) { gameObject.SetActive(true); }
        }

        public void HideSprite()
        {
            if (gameObject.activeSelf) { gameObject.SetActive(false); }
        }

        public void UpdateColour(Color newColour)
        {
            color = newColour;

            UpdateTextMesh();
        }

        public override void SceneObjectDestroyed()
        {
            // remove this text from rendering instanced by marker
            gtFontRenderer.RemoveRenderableText(this);

            base.SceneObjectDestroyed();
        }
        #endregion        

        #region  Protected Methods

        /**
        * 
        *   UpdateTextMesh
        *
        *   Loops thru all characters and creates the proper geometry mesh based on those characters
        */
        public void UpdateTextMesh()
        {
            // Existing arrays are reused and overwritten in order. Slots beyond the last written
            // vertex keep their old data.
            Vector3[]   verts   = textMeshFilter.mesh.vertices;
            Color[]     cols    = textMeshFilter.mesh.colors;
            Vector2[]   uvs     = textMeshFilter.mesh.uv;
            int         cur     = 0;

            for (int i = 0; i < characters.Count; i++)
            {
                SCharacterInfo charInfo = characters[i];

                for (int j = 0; j < charInfo.verts.Length; j++)
                {
                    Vector2 vert = charInfo.verts[j];
                    verts[cur] = new Vector3(vert.x, vert.y, 0.0f);
                    // The overlay colour multiplies each vertex colour, so white leaves the
                    // per-glyph colours unchanged.
                    cols[cur] = color * charInfo.cols[j];
                    uvs[cur] = charInfo.uvs[j];
                    cur++;
                }
            }

            textMeshFilter.mesh.vertices = verts;
            textMeshFilter.mesh.colors = cols;
            textMeshFilter.mesh.uv = uvs;
            textMeshFilter.mesh.RecalculateBounds();
        }

        protected override void UpdateScene()
        {
			// When bound to a text field sprite, the local position follows that sprite every
			// frame.
			if( spriteTextField != null )
				transform.localPosition = spriteTextField.localPosition;
        }

        protected override void DrawDebug()
        {
            if (!IsVisible) return;

            // display touch area
            Rect touchArea = TouchArea;
            // An all-zero touch area is treated as "no touch area" and nothing is drawn.
            if (touchArea.xMin == 0 && touchArea.yMin == 0 && touchArea.xMax == 0 && touchArea.yMax == 0)
            {
                return;
            }
            Gizmos.color = gtSceneObject.kTextColour;
            gtHelpers.DrawDebugRectangle(touchArea);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the next read index and gives out the glyph or icon at that index, or null. An
        /// unrecognised command after the start marker is read as a normal glyph at the command
        /// position.
        /// </summary>
        private int ConsumeCharacter(ref string charString, int curPos, out SCharacterInfo characterInfo)
        {
            if (curPos >= charString.Length)
            {
                characterInfo = null;
                return curPos;
            }

            // check for format control code
            if (string.Compare(charString, curPos, kFontControlCode_Start, 0, kFontControlCode_Start.Length) == 0)
            {
                // found control code start
                int start = curPos + kFontControlCode_Start.Length;

                // look for command codes
                if (string.Compare(charString, start, kFontControlCode_RenderInlineIcon, 0, 
                        kFontControlCode_RenderInlineIcon.Length) == 0)
                {
                    start += kFontControlCode_RenderInlineIcon.Length;

                    // start looking for a sprite name, it ends in a space     
                    int count = 0;
                    // The icon name ends at the next space, or at the end of the string when
                    // there is none.
                    int end = charString.IndexOf(' ', start);
                    if (end < 0) { end = charString.Length; }
                    count = end - start;
                    char[]  charArray = new char[count];
                    charString.CopyTo(start, charArray, 0, count);
                    string spriteName = new string(charArray);

                    characterInfo = null;

                    // look for the sprite
                    SSpriteInfo sprite = AtlasManager.GetAtlasByName("uiAtlas").GetSpriteByName(spriteName);
                    if (sprite == null)
                    {
                        // texture didn't exist? return to revert to escape code skip , so we draw the sprite name, maybe it will realize there is an issue?
                        string errorPrefix = " ***Error. Couldn't load sprite: \"";
                        // The sprite name is wrapped in an error message and parsing resumes at
                        // the name, so the message is drawn as ordinary glyphs.
                        charString = charString.Insert(start, errorPrefix);
                        charString = charString.Insert(start + count + errorPrefix.Length, "\"***");
                        return (start);
                    }

                    // Skips the name plus its one trailing space.
                    start += (count + 1);   // skip trailing space

                    RenderableSprite iconSprite =
                        gtSpriteRenderer.CreateSingleSprite(sprite, Vector2.zero, SceneCamera.Alignments.MIDDLE_LEFT, 
                            Color.white, 
                            AtlasManager.GetAtlasByName("uiAtlas"), 
                            1.0f, "Icon: " + spriteName, 
                            transform,
                            null, false, 0, false, false);

                    iconSprite.AttachToParent(transform, true, 0, true, false);

                    if (iconSprite)
                    {
                        characterInfo = new SCharacterInfo(iconSprite);
                    }
                        
                    return (start);
                }
                else if (string.Compare(charString, start, kFontControlCode_SetTopColor, 0, 
                        kFontControlCode_SetTopColor.Length) == 0)
                {
                    start += kFontControlCode_SetTopColor.Length;

                    // get the next 8 characters
                    string colString = string.Empty;
                    int i = 0;
                    // The loop always reaches 8, so the i == 8 check below always passes. With
                    // fewer than 8 characters left, start can move past the end of the string,
                    // which the length check further down catches.
                    for (; i < 8; ++i)
                    {
                        if ((start + i) < charString.Length)
                        {
                            colString += charString[start + i];
                        }
                    }

                    // make sure we've got 8 chars
                    if (i == 8)
                    {
                        // proceed in counter to end of chars
                        currTopCol = gtHelpers.Colour_FromHexString(colString);
                        start += 8;    
                    }
                }
                else if (string.Compare(charString, start, kFontControlCode_SetBottomColor, 0, 
                        kFontControlCode_SetBottomColor.Length) == 0)
                {
                    start += kFontControlCode_SetBottomColor.Length;

                    // get the next 8 characters
                    string colString = string.Empty;
                    int i = 0;
                    for (; i < 8; ++i)
                    {
                        if ((start + i) < charString.Length)
                        {
                            colString += charString[start + i];
                        }
                    }

                    // make sure we've got 8 chars
                    if (i == 8)
                    {
                        // proceed in counter to end of chars
                        currBottomCol = gtHelpers.Colour_FromHexString(colString);
                        start += 8;    
                    }
                }
                else if (string.Compare(charString, start, kFontControlCode_SetAllColors, 0, 
                        kFontControlCode_SetAllColors.Length) == 0)
                {
                    start += kFontControlCode_SetAllColors.Length;

                    // get the next 8 characters
                    string colString = string.Empty;
                    int i = 0;
                    for (; i < 8; ++i)
                    {
                        if ((start + i) < charString.Length)
                        {
                            colString += charString[start + i];
                        }
                    }

                    // make sure we've got 8 chars
                    if (i == 8)
                    {
                        // proceed in counter to end of chars
                        currTopCol = gtHelpers.Colour_FromHexString(colString);
                        currBottomCol = currTopCol;
                        start += 8;
                    }
                }
                else if (string.Compare(charString, start, kFontControlCode_SetShadowColor, 0, 
                        kFontControlCode_SetShadowColor.Length) == 0)
                {
                    // The shadow colour is read past but not stored.
                    start += kFontControlCode_SetShadowColor.Length;
                    string colString = string.Empty;
                    int i = 0;
                    for (; i < 8; ++i)
                    {
                        if ((start + i) < charString.Length)
                        {
                            colString += charString[start + i];
                        }
                    }

                    // make sure we've got 8 chars
                    if (i == 8)
                    {
                        // proceed in counter to end of chars
                        start += 8;
                    }
                }

                // check to make sure we have enough chars for the control code
                if (start >= charString.Length)
                {
                    characterInfo = null;
                    return (start);
                }

                curPos = start;
            }

            // Top and bottom colours last until a later code changes them or ResetCharacters is
            // called again.
            characterInfo = new SCharacterInfo(charString[curPos], font, currTopCol, currBottomCol);
            return (++curPos);
        }
        #endregion
    }
}
