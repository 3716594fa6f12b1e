/*
 * Returns the GameObject's component of type T, adding one when none exists; the Component
 * overload forwards to its own GameObject.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public static class ComponentExtensions
{
    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T val = gameObject.GetComponent<T>();
        // Casting to UnityEngine.Object uses Unity's equality, so a destroyed component also
        // counts as missing.
        if ((Object)val == (Object)null)
        {
            val = gameObject.AddComponent<T>();
        }
        return val;
    }

    public static T GetOrAddComponent<T>(this Component component) where T : Component => component.gameObject.GetOrAddComponent<T>();
}
