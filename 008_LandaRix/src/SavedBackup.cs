using System;
using System.Collections.Generic;
using System.Text;
using BackupLibrary2;
using System.IO;
using INI;

namespace LandaRix
{
    /// <summary>
    /// Record of one finished backup. Option values live in backupOptions at fixed positions 0 to
    /// 19, and every option property and both constructors depend on that same order.
    /// </summary>
    public class SavedBackup
    {
        /// <summary>
        /// Index order: 0 BackupID, 1 BackupType, 2 BackupName, 3 ProgramName, 4 SourceDir, 5
        /// DestinationDir, 6-8 ignore lists, 9 CompressOptions, 10-16 flags, 17 NetworkOptions, 18
        /// DelDir, 19 VSSSourceDir. Inserting or moving an entry shifts every getter below.
        /// </summary>
        private BackupOption[] backupOptions;
        private BackupType backupType;
        private List<BackupFile> sourceFiles;
        private string lastFullBackup;
        private string lastIncrementalBackup;
        private List<BackupFile> backupFiles;
        private long backupSize;
        private string settingsFile;
        private string backupName;
        private DateTime ranTime;
        private DateTime nextBackupTime;
        private bool locked = false;

        /// <summary>
        /// The size of the Backup in bytes
        /// </summary>
        public long BackupSize
        {
            get
            {
                return backupSize;
            }
        }

        /// <summary>
        /// The unique ID of the backup
        /// </summary>
        public string BackupID
        {
            get
            {
                // Cast by position. If slot 0 holds another option type, this throws
                // InvalidCastException instead of returning a wrong value.
                return (string)backupOptions[0].DATA;
            }
        }

        /// <summary>
        /// The Time the backup completed
        /// </summary>
        public DateTime RanTime
        {
            get
            {
                return ranTime;
            }
        }

        public DateTime NextBackupTime
        {
            get
            {
                return nextBackupTime;
            }
        }

        /// <summary>
        /// A list of all the files originally passed to the Backup, not it's actual contents
        /// </summary>
        public List<string> SourceFiles
        {
            get
            {
                List<string> sourceList = new List<string>();
                foreach(BackupFile backupFile in this.sourceFiles)
                {
                    sourceList.Add(backupFile.GetSrcFile());
                }
                return sourceList;
            }
        }

        /// <summary>
        /// The original files that were put in the backup
        /// </summary>
        public List<string> OriginalBackupFiles
        {
            get
            {
                List<string> backupList = new List<string>();
                foreach (BackupFile backupFile in this.backupFiles)
                {
                    backupList.Add(backupFile.GetSrcFile());
                }
                return backupList;
            }
        }

        /// <summary>
        /// The files in the backup
        /// </summary>
        public List<string> FilesInBackup
        {
            get
            {
                List<string> backupFilesInBackup = new List<string>();
                foreach (BackupFile backupFile in this.backupFiles)
                {
                    backupFilesInBackup.Add(backupFile.GetDestFile());
                }
                return backupFilesInBackup;
            }
        }

        /// <summary>
        /// The type of the backup, Incremental, Full, Differential
        /// </summary>
        public string Type
        {
            get
            {
                // This is the raw stored text. The parsed form that DeleteBackup uses is kept
                // separately in backupType.
                return (string)backupOptions[1].DATA;
            }
        }

        /// <summary>
        /// The name of your backup
        /// </summary>
        public string BackupName
        {
            get
            {
                return (string)backupOptions[2].DATA;
            }
        }

        /// <summary>
        /// The name of your program/computer/device
        /// </summary>
        public string ProgramName
        {
            get
            {
                return (string)backupOptions[3].DATA;
            }
        }

        /// <summary>
        /// The source directory of your backup
        /// </summary>
        public string SourceDir
        {
            get
            {
                return (string)backupOptions[4].DATA;
            }
        }

        /// <summary>
        /// The backup destination directory
        /// </summary>
        public string DestinationDir
        {
            get
            {
                return (string)backupOptions[5].DATA;
            }
        }

        /// <summary>
        /// Name of the directories being ignored
        /// </summary>
        public List<string> IgnoreDirs {
            get
            {
                // Returns the stored list itself, so changes made by a caller show up in later
                // saves.
                return (List<string>)backupOptions[6].DATA;
            }
        }

