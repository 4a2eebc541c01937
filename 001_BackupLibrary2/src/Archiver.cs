/*
 * Wraps a DotNetZip ZipFile to build one archive of backup files and report compression progress.
 * A constructor opens the archive and sets its compression level, encryption and password, either
 * from direct arguments or from a list of name/value option pairs, and hooks the library's
 * SaveProgress event. AddFile then queues entries, and Save writes the archive and disposes it, so
 * Save is the last call on an instance. While Save runs, UpdateCompress turns the library's
 * cumulative byte counts into per-event increments and raises dataCompressEvent with them.
 */
using Ionic.Zip;
using Ionic.Zlib;
using System;
using System.Collections.Generic;

namespace BackupLibrary2
{
    /// <summary>
    /// Signature of dataCompressEvent. The event args carry the archive name, the bytes read since
    /// the previous event for the same entry, the entry and byte totals, the current entry name and
    /// the library event type as text.
    /// </summary>
    public delegate void DataCompressionEventHandler(object sender, DataCompressEventArgs e);

    public class Archiver
    {
        public event DataCompressionEventHandler dataCompressEvent;

        /// <summary>
        /// Owned by this instance from construction until Save disposes it.
        /// </summary>
        private ZipFile archive;        
        /// <summary>
        /// Replaced on each successful AddFile, so GetCrcDest reflects only the most recently added
        /// entry.
        /// </summary>
        private ZipEntry lastEntry;
        /// <summary>
        /// The CRC of the last file added, known once Save has compressed it; 0 before.
        /// </summary>
        public int GetCrcDest => lastEntry == null ? 0 : lastEntry.Crc;

        
        /// <summary>
        /// The cumulative byte count reported at the previous progress event for prevFile. It is
        /// subtracted from the next count to get the increment passed on.
        /// </summary>
        private long prevBytesTransfered = 0;
        private string prevFile = null;


        #region Setters and Getters
        /// <summary>
        /// Text of the cmpLevel field. Only SetOptions changes that field, so after the first
        /// constructor it reads BestCompression whatever level was passed.
        /// </summary>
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
        #endregion

        /// <summary>
        /// The compression for the archive.
        /// </summary>
        private CompressLevel cmpLevel = CompressLevel.BestCompression;

        /// <summary>
        /// Encryption type to use.
        /// </summary>
        private EncryptionAlgorithm encryptAlg = EncryptionAlgorithm.WinZipAes256;

        /// <summary>
        /// The password to protect the archive.
        /// </summary>
        private string password = "";        

        /// <summary>
        /// Encryption is applied only when a password is given. The encryption text goes through
        /// GetEncrytionAlgorithmFromText, so unrecognised text means no encryption even when there
        /// is a password.
        /// </summary>
        public Archiver(string archiveName, CompressLevel compression, string inPassword, string encryption)
        {
            archive = new ZipFile(archiveName);
            archive.CompressionLevel = GetCompressionLevel(compression);

            if (inPassword != "")
            {
                archive.Password = inPassword;
                archive.Encryption = GetEncrytionAlgorithmFromText(encryption);
            }

            // 8388608 bytes is 8 MiB, the IO buffer the library uses while saving.
            archive.BufferSize = 8388608;

            // Registered before any Save, so every progress event of the write reaches
            // UpdateCompress.
            archive.SaveProgress += UpdateCompress;            
        }

        /// <summary>
        /// Options are parsed first, so cmpLevel, encryptAlg and password hold the parsed values
        /// before they are applied. Any name the list lacks keeps its field default.
        /// </summary>
        public Archiver(string archiveName, List<string[]> inCompressionOptions)
        {
            archive = new ZipFile(archiveName);
            SetOptions(inCompressionOptions);
            archive.CompressionLevel = GetCompressionLevel(cmpLevel);

            // Because encryptAlg starts at WinZipAes256, encryption stays on unless the list
            // selects none or gives an encryption name the parser does not recognise.
            if (encryptAlg != EncryptionAlgorithm.None)
            {
                archive.Encryption = encryptAlg;
                archive.Password = password;
            }

            archive.SaveProgress += UpdateCompress;
            archive.BufferSize = 8388608;
        }

        private void UpdateCompress(object sender, EventArgs e)
        {   
             
            // The cast holds because this method is attached only to SaveProgress.
            SaveProgressEventArgs message = (SaveProgressEventArgs)e;            
            long bytesTransfered = message.BytesTransferred;                        
            // Only per-entry read events are forwarded; other save event types are ignored.
            if (message.EventType.ToString() == ZipProgressEventType.Saving_EntryBytesRead
                .ToString())
            {
                // A new entry starts its count at zero. Example: entry A reports 4000 and then
                // 9000 bytes, giving increments of 4000 and 5000. When entry B then reports 3000,
                // the reset makes its first increment 3000 rather than 3000 - 9000.
                if (prevFile != message.CurrentEntry.FileName)
                {
                    prevBytesTransfered = 0;
                }

                if (dataCompressEvent != null && message.CurrentEntry != null)
                {
                    // Sends the increment since the previous event rather than the cumulative
                    // count, so a listener can add the values into a running total.
                    dataCompressEvent(this, new DataCompressEventArgs(message.ArchiveName, message.BytesTransferred - prevBytesTransfered,
                    message.EntriesTotal, message.TotalBytesToTransfer, message.CurrentEntry.FileName, message.EventType.ToString()));
                    prevBytesTransfered = message.BytesTransferred;
                    prevFile = message.CurrentEntry.FileName;
                }
                
                
            }
        }        

