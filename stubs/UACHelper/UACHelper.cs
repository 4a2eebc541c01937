// Stand-in for the UACHelper package (Windows user account control), which is not served. It
// reports whether this process runs with administrator rights, which here means as root.
using System.Runtime.InteropServices;

namespace UacHelper
{
    public static class UACHelper
    {
        [DllImport("libc")]
        private static extern uint geteuid();

        public static bool IsProcessElevated
        {
            get { return geteuid() == 0; }
        }
    }
}
