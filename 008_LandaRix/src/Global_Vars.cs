using System;
using System.Net;      // need this for holding network info.

namespace LandaRix
{
  /// <summary>
  /// Holds static variables that will be commonly used.
  /// </summary>
  public class Global_Vars
  {
    public Global_Vars()
    {
    }

    /// <summary>
    /// Both endpoints default to the local machine. These are mutable statics, so any assignment
    /// changes the value for every reader in the process.
    /// </summary>
    public static IPAddress VSSIP = IPAddress.Loopback;
    public static int VSSPORT = 3400;
    public static IPAddress BACKUPIP = IPAddress.Loopback;
    public static int BACKUPPORT = 3000;
    /// <summary>
    /// The service names must match the names the services are installed under.
    /// </summary>
    public static String VSCSERVICE = "SelveVelVSCService";
    public static String SERVICE = "CyneVio";
  }
}