        /// <summary>
        /// Each option is a pair: element 0 is the name, matched case-insensitively, and element 1
        /// is the value. Unknown names are skipped, and when a name repeats, its last value stays
        /// in force.
        /// </summary>
        private void SetOptions(List<string[]> inCompressionOptions)
        {
            foreach (string[] option in inCompressionOptions)
            {
                switch (option[0].ToLower())
                {
                    case "compressionlevel":
                        cmpLevel = GetCompressionLevelFromText(option[1]);
                        break;

                    case "encrytiontype":
                        encryptAlg = GetEncrytionAlgorithmFromText(option[1]);
                        break;

                    case "password":
                        password = option[1];
                        break;
                }
            }
        }

        /// <summary>
        /// Matching ignores case. Any text outside the four names yields None, which leaves the
        /// archive unencrypted.
        /// </summary>
        private EncryptionAlgorithm GetEncrytionAlgorithmFromText(string encryptOption)
        {
            switch (encryptOption.ToLower())
            {
                case "none":
                    return EncryptionAlgorithm.None;
                case "pkzipweak":
                    return EncryptionAlgorithm.PkzipWeak;
                case "winzipaes128":
                    return EncryptionAlgorithm.WinZipAes128;
                case "winzipaes256":
                    return EncryptionAlgorithm.WinZipAes256;                
                default:
                    return EncryptionAlgorithm.None;
            } 
        }

        /// <summary>
        /// Matching ignores case, so "Level5" and "LEVEL5" both give Level5. Unrecognised text
        /// falls back to Default.
        /// </summary>
        private CompressLevel GetCompressionLevelFromText(string compressOption)
        {
            switch(compressOption.ToLower())
            {
                case "bestcompression":
                    return CompressLevel.BestCompression;
                case "bestspeed":
                    return CompressLevel.BestSpeed;
                case "default":
                    return CompressLevel.Default;
                case "level0":
                    return CompressLevel.Level0;
                case "level1":
                    return CompressLevel.Level1;
                case "level2":
                    return CompressLevel.Level2;
                case "level3":
                    return CompressLevel.Level3;
                case "level4":
                    return CompressLevel.Level4;
                case "level5":
                    return CompressLevel.Level5;
                case "level6":
                    return CompressLevel.Level6;
                case "level7":
                    return CompressLevel.Level7;
                case "level8":
                    return CompressLevel.Level8;
                case "level9":
                    return CompressLevel.Level9;
                case "none":
                    return CompressLevel.None;
                default:
                    return CompressLevel.Default;
            }            
        }

        /// <summary>
        /// Returns false when the path handling or the library call throws, for example on a null
        /// filename; true only means the entry was queued. folderStruct is the directory path the
        /// entry gets inside the archive.
        /// </summary>
        public bool AddFile(string filename, string folderStruct)
        {
            string fileOnly;

            try
            {
                fileOnly = filename.Substring(filename.LastIndexOf(@"\") + 1);

                // Adds only a reference to the entry. Read errors on the file itself can appear
                // later, during Save, and not here.
                // The entry is only queued here; its CRC is computed when the archive is saved.
                lastEntry = archive.AddFile(filename, folderStruct);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }             

        /// <summary>
        /// Translates the program's CompressLevel to the Ionic.Zlib level of the same name. Any
        /// value outside the listed ones becomes Default.
        /// </summary>
        private CompressionLevel GetCompressionLevel(CompressLevel compression)
        {
            switch (compression)
            {
                case CompressLevel.BestCompression:
                    return CompressionLevel.BestCompression;
                case CompressLevel.BestSpeed:
                    return CompressionLevel.BestSpeed;
                case CompressLevel.Default:
                    return CompressionLevel.Default;
                case CompressLevel.Level0:
                    return CompressionLevel.Level0;
                case CompressLevel.Level1:
                    return CompressionLevel.Level1;
                case CompressLevel.Level2:
                    return CompressionLevel.Level2;
                case CompressLevel.Level3:
                    return CompressionLevel.Level3;
                case CompressLevel.Level4:
                    return CompressionLevel.Level4;
                case CompressLevel.Level5:
                    return CompressionLevel.Level5;
                case CompressLevel.Level6:
                    return CompressionLevel.Level6;
                case CompressLevel.Level7:
                    return CompressionLevel.Level7;
                case CompressLevel.Level8:
                    return CompressionLevel.Level8;
                case CompressLevel.Level9:
                    return CompressionLevel.Level9;
                case CompressLevel.None:
                    return CompressionLevel.None;
                default:
                    return CompressionLevel.Default;
            }            
        }        

        /// <summary>
        /// Writes the whole archive and raises the progress events that drive UpdateCompress, then
        /// closes it.
        /// </summary>
        public void Save()
        {
            // The ZipFile is disposed right after writing, so no further AddFile or Save can
            // follow on this instance.
            archive.Save();
            archive.Dispose();
        }
    }
}
