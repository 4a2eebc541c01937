using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ionic.Zip;
using BackupLibrary2;
using LandaRix;
using Xunit;

namespace Tests
{
    public class BackupTests
    {
        [Fact]
        public void FullBackupCopiesFiles()
        {
            string drive = Fixture.NewDrive();
            ScheduledBackup backup = Fixture.Backup(Fixture.Settings(drive), drive, BackupType.Full);
            Assert.True(backup.PerformBackup(true));
            Assert.Equal("file a", File.ReadAllText(drive + @"\dst\job\a.txt"));
            Assert.Equal("file b in sub", File.ReadAllText(drive + @"\dst\job\sub\b.txt"));
        }
    
        [Fact]
        public void MirrorDeleteMovesFilesDeletedFromSource()
        {
            string drive = Fixture.NewDrive();
            ScheduledBackup backup = Fixture.Backup(Fixture.Settings(drive), drive, BackupType.MirrorDelete);
            Assert.True(backup.PerformBackup(true));
            Assert.Equal("file a", File.ReadAllText(drive + @"\dst\a.txt"));
            Assert.Equal("file b in sub", File.ReadAllText(drive + @"\dst\sub\b.txt"));

            File.Delete(backup.SourceDir + @"\a.txt");
            backup.PerformBackup(true);
            Assert.False(File.Exists(drive + @"\dst\a.txt"));
            Assert.True(File.Exists(drive + @"\dst\sub\b.txt"));
            Assert.Single(Directory.GetFiles(drive + @"\deleted", "a.txt", SearchOption.AllDirectories));
        }

        [Fact]
        public void RotationTakesNextTypeOnSecondRun()
        {
            string drive = Fixture.NewDrive();
            ScheduledBackup backup = Fixture.Backup(Fixture.Settings(drive), drive, BackupType.Full, BackupType.Mirror);
            backup.TypeInName = true;
            backup.PerformBackup(true);
            Assert.Equal("Mirror", backup.NextBackupType);
            backup.PerformBackup(true);
            Assert.Equal(new[] { "Full", "Mirror" }, backup.PastBackups.ConvertAll(p => p.Type));
        }
    
        [Fact]
        public void CompressedBackupWritesOneZipWithTheFiles()
        {
            string drive = Fixture.NewDrive();
            ScheduledBackup backup = Fixture.Backup(Fixture.Settings(drive), drive, BackupType.Full);
            backup.Archive = true;
            Directory.CreateDirectory(drive + @"\dst");
            Assert.True(backup.PerformBackup(true));
            string zip = Assert.Single(Directory.GetFiles(drive + @"\dst"));
            using (ZipFile archive = ZipFile.Read(zip))
            {
                Assert.Contains(archive.Entries, e => e.FileName.EndsWith("a.txt"));
                Assert.Contains(archive.Entries, e => e.FileName.EndsWith("sub/b.txt"));
            }
        }

        [Fact]
        public void EncryptedZipNeedsThePassword()
        {
            string drive = Fixture.NewDrive();
            ScheduledBackup backup = Fixture.Backup(Fixture.Settings(drive), drive, BackupType.Full);
            backup.Archive = true;
            Directory.CreateDirectory(drive + @"\dst");
            backup.Encrypt = true;
            backup.EncryptAlg = LandaRix.EncryptionAlgorithm.WinZipAes256;
            backup.ArchivePassword = "secret";
            Assert.True(backup.PerformBackup(true));
            using (ZipFile archive = ZipFile.Read(Directory.GetFiles(drive + @"\dst")[0]))
            {
                ZipEntry entry = archive.Entries.First(e => e.FileName.EndsWith("a.txt"));
                Assert.ThrowsAny<ZipException>(() => entry.Extract(new MemoryStream()));
                MemoryStream data = new MemoryStream();
                entry.ExtractWithPassword(data, "secret");
                Assert.Equal("file a", Encoding.ASCII.GetString(data.ToArray()));
            }
        }

        [Fact]
        public void VerifiedCopyIsChecked()
        {
            string drive = Fixture.NewDrive();
            Application_Settings settings = Fixture.Settings(drive);
            Assert.True(settings.CheckCRC);
            ScheduledBackup backup = Fixture.Backup(settings, drive, BackupType.Full);
            Assert.True(backup.Verify);
            backup.ShareLog = true;
            List<string> log = new List<string>();
            backup.logEvent += (s, e) => log.Add(e.Message);
            backup.progressEvent += (s, e) => { };
            Assert.True(backup.PerformBackup(true));
            Assert.Contains(log, line => line.Contains("Copy successfully finished"));
            Assert.DoesNotContain(log, line => line.Contains("verify"));
        }

        [Fact]
        public void HistoryIsSavedAndOldestFullBackupsDeleted()
        {
            string drive = Fixture.NewDrive();
            Application_Settings settings = Fixture.Settings(drive);
            ScheduledBackup backup = Fixture.Backup(settings, drive, BackupType.Full);
            backup.UseTimeStamps = true;
            backup.FullBackupsToKeep = 1;
            backup.PerformBackup(true);
            string first = Directory.GetDirectories(drive + @"\dst").Single();
            Thread.Sleep(1100);
            backup.PerformBackup(true);
            Assert.False(Directory.Exists(first));
            Assert.Single(Directory.GetDirectories(drive + @"\dst"));

            ScheduledBackup read = new ScheduledBackup(settings.SettingsDir + @"\" + backup.BackupID + ".zbi", false, settings);
            SavedBackup saved = Assert.Single(read.PastBackups);
            Assert.Equal("Full", saved.Type);
            Assert.Equal(backup.PastBackups[0].BackupName, saved.BackupName);
        }

        [Fact]
        public void IncrementalAndDifferentialRunAfterAFullBackup()
        {
            string drive = Fixture.NewDrive();
            ScheduledBackup backup = Fixture.Backup(Fixture.Settings(drive), drive, BackupType.Full, BackupType.Incremental, BackupType.Differential);
            backup.TypeInName = true;
            backup.PerformBackup(true);
            backup.PerformBackup(true);
            backup.PerformBackup(true);
            Assert.Equal(new[] { "Full", "Incremental", "Differential" }, backup.PastBackups.ConvertAll(p => p.Type));
            Assert.True(File.Exists(drive + @"\dst\job-Full\sub\b.txt"));
        }
    }
}
