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
            // Returns once the service serves: both services open a listening socket on start.
            for (int i = 0; i < 150 && !Listening(ProcessId()); i++)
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

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>Whether the process holds a listening TCP socket.</summary>
        private static bool Listening(int pid)
        {
            if (pid <= 0)
                return false;
            var sockets = new HashSet<string>();
            byte[] buffer = new byte[256];
            foreach (string fd in Directory.GetFiles("/proc/" + pid + "/fd"))
            {
                int length = readlink(fd, buffer, buffer.Length);
                if (length > 0)
                    sockets.Add(System.Text.Encoding.ASCII.GetString(buffer, 0, length));
            }
            foreach (string table in new[] { "/proc/net/tcp", "/proc/net/tcp6" })
                foreach (string line in File.ReadAllLines(table))
                {
                    string[] columns = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (columns.Length > 9 && columns[3] == "0A" && sockets.Contains("socket:[" + columns[9] + "]"))
                        return true;
                }
            return false;
        }

        private static bool Alive(int pid)
        {
            return Directory.Exists("/proc/" + pid) && !File.ReadAllText("/proc/" + pid + "/stat").Contains(") Z ");
        }
    }
}
