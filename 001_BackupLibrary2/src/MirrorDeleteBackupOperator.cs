using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.IO.Compression;
using System.Runtime;

namespace BackupLibrary2
{
    /// <summary>
    /// Mirrors the source to the destination, then moves destination folders and files that no
    /// longer exist at the source into a deleted folder instead of removing them.
    /// </summary>
    class MirrorDeleteBackupOperator : BackupOperator
    {
        public MirrorDeleteBackupOperator(BackupOption[] inOptions, string inTempDir) : base(inOptions, inTempDir)
        {
            backupType = BackupType.MirrorDelete;
        }

        /// <summary>
        /// Picks the files to copy. New files are always added. Existing files are compared by hash
        /// and are recopied only when the source is newer. When the source is older, a Mirror
        /// FileError is recorded and the method returns false. Equal hashes, or different hashes
        /// with equal times, skip the file.
        /// </summary>
        protected override bool GetFilesToBackup(List<string> inFiles, out List<BackupFile> files)
        {
            bool result = true;
            files = new List<BackupFile>();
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

                            if (!Copy.CompareHashes(srcFileHash, destFileHash))
                            {
                                srcFileInfo = new FileInfo(backupFile.GetSrcFile());
                                destFileInfo = new FileInfo(backupFile.GetDestFile());

                                if (srcFileInfo.LastWriteTime > destFileInfo.LastWriteTime)
                                {
                                    backupSize += new FileInfo(backupFile.GetSrcFile()).Length;
                                    // The destination is set again here, so a file that already
                                    // exists is copied as a plain file even when compress is on.
                                    backupFile.SetDestDir(destination);
                                    files.Add(backupFile);
                                }
                                else if (srcFileInfo.LastWriteTime < destFileInfo.LastWriteTime)
                                {
                                    backupSize += new FileInfo(backupFile.GetSrcFile()).Length;
                                    backupFile.SetError("Source File is older than the file in destination.");

                                    if (fileErrors == null) fileErrors = new List<FileError>();

                                    FileError error = new FileError(backupFile.GetSrcFile(), backupFile.GetDestFile(), backupFile.GetError(), FileErrorType.Mirror, verify);
                                    fileErrors.Add(error);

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
            //There is no way to really delete files unless we do this.
            //So we move them where they can be deleted later.
            
            if (!Directory.Exists(delDir))
                Directory.CreateDirectory(delDir);

            // The copy runs first, so files that are new or updated at the source are already in
            // place when the destination is compared with the source.
            bool result = base.DoBackup(backupFiles);

            DeleteFilesNotInSrc(delDir);

            return result;
        }

        public override bool ProcessErrors(List<FileError> inHandledErrors)
        {
            return base.ProcessErrors(inHandledErrors);
        }

        private void DeleteFilesNotInSrc(string deletedFolder)
        {
            string tmp;

            List<string> allDesinationDirs = new List<string>(), savedDirs = new List<string>();

            List<string> tempList = new List<string>();
            List<string> destThreeList = new List<string>();

            
            // Builds a copy of the destination path with the first colon removed, so a drive path
            // such as "D:\Backup" becomes "D\Backup" and can sit as a subfolder under the deleted
            // folder. A path with no colon, such as a network share, is kept whole.
            tmp = destination.Substring(destination.IndexOf(":") + 1);
            string destinationDeletedTwo = destination.Remove(Math.Max(destination.IndexOf(":"), 0));
            destinationDeletedTwo += tmp;

            foreach (string str in dirList)
            {
                // Maps each source directory to its destination counterpart by plain text
                // replacement. Every occurrence of the source text is replaced, not just the
                // leading prefix. The long path prefix that GetDirs puts on subfolders is dropped
                // first, so the result compares with the listing of the destination below.
                tmp = str.Replace(@"\\?\", "").Replace(source, destination);
                allDesinationDirs.Add(tmp);
            }

            // Every level of the destination is checked here. Directories not matched to a
            // source directory or ignore entry are moved whole, and everything else has its
            // top-level files checked below.
            string[] allDestinationDirectories = Alphaleonis.Win32.Filesystem.Directory.GetDirectories(destination, "*", SearchOption.AllDirectories);

            foreach (string path in allDestinationDirectories)
            {
                // A folder below one that was moved already went with it.
                if (!Directory.Exists(path)) continue;
                if (!allDesinationDirs.Contains(path) && !ignoreDirs.Contains(path))
                {
                    // Strips the destination prefix and the separator, so "D:\Backup\Old" becomes
                    // "Old" and is moved to deletedFolder\Old. A folder of that name moved there by
                    // an earlier run is replaced.
                    tmp = path.Substring(destination.Length + 1);
                    tmp = deletedFolder + "\\" + tmp;
                    Directory.CreateDirectory(tmp.Remove(tmp.LastIndexOf("\\")));
                    if (Directory.Exists(tmp)) Directory.Delete(tmp, true);
                    Directory.Move(path, tmp);

                    WriteMessage($"Moved {path} to {tmp}", true, 2);

                    // Lists the files only after the move, so the paths refer to the deleted
                    // folder. The message rebuilds each original path from the part after
                    // deletedFolder.
                    string[] files = Directory.GetFiles(tmp, "*", SearchOption.AllDirectories);

                    foreach (string file in files)
                    {
                        tmp = file;
                        tmp = tmp.Substring(deletedFolder.Length + 1);

                        WriteMessage("Moved " + destination + @"\" + tmp + " to " + file, true, 2);
                    }
                }
                else
                {
                   
                    if (ignoreDirs.Contains(path))
                    {
                        continue;
                    }
                    else
                        savedDirs.Add(path);
                }
            }
            // The destination root is added so that the files at its top level are compared with
            // the source as well.
            savedDirs.Add(destination);
            foreach (string str in savedDirs)
            {
                var allTheFilesInDir = Directory.GetFiles(str, "*", SearchOption.TopDirectoryOnly);

                for (int i = 0; i < (allTheFilesInDir.Length); i++)
                {
                    tmp = allTheFilesInDir[i];
                    // Turns each destination path into a path relative to the destination, so it
                    // matches the relative source paths built below.
                    // Separators are made alike, since a listing can mix the two.
                    tmp = tmp.Substring(destination.Length + 1).Replace('/', '\\');
                    destThreeList.Add(tmp);
                }
            }

            String[] allSourceFiles = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
            for (int i = 0; i < allSourceFiles.Length; i++)
            {
                tmp = allSourceFiles[i];
                tmp = tmp.Substring(source.Length + 1).Replace('/', '\\');
                allSourceFiles[i] = tmp;
            }
            foreach (string h in allSourceFiles)
            {
                tempList.Add(h);
            }

            List<string> destThreeListDeletable = new List<string>();

            foreach (string val in destThreeList)
            {
                // A file is deletable only when its relative path is missing from the source and
                // not listed in ignoreDirs. The comparison is an exact, case-sensitive list
                // lookup.
                if (!tempList.Contains(val) && !ignoreDirs.Contains(val))
                {
                    destThreeListDeletable.Add(val);
                }
            }

            if (destThreeListDeletable.Count > 0)
            {
                WriteMessage("Deleting files in destination not in source", true, 0);
                if (!Directory.Exists(deletedFolder + "\\" + destinationDeletedTwo))
                    Directory.CreateDirectory(deletedFolder + "\\" + destinationDeletedTwo);
                foreach (string file in destThreeListDeletable)
                {
                    WriteMessage("Moved " + destination + "\\" + file + " to " + deletedFolder + "\\" + file, true, 2);
                    // Creates the nested parent folder first, because File.Move fails when the
                    // target folder does not exist.
                    Directory.CreateDirectory(Path.GetDirectoryName(deletedFolder + "\\" + destinationDeletedTwo + "\\" + file));
                    // The file is moved under deletedFolder\destinationDeletedTwo, while the log
                    // message above names deletedFolder\file. A copy moved there by an earlier run
                    // is replaced.
                    File.Delete(deletedFolder + "\\" + destinationDeletedTwo + "\\" + file);
                    File.Move(destination + "\\" + file, deletedFolder + "\\" + destinationDeletedTwo + "\\" + file);
                }
                WriteMessage("Deleting files in destination not in source has been completed.", true, 0);
            }
        }
    }
}
