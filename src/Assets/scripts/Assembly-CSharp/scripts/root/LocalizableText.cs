/*
 * Fills the attached GUIText with the string for the locale MainData reports at start; UpdateText
 * reapplies whatever currentLocale holds.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LocalizableText : MonoBehaviour
{
    public Locale currentLocale;
    public LocalizationText Text;

    public virtual void Start()
    {
        currentLocale = MainData.Locale;
        UpdateText();
    }

    public void UpdateText()
    {
        guiText.text = Text.GetLocalizedText(currentLocale);
    }
}
