/*
 * Holds a title string, given once at construction, for a Unity property attribute; all three
 * getters return that same stored value.
 */
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class TitleAttribute : PropertyAttribute
{
    private string titleText;

    public string Title
    {
        get { return titleText; }
        // The private setter means the title can only be set through the constructor, and a null
        // title is stored as is.
        private set { titleText = value; }
    }

    public TitleAttribute(string title)
    {
        Title = title;
    }

    /// <summary>
    /// Returns the same field as Title, GetTitleValue and GetTitleCopy.
    /// </summary>
    public string GetTitleText()
    {
        return titleText;
    }

    public string GetTitleValue()
    {
        return titleText;
    }

    public string GetTitleCopy()
    {
        return titleText;
    }
}
