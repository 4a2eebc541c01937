/*
 * Writes files into one zip archive through DotNetZip's ZipOutputStream, with compression level,
 * encryption and password fixed at construction from either enum and text arguments or a four-item
 * option array. AddFile copies one file into a new entry in chunks of COPYBUFFER bytes, reading
 * the next chunk into one buffer while the previous chunk is written asynchronously from the
 * other. Between chunks it raises dataCompressEvent and checks the abort flag that Abort sets.
 * AddFolder sends every file under a directory through the same copy without events or abort
 * checks, and Finish closes the stream as the last call.
 */
using System;
using System.Collections.Generic;
using Ionic.Zlib;

namespace BackupLibrary2
{
    public class Archiver2
    {
        /// <summary>
        /// Number of slots in the rates ring that GetSpeed averages; each instance allocates one
        /// double per slot, so 2,097,152 × 8 bytes = 16 MiB per Archiver2.
        /// </summary>
        private static int RATESLENGTH = 2097152;

        /// <summary>
        /// Bytes per read in AddFile and AddFileNoEvents; each call allocates two buffers of this
        /// size, 2 × 16,777,216 bytes = 32 MiB, for as long as a file is being copied.
        /// </summary>
        private static int COPYBUFFER = 16777216;

        private double currentSpeed = 0;

        /// <summary>
        /// Changed only by SetOptions in the option-array constructor; the other constructor sets
        /// the stream directly, so there CompLevel and EncryptAlg still report these initial
        /// values.
        /// </summary>
        private CompressLevel cmpLevel = CompressLevel.BestCompression;

        private Ionic.Zip.EncryptionAlgorithm encryptAlg = Ionic.Zip.EncryptionAlgorithm.None;

        private string password = "";

        private double[] rates = new double[RATESLENGTH];

        private int rateIndex = 0;

        private DateTime oldTime;

        private Ionic.Zip.ZipOutputStream archive;

        /// <summary>
        /// Stop request set by Abort and polled by AddFile; nothing here clears it, so once it is
        /// set every later AddFile call returns without adding anything.
        /// </summary>
        private bool abort = false;

        /// <summary>
        /// Set only when abort turned true while an AddFile call was running; a call that starts
        /// with abort already set leaves it as it was.
        /// </summary>
        private bool aborted = false;

        private int crcDest;

        private int splitSize;

        private long prevBytesTransfered;

        private string prevFile;

        private string archiveFileName;

        public event DataCompressionEventHandler dataCompressEvent;

        public int GetCrcDest
        {
            get
            {
                return crcDest;
            }
        }

        public string CompLevel
        {
            get
            {
                return cmpLevel.ToString();
            }
        }

        public string EncryptAlg
        {
            get
            {
                return encryptAlg.ToString();
            }
        }

        public bool Aborted
        {
            get
            {
                return aborted;
            }
        }

        public Archiver2(string archiveName, CompressLevel compression, string inPassword, string encryption)
        {
            archive = new Ionic.Zip.ZipOutputStream(archiveName);
            // Keeps the text after the last backslash, e.g. D:\out\b.zip gives b.zip; with no
            // backslash LastIndexOf gives -1, the +1 yields 0 and the whole name is kept.
            archiveFileName = archiveName.Substring(archiveName.LastIndexOf("\\") + 1);
            archive.CompressionLevel = GetCompressionLevel(compression);
            
            // The encryption text goes through the same case-insensitive parser as the option
            // array, so an unrecognized name gives EncryptionAlgorithm.None.
            if (inPassword != "")
            {
                archive.Password = inPassword;
                archive.Encryption = GetEncrytionAlgorithmFromText(encryption);
            }
        }

        public Archiver2(string archiveName, string[] inCompressionOptions)
        {
            // SetOptions must run before the compression level is applied, because it is what
            // fills cmpLevel and encryptAlg; it runs before the file is opened, so options it
            // cannot read leave no open file behind.
            SetOptions(inCompressionOptions);
            archive = new Ionic.Zip.ZipOutputStream(archiveName);
            archiveFileName = archiveName.Substring(archiveName.LastIndexOf("\\") + 1);
            archive.CompressionLevel = GetCompressionLevel(cmpLevel);

            if (encryptAlg != Ionic.Zip.EncryptionAlgorithm.None)
            {
                archive.Encryption = encryptAlg;
                archive.Password = password;
            }
        }

