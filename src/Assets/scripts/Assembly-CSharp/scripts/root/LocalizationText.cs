/*
 * Holds one string per language; the no-argument overload uses MainData's locale, and any locale
 * other than Ru returns the English string.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalizationText
{
    public string Ru;
    public string En;

    public string GetLocalizedText()
    {
        return GetLocalizedText(MainData.Locale);
    }
    
    public string GetLocalizedText(Locale locale)
    {
        switch (locale)
        {
            case Locale.Ru:
                return Ru;

            case Locale.En:
            default:
                return En;
        }
    }
}
