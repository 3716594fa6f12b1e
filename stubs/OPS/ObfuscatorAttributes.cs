// Stand-in for the OPS Obfuscator's attributes (OPS.Obfuscator.Attribute): markers left on the game's code by the
// obfuscator; they carry no behaviour.
using System;

namespace OPS.Obfuscator.Attribute
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class NotObfuscatedCauseAttribute : System.Attribute
    {
        public NotObfuscatedCauseAttribute(string cause) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class NotObfuscatedAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class DoNotRenameAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class DoNotRenameClassAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class DoNotRenameNamespaceAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class DoNotObfuscateClassAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ObfuscationAttribute : System.Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class NotObfuscatedClassAttribute : System.Attribute
    {
        [Flags]
        public enum Cause { Namespace = 1, Class = 2, MonobehaviourInUnityAssembliesGotDeactivated = 4, GlobalSettings = 8 }

        public NotObfuscatedClassAttribute(Cause cause) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class NotObfuscatedMethodAttribute : System.Attribute
    {
        [Flags]
        public enum Cause { MonoBehaviour = 1 }

        public NotObfuscatedMethodAttribute(Cause cause) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class NotObfuscatedVariableAttribute : System.Attribute
    {
        [Flags]
        public enum Cause { Unity = 1, ScriptableObject = 2, ObfuscatePublicUnityVariable = 4 }

        public NotObfuscatedVariableAttribute(Cause cause) { }
    }
}
