/*
 * Chooses the files for a differential run and hands them to the shared backup in the base class.
 * For each path it builds a BackupFile, sets its destination directory when not compressing, and
 * calls SetVss when vss is set. It then adds the file's length to backupSize and drops the file if
 * the ignore list matches. A symbolic link is only recorded in symbolicfiles unless keepSymbolic
 * is set. Every other file joins sourceFiles, and joins the backup list only when GetArchiveStatus
 * is true.
 */
namespace BackupLibrary2
{
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Security.Cryptography;

    internal class DifferentialBackupOperator : BackupOperator
    {
        public DifferentialBackupOperator(BackupOption[] inOptions, string inTempDir) : base(inOptions, inTempDir)
        {
            this.backupType = BackupType.Differential;
        }

        protected override bool DoBackup(List<BackupFile> backupFiles)
        {
            return base.DoBackup(backupFiles);
        }

        protected override bool GetFilesToBackup(List<string> inFiles, out List<BackupFile> files)
        {
            files = new List<BackupFile>();
            this.sourceFiles = new List<BackupFile>();
            this.backupSize = 0L;
            foreach (string str in inFiles)
            {
                BackupFile item = new BackupFile(str, this.absolutePath, this.source);
                if (!this.compress)
                {
                    item.SetDestDir(this.destination);
                }
                if (this.vss)
                {
                    item.SetVss(this.vssSourceDir);
                }
                // Counted before the ignore check, so ignored files and links also add to
                // backupSize.
                this.backupSize += item.Info.Length;
                string backupFileSrcDir = item.GetSrcDir();
                string backupFileSrcpath = item.GetSrcFile();
                string backupFileExtension = item.GetExtension();
                if (!this.ContainedInIgnoreList(backupFileSrcDir, backupFileSrcpath, backupFileExtension))
                {
                    if (!Copy.IsSymbolic(item.GetSrcFile()) || this.keepSymbolic)
                    {
                        if (item.GetArchiveStatus())
                        {
                            files.Add(item);
                        }
                        this.sourceFiles.Add(item);
                        continue;
                    }
                    this.symbolicfiles.Add(item.GetSrcFile());
                }
            }
            return true;
        }
    }
}
