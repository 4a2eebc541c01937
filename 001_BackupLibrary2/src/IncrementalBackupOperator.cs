/*
 * Chooses the files for an incremental run and, through Finish, calls ClearArchiveBit on the files
 * that went through. Selection matches the differential operator. Each path becomes a BackupFile,
 * and its length is added to backupSize. Ignored paths are dropped, and symbolic links are set
 * aside in symbolicfiles unless keepSymbolic is set. The rest go into sourceFiles, and those whose
 * GetArchiveStatus is true also go into the backup list that DoBackup passes to the base class.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO.Compression;

namespace BackupLibrary2
{
    class IncrementalBackupOperator : BackupOperator
    {            
        
        public IncrementalBackupOperator(BackupOption[] inOptions, string inTempDir) : base(inOptions, inTempDir)
        {
            backupType = BackupType.Incremental;
        }

        protected override bool GetFilesToBackup(List<string> inFiles, out List<BackupFile> files)
        {   
            files = new List<BackupFile>();
            sourceFiles = new List<BackupFile>();
            backupSize = 0;

            BackupFile backupFile;
            string backupFileSrcDir, backupFileSrcpath, backupFileExtension;

            foreach (string file in inFiles)
            {
                backupFile = new BackupFile(file, absolutePath, source);
                if (!compress) backupFile.SetDestDir(destination);
                if (vss) backupFile.SetVss(vssSourceDir);

                // Added before the ignore and link checks, so skipped files count toward
                // backupSize too.
                backupSize += backupFile.Info.Length;

                backupFileSrcDir = backupFile.GetSrcDir();
                backupFileSrcpath = backupFile.GetSrcFile();            
                backupFileExtension = backupFile.GetExtension();

                if (!ContainedInIgnoreList(backupFileSrcDir, backupFileSrcpath, backupFileExtension))
                {                    
                    if (!Copy.IsSymbolic(backupFile.GetSrcFile()) || keepSymbolic)
                    {
                        // A file can be in sourceFiles without being backed up; only those with
                        // GetArchiveStatus true are copied.
                        if (backupFile.GetArchiveStatus())
                            files.Add(backupFile);

                        sourceFiles.Add(backupFile);
                    }
                    else
                    {
                        symbolicfiles.Add(backupFile.GetSrcFile());
                    }
                }
            }            

            return true;
        }

        protected override bool DoBackup(List<BackupFile> backupFiles)
        {            
            return base.DoBackup(backupFiles);
        }

        /// <summary>
        /// The archive bits are cleared before the base Finish runs, for the files of backupFiles
        /// whose copy did not fail; a failed file keeps its bit, so the next run takes it again.
        /// </summary>
        public override void Finish(string errorFile, string backupInfoFolder)
        {
            foreach(BackupFile file in backupFiles)
            {
                if (!CopyFailed(file))
                    file.ClearArchiveBit();
            }

            base.Finish(errorFile, backupInfoFolder);
        }
    }
}
