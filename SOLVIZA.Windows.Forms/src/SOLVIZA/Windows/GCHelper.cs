using System;

namespace SOLVIZA.Windows
{
    public static class GCHelper
    {
        /// <summary>Gives the memory of collected objects back; safe to call from a finalizer.</summary>
        public static void FlushMemory()
        {
            GC.Collect();
        }
    }
}
