// Stand-in for Unity's Profiler (UnityEngine.Profiling): the temp allocator size the game reads and requests.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        const uint MinimumTempAllocatorSize = 16 * 1024;
        static uint tempAllocatorSize = 4 * 1024 * 1024;

        public static uint GetTempAllocatorSize() { return tempAllocatorSize; }
        /// <summary>Takes effect at once; requests under 16 KB are refused, as Unity does.</summary>
        public static void SetTempAllocatorRequestedSize(uint size)
        {
            if (size < MinimumTempAllocatorSize) { Debug.LogWarning("Temp allocator size must be at least 16 KB"); return; }
            tempAllocatorSize = size;
        }
    }
}
