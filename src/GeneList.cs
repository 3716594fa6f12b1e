using UnityEngine;
using OPS.Obfuscator.Attribute;
#if UNITY_EDITOR
using UnityEditor;
#endif
[CreateAssetMenu(fileName = "GeneList", menuName = "ScriptableObject/GeneList")]
[NotObfuscatedClass( NotObfuscatedClassAttribute.Cause.Namespace | NotObfuscatedClassAttribute.Cause.Class | NotObfuscatedClassAttribute.Cause.GlobalSettings )]
public class GeneList : ScriptableObject
{
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.Unity | NotObfuscatedVariableAttribute.Cause.ScriptableObject )]
    public Sprite[] geneSprite;
}
