// Stand-in for the Windows service manager's ServiceController, which Mono does not implement on
// Linux. Only the members the suite calls are here. A service counts as installed while
// mono-service runs it with the lock file <ServiceName>.lock in the system temp folder and the
// process named in that file is alive.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        private const int SIGTERM = 15;

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int sig);

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; set; }

        /// <summary>The lock file mono-service keeps for the named service.</summary>
        public static string LockFile(string serviceName)
        {
            return Path.Combine(Path.GetTempPath(), serviceName + ".lock");
        }

        public static ServiceController[] GetServices()
        {
            var services = new List<ServiceController>();
            foreach (string lockFile in Directory.GetFiles(Path.GetTempPath(), "*.lock"))
            {
                var service = new ServiceController(Path.GetFileNameWithoutExtension(lockFile));
                if (service.ProcessId() > 0)
                    services.Add(service);
            }
            return services.ToArray();
        }

        public void Refresh()
        {
        }

        public void Start()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string exe = Path.Combine(dir, ServiceName + ".exe");
            if (!File.Exists(exe))
                throw new InvalidOperationException("Cannot open " + ServiceName + " service on computer '.'.");
            if (ProcessId() > 0)
                throw new InvalidOperationException("An instance of the service is already running.");
            // A lock file left by a service that was ended before it could remove it.
            File.Delete(LockFile(ServiceName));
            var startInfo = new ProcessStartInfo("mono-service",
                "-l:\"" + LockFile(ServiceName) + "\" -d:\"" + dir + "\" \"" + exe + "\"");
            startInfo.UseShellExecute = false;
            Process.Start(startInfo).WaitForExit();
            for (int i = 0; i < 100 && ProcessId() <= 0; i++)
                Thread.Sleep(100);
        }

        public void Stop()
        {
            int pid = ProcessId();
            if (pid <= 0)
                throw new InvalidOperationException("Cannot open " + ServiceName + " service on computer '.'.");
            kill(pid, SIGTERM);
            for (int i = 0; i < 100 && Alive(pid); i++)
                Thread.Sleep(100);
        }

        /// <summary>The pid in the service's lock file while that process lives, else 0.</summary>
        private int ProcessId()
        {
            try
            {
                int pid;
                if (int.TryParse(File.ReadAllText(LockFile(ServiceName)).Trim(), out pid) && Alive(pid))
                    return pid;
            }
            catch (IOException)
            {
            }
            return 0;
        }

        private static bool Alive(int pid)
        {
            return Directory.Exists("/proc/" + pid) && !File.ReadAllText("/proc/" + pid + "/stat").Contains(") Z ");
        }
    }
}