        /// <summary>
        /// Turns DotNetZip save-progress events into dataCompressEvent calls, handling only
        /// Saving_EntryBytesRead. BytesTransferred is a running count for the current entry, so the
        /// difference from the last report is sent: reports of 100 then 250 for one entry give 100
        /// and 150. A new entry name resets the base to 0, so that entry's first report is sent
        /// whole.
        /// </summary>
        private void UpdateCompress(object sender, EventArgs e)
        {
            Ionic.Zip.SaveProgressEventArgs compressEvent = (Ionic.Zip.SaveProgressEventArgs)e;

            if (compressEvent.EventType == Ionic.Zip.ZipProgressEventType.Saving_EntryBytesRead)
            {
                if (prevFile != compressEvent.CurrentEntry.FileName)
                {
                    prevBytesTransfered = 0;
                }

                if (dataCompressEvent != null && compressEvent.CurrentEntry != null)
                {
                    dataCompressEvent(this, new DataCompressEventArgs(compressEvent.ArchiveName, compressEvent.BytesTransferred - prevBytesTransfered,
                        compressEvent.EntriesTotal, compressEvent.TotalBytesToTransfer, compressEvent.CurrentEntry.FileName, compressEvent.EventType.ToString()));

                    prevBytesTransfered = compressEvent.BytesTransferred;
                    prevFile = compressEvent.CurrentEntry.FileName;
                }
            }
        }

        /// <summary>
        /// Positional settings: [0] level text, [1] encryption text, [2] password, [3] split size.
        /// Fewer than four items throws IndexOutOfRangeException, [2] is read only when encryption
        /// is not None, and Convert.ToInt32 throws FormatException for non-numeric text at [3].
        /// </summary>
        private void SetOptions(string[] inCompressionOptions)
        {
            cmpLevel = GetCompressionLevelFromText(inCompressionOptions[0]);
            encryptAlg = GetEncrytionAlgorithmFromText(inCompressionOptions[1]);

            if(encryptAlg != Ionic.Zip.EncryptionAlgorithm.None)
                password = inCompressionOptions[2];

            splitSize = Convert.ToInt32(inCompressionOptions[3]);
        }

        /// <summary>
        /// Ignores case and surrounding spaces, e.g. " WinZipAES128 " becomes WinZipAes128; null
        /// and any unlisted text give None.
        /// </summary>
        private Ionic.Zip.EncryptionAlgorithm GetEncrytionAlgorithmFromText(string encryptOption)
        {
            Ionic.Zip.EncryptionAlgorithm enumCompression;
            if (encryptOption == null) return Ionic.Zip.EncryptionAlgorithm.None;

                switch (encryptOption.ToLower().Trim())
                {
                    case "none":
                        enumCompression = Ionic.Zip.EncryptionAlgorithm.None;
                        break;
                    case "pkzipweak":
                        enumCompression = Ionic.Zip.EncryptionAlgorithm.PkzipWeak;
                        break;
                    case "winzipaes128":
                        enumCompression = Ionic.Zip.EncryptionAlgorithm.WinZipAes128;
                        break;
                    case "winzipaes256":
                        enumCompression = Ionic.Zip.EncryptionAlgorithm.WinZipAes256;
                        break;
                    default:
                        enumCompression = Ionic.Zip.EncryptionAlgorithm.None;
                        break;
                }
                return enumCompression;
        }

        /// <summary>
        /// Ignores case and surrounding spaces, e.g. "LEVEL6" becomes Level6, and unlisted text
        /// gives Default; it has no null check, so null text throws NullReferenceException at
        /// ToLower.
        /// </summary>
        private CompressLevel GetCompressionLevelFromText(string compressOption)
        {
            CompressLevel enumCompression;
            switch (compressOption.ToLower().Trim())
            {
                case "bestcompression":
                    enumCompression = CompressLevel.BestCompression;
                    break;
                case "bestspeed":
                    enumCompression = CompressLevel.BestSpeed;
                    break;
                case "default":
                    enumCompression = CompressLevel.Default;
                    break;
                case "level0":
                    enumCompression = CompressLevel.Level0;
                    break;
                case "level1":
                    enumCompression = CompressLevel.Level1;
                    break;
                case "level2":
                    enumCompression = CompressLevel.Level2;
                    break;
                case "level3":
                    enumCompression = CompressLevel.Level3;
                    break;
                case "level4":
                    enumCompression = CompressLevel.Level4;
                    break;
                case "level5":
                    enumCompression = CompressLevel.Level5;
                    break;
                case "level6":
                    enumCompression = CompressLevel.Level6;
                    break;
                case "level7":
                    enumCompression = CompressLevel.Level7;
                    break;
                case "level8":
                    enumCompression = CompressLevel.Level8;
                    break;
                case "level9":
                    enumCompression = CompressLevel.Level9;
                    break;
                case "none":
                    enumCompression = CompressLevel.None;
                    break;
                default:
                    enumCompression = CompressLevel.Default;
                    break;
            }
            return enumCompression;
        }

