/*
 * Runs the backup service and the shadow-copy service as real processes and drives them through
 * ServiceController, then talks to them on their loopback ports and reads the logs they write into
 * the settings folder. Each test gets a fresh instance, so the constructor saves a backup list
 * into the service settings first, and Dispose stops whichever of the two services is still
 * listed. WaitForPort bridges the gap between a start call and the service accepting connections,
 * and Log reads the newest matching log file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using LandaRix;
using LandaRix.BackupService;
using LandaRix.VSS;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The two services as processes under mono-service, started and stopped through the service
    /// manager stand-in from the program folder, with the KeyFolders.ini shipped there.
    /// </summary>
    public class ServiceProcessTests : IDisposable
    {
        private readonly string settingDir;
        private readonly string tempDir;

        public ServiceProcessTests()
        {
            Application_Settings settings = Fixture.ServiceSettings();
            Fixture.SaveSelveVelBackupList(settings);
            settingDir = settings.SettingsDir;
            tempDir = settings.TempDir;
        }

        public void Dispose()
        {
            foreach (ServiceController service in ServiceController.GetServices())
                if (service.ServiceName == Global_Vars.SERVICE || service.ServiceName == Global_Vars.VSCSERVICE)
                    service.Stop();
        }

        private Application_Settings Settings()
        {
            // Each call builds a new instance from the same folders; the tests mix it with a kept
            // instance to show that Service and VSCService report the current state, not one taken
            // when the object was made.
            return new Application_Settings(settingDir + Application_Settings.APPSETTINGSFILE, settingDir, tempDir);
        }

        private static void WaitForPort(int port)
        {
            // There are up to 100 tries 100 ms apart, about ten seconds in all; a refused
            // connection means nothing listens yet.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("Nothing listens on port " + port);
        }

        private static string Log(string folder, string pattern)
        {
            // Takes the newest matching file anywhere below the folder; FileShare.ReadWrite lets
            // it be read while the service still holds it open for writing, and no match makes
            // Last throw.
            using (FileStream file = new FileStream(Directory.GetFiles(folder, pattern, SearchOption.AllDirectories).OrderBy(f => File.GetLastWriteTime(f)).Last(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(file).ReadToEnd();
        }

        [Fact]
        public void SettingsReportWhichServicesRun()
        {
            Application_Settings settings = Settings();
            Assert.False(settings.Service);
            Assert.False(settings.VSCService);
            new ServiceController(Global_Vars.SERVICE).Start();
            Assert.True(settings.Service);
            Assert.False(Settings().VSCService);
            new ServiceController(Global_Vars.VSCSERVICE).Start();
            Assert.True(settings.VSCService);
            // Starting a service that already runs throws, as does starting an unknown name at the
            // end.
            Assert.Throws<InvalidOperationException>(() => new ServiceController(Global_Vars.SERVICE).Start());
            new ServiceController(Global_Vars.SERVICE).Stop();
            Assert.False(Settings().Service);
            Assert.True(settings.VSCService);
            Assert.Throws<InvalidOperationException>(() => new ServiceController("NoSuchService").Start());
        }

        [Fact]
        public void CyneVioServesTheSavedBackupsAndLogsUntilStopped()
        {
            // Started as the service manager starts it, in the system folder.
            File.Delete(ServiceController.LockFile(Global_Vars.SERVICE));
            // -l names the same lock file the controller uses for this service, so the later Stop
            // finds the process, and -d:/ makes the root its working folder. WaitForExit only
            // waits for the mono-service command, so readiness comes from WaitForPort.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono-service", "-l:" + ServiceController.LockFile(Global_Vars.SERVICE)
                + " -d:/ " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CyneVio.exe")) { UseShellExecute = false }).WaitForExit();
            WaitForPort(3000);
            BackupServiceClient client = new BackupServiceClient(System.Net.IPAddress.Loopback, 3000, Settings(), false);
            // The service reports as many backups as there are .zbi files saved in the settings
            // folder.
            Assert.Equal(Directory.GetFiles(settingDir, "*.zbi").Length, client.GetCount());
            Assert.Contains("Backup Service has started.", Log(settingDir, "SelveVelService_*.log"));
            new ServiceController(Global_Vars.SERVICE).Stop();
            Assert.Contains("Backup service has closed.", Log(settingDir, "SelveVelService_*.log"));
        }

        [Fact]
        public void ShadowCopyServiceMakesAndClosesSnapshots()
        {
            new ServiceController(Global_Vars.VSCSERVICE).Start();
            WaitForPort(3400);
            VSSClient client = new VSSClient(System.Net.IPAddress.Loopback, 3400);
            // The snapshot call hands back the path it was given.
            Assert.Equal(settingDir + @"\", client.CreateSnapshot(settingDir + @"\"));
            Assert.True(client.CloseSnapshot());
            // Closing the connection before stopping puts the close-session command into the log
            // checked below.
            client.CloseConnection();
            new ServiceController(Global_Vars.VSCSERVICE).Stop();
            string log = Log(settingDir, "SelveVelVSCServiceLog_*.txt");
            Assert.Contains("Client: command: close session", log);
            Assert.Contains("VSC service has closed.", log);
        }
    }
}