        /// <summary>
        /// Names of files being ignored
        /// </summary>
        public List<string> IgnoreFiles {
            get
            {
                return (List<string>)backupOptions[7].DATA;
            }
        }

        /// <summary>
        /// Extensions of files being ignored
        /// </summary>
        public List<string> IgnoreExtensions {
            get
            {
                return (List<string>)backupOptions[8].DATA;
            }
        }

        /// <summary>
        /// Compression options given
        /// </summary>
        public string[] CompressOptions {
            get
            {
                // Returns the stored array itself, not a copy.
                return (string[])backupOptions[9].DATA;
            }
        }

        /// <summary>
        /// Whether the backup is compressed
        /// </summary>
        public bool Compress {
            get
            {
                // Unboxing cast. Slot 10 must hold a bool, or this throws.
                return (bool)backupOptions[10].DATA;
            }
        }

        /// <summary>
        /// Whether the backup is encrypted
        /// </summary>
        public bool Encrypt {
            get
            {
                return (bool)backupOptions[11].DATA;
            }
        }

        /// <summary>
        /// Whether the backup was verified to be correct
        /// </summary>
        public bool Verify {
            get
            {
                return (bool)backupOptions[12].DATA;
            }
        }

        /// <summary>
        /// Whether the backup was made with VSS
        /// </summary>
        public bool VSS {
            get
            {
                return (bool)backupOptions[13].DATA;
            }
        }

        /// <summary>
        /// Whether the backup kept the absolute paths of the original files
        /// </summary>
        public bool AbsolutePath {
            get
            {
                return (bool)backupOptions[14].DATA;
            }
        }

        /// <summary>
        /// Whether to keep the symbolic links
        /// </summary>
        public bool KeepSymbolic {
            get
            {
                return (bool)backupOptions[15].DATA;
            }
        }

        /// <summary>
        /// Whether the backup was made on a network
        /// </summary>
        public bool Network {
            get
            {
                return (bool)backupOptions[16].DATA;
            }
        }

        /// <summary>
        /// If the back up was made on a network, These are the arguments passed
        /// [0] = Domain
        /// [1] = Username
        /// [2] = Password
        /// [3] = number of times to attempt access
        /// [4] = timeout
        /// </summary>
        public string[] NetworkOptions {
            get
            {
                // Returns the stored array itself. SaveSettings and GetSettings write it out as it
                // stands.
                return (string[])backupOptions[17].DATA;
            }
        }

        /// <summary>
        /// What time span old backups are set to be deleted
        /// </summary>
        public string DelDir {
            get
            {
                return (string)backupOptions[18].DATA;
            }
        }

        /// <summary>
        /// The original source directory, if the source directory is snapshoted using VSS
        /// </summary>
        public string VSSSourceDir {
            get
            {
                return (string)backupOptions[19].DATA;
            }
        }

        /// <summary>
        /// The last full backup, if the backup was incremental or differential
        /// </summary>
        public string LastFullBackup
        {
            get
            {
                return lastFullBackup;
            }
        }

        /// <summary>
        /// The last Incremental, if backup was differential
        /// </summary>
        public string LastIncrementalbackup
        {
            get
            {
                return lastIncrementalBackup;
            }
        }

        /// <summary>
        /// The lock status of the backup
        /// </summary>
        public bool Locked
        {
            get
            {
                return locked;
            }
            // Goes through SetLockStatus so that setting the property and calling the method
            // behave the same.
            set
            {
                SetLockStatus(value);
            }
        }

        /// <summary>
        /// Constructor to set up class variables from a completed backup
        /// </summary>
        /// <param name="inBackup"></param>
        /// <param name="runTime"></param>
        /// <param name="inNextBackupTime"></param>
        /// <param name="inLastFullBackup"></param>
        /// <param name="inLastIncrementalBackup"></param>
        public SavedBackup(Backup inBackup, DateTime runTime, DateTime inNextBackupTime, string inLastFullBackup, string inLastIncrementalBackup)
        {
            // The fields hold the same array and list references as inBackup. Changes made later
            // to inBackup's collections show up here.
            backupOptions = inBackup.Options;
            // Parsed once so DeleteBackup can compare against enum values.
            backupType = Backup.GetBackupType((string)backupOptions[1].DATA);
            
            sourceFiles = inBackup.SourceFiles;
            backupFiles = inBackup.BackedUpFiles;
            backupSize = inBackup.BackupSize;
            lastFullBackup = inLastFullBackup;
            lastIncrementalBackup = inLastIncrementalBackup;
            ranTime = runTime;
            nextBackupTime = inNextBackupTime;
        }