        /// <summary>
        /// Adds the file as entry folderStruct\name, e.g. C:\data\docs\a.txt with folderStruct docs
        /// gives docs\a.txt. The first chunk is read into buffer1 and written asynchronously from
        /// it; the second is read into buffer2 while that write runs, then the first write is
        /// awaited before buffer2 is written. A buffer is read into again only after its earlier
        /// write has ended, so data still being written is never overwritten.
        /// </summary>
        public void AddFile(string file, string folderStruct)
        {
            string orgFileName = file.Substring(file.LastIndexOf("\\") + 1);
            int length = COPYBUFFER;
            if (abort == false)
            {
                using (System.IO.FileStream infile = Alphaleonis.Win32.Filesystem.File.OpenRead(file))
                {
                    byte[] buffer1 = new byte[length];
                    byte[] buffer2 = new byte[length];

                    byte[] currentBuffer = buffer1;
                    byte[] asyncBuffer = buffer1;

                    archive.PutNextEntry(folderStruct + "\\" + orgFileName);
                    long bytesRead;
                    IAsyncResult asyncResult = null;
                    while ((bytesRead = infile.Read(currentBuffer, 0, length)) != 0)
                    {
                        // The chunk read on this pass is dropped, but the write already started is
                        // still drained below, leaving a partial entry in the archive.
                        if (abort == true)
                        {
                            infile.Close();
                            break;
                        }

                        if (asyncResult != null)
                        {
                            asyncResult.AsyncWaitHandle.WaitOne();
                            archive.EndWrite(asyncResult);
                            asyncResult = null;
                        }

                        asyncBuffer = currentBuffer;
                        currentBuffer = (currentBuffer == buffer1) ? buffer2 : buffer1;
                        
                        // Abort may be called while the wait above blocks; then no new write
                        // starts, and the loop leaves on its next pass either at the abort check
                        // or at end of file.
                        if(abort == false)
                        {
                            if (dataCompressEvent != null)
                            {
                                double w = GetSpeed(bytesRead);
                                dataCompressEvent(this, new DataCompressEventArgs(archiveFileName, bytesRead, 0, 0, file, ""));
                            }
                            asyncResult = archive.BeginWrite(asyncBuffer, 0, (int)bytesRead, null, null);

                        }
                    }
                    // Drains the last pending write, also after an abort, so the whole file is in
                    // the entry before the next PutNextEntry or Finish.
                    if (asyncResult!= null)
                    {
                        asyncResult.AsyncWaitHandle.WaitOne();
                        while(!asyncResult.IsCompleted)
                        { }
                        archive.EndWrite(asyncResult);
                        asyncResult = null;
                    }
                    
                }

                // Reached only after the last write has ended and the file is closed, so Aborted
                // turns true once this call has stopped touching the archive.
                if (abort == true)
                {
                    aborted = true;
                }
            }

        }

        /// <summary>
        /// Same double-buffered copy as AddFile, but with no events, speed samples or abort checks,
        /// so a started file is always copied to its end.
        /// </summary>
        private void AddFileNoEvents(string file, string folderStruct)
        {
            string orgFileName = file.Substring(file.LastIndexOf("\\") + 1);
            int length = COPYBUFFER;
            using (System.IO.FileStream infile = Alphaleonis.Win32.Filesystem.File.OpenRead(file))
            {
                byte[] buffer1 = new byte[length];
                byte[] buffer2 = new byte[length];

                byte[] currentBuffer = buffer1;
                byte[] asyncBuffer = buffer1;

                archive.PutNextEntry(folderStruct + "\\" + orgFileName);
                long bytesRead;
                IAsyncResult asyncResult = null;
                while ((bytesRead = infile.Read(currentBuffer, 0, length)) != 0)
                {
                    if (asyncResult != null)
                    {
                        asyncResult.AsyncWaitHandle.WaitOne();
                        archive.EndWrite(asyncResult);
                        asyncResult = null;
                    }

                    asyncBuffer = currentBuffer;
                    currentBuffer = (currentBuffer == buffer1) ? buffer2 : buffer1;

                    asyncResult = archive.BeginWrite(asyncBuffer, 0, (int)bytesRead, null, null);
                }
                if (asyncResult != null)
                {
                    asyncResult.AsyncWaitHandle.WaitOne();
                    while (!asyncResult.IsCompleted)
                    { }
                    archive.EndWrite(asyncResult);
                    asyncResult = null;
                }

            }
        }

