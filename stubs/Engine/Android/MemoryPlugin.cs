// Stand-in for the app's Java memory plug-in MemoryPlugin reached through AndroidJavaObject: memory figures of this
// .NET process in megabytes, the process standing for the app and the managed heap for the Java VM heap.
using System;

namespace UnityEngine.AndroidReplacements
{
    public sealed class MemoryPlugin
    {
        const float MB = 1024f * 1024f;

        public sealed class MemoryInfo
        {
            public float totalUse;      // memory the app uses
            public float threshold;     // useRatio of the memory the device offers
            public float vmMemoryTotal; // the most the VM heap may grow to
            public float vmMemoryKeep;  // what the VM heap holds now
            public bool isMemoryOver;   // totalUse plus the requested buffer passes threshold
            public bool isVmOver;       // vmMemoryKeep passes vmRatio of vmMemoryTotal
        }

        public MemoryInfo getMemoryInfo(int bufferSize, float useRatio, float vmRatio)
        {
            var gc = GC.GetGCMemoryInfo();
            var info = new MemoryInfo
            {
                totalUse = Environment.WorkingSet / MB,
                threshold = gc.TotalAvailableMemoryBytes / MB * useRatio,
                vmMemoryTotal = gc.TotalAvailableMemoryBytes / MB,
                vmMemoryKeep = GC.GetTotalMemory(false) / MB,
            };
            info.isMemoryOver = info.totalUse + bufferSize > info.threshold;
            info.isVmOver = info.vmMemoryKeep > info.vmMemoryTotal * vmRatio;
            return info;
        }

        public void outputMemoryinfo(int allocSize)
        {
            var gc = GC.GetGCMemoryInfo();
            Debug.Log(string.Format("[MemoryPlugin] use {0:F1}MB, heap {1:F1}MB of {2:F1}MB, alloc {3}",
                Environment.WorkingSet / MB, GC.GetTotalMemory(false) / MB, gc.TotalAvailableMemoryBytes / MB, allocSize));
        }
    }
}
