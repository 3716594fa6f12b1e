/*
 * Defines detection modes as powers of two so they combine bitwise; for example, Object | Tag
 * equals 5.
 */
using System;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [Flags]
    public enum DetectionMode : uint
    {
        Object = 1,
        ObjectList = 2,
        Tag = 4,
        LayerMask = 8
    }
}
