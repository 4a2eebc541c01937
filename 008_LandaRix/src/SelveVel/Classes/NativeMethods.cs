/*
 * Imports SetThreadExecutionState from kernel32, together with the flag values to pass to it.
 */
using System.Runtime.InteropServices;

namespace SelveVel.Classes
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Combined with the other flags, this keeps the requested state until the next call
        /// instead of resetting the idle timer only once.
        /// </summary>
        public const uint ES_CONTINUOUS = 0x80000000;
        public const uint ES_SYSTEM_REQUIRED = 0x00000001;
        public const uint ES_DISPLAY_REQUIRED = 0x00000002;

        [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState")]
        public static extern uint SetThreadExecutionState(uint esFlags);
    }
}
