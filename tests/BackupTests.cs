/*
 * Runs ScheduledBackup end to end on a throwaway folder tree built by Fixture, checking the files,
 * zips, logs and history each run leaves behind. Every job from Fixture.Backup starts with a
 * source holding a.txt and sub\b.txt, a destination dst and a deleted folder, so the expected
 * paths below come from those. Several tests call PerformBackup more than once on the same job.
 * They rely on state the job keeps between runs: the rotation through BackupTypes, PastBackups and
 * the keep limits.
 */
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
            // PerformBackup returns true on success. A full backup of a job named "job" lands in
            // dst\job and keeps the source's subfolders. Passing true lets the run finish itself;
            // HistoryIsSavedAndOldestFullBackupsDeleted passes false and finishes the run with
            // CompleteBackup instead.
            Assert.True(backup.PerformBackup(true));
            Assert.Equal("file a", File.ReadAllText(drive + @"\dst\job\a.txt"));
            Assert.Equal("file b in sub", File.ReadAllText(drive + @"\dst\job\sub\b.txt"));
        }
    
        [Fact]
        public void MirrorDeleteMovesFilesDeletedFromSource()
        {
            string drive = Fixture.NewDrive();
            Application_Settings settings = Fixture.Settings(drive);
            ScheduledBackup backup = Fixture.Backup(settings, drive, BackupType.MirrorDelete);
            // Adds sub\deep with two files before the first run, so the later deletes have a
            // nested folder to empty out.
            Directory.CreateDirectory(backup.SourceDir + @"\sub\deep");
            File.WriteAllText(backup.SourceDir + @"\sub\deep\c.txt", "file c");
            File.WriteAllText(backup.SourceDir + @"\sub\deep\d.txt", "file d");
            Assert.True(backup.PerformBackup(true));
            // A mirror writes straight into dst, without the job-name subfolder that the full
            // backup above adds.
            Assert.Equal("file a", File.ReadAllText(drive + @"\dst\a.txt"));
            Assert.Equal("file b in sub", File.ReadAllText(drive + @"\dst\sub\b.txt"));
            Assert.Equal("file c", File.ReadAllText(drive + @"\dst\sub\deep\c.txt"));

            // Deletes one file at the top and one two levels down. The next run must drop both
            // from the mirror, keep their siblings, and move a.txt exactly once to somewhere under
            // the deleted folder.
            File.Delete(backup.SourceDir + @"\a.txt");
            File.Delete(backup.SourceDir + @"\sub\deep\c.txt");
            backup.PerformBackup(true);
            Assert.False(File.Exists(drive + @"\dst\a.txt"));
            Assert.False(File.Exists(drive + @"\dst\sub\deep\c.txt"));
            Assert.True(File.Exists(drive + @"\dst\sub\deep\d.txt"));
            Assert.True(File.Exists(drive + @"\dst\sub\b.txt"));
            Assert.Single(Directory.GetFiles(drive + @"\deleted", "a.txt", SearchOption.AllDirectories));

            // A folder deleted from the source twice replaces its copy in the deleted folder.
            for (int run = 0; run < 2; run++)
            {
                Directory.Delete(backup.SourceDir + @"\sub\deep", true);
                backup.PerformBackup(true);
                Assert.False(Directory.Exists(drive + @"\dst\sub\deep"));
                Assert.True(File.Exists(drive + @"\deleted\sub\deep\d.txt"));
                // Recreating the folder at the end of each pass makes the second pass delete the
                // same folder again while the first pass's copy is still under deleted.
                Directory.CreateDirectory(backup.SourceDir + @"\sub\deep");
                File.WriteAllText(backup.SourceDir + @"\sub\deep\d.txt", "file d");
            }

            // Keeping symbolic links, the folders still in the source stay in the mirror.
            settings.IncludeJunctions = true;
            // The flag is set on the settings object and handed back to the job through
            // UpdateSettings. Two runs in a row, with nothing removed from the source, must leave
            // d.txt in the mirror.
            backup.UpdateSettings(settings);
            backup.PerformBackup(true);
            backup.PerformBackup(true);
            Assert.True(File.Exists(drive + @"\dst\sub\deep\d.txt"));
        }

        [Fact]
        public void RotationTakesNextTypeOnSecondRun()
        {
            string drive = Fixture.NewDrive();
            // BackupTypes lists Full then Mirror. After one run NextBackupType reads Mirror, and
            // after two runs the history holds one run of each type, in that order.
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
            // The destination is created first. Assert.Single then requires the archive run to
            // leave exactly one file, the zip, directly in dst.
            Directory.CreateDirectory(drive + @"\dst");
            Assert.True(backup.PerformBackup(true));
            string zip = Assert.Single(Directory.GetFiles(drive + @"\dst"));
            using (ZipFile archive = ZipFile.Read(zip))
            {
                Assert.Contains(archive.Entries, e => e.FileName.EndsWith("a.txt"));
                // Zip entry names use '/' and keep the source subfolder, so b.txt is matched as
                // sub/b.txt.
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
            // The name is qualified because Ionic.Zip, also imported, has its own
            // EncryptionAlgorithm.
            backup.EncryptAlg = LandaRix.EncryptionAlgorithm.WinZipAes256;
            backup.ArchivePassword = "secret";
            Assert.True(backup.PerformBackup(true));
            using (ZipFile archive = ZipFile.Read(Directory.GetFiles(drive + @"\dst")[0]))
            {
                ZipEntry entry = archive.Entries.First(e => e.FileName.EndsWith("a.txt"));
                // ThrowsAny accepts any ZipException subtype when extracting without a password.
                // The same entry then extracts with the job's password to the original bytes.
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
            // The fixture settings have CheckCRC on and a new job has Verify on, so these asserts
            // guard the precondition that the run takes the checked-copy path.
            Assert.True(settings.CheckCRC);
            ScheduledBackup backup = Fixture.Backup(settings, drive, BackupType.Full);
            Assert.True(backup.Verify);
            backup.ShareLog = true;
            List<string> log = new List<string>();
            backup.logEvent += (s, e) => log.Add(e.Message);
            backup.progressEvent += (s, e) => { };
            // A zero-length file is copied along with the fixture files.
            File.WriteAllText(backup.SourceDir + @"\empty.txt", "");
            Assert.True(backup.PerformBackup(true));
            // String.Contains is case-sensitive, so only a lowercase "verify" in a logged message
            // would fail the second assert.
            Assert.Contains(log, line => line.Contains("Copy successfully finished"));
            Assert.DoesNotContain(log, line => line.Contains("verify"));
        }

        [Fact]
        public void HistoryIsSavedAndOldestFullBackupsDeleted()
        {
            string drive = Fixture.NewDrive();
            Application_Settings settings = Fixture.Settings(drive);
            ScheduledBackup backup = Fixture.Backup(settings, drive, BackupType.Full);
            // Time stamps give each run its own folder under dst. With a limit of one full backup,
            // the second full run must remove the first run's folder.
            backup.UseTimeStamps = true;
            backup.FullBackupsToKeep = 1;
            backup.PerformBackup(true);
            string first = Directory.GetDirectories(drive + @"\dst").Single();
            // Waits just over a second, so the two runs start in different seconds.
            Thread.Sleep(1100);
            // A run whose caller completes it, as the history records it then.
            backup.PerformBackup(false);
            // Finishes the run begun with false, passing the job's own NextBackupTime. The first
            // folder is checked as gone only after this call.
            backup.CompleteBackup(backup.NextBackupTime);
            Assert.False(Directory.Exists(first));
            string second = Directory.GetDirectories(drive + @"\dst").Single();

            // a.txt is deleted from the source before the history is read back, so a.txt in
            // FilesInBackup must come from the .zbi file (named by BackupID under SettingsDir),
            // not from the source.
            File.Delete(backup.SourceDir + @"\a.txt");
            ScheduledBackup read = new ScheduledBackup(settings.SettingsDir + @"\" + backup.BackupID + ".zbi", false, settings);
            SavedBackup saved = Assert.Single(read.PastBackups);
            Assert.Equal("Full", saved.Type);
            Assert.Equal(backup.PastBackups[0].BackupName, saved.BackupName);
            Assert.Contains(saved.FilesInBackup, f => f.EndsWith(@"\a.txt"));
            // DeleteBackup(true) must report success and remove the second backup's folder from
            // disk.
            Assert.True(saved.DeleteBackup(true));
            Assert.False(Directory.Exists(second));

            // After a reset the next backup is kept, whatever the limit.
            File.WriteAllText(backup.SourceDir + @"\a.txt", "file a");
            // a.txt was restored first, so this run has the original source. After it, history and
            // dst each hold one entry, since the second folder was already deleted above.
            backup.ResetHistory();
            backup.PerformBackup(true);
            Assert.Single(backup.PastBackups);
            Assert.Single(Directory.GetDirectories(drive + @"\dst"));
        }

        [Fact]
        public void IncrementalAndDifferentialRunAfterAFullBackup()
        {
            string drive = Fixture.NewDrive();
            // Three runs cycle through Full, Incremental and Differential, with at most one
            // differential kept.
            ScheduledBackup backup = Fixture.Backup(Fixture.Settings(drive), drive, BackupType.Full, BackupType.Incremental, BackupType.Differential);
            backup.TypeInName = true;
            backup.DifferentialBackupsToKeep = 1;
            backup.PerformBackup(true);
            backup.PerformBackup(true);
            backup.PerformBackup(true);
            Assert.Equal(new[] { "Full", "Incremental", "Differential" }, backup.PastBackups.ConvertAll(p => p.Type));
            // With TypeInName set, the full run's folder is the job name and type joined by '-'.
            Assert.True(File.Exists(drive + @"\dst\job-Full\sub\b.txt"));

            // A deleted differential is no longer counted, so the next one is kept.
            backup.DeleteSavedBackup(2, true);
            backup.PerformBackup(true);
            backup.PerformBackup(true);
            backup.PerformBackup(true);
            Assert.Contains("Differential", backup.PastBackups.ConvertAll(p => p.Type));
        }
    }
}
