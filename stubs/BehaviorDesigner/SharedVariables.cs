// Stand-in for Behavior Designer's shared variable types (BehaviorDesigner.Runtime.Shared*), each with the implicit
// conversion from its value type (SharedFloat f = 3f;).
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable] public class SharedBool : SharedVariable<bool> { public static implicit operator SharedBool(bool value) { return new SharedBool { mValue = value }; } }
    [Serializable] public class SharedInt : SharedVariable<int> { public static implicit operator SharedInt(int value) { return new SharedInt { mValue = value }; } }
    [Serializable] public class SharedFloat : SharedVariable<float> { public static implicit operator SharedFloat(float value) { return new SharedFloat { mValue = value }; } }
    [Serializable] public class SharedString : SharedVariable<string> { public static implicit operator SharedString(string value) { return new SharedString { mValue = value }; } }
    [Serializable] public class SharedVector3 : SharedVariable<Vector3> { public static implicit operator SharedVector3(Vector3 value) { return new SharedVector3 { mValue = value }; } }
    [Serializable] public class SharedQuaternion : SharedVariable<Quaternion> { public static implicit operator SharedQuaternion(Quaternion value) { return new SharedQuaternion { mValue = value }; } }
    [Serializable] public class SharedGameObject : SharedVariable<GameObject> { public static implicit operator SharedGameObject(GameObject value) { return new SharedGameObject { mValue = value }; } }
}
