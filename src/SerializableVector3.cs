/*
 * Holds a vector as three serializable floats, filled from a Vector3 by the constructor; each of
 * the five conversion methods returns a new Vector3 from x, y and z.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct SerializableVector3
{
    public float x, y, z;
    
    public Vector3 ToVector3() => new Vector3(x, y, z);
    public Vector3 ToUnityVector() => new Vector3(x, y, z);
    public Vector3 ToVector3Copy() => new Vector3(x, y, z);
    public Vector3 AsVector3() => new Vector3(x, y, z);
    
    public SerializableVector3(Vector3 vector)
    {
        x = vector.x; y = vector.y; z = vector.z;
    }
    public Vector3 ToVector3Value() => new Vector3(x, y, z);
}
