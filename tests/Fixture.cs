using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BackupLibrary2;
using INI;
using LandaRix;

namespace Tests
{
    /// <summary>
    /// Folders for a test: a new folder under the temp folder holding "C:", so that every path
    /// carries the drive colon the backup code splits on (paths are '\'-joined, see README).
    /// </summary>
    static class Fixture
    {
        public static string NewDrive()
        {
            string drive = Path.Combine(Path.GetTempPath(), "bk" + Guid.NewGuid().ToString("N").Substring(0, 8), "C:");
            Directory.CreateDirectory(drive);
            return drive;
        }

        /// <summary>A source folder with a file in it and one in a subfolder.</summary>
        public static string NewSource(string drive)
        {
            string src = drive + @"\src";
            Directory.CreateDirectory(src + @"\sub");
            File.WriteAllText(src + @"\a.txt", "file a");
            File.WriteAllText(src + @"\sub\b.txt", "file b in sub");
            return src;
        }

        /// <summary>Polls every 100 ms, for up to 10 s, until done holds.</summary>
        public static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(100);
        }

        /// <summary>Settings in the SettingDir that the KeyFolders.ini beside the programs names, where the services read.</summary>
        public static Application_Settings ServiceSettings()
        {
            INIReader keyFolders = new INIReader(AppDomain.CurrentDomain.BaseDirectory + @"\KeyFolders.ini");
            keyFolders.ReadFile();
            string settingDir = (string)keyFolders.GetVar("SettingDir");
            return new Application_Settings(settingDir + Application_Settings.APPSETTINGSFILE, settingDir, (string)keyFolders.GetVar("TempDir"));
        }

        /// <summary>
        /// SelveVel's backup list in the settings' folder, saved as SelveVel saves it on exit.
        /// README asks for it before the services start: without it CyneVio ends at once.
        /// </summary>
        public static void SaveSelveVelBackupList(Application_Settings settings)
        {
            BackupProcessor processor = new BackupProcessor(settings, "SelveVel");
            processor.SaveSettings();
            processor.Dispose();
        }

        public static Application_Settings Settings(string drive)
        {
            return new Application_Settings(drive + @"\settings" + Application_Settings.APPSETTINGSFILE, drive + @"\settings", drive + @"\temp");
        }

        public static ScheduledBackup Backup(Application_Settings settings, string drive, params BackupType[] types)
        {
            ScheduledBackup backup = new ScheduledBackup(Guid.NewGuid().ToString("N"), "SelveVel", false, settings);
            backup.BackupName = "job";
            backup.BackupTypes = types;
            backup.Time = "23:59:00";
            backup.Frequency = BackupFrequency.Manual;
            backup.Days = new List<DayOfWeek>();
            backup.SourceDir = NewSource(drive);
            backup.BackupDirectory = drive + @"\dst";
            backup.DeleteDir = drive + @"\deleted";
            backup.IgnoreDirs = new List<string>();
            backup.IgnoreFiles = new List<string>();
            backup.IgnoreExtensions = new List<string>();
            backup.CompressionLevel = CompressLevel.Default;
            backup.EncryptAlg = LandaRix.EncryptionAlgorithm.None;
            backup.ArchivePassword = "";
            return backup;
        }
    }
}
