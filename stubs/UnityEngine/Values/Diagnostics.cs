// Stand-in for Unity's UnityEngine.Gizmos (editor-only drawing: does nothing here) and UnityEngine.Profiling.Profiler
// (memory figures taken from the .NET garbage collector).
using System;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        public static long GetTotalReservedMemoryLong() => Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GC.GetTotalMemory(false));
        public static long GetTotalUnusedReservedMemoryLong() => GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong();
    }
}