        /// <summary>
        /// Constructor to set up class variables from the settings ini file
        /// </summary>
        /// <param name="backupSettings"></param>
        public SavedBackup(string backupSettings)
        {
            // A loaded record always starts unlocked. The lock state is not part of the settings
            // text.
            this.locked = false;
            // Sized to the 20 fixed option slots. Every slot is filled below, so all option
            // getters can index it.
            this.backupOptions = new BackupOption[20];

            List<string> fileList;

            //Converts string to an memory stream that the INI Reader Can read
            byte[] byteArray = Encoding.UTF8.GetBytes(backupSettings);
            MemoryStream stream = new MemoryStream(byteArray);

            INIReader iniReader = new INIReader(stream);
            iniReader.ReadFile();

            //Converts the string to a DateTime Value
            this.ranTime = DateTime.ParseExact((string)iniReader.GetVar("RanTime"), "yyyy-MM-dd HH:mm tt", null);
            // Each key name and cast here must match what SaveSettings writes. A missing bool key
            // makes its unboxing cast throw.
            this.backupOptions[0] = new BackupStringOption("BackupID", (string)iniReader.GetVar("BackupID"));
            this.backupOptions[1] = new BackupStringOption("BackupType", (string)iniReader.GetVar("BackupType"));
            // Parsed from the same value as slot 1, so backupType and Type stay consistent.
            this.backupType = Backup.GetBackupType((string)iniReader.GetVar("BackupType"));
            this.backupOptions[2] = new BackupStringOption("BackupName", (string)iniReader.GetVar("BackupName"));
            this.backupName = (string)iniReader.GetVar("BackupName");
            this.backupOptions[3] = new BackupStringOption("ProgramName", (string)iniReader.GetVar("ProgramName"));
            this.backupOptions[4] = new BackupStringOption("SourceDir", (string)iniReader.GetVar("SourceDir"));
            this.backupOptions[5] = new BackupStringOption("DestinationDir", (string)iniReader.GetVar("DestinationDir"));
            this.backupOptions[6] = new BackupStringListOption("IgnoreDirs", (List<string>)iniReader.GetVar("IgnoreDirs"));
            this.backupOptions[7] = new BackupStringListOption("IgnoreFiles", (List<string>)iniReader.GetVar("IgnoreFiles"));
            this.backupOptions[8] = new BackupStringListOption("IgnoreExtensions", (List<string>)iniReader.GetVar("IgnoreExtensions"));

            this.backupOptions[9] = new BackupStringArrayOption("CompressOptions", (string[])iniReader.GetVar("CompressOptions"));
            this.backupOptions[10] = new BackupBooleanOption("Compress", (bool)iniReader.GetVar("Compress"));
            this.backupOptions[11] = new BackupBooleanOption("Encrypt", (bool)iniReader.GetVar("Encrypt"));
            this.backupOptions[12] = new BackupBooleanOption("Verify", (bool)iniReader.GetVar("Verify"));
            this.backupOptions[13] = new BackupBooleanOption("VSS", (bool)iniReader.GetVar("VSS"));
            this.backupOptions[14] = new BackupBooleanOption("AbsolutePath", (bool)iniReader.GetVar("AbsolutePath"));
            this.backupOptions[15] = new BackupBooleanOption("KeepSymbolic", (bool)iniReader.GetVar("KeepSymbolic"));
            this.backupOptions[16] = new BackupBooleanOption("Network", (bool)iniReader.GetVar("Network"));

            this.backupOptions[17] = new BackupStringArrayOption("NetworkOptions", (string[])iniReader.GetVar("NetworkOptions"));
            this.backupOptions[18] = new BackupStringOption("DelDir", (string)iniReader.GetVar("DelDir"));
            this.backupOptions[19] = new BackupStringOption("VSSSourceDir", (string)iniReader.GetVar("VSSSourceDir"));

            fileList = (List<string>)iniReader.GetVar("SourceFiles");
            // The field is always null at this point in this constructor, so each load starts with
            // a new, empty list.
            if (this.sourceFiles == null) this.sourceFiles = new List<BackupFile>();
            // A missing SourceFiles key leaves an empty list rather than null, so the SourceFiles
            // property can still loop over it.
            if (fileList != null)
            {
                foreach (string sFile in fileList)
                {
                    this.sourceFiles.Add(new BackupFile(sFile));
                }
            }
            
            fileList = (List<string>)iniReader.GetVar("BackedUpFiles");
            // Same rule as for sourceFiles: a missing key gives an empty list.
            if (this.backupFiles == null) this.backupFiles = new List<BackupFile>();
            if (fileList != null)
            {
                foreach (string bFile in fileList)
                {
                    this.backupFiles.Add(new BackupFile(bFile));
                }
            }
            this.lastFullBackup = (string)iniReader.GetVar("lastFullBackup");
            this.lastIncrementalBackup = (string)iniReader.GetVar("lastIncrementalBackup");

            // The size is stored as a decimal string, for example "1048576". Convert.ToInt64 turns
            // a null string into 0 and throws FormatException on text that is not a number.
            this.backupSize = Convert.ToInt64((string)iniReader.GetVar("backupSize"));
            // Here settingsFile holds the whole settings text, not a path. ToString and
            // DeleteBackup use it as it stands.
            this.settingsFile = backupSettings;

        }

