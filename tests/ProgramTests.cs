/*
 * Runs the settings window, the backup handler and the daily log roll-over as the program joins
 * them, each on a fresh fixture drive. Window tests set controls found by name and call click
 * handlers through reflection. They then save the settings and load them into a new
 * Application_Settings to check what reached the file. Handler tests save two jobs, restart a
 * handler on the same folder and poll until the jobs have run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BackupLibrary2;
using INI;
using LandaRix;
using SelveVel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SelveVel's jobs, through the classes as its Program joins them: settings from
    /// SettingDir\appSettings.ini, the BackupHandler, and AppSettingsForm on those settings.
    /// </summary>
    public class ProgramTests
    {
        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too. Single throws if the name is missing or appears more
            // than once.
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Runs a button's click handler, as a click does (the designer disables some).</summary>
        private static void Click(Form form, string handler)
        {
            // Handlers are private instance methods found by name, called with a null sender.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        private static string SettingsFile(string drive)
        {
            // APPSETTINGSFILE is appended straight to the folder, so the constant carries its own
            // leading separator.
            return drive + @"\settings" + Application_Settings.APPSETTINGSFILE;
        }

        [Fact]
        public void WindowShowsTheSettingsAndEditsAreReadBackOnNextStart()
        {
            string drive = Fixture.NewDrive();
            Application_Settings settings = Fixture.Settings(drive);
            // The proxy set here makes the window show cboxUseProxy checked. Clearing the box must
            // save an empty Proxy, while the hot key must survive unchanged.
            settings.Proxy = "proxy.local:8080";
            settings.AppHotKeys = new HotKeys(new List<string> { "Ctrl+B" });
            using (AppSettingsForm form = new AppSettingsForm(settings))
            {
                Assert.Equal(drive + @"\settings", Find<TextBox>(form, "txtSettingsDir").Text);
                Assert.Equal(drive + @"\temp", Find<TextBox>(form, "txtTempDir").Text);
                // These are the values the window shows for fresh settings: a log folder under
                // settings\logs, full log detail, update checks on and "Admin" as the protected
                // user.
                Assert.Equal(drive + @"\settings\logs", Find<TextBox>(form, "txtLogDIr").Text);
                Assert.Equal((int)DetailLevel.All, Find<TrackBar>(form, "tbLogDetail").Value);
                Assert.True(Find<CheckBox>(form, "cboxCheckUpdates").Checked);
                Assert.Equal("Admin", Find<TextBox>(form, "txtProtectUser").Text);

                Find<CheckBox>(form, "cboxCheckUpdates").Checked = false;
                Find<TextBox>(form, "txtSMTPServer").Text = "mail.example";
                // The port box is emptied before 2525 is typed, so the window must cope with an
                // empty port along the way.
                Find<TextBox>(form, "txtSMTPPort").Text = "";
                Find<TextBox>(form, "txtSMTPPort").Text = "2525";
                Assert.True(Find<CheckBox>(form, "cboxUseProxy").Checked);
                Find<CheckBox>(form, "cboxUseProxy").Checked = false;
                Find<CheckBox>(form, "cboxPreventSleep").Checked = false;
                // OK must set DialogResult.OK and copy the edits into settings. The file is then
                // read back with "unused" as the other folders, and SettingsDir must still come
                // from the file.
                Click(form, "btnOK_Click");
                Assert.Equal(DialogResult.OK, form.DialogResult);
                settings.SaveSettings(SettingsFile(drive));

                Application_Settings read = new Application_Settings(SettingsFile(drive), "unused", "unused");
                Assert.False(read.CheckUpdates);
                Assert.Equal("mail.example", read.SMTPServer);
                Assert.Equal(2525, read.SMTPPort);
                Assert.False(read.PreventSleep);
                Assert.Equal(drive + @"\settings", read.SettingsDir);
                Assert.Equal("", read.Proxy);
                Assert.Equal(new[] { "Ctrl+B" }, read.AppHotKeys.ToList());
            }
        }

        [Fact]
        public void ServerButtonOpensTheServerDialogAndItsValuesReachTheSettings()
        {
            string drive = Fixture.NewDrive();
            Application_Settings settings = Fixture.Settings(drive);
            using (AppSettingsForm form = new AppSettingsForm(settings))
            {
                // The click handler below returns only after the server dialog closes. A WinForms
                // timer ticking on this thread's message loop therefore waits for the dialog to
                // open, stops itself so it acts once, fills the dialog and presses OK.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    NetServerSettingsForm dialog = Application.OpenForms.OfType<NetServerSettingsForm>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    timer.Stop();
                    // Index 2 of the server type list is expected to select
                    // ServerType.BackupServer.
                    Find<ComboBox>(dialog, "cboxServerType").SelectedIndex = 2;
                    Find<TextBox>(dialog, "txtFTPServerAddress").Text = "backup.example";
                    Find<TextBox>(dialog, "txtFTPServerPort").Text = "2121";
                    Find<TextBox>(dialog, "txtServerUser").Text = "bob";
                    Find<Button>(dialog, "btnOK").PerformClick();
                };
                timer.Start();
                Click(form, "btnNetSettings_Click");
                // The dialog's values must reach the same settings object the window was given.
                Assert.Equal(ServerType.BackupServer, settings.ServerTypeUsed);
                Assert.Equal("backup.example", settings.FTPServerAddress);
                Assert.Equal(2121, settings.FTPPort);
                Assert.Equal("bob", settings.FTPUser);
            }
        }

        [Fact]
        public void MailRecipientsAndRemoteUsersAreAddedAndRemoved()
        {
            string drive = Fixture.NewDrive();
            Application_Settings settings = Fixture.Settings(drive);
            using (AppSettingsForm form = new AppSettingsForm(settings))
            {
                foreach (string mail in new[] { "a@example", "b@example" })
                {
                    Find<TextBox>(form, "txtNewMailRecipient").Text = mail;
                    Click(form, "btnAddEmailRecipient_Click");
                }
                // Removes the first address, then clicks remove with nothing selected. Only
                // b@example must remain.
                Find<ListBox>(form, "lstEmailRecipients").SelectedIndex = 0;
                Click(form, "btnRemoveEmailRecipient_Click");
                Find<ListBox>(form, "lstEmailRecipients").SelectedIndex = -1;
                Click(form, "btnRemoveEmailRecipient_Click");
                foreach (string user in new[] { "ann", "ben" })
                {
                    Find<TextBox>(form, "txtRemoteUserName").Text = user;
                    Find<TextBox>(form, "txtRemotePassword").Text = user + "-pw";
                    Find<TextBox>(form, "txtRemoteComment").Text = "user " + user;
                    Click(form, "btnAddRemoteUser_Click");
                }
                // Index 1 is ben, the second user added, so only ann remains.
                Find<ListBox>(form, "lstRemoteUsers").SelectedIndex = 1;
                Click(form, "btnRemoveRemoteUser_Click");
                settings.SaveSettings(SettingsFile(drive));

                Application_Settings read = new Application_Settings(SettingsFile(drive), "unused", "unused");
                Assert.Equal(new[] { "b@example" }, read.EmailRecipients);
                RemoteUser ann = Assert.Single(read.RemoteUsers);
                Assert.Equal("ann", ann.UserName);
                Assert.Equal("user ann", ann.Comment);
                // The password is checked through VerifyPassword, not read back, and another
                // user's password must fail.
                Assert.True(ann.VerifyPassword("ann-pw"));
                Assert.False(ann.VerifyPassword("ben-pw"));
            }
        }

        private static ScheduledBackup WaitForRun(BackupHandler handler, string id)
        {
            // Polls up to 200 times at 100 ms, about 20 s, until the job has a history entry and
            // is not running. It returns the handler's current copy of the job.
            for (int i = 0; i < 200; i++)
            {
                ScheduledBackup backup = handler.GetBackup(id);
                if (backup.PastBackups.Count > 0 && !backup.Running)
                    return backup;
                Thread.Sleep(100);
            }
            throw new TimeoutException("The backup " + id + " did not run.");
        }

        [Fact]
        public void SavedBackupsLoadAtStartAndRunAtStartAndOnTheTimer()
        {
            string drive = Fixture.NewDrive();
            string settingDir = drive + @"\settings";
            // The first start, when the settings folder is not there yet.
            BackupHandler handler = new BackupHandler(false, settingDir, drive + @"\temp", false, "SelveVel");
            Application_Settings settings = Fixture.Settings(drive);
            ScheduledBackup startUp = Fixture.Backup(settings, drive, BackupType.Full);
            startUp.Frequency = BackupFrequency.OnStartUp;
            ScheduledBackup timed = Fixture.Backup(settings, drive, BackupType.Full);
            timed.BackupName = "timed";
            timed.Frequency = BackupFrequency.Daily;
            timed.Days.Add(DateTime.Today.DayOfWeek);
            handler.AddBackup(startUp);
            handler.AddBackup(timed);
            // The timer is stopped before Dispose, and disposing must leave the handler's backup
            // list file in the settings folder.
            handler.StopTimer();
            handler.Dispose();
            Assert.True(File.Exists(settingDir + @"\SelveVelbackProcessor.ini"));

            // A second handler on the same folder must load both jobs and run the start-up job by
            // itself, writing the copy and its job.log under dst\job. The daily job must not have
            // run yet.
            handler = new BackupHandler(false, settingDir, drive + @"\temp", false, "SelveVel");
            Assert.Equal(2, handler.Count);
            ScheduledBackup ran = WaitForRun(handler, startUp.BackupID);
            Assert.True(File.Exists(drive + @"\dst\job\a.txt"));
            Assert.True(File.Exists(drive + @"\dst\job\.SelveVel\job.log"));
            Assert.Empty(handler.GetBackup(timed.BackupID).PastBackups);

            // After ComputeNextBackupTimes, the daily job, with today's weekday in Days, is
            // expected to run within the wait.
            handler.ComputeNextBackupTimes();
            ran = WaitForRun(handler, timed.BackupID);
            Assert.True(File.Exists(drive + @"\dst\timed\a.txt"));
            handler.StopTimer();
            handler.Dispose();

            // The job's .zbi file must name its last full backup "timed". Reading it back gives
            // one history entry and a next run time in the future.
            INIReader zbi = new INIReader(settingDir + @"\" + timed.BackupID + ".zbi");
            zbi.ReadFile();
            Assert.Equal("timed", zbi.GetVar("lastFullBackup"));
            ScheduledBackup read = new ScheduledBackup(settingDir + @"\" + timed.BackupID + ".zbi", false, settings);
            Assert.Single(read.PastBackups);
            Assert.True(read.NextBackupTime > DateTime.Now);
        }

        [Fact]
        public void DailyLogRollsOverInTheLogFolder()
        {
            string drive = Fixture.NewDrive();
            Application_Settings settings = Fixture.Settings(drive);
            settings.LogDir = drive + @"\logs";
            Directory.CreateDirectory(settings.LogDir);
            BackupProcessor processor = new BackupProcessor(settings, "SelveVel");
            // logDateTime is private, so reflection backdates it by a day before
            // RunScheduledBackups.
            typeof(BackupProcessor).GetField("logDateTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(processor, DateTime.Now.AddDays(-1));
            processor.RunScheduledBackups();
            processor.Dispose();
            // The rolled log is expected in LogDir, with none under settings\logs.
            Assert.Empty(Directory.GetFiles(settings.SettingsDir + @"\logs"));
            Assert.Single(Directory.GetFiles(settings.LogDir));
        }
    }
}
