/*
 * Picks the texture pair and on-screen offset for the current locale and applies them to the
 * attached GUITexture, sizing the inset to the texture's own pixel size. Start takes the locale
 * from MainData. The CurrentLocale setter refreshes only on a real change. In the editor, OnGUI
 * refreshes on every GUI event, so inspector edits show at once.
 */
using System;
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class LocalizableImage : MonoBehaviour
{
    public LocalizedTextures Textures;
    
    public Locale currentLocale;

    protected bool isHover;

    protected Texture2D hoverTexture;
    protected Texture2D defaultTexture;

    private Vector2 offset;

    public virtual void Start()
    {
        currentLocale = MainData.Locale;
        UpdateTexture();
    }

    public IEnumerator EditorCoroutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(0.1f);
            UpdateTexture();
        }
    }

    public Locale CurrentLocale
    {
        get { return currentLocale; }
        set
        {
            if (currentLocale == value)
                return;

            currentLocale = value;

            UpdateTexture();
        }
    }

    private void UpdateTexture()
    {
        switch (currentLocale)
        {
            case Locale.Ru:
                defaultTexture = Textures.Ru;
                hoverTexture = Textures.RuHover;
                offset = Textures.RuOffset + Textures.CommonOffset;
                break;
            case Locale.En:
            // Any locale other than Ru, including NotSet, falls back to the English textures.
            default:
                defaultTexture = Textures.En;
                hoverTexture = Textures.EnHover;
                offset = Textures.EnOffset + Textures.CommonOffset;
                break;
        }

        // Only the default texture is required here; the hover texture is checked in
        // LocalizableButton.Start.
        if (defaultTexture == null)
            throw new Exception("Not setted default texture for " + name);

        var currentTexture = isHover ? hoverTexture : defaultTexture;
        
        guiTexture.texture = currentTexture;

        var texturePos = guiTexture.pixelInset;
        texturePos.width = currentTexture.width;
        texturePos.height = currentTexture.height;

        // Position comes wholly from the locale offset plus CommonOffset, e.g. an EnOffset of
        // (10,0) with a CommonOffset of (0,5) puts the inset at (10,5).
        texturePos.x = offset.x;
        texturePos.y = offset.y;
        
        guiTexture.pixelInset = texturePos;
    }

    [Serializable]
    public class LocalizedTextures
    {
        public Texture2D En;
        public Texture2D EnHover;
        public Vector2 EnOffset;

        public Texture2D Ru;
        public Texture2D RuHover;
        public Vector2 RuOffset;

        public Vector2 CommonOffset;
    }

    void OnGUI()
    {
        if(ApplicationExt.IsEditing)
            UpdateTexture();
    }
}
