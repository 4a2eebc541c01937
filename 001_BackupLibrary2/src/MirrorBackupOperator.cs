/*
 * Chooses the files a mirror run copies and records conflicts for the user. A path with no
 * existing destination file is always taken. When the destination exists, the two hashes are
 * compared: equal hashes mean there is nothing to do. Different hashes are settled by last write
 * time: a newer source is taken, and an older one raises a Mirror FileError. DoBackup and
 * ProcessErrors defer to the base class.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.IO.Compression;

namespace BackupLibrary2
{
    class MirrorBackupOperator : BackupOperator
    {
        public MirrorBackupOperator(BackupOption[] inOptions,string inTempDir) : base(inOptions, inTempDir)
        {
            backupType = BackupType.Mirror;
        }

        protected override bool GetFilesToBackup(List<string> inFiles, out List<BackupFile> files)
        {
            bool result = true;
            files = new List<BackupFile>();
            // Only files that are taken or in conflict add to backupSize; skipped and matching
            // files do not.
            backupSize = 0;

            BackupFile backupFile;
            string backupFileSrcDir, backupFileSrcpath, backupFileExtension;

            foreach (string file in inFiles)
            {
                backupFile = new BackupFile(file, absolutePath, source);
                if (!compress) backupFile.SetDestDir(destination);
                if (vss) backupFile.SetVss(vssSourceDir);

                backupFileSrcDir = backupFile.GetSrcDir();
                backupFileSrcpath = backupFile.GetSrcFile();
                backupFileExtension = backupFile.GetExtension();

                if (!ContainedInIgnoreList(backupFileSrcDir, backupFileSrcpath, backupFileExtension))
                {
                    if (!Copy.IsSymbolic(backupFile.GetSrcFile()) || keepSymbolic)
                    {
                        if (File.Exists(backupFile.GetDestFile()))
                        {
                            FileInfo srcFileInfo, destFileInfo;

                            byte[] srcFileHash = Copy.GetHash(backupFile.GetSrcFile());
                            byte[] destFileHash = Copy.GetHash(backupFile.GetDestFile());

                            // Hashes are compared first, so files with the same content are
                            // skipped even when their timestamps differ.
                            if (!Copy.CompareHashes(srcFileHash, destFileHash))
                            {
                                srcFileInfo = new FileInfo(backupFile.GetSrcFile());
                                destFileInfo = new FileInfo(backupFile.GetDestFile());

                                // When the content differs but the write times are equal, neither
                                // branch runs, so the file is neither copied nor reported.
                                if (srcFileInfo.LastWriteTime > destFileInfo.LastWriteTime)
                                {
                                    backupSize += new FileInfo(backupFile.GetSrcFile()).Length;
                                    backupFile.SetDestDir(destination);
                                    files.Add(backupFile);
                                }
                                else if (srcFileInfo.LastWriteTime < destFileInfo.LastWriteTime)
                                {
                                    backupSize += new FileInfo(backupFile.GetSrcFile()).Length;
                                    // This exact text makes FileError offer Keep destination, Keep
                                    // source, ignore and keep both.
                                    backupFile.SetError("Source File is older than the file in destination.");

                                    // Created on the first conflict; errors already in the list
                                    // are kept.
                                    if (fileErrors == null) fileErrors = new List<FileError>();

                                    FileError error = new FileError(backupFile.GetSrcFile(), backupFile.GetDestFile(), backupFile.GetError(), FileErrorType.Mirror, verify);
                                    fileErrors.Add(error);
                                    
                                    // The loop keeps going so every conflict is collected, but the
                                    // method then returns false.
                                    result = false;
                                }
                            }
                        }
                        else
                        {
                            backupSize += new FileInfo(backupFile.GetSrcFile()).Length;
                            files.Add(backupFile);
                        }
                    }
                    else
                    {
                        symbolicfiles.Add(backupFile.GetSrcFile());
                    }
                }
            }            

            return result;
        }

        protected override bool DoBackup(List<BackupFile> backupFiles)
        {
            return base.DoBackup(backupFiles);
        }

        public override bool ProcessErrors(List<FileError> inHandledErrors)
        {
            return base.ProcessErrors(inHandledErrors);
        }
    }
}