        /// <summary>
        /// Sets the lock status of the decompressed backup
        /// </summary>
        /// <param name="inLock"></param>
        public void SetLockStatus(bool inLock)
        {
            // The flag is stored before the check, so Locked reads back the new value whatever the
            // branch below does.
            locked = inLock;
            if (locked)
            {
                if (Compress)
                {
                    string outputFolder = DestinationDir;
                }
            }
        }

        /// <summary>
        /// Serializes the backup to an ini file then writes it to the backup destination
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public string SaveSettings(string dir)
        {
            // Builds the file path from the folder and the backup name. Example: dir "D:\Backups"
            // with name "Daily" gives "D:\Backups\Daily-Settings.ini".
            settingsFile = dir + "\\" + BackupName + "-Settings.ini";
            INIWriter writer = new INIWriter(settingsFile);

            // Same pattern as the parse in the string constructor, so the value can be read back.
            writer.AddStringVar("RanTime", ranTime.ToString("yyyy-MM-dd HH:mm tt"));
            writer.AddStringVar("BackupID", this.BackupID);
            writer.AddStringVar("BackupType", this.Type);

            writer.AddStringVar("BackupName", this.BackupName);
            writer.AddStringVar("ProgramName", this.ProgramName);
            writer.AddStringVar("SourceDir", this.SourceDir);
            writer.AddStringVar("DestinationDir", this.DestinationDir);
            writer.AddList("IgnoreDirs", this.IgnoreDirs);

            writer.AddList("IgnoreFiles", this.IgnoreFiles);
            writer.AddList("IgnoreExtensions", this.IgnoreExtensions);
            writer.AddStringArrayVar("CompressOptions", this.CompressOptions);
            writer.AddBoolVar("Compress", this.Compress);
            writer.AddBoolVar("Encrypt", this.Encrypt);
            writer.AddBoolVar("Verify", this.Verify);
            writer.AddBoolVar("VSS", this.VSS);
            writer.AddBoolVar("AbsolutePath", this.AbsolutePath);
            writer.AddBoolVar("KeepSymbolic", this.KeepSymbolic);

            writer.AddBoolVar("Network", this.Network);
            writer.AddStringArrayVar("NetworkOptions", this.NetworkOptions);
            writer.AddStringVar("DelDir", this.DelDir);
            writer.AddStringVar("VSSSourceDir", this.VSSSourceDir);

            // Lists are written only when present. On load, an absent key gives an empty list.
            if (this.sourceFiles != null)
            {
                List<string> sFileList = new List<string>();
                foreach (BackupFile file in this.sourceFiles)
                {
                    // Each entry is written through BackupFile.ToString and read back through the
                    // BackupFile(string) constructor, so those two must agree.
                    sFileList.Add(file.ToString());
                }
                writer.AddList("SourceFiles", sFileList);
            }
            if (this.backupFiles != null)
            {
                List<string> bFileList = new List<string>();
                foreach (BackupFile file in this.backupFiles)
                {
                    bFileList.Add(file.ToString());
                }
                writer.AddList("BackedUpFiles", bFileList);
            }
            writer.AddStringVar("LastFullBackup", lastFullBackup);
            writer.AddStringVar("lastIncrementalBackup", lastIncrementalBackup);

            // Written as decimal text to match Convert.ToInt64 on load.
            writer.AddStringVar("backupSize", ""+backupSize);
            writer.WriteIniFile(this.ProgramName);
            // settingsFile now holds the path, so ToString returns it after a save.
            return settingsFile;
        }

