using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace BackupLibrary2
{
    /// <summary>
    /// Copies files, or adds them to a zip archive, and keeps one running byte count, speed average
    /// and error list for each instance. Pause and abort are plain flags read inside busy loops, so
    /// they are meant to be set from another thread.
    /// </summary>
    public class Copy
    {
        #region Variables
        /// <summary>
        /// The length of the rates array for speed checking.
        /// </summary>
        private static int RATESLENGTH = 0;
        /// <summary>
        /// The length of the copybuffer to be used.
        /// </summary>
        private static int COPYBUFFER = 0;

        /// <summary>
        /// Year 1 marks "no sample yet". GetSpeed and GetTimeLeft test the year to detect the first
        /// call.
        /// </summary>
        private DateTime oldTime = new DateTime(0000);

        private long backupSize = 0;
        private long dataBackedup = 0;
        private long sizePercent = 0;
        /// <summary>
        /// Holds the MD5 of the bytes read during the last verified copy. CopyFile compares it with
        /// a hash of the written file.
        /// </summary>
        private byte[] hash1;
        

        private long timeRemaining = 0;
        private double currentSpeed = 0;
        /// <summary>
        /// Created while RATESLENGTH is still 0 on a first instance, then replaced in the
        /// constructor with the requested length.
        /// </summary>
        private double[] rates = new double[RATESLENGTH];
        private int rateIndex = 0;

        volatile bool pause = false;
        /// <summary>
        /// aborted reports a finished abort and is set only once a loop has seen abort. abort is
        /// the request itself.
        /// </summary>
        bool aborted = false;
        volatile bool abort = false;
        
        private List<FileError> errorFiles;
        private string errorMessage;

        private bool copyAttributes = false;
        private bool copyNtfsPermissions = false;
        private bool copyTimeStamp = false;

        /// <summary>
        /// Archiver that is used for archiving
        /// </summary>
        private Archiver2 archive;

        #endregion

        #region Events
        public event DataBackupEventHandler dataBackupEvent;
        public event DataCompressionEventHandler dataCompressEvent;
        public event LogEventHandler logEvent;
        public event ErrorBackupEventHandler errorEvent;
        
        #endregion

        #region Properties
        /// <summary>
        /// The error message which has occured.
        /// </summary>
        public string ErrorMessage
        {
            get 
            {
                return errorMessage;
            }

        }

        public List<FileError> Errors
        {
            get
            {
                return errorFiles;
            }
            set
            {
                errorFiles = value;
            }
        }

        /// <summary>
        /// The total size of the backup.
        /// </summary>
        public long BackupSize
        {
            get
            {
                return backupSize;
            }
            set
            {
                backupSize = value;
            }

        }

        /// <summary>
        /// Hash 1 Id used by the class.
        /// </summary>
        public byte[] Hash1
        {
            get { return hash1; }
        }

        /// <summary>
        /// If copying has been paused.
        /// </summary>
        public bool Paused
        {
            get
            {
                return pause;
            }
        }

        /// <summary>
        /// If the file copy has been aborted.
        /// </summary>
        public bool Aborted
        {
            get
            {
                return aborted;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for the copy class. Takes in the length for speed calculation and the length of the copy buffers.
        /// </summary>
        /// <param name="inRateLength">The length of the rate vector.</param>
        /// <param name="inCopyBufferSize">The size of the copy buffer.</param>
        public Copy(int inRateLength, int inCopyBufferSize)
        {
            // A rate length of zero makes the modulo in GetSpeed divide by zero on its first
            // sample.
            RATESLENGTH = inRateLength;
            COPYBUFFER = inCopyBufferSize;
            rates = new double[RATESLENGTH];

            copyAttributes = false;
            copyNtfsPermissions = false;
            copyTimeStamp = false;

        }

        /// <summary>
        /// Constructor for the copy class. Takes in the length for speed calculation and the length of the copy buffers.
        /// </summary>
        /// <param name="inRateLength">The length of the rate vector.</param>
        /// <param name="inCopyBufferSize">The size of the copy buffer.</param>
        /// <param name="copyAttributes">if attributes should be copied</param>
        /// <param name="copyNtfsPermissions">if NTFS-Permissions should be copied</param>
        /// <param name="copyTimeStamp">If timestamp should be copied</param>
        public Copy(int inRateLength, int inCopyBufferSize, bool copyAttributes, bool copyNtfsPermissions, bool copyTimeStamp)
        {
            RATESLENGTH = inRateLength;
            COPYBUFFER = inCopyBufferSize;
            rates = new double[RATESLENGTH];

            this.copyAttributes = copyAttributes;
            this.copyNtfsPermissions = copyNtfsPermissions;
            this.copyTimeStamp = copyTimeStamp;

        }
        #endregion

        #region Copying
        /// <summary>
        /// Copies a list of files frfom one directory to another based on a sorce and target. 
        /// </summary>
        /// <param name="fileList">A list of string[] which contains what files need to be copied and where they should be copied le the list to string[0] is the source file and string[1] is the target file.</param>
        public bool CopyFiles(List<string[]> fileList, bool verify)
        {
            bool success = true;

            // Only the progress count is reset. errorFiles is kept, so errors from earlier calls
            // build up unless Errors is cleared.
            dataBackedup = 0;
            

            #region Create Directory Structure
            List<string> dirs = new List<string>();
            FileAttributes attrib;
            FileError error;

            if (errorFiles == null)
                errorFiles = new List<FileError>();

            // Entries are read as [0] source, [1] target and [2] target directory, so every entry
            // needs at least three elements.
            foreach (string[] file in fileList)
            {
                //Get the destination directory
                if(!dirs.Contains(file[2]))
                    dirs.Add(file[2]);
            }

            WriteMessage("Creating folders for backup.", true, 2);
            //Create all directories
            foreach (string dir in dirs)
            {
                // Every target directory is created before any file is copied, so an abort partway
                // still leaves the whole folder tree.
                if (!Alphaleonis.Win32.Filesystem.Directory.Exists(dir))
                {
                    //Create directory and Subdirs
                    Alphaleonis.Win32.Filesystem.Directory.CreateDirectory(dir);
                    //write message
                    WriteMessage("Created directory: " + dir, true, 3);
                }
            }
            WriteMessage("Created folders for backup.", true, 2);
            #endregion



            foreach (string[] file in fileList)
            {
                // Busy-waits on a full core while paused. The flag is volatile, so it is re-read
                // on each pass.
                while (pause) { /* Do nothing while the program pauses. */ }
                if (abort)
                {
                    // An abort counts as success. The caller has to check Aborted to tell the two
                    // apart.
                    success = true;
                    break;
                }
                
                try
                {

                    #region copy
                    // A false result means CopyFile has already set ErrorMessage, which is stored
                    // with the error.
                    if (!CopyFile(@file[0], @file[1], verify))
                    {
                        success = false;
                        //Save error
                        error = new FileError(file[0], file[1], ErrorMessage, FileErrorType.Copy, verify);
                        errorFiles.Add(error);
                    }
                    else
                    {
                        if (!abort)
                        {
                            #region CopyAttributes
                            // Permissions, attributes and timestamps are applied only after a good
                            // copy. Attributes come after the ACL, so a read-only flag cannot
                            // block the ACL write.
                            if (copyNtfsPermissions)
                            {
                                FileSecurity sec = Alphaleonis.Win32.Filesystem.File.GetAccessControl(file[0],
                                AccessControlSections.All);

                                Alphaleonis.Win32.Filesystem.File.SetAccessControl(file[1], sec);
                            }
                            if (copyAttributes)
                            {
                                attrib = Alphaleonis.Win32.Filesystem.File.GetAttributes(file[0]);
                                Alphaleonis.Win32.Filesystem.File.SetAttributes(file[1], attrib);
                            }
                            if (copyTimeStamp)
                            {
                                CopyTimeStamp(file[0], file[1]);
                            }
                            #endregion
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    success = false;
                    //Save error
                    error = new FileError(file[0], file[1], ex.Message, FileErrorType.Copy, verify);
                    errorFiles.Add(error);
                }
            }
            if (abort)
            {
                aborted = true;
            }
            return success;
        }

        /// <summary>
        /// Reads the UTC values but writes them through the local-time setters.
        /// </summary>
        private void CopyTimeStamp(string inputFile, string outPutFile)
        {
            DateTime created = Alphaleonis.Win32.Filesystem.File.GetCreationTimeUtc(inputFile);
            DateTime lastWrite = Alphaleonis.Win32.Filesystem.File.GetLastWriteTimeUtc(inputFile);
            
            Alphaleonis.Win32.Filesystem.File.SetCreationTime(outPutFile, created);
            Alphaleonis.Win32.Filesystem.File.SetLastWriteTime(outPutFile, lastWrite);
        }

        /// <summary>
        /// Copies a file from one file path to another supplied by srcFile and destFile.
        /// </summary>
        /// <param name="srcFile">The file path to the source file.</param>
        /// <param name="destFile">The file path to the destination file.</param>
        public bool CopyFile(string srcFile, string destFile, bool verify)
        {

            byte[] runtimeHash;
            int verifyTries;

            bool succeeded = true;

            // The source length is used to take a failed attempt back out of dataBackedup, so the
            // progress count does not grow on every retry.
            long srcFileLength = new Alphaleonis.Win32.Filesystem.FileInfo(srcFile).Length;

            WriteMessage("Started copying " + srcFile, true, 3);
            
            WriteMessage("to " + destFile, false, 3);

            if (verify)
            {
                verifyTries = 0;
                // Seeds hash1 and runtimeHash with arrays of different lengths so the first
                // CompareHashes is false and the loop body runs at least once.
                hash1 = new byte[2];
                runtimeHash = new byte[1];
                // Up to 3 attempts. verifyTries ends at 3 when verification keeps failing and at 4
                // when the target already existed before the first attempt. The non-short-circuit &
                // evaluates both sides.
                while (!CompareHashes(hash1, runtimeHash) & verifyTries < 3)
                {
                    if (!abort)
                    {
                        // A target that exists before the first attempt stops the copy instead of
                        // overwriting it. A retry overwrites the target its failed attempt wrote.
                        if (verifyTries == 0 && Alphaleonis.Win32.Filesystem.File.Exists(destFile))
                        {
                            verifyTries = 4;
                        }
                        else
                        {
                            PerformCopyingFile(srcFile, destFile, true);
                            if (!abort)
                            {
                                runtimeHash = ComputeHash(destFile);
                                if (!CompareHashes(hash1, runtimeHash))
                                {
                                    dataBackedup -= srcFileLength;
                                }
                                verifyTries++;
                            }
                            else
                            {
                                break;
                            }
                            
                        }
                    }
                    else {
                        break;
                    }
                    
                }
                if (!abort)
                {
                    // A count of 1 or 2 means the hashes matched. The value 3 and 4 tell "never
                    // verified" and "already exists" apart.
                    if (verifyTries == 3)
                    {
                        errorMessage = "Couldn't verify the file. Try again?";
                        WriteError(errorMessage);
                        succeeded = false;
                    }
                    else if (verifyTries == 4)
                    {
                        errorMessage = destFile + " all ready exists. Overwrite?";
                        WriteError(errorMessage);
                        succeeded = false;
                    }
                    else
                    {
                        WriteMessage("Copy successfully finished of " + srcFile + ".", true, 2);
                    }
                }
                else
                    succeeded = true;
            }
            else
            {
                PerformCopyingFile(srcFile, destFile, false);
                if (!abort)
                    WriteMessage("Copy successfully finished of " + srcFile + ".", true, 2);
                else
                    WriteMessage("Copy successfully aborted for " + srcFile + ".", true, 2);
            }
            return succeeded;
        }

        /// <summary>
        /// Copies a file from one file path to another supplied by srcFile and destFile without any events except error events.
        /// </summary>
        /// <param name="srcFile">The file path to the source file.</param>
        /// <param name="destFile">The file path to the destination file.</param>
        /// <param name="verify">If the copy should be verified.</param>
        public bool CopyFileNoEvents(string srcFile, string destFile, bool verify)
        {
            byte[] runtimeHash;
            int verifyTries;
            bool succeeded = true;
            if (verify)
            {
                verifyTries = 0;
                hash1 = new byte[2];
                runtimeHash = new byte[1];
                while (!CompareHashes(hash1, runtimeHash) & verifyTries < 3)
                {
                    if (verifyTries == 0 && Alphaleonis.Win32.Filesystem.File.Exists(destFile))
                    {
                        verifyTries = 4;
                    }
                    else
                    {
                        PerformCopyingFileNoEvents(srcFile, destFile, true);
                        runtimeHash = ComputeHash(destFile);
                        verifyTries++;
                    }
                }
                if (verifyTries == 3)
                {
                    succeeded = false;
                }
                else if (verifyTries == 4)
                {
                    succeeded = false;
                }
            }
            else
            {
                PerformCopyingFileNoEvents(srcFile, destFile, false);
            }

            return succeeded;
        }

        /// <summary>
        /// Forwards archiver progress with this instance's backup size and speed added.
        /// BytesTransferred is taken as the bytes since the last event, because it is added to the
        /// running total.
        /// </summary>
        public void UpdateCompress(object sender, EventArgs e)
        {

            DataCompressEventArgs zipArgs = (DataCompressEventArgs)e;

            long currentDataBackup = zipArgs.BytesTransferred;

            
            if (dataCompressEvent != null)
            {
                DataCompressEventArgs args = new DataCompressEventArgs(zipArgs.ArchiveName, zipArgs.BytesTransferred,
                    zipArgs.Entries, backupSize, zipArgs.CurrentFile, zipArgs.Type + " Bytes: " + zipArgs.BytesTransferred);
                
                args.Speed = GetSpeed(zipArgs.BytesTransferred);
                // Counted only when a subscriber exists, so with no handler dataBackedup does not
                // move during compression.
                dataBackedup += zipArgs.BytesTransferred;
                args.TotalBytesTransferred = dataBackedup;

                dataCompressEvent(this, args);
            }
        }

        public bool CompressFiles(List<string> backupList, bool verify, Archiver2 inArchive, string source, bool absolute)
        {
            //Saves archiver to this
            archive = inArchive;

            bool success = true;

            List<string> folders = GetFoldersToBackup(backupList);

            // Unlike CopyFiles, this replaces any earlier error list.
            errorFiles = new List<FileError>();

           
            // The handler is added again on every call, so calling it twice with the same archiver
            // doubles the progress events.
            archive.dataCompressEvent += new DataCompressionEventHandler(UpdateCompress);

            FileError error;

            foreach (string file in backupList)
            {

                string current = file;

                while (pause) { /* Stop while paused. */}
                if (abort)
                {
                    success = true;
                    break;
                }
                
                try
                {
                    WriteMessage("Adding " + file + " to Zip File", true, 3);
                    archive.AddFile(file, GetDirStruct(file, source, absolute));
                }
                catch (Exception e)
                {
                    WriteError("Error: " + e.Message);
                    error = new FileError(file, GetDirStruct(file, source, absolute), e.Message, FileErrorType.Archive, verify);
                    error.Archive = archive;
                    errorFiles.Add(error);
                    success = false;
                }
                if(!abort)
                    WriteMessage("Done Adding " + file + " to Zip File", true, 3);
            }
            
            // On abort the archive is finished here. On a normal run it is left open for the
            // caller.
            if (abort)
            {
                archive.Finish();
                aborted = true;
            }
            return success;
        }

        /// <summary>
        /// Returns the file's folder inside the archive. Relative: C:\src\a\b.txt with source
        /// C:\src gives \a. Absolute: the colon is removed, so C:\src\a\b.txt gives C\src\a.
        /// </summary>
        public string GetDirStruct(string file, string source, bool abs)
        {
            string dirstruct;
            string which;
            if (!abs)
            {
                // Replace removes every occurrence of source, not only the leading one. A file
                // with no backslash left makes Remove throw.
                which = file.Replace(source, "");
                which = which.Remove(which.LastIndexOf(@"\"));
                dirstruct = which;
            }
            else
            {
                which = file.Substring(file.IndexOf(":") + 1);
                which = file.Remove(file.IndexOf(":")) + which;
                which = which.Remove(which.LastIndexOf(@"\"));
                dirstruct = which;
            }
            return dirstruct;
        }

        /// <summary>
        /// Returns all directorys within a list of files.
        /// </summary>
        /// <param name="files">A list of files to be checked. Will check all</param>
        /// <returns>A list of string with all the directorys.</returns>
        public List<string> GetFoldersToBackup(List<string> files)
        {
            //Done to avoid repeatition of folders.
            List<string> folders = new List<string>();

            List<string> dirs;
            foreach(string file in files)
            {
                dirs = GetDirs(file);
                foreach(string directory in dirs)
                {
                    if (!folders.Contains(directory))
                    {
                        folders.Add(directory);
                    }

                }
            }
            return folders;

        }

        /// <summary>
        /// Gets the directories above the directory of a file.
        /// </summary>
        /// <param name="file">A path to a file. ex. C:\Folder\Sub\File.html</param>
        /// <returns>A list containing the directories, ex. C:\Folder</returns>
        public List<string> GetDirs(string file)
        {
            List<string> dirs = new List<string>();
            string thePath = file.Remove(file.LastIndexOf(@"\"));
            while (thePath.Contains(@"\"))
            {
                thePath = thePath.Remove(thePath.LastIndexOf(@"\"));
                if(!thePath.EndsWith(":"))
                    dirs.Add(thePath);
            }
            return dirs;
        }

        /// <summary>
        /// Performs the actual copy of the file and verification if wanted.
        /// </summary>
        /// <param name="src">The source file.</param>
        /// <param name="dest">The destination file.</param>
        /// <param name="verify">If the file should be verified.</param>
        public void PerformCopyingFile(string src, string dest, bool verify)
        {
            int bufferSize = COPYBUFFER;

            // File.Create truncates an existing target. The destination is opened before the
            // source, so a missing source still leaves an empty target.
            using (FileStream destination = Alphaleonis.Win32.Filesystem.File.Create(dest))
            using (FileStream input = Alphaleonis.Win32.Filesystem.File.OpenRead(src))
            {
                var blockA = new byte[bufferSize];
                var blockB = new byte[bufferSize];

                var buf1 = blockA;
                // Starts as blockA and from then on points at the block handed to the write in
                // progress.
                var buf2 = blockA; // Written by main thread
                var md5key = new System.Security.Cryptography.MD5CryptoServiceProvider();

                long read;
                IAsyncResult write = null;
                while ((read = input.Read(buf1, 0, bufferSize)) != 0)
                {
                    // The busy-wait while paused blocks this thread. It can hold the last
                    // BeginWrite open until the copy is resumed.
                    while (pause) { int wait = 0; }
                    if (abort)
                    {
                        input.Close();
                        break;
                    }
                    
                    if (verify)
                    {
                        // The block is hashed before it is queued for writing, so hash1 describes
                        // what was read, not what reached the disk.
                        md5key.TransformBlock(buf1, 0, (int)read, buf1, 0);
                    }
                    if (write != null)
                    {
                        // The previous write must finish before buf1 swaps back to its block, or
                        // the next Read would overwrite data still being written.
                        write.AsyncWaitHandle.WaitOne();
                        destination.EndWrite(write);
                        write = null;
                    }
                    buf2 = buf1; // Will run on main thread
                    buf1 = (buf1 == blockA) ? blockB : blockA;
                    dataBackedup += read;

                    if (dataBackupEvent != null)
                    {
                        double s = GetSpeed(read);

                        dataBackupEvent(this, new DataBackupEventArgs(backupSize, dataBackedup, s));
                    }

                    write = destination.BeginWrite(buf2, 0, (int)read, null, null);
                }
                // An empty source never enters the loop; its hash is still closed here, so it is
                // the hash of no bytes.
                if (verify && !abort)
                {
                    // read is 0 after the loop, so this only closes the hash over the blocks
                    // already added.
                    md5key.TransformFinalBlock(buf2, 0, (int)read);
                    hash1 = md5key.Hash;
                }
                if (write != null)
                {
                    write.AsyncWaitHandle.WaitOne();
                    destination.EndWrite(write);
                }
            }
        }


        /// <summary>
        /// Pauses the backup.
        /// </summary>
        public void PauseCopy()
        {
            pause = true;

            WriteMessage("Backup Has been Paused.", true, 0);
        }

        /// <summary>
        /// Resumes the backup.
        /// </summary>
        public void ResumeCopy()
        {
            pause = false;
            WriteMessage("Backup Has been Resumed.", true, 0);
        }

        /// <summary>
        /// Copies a file from one source to another without any events.
        /// </summary>
        /// <param name="src">The source file</param>
        /// <param name="dest">The target file</param>
        /// <param name="verify">If the copy should be verified.</param>
        public void PerformCopyingFileNoEvents(string src, string dest, bool verify)
        {
            int bufferSize = COPYBUFFER;

            using (FileStream destination = Alphaleonis.Win32.Filesystem.File.Create(dest))
            using (FileStream input = Alphaleonis.Win32.Filesystem.File.OpenRead(src))
            {
                var blockA = new byte[bufferSize];
                var blockB = new byte[bufferSize];

                var buf1 = blockA;
                var buf2 = blockA; // Written by main thread
                var md5key = new System.Security.Cryptography.MD5CryptoServiceProvider();

                long read;
                IAsyncResult write = null;

                while ((read = input.Read(buf1, 0, bufferSize)) != 0)
                {

                    if (verify)
                    {
                        md5key.TransformBlock(buf1, 0, (int)read, buf1, 0);
                    }
                    if (write != null)
                    {
                        write.AsyncWaitHandle.WaitOne();
                        destination.EndWrite(write);
                        write = null;
                    }
                    buf2 = buf1; // Will run on main thread
                    buf1 = (buf1 == blockA) ? blockB : blockA;

                    write = destination.BeginWrite(buf2, 0, (int)read, null, null);
                }
                if (verify)
                {
                    md5key.TransformFinalBlock(buf2, 0, (int)read);
                    hash1 = md5key.Hash;
                }
                if (write != null)
                {
                    write.AsyncWaitHandle.WaitOne();
                    destination.EndWrite(write);
                }
            }
        }

        /// <summary>
        /// Aborts the copying.
        /// </summary>
        public void Abort()
        {
            // Waits in a busy loop for the archiver to confirm. If it never sets Aborted, this
            // call never returns.
            if (archive != null)
            {
                archive.Abort();
                abort = true;
                while (!archive.Aborted)
                {
                    
                }
            }
            else
                abort = true;
        }
        #endregion

        #region Speed/Size/Time
        /// <summary>
        /// Returns the speed of the current copy. THis function works on all different kinds of copying. After each block is copied this function should be called.
        /// </summary>
        /// <param name="inBytes">How many bytes has been transferred since last time this function was called.</param>
        /// <returns>Returns a double which tells the copy speed in bytes per second</returns>
        private double GetSpeed(long inBytes)
        {
            long bytesTransferred = inBytes;

            double currentSpeedTemp = 0;
            int currentSpeedTempComponents = 0;
            TimeSpan elapsedTime;
            DateTime currentTime = DateTime.Now;
            // Checks for the year-1 marker. The first call then assumes 0.1 s has passed.
            if (!(oldTime.Year < DateTime.Now.Year))
                elapsedTime = currentTime - oldTime;
            else
                elapsedTime = TimeSpan.FromSeconds(0.1);

            if (elapsedTime.TotalSeconds != 0 && bytesTransferred != 0)
            {

                rates[rateIndex] = Convert.ToDouble(bytesTransferred) / (elapsedTime.TotalSeconds * 2);
                // Overwrites the oldest sample. Zero entries are never-filled slots and are
                // skipped below.
                rateIndex = (rateIndex + 1) % rates.Length;

                for (int i = 0; i < rates.Length; i++)
                {
                    //if the value has not been changed it should not be accounted for. this means it should be 
                    //skipped.
                    if (rates[i] == 0)
                        continue;
                    else
                    {
                        currentSpeedTemp += rates[i];
                        currentSpeedTempComponents++;
                    }
                }

                if (currentSpeedTempComponents == 0)
                    return -1;

                currentSpeedTemp /= currentSpeedTempComponents;


                currentSpeed = currentSpeedTemp;
                oldTime = DateTime.Now;

                return currentSpeedTemp;
            }
            else
            {
                oldTime = DateTime.Now;
                return currentSpeedTemp;
            }

        }
        #endregion 

        /// <summary>
        /// Aggregates a list of files for a backup. Does not support symbolic links
        /// </summary>
        /// <param name="path">The root directory of that which is to be backed up</param>
        /// <param name="pattern">The search pattern for the files</param>
        /// <returns>A list of all the files to back up</returns>
        private List<string> GetFiles(string path, string pattern)
        {
            var files = new List<string>();
            try
            {
                files.AddRange(Alphaleonis.Win32.Filesystem.Directory.GetFiles(path, pattern, SearchOption.TopDirectoryOnly));
                string dir;
                foreach (var directory in Alphaleonis.Win32.Filesystem.Directory.GetDirectories(path))
                {
                    // The prefix is added in front of whatever GetDirectories returns, so on
                    // deeper levels it can be doubled.
                    dir = @"\\?\" + directory;
                    files.AddRange(GetFiles(dir, pattern));
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            return files;
        }

        /// <summary>
        /// Gets all the directories in a path.
        /// </summary>
        /// <param name="path">The root directory</param>
        /// <param name="pattern">Nothing</param>
        /// <returns>A list of all the directories in the directory</returns>
        private List<string> GetDirs(string path, string pattern)
        {
            
            var files = new List<string>();
            try
            {
                files.Add(path);
                string dir;
                foreach (var directory in Alphaleonis.Win32.Filesystem.Directory.GetDirectories(path))
                {

                    dir = @"\\?\" + directory;
                    // Every level below is listed; a symbolic folder is listed but not walked, so
                    // a link back up the tree does not loop.
                    if (IsSymbolic(dir))
                        files.Add(dir);
                    else
                        files.AddRange(GetDirs(dir, pattern));
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            return files;
        }

        /// <summary>
        /// Gets all the files in a directory. Including symbolic links. This method also calculates the size of the backup.
        /// </summary>
        /// <param name="dir">The root directory</param>
        /// <param name="absolutePath">Not used</param>
        /// <param name="keepSymbolic">If the symbolic directorys and all of its content should be backed up</param>
        /// <param name="symbolicDirList">a list of all the symobilc directories</param>
        /// <param name="dirList">a list of all the directories</param>
        /// <returns>A list of all the files in that directory</returns>
        public List<string> GetAllFiles(string dir, bool absolutePath, bool keepSymbolic, out List<string> symbolicDirList, out List<string> dirList)
        {
            List<string> files = new List<string>();
            dirList = new List<string>();

            // When symbolic links are kept, backupSize is not added to here. Only the other branch
            // adds up file sizes.
            if (keepSymbolic)
            {
                string[] f = Alphaleonis.Win32.Filesystem.Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                files = new List<string>(f);
                symbolicDirList = null;
                // The folders are listed too, so a mirror with deletion keeps the ones still here.
                dirList = GetDirs(dir, "*");
            }
            else
            {
                symbolicDirList = new List<string>();
                List<string> fTemp = new List<string>();
                List<String> dirs = GetDirs(dir, "*").ToList();
                string[] tempFs;
                foreach (var d in dirs)
                {
                    // A folder is skipped if it is a reparse point itself or if any of its
                    // ancestors is one. It is then recorded in symbolicDirList.
                    if (!IsSymbolic(d))
                    {
                        if (!ContainsSymbolicLink(d))
                        {
                            dirList.Add(d);
                            tempFs = Alphaleonis.Win32.Filesystem.Directory.GetFiles(d);
                            foreach (var file in tempFs)
                            {
                                fTemp.Add(file);
                            }
                        }
                        else
                        {
                            symbolicDirList.Add(d);
                        }
                    }
                    else
                    {
                        symbolicDirList.Add(d);
                    }
                }

                tempFs = fTemp.ToArray();
                //Calculate backupsise on the files included
                foreach(string fil in tempFs)
                {
                    // Added to, not reset, so calling GetAllFiles twice counts the files twice.
                    backupSize += new Alphaleonis.Win32.Filesystem.FileInfo(fil).Length;
                }

                files = fTemp;
            }
            // Whole-number division: a backup size below 100 gives 0.
            sizePercent = backupSize / 100;
            return files;
        }

        /// <summary>
        /// If a file is symbolic
        /// </summary>
        /// <param name="path">file</param>
        /// <returns>true if symbolic</returns>
        public static bool IsSymbolic(string path)
        {
            Alphaleonis.Win32.Filesystem.FileInfo file = new Alphaleonis.Win32.Filesystem.FileInfo(path);
            // Any reparse point counts as symbolic, including junctions and mount points.
            return file.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }

        /// <summary>
        /// If a file contains symbbolic links higher up i the tree.
        /// </summary>
        /// <param name="d">The file</param>
        /// <returns>If there is symbolic links in it</returns>
        public static bool ContainsSymbolicLink(string d)
        {
            bool success = false;
            // Walks up one folder at a time and stops at the drive root (for example C:) or at the
            // first reparse point. It starts from the parent, so d itself is not tested.
            for (string thePath = d.Remove(d.LastIndexOf(@"\"));
                thePath.Contains(@"\") && !thePath.EndsWith(":") && !success;
                success = IsSymbolic(thePath), thePath = thePath.Remove(thePath.LastIndexOf(@"\")))
            {
            }
            
            return success;
        }

        /// <summary>
        /// Computes a hash of a file.
        /// </summary>
        /// <param name="fileToHash">The file to return a hash from</param>
        /// <returns>A byte array containing the finished hash</returns>
        protected byte[] ComputeHash(string fileToHash)
        {
            byte[] returnHash;
            int bufferSize = COPYBUFFER;


            var key = new System.Security.Cryptography.MD5CryptoServiceProvider();
            var inputFile = Alphaleonis.Win32.Filesystem.File.OpenRead(fileToHash);
            long read;

            var blockA = new byte[bufferSize];
            var buf1 = blockA;
            var buf2 = blockA;

            while ((read = inputFile.Read(buf1, 0, bufferSize)) != 0)
            {
                key.TransformBlock(buf1, 0, (int)read, buf1, 0);
                if (dataBackupEvent != null)
                {
                    // Reports this block's size as the backed-up total, not a running total. Each
                    // read also feeds the shared speed average.
                    dataBackupEvent(this, new DataBackupEventArgs(backupSize, read, GetSpeed(read)));
                }
            }
            key.TransformFinalBlock(buf1, 0, (int)read);
            inputFile.Close();

            returnHash = key.Hash;

            return returnHash;
        }

        /// <summary>
        /// Gets a hash from a file
        /// </summary>
        /// <param name="fileToHash">The file to return a hash from</param>
        /// <returns>A byte array containing the finished hash</returns>
        public static byte[] GetHash(string fileToHash)
        {
            byte[] returnHash;
            int bufferSize = COPYBUFFER;


            var key = new System.Security.Cryptography.MD5CryptoServiceProvider();
            var inputFile = Alphaleonis.Win32.Filesystem.File.OpenRead(fileToHash);
            long read;

            var blockA = new byte[bufferSize];
            var buf1 = blockA;
            var buf2 = blockA;

            while ((read = inputFile.Read(buf1, 0, bufferSize)) != 0)
            {
                key.TransformBlock(buf1, 0, (int)read, buf1, 0);

            }
            key.TransformFinalBlock(buf1, 0, (int)read);
            inputFile.Close();

            returnHash = key.Hash;

            return returnHash;
        }


        /// <summary>
        /// Compares two hash sums.
        /// </summary>
        /// <param name="hash1">A hash to be compared</param>
        /// <param name="hash2">A second hash to be compared</param>
        /// <returns>If the hashs are the same it will return true else it will return false</returns>
        public static bool CompareHashes(byte[] hash1, byte[] hash2)
        {
            // Arrays of different lengths never compare equal. A null first argument throws.
            return hash1.SequenceEqual(hash2);
        }



        #region WriteMessages

        /// <summary>
        /// Writes a new message to subscribers about messages, both log and error.
        /// </summary>
        /// <param name="message">The log message to write.</param>
        /// <param name="haveTimeStamp">If it should have an timestamp.</param>
        public void WriteMessage(string message, bool haveTimeStamp, int priority)
        {
            if (logEvent != null)
            {
                logEvent(this, new LogEventArgs(message, haveTimeStamp, priority));
            }
        }

        /// <summary>
        /// Writes a new message to subscribers about an error.
        /// </summary>
        /// <param name="message">The log message to write.</param>
        public void WriteError(string message)
        {
            if (errorEvent != null)
            {
                errorEvent(this, new ErrorBackupEventArgs(this.ToString(), message));
            }
        }

        #endregion

        #region TimeLeft
        /// <summary>
        /// Function calculating the time left for a backup.
        /// </summary>
        /// <param name="inBytes">The bytes transferred in the last 0.1 seconds</param>
        /// <returns>Returns a long of time left in seconds.</returns>
        private long GetTimeLeft(long inBytes)
        {
            long bytesTransferred = inBytes;

            double currentSpeedTemp = 0;
            int currentSpeedTempComponents =0;
            TimeSpan elapsedTime;
            DateTime currentTime = DateTime.Now;


            if (!(oldTime.Year < currentTime.Year))
                elapsedTime = currentTime - oldTime;
            else
                elapsedTime = new TimeSpan(0,0,0);

            if (elapsedTime.TotalSeconds != 0 && bytesTransferred != 0)
            {

                rates[rateIndex] = Convert.ToDouble(bytesTransferred) / elapsedTime.TotalSeconds;
                rateIndex = (rateIndex + 1) % rates.Length;

                for (int i = 0; i < rates.Length; i++)
                {
                    //if the value has not been changed it should not be accounted for. this means it should be 
                    //skipped.
                    if (rates[i] == 0)
                        continue;
                    else
                    {
                        currentSpeedTemp += rates[i];
                        currentSpeedTempComponents++;
                    }
                }

                if (currentSpeedTempComponents == 0)
                    return -1;

                currentSpeedTemp /= currentSpeedTempComponents;


                currentSpeed = currentSpeedTemp;
                oldTime = currentTime;

                timeRemaining = (long)(Convert.ToDouble(backupSize - dataBackedup) / currentSpeedTemp);

                return timeRemaining;
            }
            else
            {
                oldTime = currentTime;
                
                // currentSpeedTemp is still 0 at this point, so this branch always returns the
                // last stored estimate.
                if (currentSpeedTemp > 0)
                {
                    timeRemaining = (long)(Convert.ToDouble(backupSize - dataBackedup) / currentSpeedTemp);
                    return timeRemaining;
                }
                else
                    return timeRemaining;
            }
        }
        #endregion
    }
}
