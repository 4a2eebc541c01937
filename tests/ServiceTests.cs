/*
 * Runs the backup server with its client-side handler, or the shadow-copy server, inside the test
 * process on loopback ports, and checks both the typed API and the raw text protocol. Server
 * builds the shared setup: settings in a non-ASCII folder with a saved backup list, a
 * BackupProcessor, the BackupServiceServer on a free port written into Global_Vars.BACKUPPORT, and
 * a BackupHandler created last. Its Dispose stops the server and puts the global port back. Ask
 * sends one text message and returns one read's worth of reply, which the protocol tests use to
 * walk a conversation step by step.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using LandaRix.VSS;
using System.Threading;
using BackupLibrary2;
using LandaRix;
using LandaRix.BackupService;
using SelveVel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SelveVel in service mode against the backup server, both in this process on loopback, as
    /// CyneVio builds its side.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; the listener is stopped again so that the
        /// server under test can bind it.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Sends one message on a plain connection and reads the answer.</summary>
        private static string Ask(NetworkStream stream, string message)
        {
            byte[] data = Encoding.UTF8.GetBytes(message);
            stream.Write(data, 0, data.Length);
            byte[] answer = new byte[4096];
            // Only the first read is taken, at most 4096 bytes; when the other side has closed the
            // connection, the read returns 0 and the result is an empty string.
            return Encoding.UTF8.GetString(answer, 0, stream.Read(answer, 0, answer.Length));
        }

        private sealed class Server : IDisposable
        {
            public readonly string Drive = Fixture.NewDrive();
            public readonly Application_Settings Settings;
            public readonly BackupServiceServer Service;
            public readonly BackupProcessor Processor;
            public BackupHandler Handler;
            /// <summary>
            /// Field initializers run before the constructor body, so this keeps the port from
            /// before the constructor overwrites the global; Dispose restores it.
            /// </summary>
            private readonly int backupPort = Global_Vars.BACKUPPORT;

            public Server()
            {
                // A settings folder whose name is not ASCII: its paths go over the connection.
                Settings = new Application_Settings(Drive + @"\réglages" + Application_Settings.APPSETTINGSFILE, Drive + @"\réglages", Drive + @"\temp");
                Fixture.SaveSelveVelBackupList(Settings);
                Processor = new BackupProcessor(Settings, Settings.SettingsDir, false, "SelveVel");
                // The handler is given no port, so the global is set before the server and the
                // handler are built.
                Global_Vars.BACKUPPORT = FreePort();
                Service = new BackupServiceServer(Global_Vars.BACKUPIP, Global_Vars.BACKUPPORT, Processor);
                Service.writeMessageEvent += msg => { };
                // The pause gives the server time to start listening before the handler connects.
                Thread.Sleep(1000);
                Handler = new BackupHandler(true, Settings.SettingsDir, Settings.TempDir, false, "SelveVel");
            }

            public void Dispose()
            {
                Service.StopTimer();
                Service.Stop();
                Global_Vars.BACKUPPORT = backupPort;
            }
        }

        [Fact]
        public void EachCommandReachesTheServerAndItsAnswerComesBack()
        {
            using (Server server = new Server())
            {
                BackupHandler handler = server.Handler;
                Assert.Equal(0, handler.Count);
                ScheduledBackup first = Fixture.Backup(server.Settings, server.Drive, BackupType.Full);
                ScheduledBackup second = Fixture.Backup(server.Settings, server.Drive, BackupType.Mirror);
                handler.AddBackup(first);
                handler.AddBackup(second);
                Assert.Equal(2, handler.Count);
                Assert.Equal(2, handler.BackupNumber);
                // Indexes follow the order of adding: the first backup at 0, the second at 1.
                Assert.Equal(1, handler.GetIndexOf(second.BackupID));
                Assert.Equal(first.BackupID, handler.GetBackupIDAt(0));
                Assert.Equal(BackupType.Mirror, handler.GetBackupAt(1).BackupTypes[0]);

                second.BackupName = "renamed";
                handler.UpdateBackup(second);
                Assert.Equal("renamed", handler.GetBackup(second.BackupID).BackupName);
                handler.RemoveBackup(first.BackupID);
                Assert.Equal(1, handler.Count);

                Application_Settings changed = Fixture.Settings(server.Drive);
                changed.CheckCRC = false;
                // The CheckCRC false set here is read back from the processor's settings below,
                // which shows that RefreshBackups crosses the connection.
                handler.RefreshBackups(changed);
                handler.ComputeNextBackupTimes();
                handler.PauseBackups();
                handler.ResumeBackups();
                // Pause, resume and both aborts are sent with nothing running; afterwards the
                // status still shows no run and an empty current backup ID.
                handler.AbortCurrentBackup();
                handler.AbortAllBackups();
                Assert.False(server.Processor.Settings.CheckCRC);

                BackupServiceClient client = (BackupServiceClient)typeof(BackupHandler)
                    .GetField("backClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler);
                Server_Status status = client.GetServerStatus();
                Assert.False(status.Running);
                Assert.Equal("", status.CurrentBackupID);
            }
        }

        [Fact]
        public void MessagesTheServerCannotUseEndOnlyTheirConnection()
        {
            string drive = Fixture.NewDrive();
            Application_Settings settings = Fixture.Settings(drive);
            BackupProcessor processor = new BackupProcessor(settings, "SelveVel");
            int port = FreePort();
            BackupServiceServer service = new BackupServiceServer(IPAddress.Loopback, port, processor);
            service.writeMessageEvent += msg => { };
            Thread.Sleep(1000);
            try
            {
                using (TcpClient raw = new TcpClient("127.0.0.1", port))
                {
                    NetworkStream stream = raw.GetStream();
                    stream.ReadTimeout = 5000;
                    // Each reply names what the server expects next: a known operation type, then
                    // a known command, then the backup, then a boolean.
                    Assert.Equal("unknown operation type.", Ask(stream, "hello: there"));
                    Assert.Equal("operation type is command. Unknown command.", Ask(stream, "command:"));
                    Assert.Equal("Send backup to add.", Ask(stream, "command: add backup"));
                    string file = Fixture.Backup(settings, drive, BackupType.Full).SaveSettings();
                    Assert.Equal("Send ignoreEvent boolean.", Ask(stream, file));
                    // "maybe" is not a boolean, so the server drops the connection; the read
                    // returns nothing and the string is empty.
                    Assert.Equal("", Ask(stream, "maybe"));
                }
                // A fresh client still connects and sees no backups, so the half-finished add was
                // discarded and the listener kept running.
                Assert.Equal(0, new BackupServiceClient(IPAddress.Loopback, port, settings, false).GetCount());
            }
            finally
            {
                // Stopping in finally keeps the server's port and timer from outliving a failed
                // assertion.
                service.StopTimer();
                service.Stop();
            }
        }

        [Fact]
        public void BackupAddedThroughTheClientRunsInTheService()
        {
            using (Server server = new Server())
            {
                ScheduledBackup backup = Fixture.Backup(server.Settings, server.Drive, BackupType.Full);
                server.Handler.AddBackup(backup);
                server.Handler.RunBackup(backup.BackupID);
                // Waits until the processor holds the backup, has one finished run recorded and no
                // longer runs it; checking the copied file before that would race the backup.
                Fixture.WaitFor(() => server.Processor.Count > 0 && server.Processor.GetBackupAt(0).PastBackups.Count > 0 && !server.Processor.GetBackupAt(0).Running);
                Assert.True(System.IO.File.Exists(server.Drive + @"\dst\job\sub\b.txt"));
                // The handler reads the run history back from the server.
                Assert.Single(server.Handler.GetBackup(backup.BackupID).PastBackups);
            }
        }
    
        [Fact]
        public void BackupWithTheShadowCopyServiceReadsFromTheSnapshot()
        {
            // The shadow-copy server runs in this process, so this process is the service.
            string lockFile = ServiceController.LockFile(Global_Vars.VSCSERVICE);
            // With this process's ID in the lock file, the settings report VSCService as true, so
            // the backup asks the in-process server for a snapshot.
            File.WriteAllText(lockFile, Process.GetCurrentProcess().Id.ToString());
            // The global port is saved here and restored in finally, as Server does for the backup
            // port.
            int vssPort = Global_Vars.VSSPORT;
            try
            {
                Global_Vars.VSSPORT = FreePort();
                List<string> serverLog = new List<string>();
                VSSServer vss = new VSSServer(Global_Vars.VSSIP, Global_Vars.VSSPORT);
                vss.writeMessageEvent += msg => { lock (serverLog) serverLog.Add(msg); };
                Thread.Sleep(1000);

                string drive = Fixture.NewDrive();
                Application_Settings settings = Fixture.Settings(drive);
                Assert.True(settings.VSCService);
                ScheduledBackup backup = Fixture.Backup(settings, drive, BackupType.Full);
                Assert.True(backup.VSC);
                Assert.True(backup.PerformBackup(true));
                // The server logs its answer after sending it.
                Fixture.WaitFor(() => { lock (serverLog) return serverLog.Exists(m => m.EndsWith("Server to client: True")); });
                using (TcpClient raw = new TcpClient("127.0.0.1", Global_Vars.VSSPORT))
                {
                    NetworkStream stream = raw.GetStream();
                    stream.ReadTimeout = 5000;
                    Assert.Equal("unknown operation type.", Ask(stream, "hello: there"));
                    Assert.Equal("operation type is command. Unknown command.", Ask(stream, "command:"));
                }

                // A drive that is not there: no snapshot, and the run ends.
                ScheduledBackup missing = Fixture.Backup(settings, drive, BackupType.Full);
                // The source path is built under a folder that does not exist.
                missing.SourceDir = Path.Combine(Path.GetTempPath(), "missing" + Guid.NewGuid().ToString("N"), "C:") + @"\src";
                List<string> errors = new List<string>();
                missing.errorEvent += (s, e) => errors.Add(e.ErrorMessage);
                // The failed snapshot gives false, exactly one error event, a run no longer marked
                // as running and no ignored folders.
                Assert.False(missing.PerformBackup(true));
                Assert.Single(errors);
                Assert.False(missing.Running);
                Assert.Empty(missing.IgnoreDirs);
                vss.Stop();

                Assert.Equal("file b in sub", File.ReadAllText(drive + @"\dst\job\sub\b.txt"));
                // The log is read under the same lock the event handler takes when it adds
                // messages.
                lock (serverLog)
                {
                    // The server logs the drive root, with its trailing backslash, as the snapshot
                    // ID.
                    Assert.Contains(serverLog, m => m.Contains("Server has snapshot id: " + drive + @"\"));
                    Assert.Contains(serverLog, m => m.EndsWith("Server to client: True"));
                }
            }
            finally
            {
                // Deleting the lock file keeps later settings from reporting the shadow-copy
                // service as running.
                File.Delete(lockFile);
                Global_Vars.VSSPORT = vssPort;
            }
        }
    }
}