        /// <summary>
        /// Serializes the backup in case you want to reference it without writing it to the destination first.
        /// </summary>
        /// <returns></returns>
        public string GetSettings()
        {
            // An empty path because nothing is written to disk here.
            INIWriter writer = new INIWriter("");

            writer.AddStringVar("RanTime", ranTime.ToString("yyyy-MM-dd HH:mm tt"));
            writer.AddStringVar("BackupID", this.BackupID);
            writer.AddStringVar("BackupType", this.Type);

            writer.AddStringVar("BackupName", this.BackupName);
            writer.AddStringVar("ProgramName", this.ProgramName);
            writer.AddStringVar("SourceDir", this.SourceDir);
            writer.AddStringVar("DestinationDir", this.DestinationDir);
            writer.AddList("IgnoreDirs", this.IgnoreDirs);

            writer.AddList("IgnoreFiles", this.IgnoreFiles);
            writer.AddList("IgnoreExtensions", this.IgnoreExtensions);
            writer.AddStringArrayVar("CompressOptions", this.CompressOptions);
            writer.AddBoolVar("Compress", this.Compress);
            writer.AddBoolVar("Encrypt", this.Encrypt);
            writer.AddBoolVar("Verify", this.Verify);
            writer.AddBoolVar("VSS", this.VSS);
            writer.AddBoolVar("AbsolutePath", this.AbsolutePath);
            writer.AddBoolVar("KeepSymbolic", this.KeepSymbolic);

            writer.AddBoolVar("Network", this.Network);
            writer.AddStringArrayVar("NetworkOptions", this.NetworkOptions);
            writer.AddStringVar("DelDir", this.DelDir);
            writer.AddStringVar("VSSSourceDir", this.VSSSourceDir);

            if (this.sourceFiles != null)
            {
                List<string> sFileList = new List<string>();
                foreach (BackupFile file in this.sourceFiles)
                {
                    sFileList.Add(file.ToString());
                }
                writer.AddList("SourceFiles", sFileList);
            }
            if (this.backupFiles != null)
            {
                List<string> bFileList = new List<string>();
                foreach (BackupFile file in this.backupFiles)
                {
                    bFileList.Add(file.ToString());
                }
                writer.AddList("BackedUpFiles", bFileList);
            }
            writer.AddStringVar("LastFullBackup", lastFullBackup);
            writer.AddStringVar("lastIncrementalBackup", lastIncrementalBackup);

            writer.AddStringVar("backupSize", "" + backupSize);
            // The result can be passed to SavedBackup(string) to rebuild this record.
            return writer.ToString();
        }

        /// <summary>
        /// How the browse backups form gets the name of the backup if you want to deserialize it.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (settingsFile != "") return settingsFile;
            else return "";
        }

        /// <summary>
        /// Deletes the backup files in the destination dir
        /// </summary>
        /// <param name="includeSettings"></param>
        /// <returns></returns>
        public bool DeleteBackup(bool includeSettings)
        {
            try
            {
                if (this.backupType != BackupType.CloudIncremental && this.backupType != BackupType.CloudFull)
                {
                    // For a compressed backup, DestinationDir is treated as the archive file path
                    // itself.
                    if (this.Compress)
                    {
                        string zipFile = this.DestinationDir;
                        // File.Delete does not throw when the file is missing, so repeating a
                        // delete still returns true.
                        File.Delete(zipFile);
                        if (includeSettings && File.Exists(settingsFile)) File.Delete(settingsFile);
                    }
                    else
                    {
                        // The existence check avoids DirectoryNotFoundException. The recursive
                        // delete removes every file below the folder.
                        if (Directory.Exists(DestinationDir))
                        {
                            Directory.Delete(DestinationDir, true);
                        }
                        // Only a settings file that was written is deleted; a record loaded from
                        // settings text holds that text, not a path.
                        if (includeSettings && File.Exists(settingsFile)) File.Delete(settingsFile);
                    }
                }
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}
