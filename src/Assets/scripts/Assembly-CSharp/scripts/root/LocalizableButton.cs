/*
 * Localized image that shows its hover texture while the mouse is over it; isHover is kept so that
 * a later texture refresh keeps the hover look.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class LocalizableButton : LocalizableImage
{

    public override void Start()
    {
        base.Start();
        
        if (hoverTexture == null)
            throw new Exception("Not setted hover texture for " + name);
    }
    
    void OnMouseEnter()
    {
        guiTexture.texture = hoverTexture;
        isHover = true;
    }

    void OnMouseExit()
    {
        guiTexture.texture = defaultTexture;
        isHover = false;
    }
}
