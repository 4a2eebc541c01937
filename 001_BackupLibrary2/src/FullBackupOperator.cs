using System.Collections.Generic;

namespace BackupLibrary2
{
    class FullBackupOperator : BackupOperator
    {
        //Constructors
        
        /// <summary>
        /// Constructs the Full Backup Operator, this is used mainly for checking what Files which will be used in the full backup.
        /// </summary>
        /// <param name="inOptions">The options for the Full backup process.</param>
        /// <param name="inTempDir">A temporary directory which is used when vssis used.</param>
        public FullBackupOperator(BackupOption[] inOptions, string inTempDir)
            : base(inOptions, inTempDir)
        {
            backupType = BackupType.Full;
        }

        /// <summary>
        /// Gets all the Files specified for this backup.
        /// </summary>
        /// <param name="inFiles">A list of all the files to be used in the backup, this is only related to source, meaning there wont be any files not in the source in this list.</param>
        /// <param name="files"> out parameter which is a list of all the files which will be used for the backup.</param>
        /// <returns>True always.</returns>
        protected override bool GetFilesToBackup(List<string> inFiles, out List<BackupFile> files)
        {
            // sourceFiles and backupSize are reset on each call, but symbolicfiles is only added
            // to.
            files = new List<BackupFile>();
            sourceFiles = new List<BackupFile>();
            backupSize = 0;

            BackupFile f;
            string dir, fil, ext;

            foreach (var file in inFiles)
            {
                f = new BackupFile(file, absolutePath, source);
                if (!compress)
                    f.SetDestDir(destination);
                if(vss)
                    f.SetVss(vssSourceDir);
                // Added before the ignore and symbolic checks, so the size also includes files
                // that will not be backed up.
                backupSize += f.Info.Length;

                dir = f.GetSrcDir();
                fil = f.GetSrcFile();
                ext = f.GetExtension();

                if (!(ContainedInIgnoreList(dir, fil, ext)))
                {
                    //Add file if it is sn't symbolic or if it is symbolic then only added if keepSymbolic is true.
                    if (!Copy.IsSymbolic(f.GetSrcFile()) || keepSymbolic)
                    {
                        files.Add(f);
                        sourceFiles.Add(f);
                    }
                    else
                    {
                        symbolicfiles.Add(f.GetSrcFile());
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
        /// Finishes the Backup and cleans up after 
        /// </summary>
        public override void Finish(string errorFile, string backupInfoFolder)
        {
            foreach (BackupFile f in backupFiles)
            {
                // A file whose copy failed keeps its bit, so the next incremental run takes it.
                if (!CopyFailed(f))
                    f.ClearArchiveBit();
            }

            base.Finish(errorFile, backupInfoFolder);
        }
    }
}
