// Stand-in for ServiceSettingsApp.exe, the service settings tool that SelveVel's settings window
// starts; the tool is not part of the suite. It starts the backup and shadow-copy services when
// they are not running and stops them when they are, through the service manager stand-in.
using System.Linq;
using System.ServiceProcess;

namespace ServiceSettingsApp
{
    static class Program
    {
        static void Main()
        {
            foreach (string name in new[] { "CyneVio", "SelveVelVSCService" })
            {
                ServiceController service = new ServiceController(name);
                if (ServiceController.GetServices().Any(s => s.ServiceName == name))
                    service.Stop();
                else
                    service.Start();
            }
        }
    }
}
