/*
 * Turns the running Windows version into a WinVersion value, and gathers the native window calls
 * and event delegate types used by the notification code. GetWinVer reads Environment.OSVersion
 * once and switches on its major number, passing the minor number to one helper per major family.
 * Each helper returns Unknown for any minor number it does not list, and GetWinVer does the same
 * for any major number other than 4, 5, 6 or 10. NativeMethods holds P/Invoke declarations for
 * user32 and Gdi32, and the three delegates fix the handler signatures for activated, dismissed
 * and failed notices.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NotificationTools
{
    public static class WinVerDetect
    {
        public static WinVersion GetWinVer()
        {
            OperatingSystem osVer = Environment.OSVersion;

            // Only the major number picks the family here, so a major of 10 maps straight to Win10
            // without looking at the minor number.
            switch(osVer.Version.Major)
            {
                case 4:
                    // Major 4 also needs the platform, because its minor 0 is shared by two
                    // versions.
                    return GetMajVer4(osVer.Version.Minor, osVer.Platform);

                case 5:
                    return GetMajVer5(osVer.Version.Minor);

                case 6:
                    return GetMajVer6(osVer.Version.Minor);

                case 10:
                    return WinVersion.Win10;

                default:
                    return WinVersion.Unknown;
            }
        }

        private static WinVersion GetMajVer6(int minor)
        {
            switch(minor)
            {
                case 0:
                    return WinVersion.WinVista;

                case 1:
                    return WinVersion.Win7;

                case 2:
                    return WinVersion.Win8;

                case 3:
                    return WinVersion.Win8_1;

                default:
                    return WinVersion.Unknown;
            }
        }

        private static WinVersion GetMajVer5(int minor)
        {
            switch(minor)
            {
                case 0:
                    return WinVersion.Win2000;

                case 1:
                    return WinVersion.WinXp;

                case 2:
                    return WinVersion.Win2003;

                default:
                    return WinVersion.Unknown;
            }
        }

        private static WinVersion GetMajVer4(int minor, PlatformID platform)
        {
            switch(minor)
            {
                // Minor 0 splits on the platform: Win32Windows gives Win95, and any other
                // platform, such as Win32NT, gives WinNT4.
                case 0:
                    if(platform == PlatformID.Win32Windows)
                        return WinVersion.Win95;

                    return WinVersion.WinNT4;

                case 10:
                    return WinVersion.Win98;

                case 90:
                    return WinVersion.WinMe;

                default:
                    return WinVersion.Unknown;
            }
        }
    }

    public enum WinVersion
    {
        /// <summary>
        /// Unknown is 0, so a default WinVersion reads as Unknown, and the remaining members count
        /// up from 1 in declaration order.
        /// </summary>
        Unknown = 0,
        Win95,
        Win98,
        WinMe,
        WinNT4,
        Win2000,
        WinXp,
        Win2003,
        WinVista,
        Win2008,
        Win7,
        Win8,
        Win8_1,
        Win10
    }

    internal static class NativeMethods
    {
        [DllImport("user32", EntryPoint = "GetForegroundWindow")]
        internal static extern IntPtr GetForegroundWindow();

        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32", EntryPoint = "AnimateWindow")]
        internal static extern bool AnimateWindow(IntPtr hWnd, int dwTime, int dwFlags);

        [DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
        internal static extern IntPtr CreateRoundRectRgn
            (
               int nLeftRect,     // X-coordinate of upper-left corner
               int nTopRect,      // Y-coordinate of upper-left corner
               int nRightRect,    // X-coordinate of lower-right corner
               int nBottomRect,   // Y-coordinate of lower-right corner
               int nWidthEllipse, // width of ellipse
               int nHeightEllipse // height of ellipse
            );
    }

    /// <summary>
    /// Activated handlers get plain EventArgs, while dismissed and failed handlers get their own
    /// argument types.
    /// </summary>
    public delegate void NoticeActivatedEventHandler(object sender, EventArgs e);
    public delegate void NoticeDismissedEventHandler(object sender, NoticeDismissedEventArgs e);
    public delegate void NoticeFailedEventHandler(object sender, NoticeFailedEventArgs e);
}
