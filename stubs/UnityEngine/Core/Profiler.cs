// Stand-in for the engine's Profiler memory figures, read from the runtime's own counters.
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        public static uint GetTotalAllocatedMemory()
        {
            return (uint)GC.GetTotalMemory(false);
        }

        public static uint GetTotalReservedMemory()
        {
            return (uint)Environment.WorkingSet;
        }

        public static uint GetMonoHeapSize()
        {
            return (uint)Environment.WorkingSet;
        }

        public static uint GetMonoUsedSize()
        {
            return (uint)GC.GetTotalMemory(false);
        }
    }
}