        /// <summary>
        /// Adds each file under dir, recursively, using its directory minus every occurrence of
        /// tempDir as the folder path: with tempDir D:\tmp, file D:\tmp\snap\docs\a.txt becomes
        /// entry \snap\docs\a.txt. The file list is fixed before the first copy, and Abort and
        /// dataCompressEvent have no effect here.
        /// </summary>
        public void AddFolder(string dir, string tempDir)
        {
            List<string[]> folAndFiles = new List<string[]>();

            string[] files = Alphaleonis.Win32.Filesystem.Directory.GetFiles(dir, "*", System.IO.SearchOption.AllDirectories);
            string[] temp;
            string org, folderStruc;
            for (int i = 0; i < files.Length; i++)
            {
                temp = new string[2];
                org = files[i];

                //This block of code replaces the full directory path (tempDir) and replaces it with nothing so only the folder structure is stored
                folderStruc = org.Remove(org.LastIndexOf("\\"));
                folderStruc = folderStruc.Replace(tempDir, "");

                temp[0] = org;
                temp[1] = folderStruc;

                folAndFiles.Add(temp);
            }

            foreach (string[] file in folAndFiles)
            {
                AddFileNoEvents(file[0], file[1]);
            }
        }

        private Ionic.Zlib.CompressionLevel GetCompressionLevel(CompressLevel compression)
        {
            Ionic.Zlib.CompressionLevel resolvedCompression;
            switch (compression)
            {
                case CompressLevel.BestCompression:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.BestCompression;
                    break;
                case CompressLevel.BestSpeed:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.BestSpeed;
                    break;
                case CompressLevel.Default:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Default;
                    break;
                case CompressLevel.Level0:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Level0;
                    break;
                case CompressLevel.Level1:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Level1;
                    break;
                case CompressLevel.Level2:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Level2;
                    break;
                case CompressLevel.Level3:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Level3;
                    break;
                case CompressLevel.Level4:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Level4;
                    break;
                case CompressLevel.Level5:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Level5;
                    break;
                case CompressLevel.Level6:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Level6;
                    break;
                case CompressLevel.Level7:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Level7;
                    break;
                case CompressLevel.Level8:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Level8;
                    break;
                case CompressLevel.Level9:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Level9;
                    break;
                case CompressLevel.None:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.None;
                    break;
                default:
                    resolvedCompression = Ionic.Zlib.CompressionLevel.Default;
                    break;
            }

            return resolvedCompression;
        }

        /// <summary>
        /// Stores a sample of bytes / (seconds × 2) for the time since the last call and returns
        /// the mean of all nonzero slots. When oldTime's year is before the current one, as on the
        /// first call with oldTime at DateTime.MinValue, 0.1 s is used: 16,777,216 bytes give
        /// 16,777,216 / 0.2 = 83,886,080. Slots holding 80 and 40 with the rest zero give a mean of
        /// 60. Zero bytes or a zero interval store nothing and return 0.
        /// </summary>
        private double GetSpeed(long inBytes)
        {
            long bytes = inBytes;
            double speed = 0;
            int speedNum = 0;
            TimeSpan ts;
            DateTime time = DateTime.Now;
            if (oldTime.Year < DateTime.Now.Year)
                ts = TimeSpan.FromSeconds(0.1);
            else
                ts = time - oldTime;

            if (ts.TotalSeconds != 0 && bytes != 0)
            {
                rates[rateIndex] = (Convert.ToDouble(bytes) / (ts.TotalSeconds * 2));

                rateIndex = (rateIndex + 1) % (rates.Length);

                for (int i = 0; i < rates.Length; i++)
                {
                    if (rates[i] != 0)
                    {
                        speed += rates[i];
                        speedNum++;
                    }
                }

                if (speedNum == 0) return -1;

                speed = speed / speedNum;

                currentSpeed = speed;

                oldTime = DateTime.Now;
                return speed;
            }
            else
            {
                oldTime = DateTime.Now;
                return speed;
            }
        }

        /// <summary>
        /// Closing the ZipOutputStream completes the last entry and the archive, so every AddFile
        /// and AddFolder call has to come before this one.
        /// </summary>
        public void Finish()
        {
            archive.Close();
        }

        /// <summary>
        /// Only raises the flag; the running AddFile notices it at its next chunk, and the archive
        /// stays open until Finish.
        /// </summary>
        internal void Abort()
        {
            abort = true;
        }
    }
}
