/*
 * True only in the editor while the game is not playing.
 */
using UnityEngine;

public static class ApplicationExt
{
    public static bool IsEditing
    {
        get { return Application.isEditor && !Application.isPlaying; }
    }
}
