/*
 * Runs SelveVelUpdater's Main inside the test process with updater arguments, closes and counts
 * each window it opens, then checks files, update logs, SelveVel processes and services. Each test
 * gets a new program folder on a fresh drive, which the constructor fills with the .dll, .ini and
 * SelveVel.exe files from the test output. SelveVel processes are found by scanning /proc for
 * command lines that mention the program folder's SelveVel.exe. Dispose kills those processes and
 * stops both services, so no test leaves one behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using LandaRix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SelveVelUpdater's commands, run in this process as its Main is run; every message box it
    /// shows is answered at once. The services it starts are the real ones beside the tests.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// As a field initializer this runs for every test instance, one per test, so each gets its
        /// own folder.
        /// </summary>
        private readonly string appDir = Path.Combine(Fixture.NewDrive(), "app");

        public UpdaterTests()
        {
            // The services the updater starts load SelveVel's saved backup list (README).
            Fixture.SaveSelveVelBackupList(Fixture.ServiceSettings());
            // A program folder holding SelveVel.exe and what it needs, as installed.
            Directory.CreateDirectory(appDir);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                if (file.EndsWith(".dll") || file.EndsWith("SelveVel.exe") || file.EndsWith(".ini"))
                    File.Copy(file, Path.Combine(appDir, Path.GetFileName(file)));
        }

        public void Dispose()
        {
            foreach (int pid in SelveVelProcesses())
                try
                {
                    System.Diagnostics.Process.GetProcessById(pid).Kill();
                }
                catch (Exception)
                {
                    // It ended on its own meanwhile.
                }
            foreach (ServiceController service in ServiceController.GetServices())
                if (service.ServiceName == Global_Vars.SERVICE || service.ServiceName == Global_Vars.VSCSERVICE)
                    service.Stop();
        }

        /// <summary>The processes running SelveVel.exe from the program folder.</summary>
        private List<int> SelveVelProcesses()
        {
            List<int> found = new List<int>();
            // Each numeric folder under /proc is a process; its cmdline holds the arguments
            // separated by NUL characters, so a substring match on the full path still works, also
            // when SelveVel.exe is an argument to the runtime.
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                // A process can end between listing and reading, and the IOException catch skips
                // it.
                try
                {
                    if (File.ReadAllText(dir + "/cmdline").Contains(Path.Combine(appDir, "SelveVel.exe")))
                        found.Add(pid);
                }
                catch (IOException)
                {
                }
            }
            return found;
        }

        private static int RunUpdater(params string[] args)
        {
            int messages = 0;
            // A Windows Forms timer ticks on the thread that pumps messages, so while a message
            // box from the updater runs its modal loop, each tick closes every open form within
            // about 100 ms and counts it.
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 };
            answer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                {
                    messages++;
                    box.Close();
                }
            };
            answer.Start();
            // Main takes a string array, so args is wrapped as the single element of the invoke
            // argument array; the call returns when Main does.
            Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelveVelUpdater.exe")).EntryPoint.Invoke(null, new object[] { args });
            answer.Stop();
            return messages;
        }

        private string UpdateLog()
        {
            // Takes the newest file in the updater's log folder; an empty folder makes Last throw.
            return File.ReadAllText(Directory.GetFiles(appDir + @"\updateLogs").OrderBy(File.GetLastWriteTime).Last());
        }

        private static bool Running(string service)
        {
            // A service counts as running when GetServices lists it.
            return ServiceController.GetServices().Any(s => s.ServiceName == service);
        }

        private void WaitForSelveVel(int count = 1)
        {
            Fixture.WaitFor(() => SelveVelProcesses().Count >= count);
        }

        [Fact]
        public void UpdateReplacesTheFilesAndStartsTheProgramAgain()
        {
            string updateDir = Path.Combine(Fixture.NewDrive(), "update");
            Directory.CreateDirectory(updateDir);
            File.WriteAllText(Path.Combine(appDir, "readme.txt"), "old");
            File.WriteAllText(Path.Combine(updateDir, "readme.txt"), "new");
            File.WriteAllText(Path.Combine(updateDir, "notes.txt"), "added");
            Directory.CreateDirectory(Path.Combine(updateDir, "lang"));
            File.WriteAllText(Path.Combine(updateDir, "lang", "de.txt"), "deutsch");

            // A successful update shows two windows, each closed by the timer.
            Assert.Equal(2, RunUpdater("-a", appDir, "-u", updateDir));
            Assert.Equal("new", File.ReadAllText(Path.Combine(appDir, "readme.txt")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(appDir, "notes.txt")));
            Assert.Equal("deutsch", File.ReadAllText(Path.Combine(appDir, "lang", "de.txt")));
            // The update overwrites old files, adds new files and subfolders, and removes the
            // update folder.
            Assert.False(Directory.Exists(updateDir));
            Assert.Contains("Update is Complete.", UpdateLog());
            WaitForSelveVel();
            Assert.Single(SelveVelProcesses());
            Assert.True(Running(Global_Vars.SERVICE));
            Assert.True(Running(Global_Vars.VSCSERVICE));
        }

        [Fact]
        public void FailedCopyKeepsTheUpdateFolder()
        {
            string updateDir = Path.Combine(Fixture.NewDrive(), "update");
            Directory.CreateDirectory(updateDir);
            Directory.CreateDirectory(Path.Combine(updateDir, "lang"));
            File.WriteAllText(Path.Combine(updateDir, "lang", "de.txt"), "deutsch");
            // A file named lang stands where the update brings a folder, so moving it fails.
            File.WriteAllText(Path.Combine(appDir, "lang"), "a file where the update has a folder");

            Assert.Equal(2, RunUpdater("-a", appDir, "-u", updateDir));
            Assert.True(File.Exists(Path.Combine(updateDir, "lang", "de.txt")));
            Assert.Contains("An error has occurred in moving files.", UpdateLog());
            Assert.DoesNotContain("Update is Complete.", UpdateLog());
        }

        [Fact]
        public void StartAndCloseCommands()
        {
            RunUpdater("-a", appDir, "-s");
            WaitForSelveVel();
            Assert.Single(SelveVelProcesses());
            Assert.True(Running(Global_Vars.SERVICE));

            // Under Mono a program's process is named after the runtime; started through a copy
            // of the runtime named SelveVel (README), it is found and ended by -c.
            string runtime = Path.Combine(appDir, "SelveVel");
            // /proc/self/exe is the runtime running the tests; copied as SelveVel beside the
            // program, the process it starts carries that name.
            File.Copy("/proc/self/exe", runtime);
            System.Diagnostics.Process named = System.Diagnostics.Process.Start(
                new System.Diagnostics.ProcessStartInfo(runtime, Path.Combine(appDir, "SelveVel.exe")) { UseShellExecute = false, WorkingDirectory = appDir });
            // There are two now: the one started by -s and the one started here, whose command
            // line also names SelveVel.exe.
            WaitForSelveVel(2);
            Assert.Equal(2, SelveVelProcesses().Count);
            RunUpdater("-a", appDir, "-c");
            // -c ends the renamed process within ten seconds and stops both services.
            Assert.True(named.WaitForExit(10000));
            Assert.False(Running(Global_Vars.SERVICE));
            Assert.False(Running(Global_Vars.VSCSERVICE));
            Assert.Contains("Starting closing test", UpdateLog());
        }

        [Fact]
        public void MissingUpdateFolderIsReported()
        {
            // Without -u the updater reports invalid info, still shows two windows and starts no
            // SelveVel.
            Assert.Equal(2, RunUpdater("-a", appDir));
            Assert.Contains("The info given is not valid.", UpdateLog());
            Assert.Empty(SelveVelProcesses());
        }
    }
}
