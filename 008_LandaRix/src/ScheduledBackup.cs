/*
 * Runs one scheduled backup job through the Backup class from BackupLibrary2, and keeps the job's
 * settings, its schedule and a history of finished runs. An instance is built either from
 * application settings for a new job or from an INI file that SaveSettings wrote, and in both
 * cases several values are then taken from Application_Settings. PerformBackup stamps the run
 * time, computes the next run, builds the run name and a 23-entry option array, may take a shadow
 * copy snapshot, and runs the backup while forwarding its log, error and progress events. The run
 * is completed at once when ignoreErrors is true, or later by the caller through CompleteBackup,
 * which records a SavedBackup, trims old runs by the keep counts and saves the INI and history
 * files. ComputeNextbackup and its helpers derive the next run time from the frequency, weekdays,
 * time of day, week number, month and day fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BackupLibrary2;
using INI;
using LandaRix.VSS;

namespace LandaRix
{
    public class ScheduledBackup
    {
        #region Variables
        // General
        private Application_Settings settings;
        private string backupName;
        private string backupID;
        private string programName;
        /// <summary>
        /// Rotation of backup types; one entry is used per run, chosen by backupTypeIndex.
        /// </summary>
        private BackupType[] backupTypes;
        /// <summary>
        /// Index into backupTypes of the type the next run uses. PerformBackup moves it on after
        /// each run and wraps it to 0 once it reaches the array length.
        /// </summary>
        private int backupTypeIndex = 0;
        private bool compress;
        private CompressLevel compressLevel;
        private bool encrypt;
        private EncryptionAlgorithm encryptAlg;
        private string cmpPassword;
        /// <summary>
        /// Passed to the library as text, as the fourth element of the CompressOptions array.
        /// </summary>
        private int archiveSplitSize;
        /// <summary>
        /// Set by ComputeNextbackup; it stays at default(DateTime) when the frequency is Manual or
        /// OnStartUp. Saved and loaded in the "yyyy-MM-dd HH:mm tt" form, so seconds are not kept
        /// across a save.
        /// </summary>
        private DateTime nextBackupTime;
        private DateTime lastBackupTime;
        /// <summary>
        /// Time of day of the run. It is appended to a "yyyy-MM-dd" date and parsed with
        /// "yyyy-MM-dd HH:mm:ss", so it must have the HH:mm:ss form, for example "18:30:00".
        /// </summary>
        private string time;
        private BackupFrequency frequency;
        /// <summary>
        /// Weekdays on which a run may fall. GetNextDayForBackup and GetNextMonthDay step forward
        /// day by day until they reach one of these, so the scheduled frequencies need the list to
        /// be non-empty.
        /// </summary>
        private List<DayOfWeek> days;
        /// <summary>
        /// Day of the month for Monthly and Yearly. For Bi_Weekly the same value is compared with
        /// the week-of-year parity, so there it acts as 0 or 1.
        /// </summary>
        private int dayOfMonth;
        /// <summary>
        /// When true, Monthly and Yearly pick a day by week number (week) and weekday (days) rather
        /// than by dayOfMonth.
        /// </summary>
        private bool useWeek = false;
        /// <summary>
        /// Target month for Yearly; the code uses (int)month as the calendar month number in dates
        /// it builds.
        /// </summary>
        private Months month;
        /// <summary>
        /// Week number in the numbering of GetWeekNumber: 0 before the first Sunday, then 1 to 5,
        /// with 6 for the tail of a month that has no fifth full week.
        /// </summary>
        private int week;
        private bool useTimeStamps = false;
        private bool vsc;
        private string sourceDir;
        private string backupDirectory;
        private int fullBackupsToKeep;
        private int incrementalBackupsToKeep;
        private int differentialBackupsToKeep;
        private int priority;
        private List<string> ignoreFiles;
        private List<string> ignoreDirs;
        private List<string> ignoreExtensions;
        private bool verify;
        private bool keepSymbolic;
        /// <summary>
        /// Path returned by VSSClient.CreateSnapshot, passed to the library as VSSSourceDir; it
        /// stays "" until a snapshot is taken.
        /// </summary>
        private string vssSourceDir = "";
        private bool absPath;
        private bool typeInName;
        /// <summary>
        /// The first constructor sets this to the temp folder followed by "\SafeMirror"; the INI
        /// constructor reads it from the file.
        /// </summary>
        private string delDir;
        private string tempDir;
        private string settingsDir;
        /// <summary>
        /// Library backup of the current or last run, created in PerformBackup. PauseBackup,
        /// ResumeBackup and AbortBackup dereference it, so they need a run to have been started.
        /// </summary>
        private Backup backup;
        private BackupOption[] backupOptions;
        /// <summary>
        /// Folder the run writes to, filled by GetBackupName: the backup directory itself, or a
        /// subfolder named after the run.
        /// </summary>
        private string backupDestination;
        /// <summary>
        /// Folder holding the run's log, named "." followed by programName. It sits in the temp
        /// folder when compressing and inside the destination otherwise.
        /// </summary>
        private string backupInfoFolder;
        // Log
        private bool shareLog = false;
        /// <summary>
        /// Log file of the current run. WriteMessage writes to it only while it is non-null.
        /// </summary>
        private StreamWriter logWriter = null;
        // History
        private int backupCount = 0;
        /// <summary>
        /// Finished runs. Before cleanup and before saving the list is re-sorted by RanTime, oldest
        /// first, and CleanUpOldBackups relies on that order to remove the oldest entry of a type.
        /// </summary>
        private List<SavedBackup> pastBackups;
        /// <summary>
        /// Chain marker. During a run it may hold "this", which CompleteBackup replaces with the
        /// new run's name after passing the marker to the SavedBackup.
        /// </summary>
        private string lastFullBackup;
        private string lastIncrementalBackup;
        /// <summary>
        /// Per-type counts of the entries in pastBackups. CountBackups rebuilds them on load,
        /// CleanUpOldBackups keeps them in step with deletions, and the keep limits are checked
        /// against them.
        /// </summary>
        private int fullBackups = 0;
        private int incrementalBackups = 0;
        private int differentialBackups = 0;
        private int totalBackupsDone = 0;
        /// <summary>
        /// Set once a run starts completing or has aborted. AbortBackup does nothing while this is
        /// true.
        /// </summary>
        private bool finishing = false;
        //Acl
        private bool copyTimeStamp = false;
        private bool copyNtfPermission = false;
        private bool copyAttributes = false;

        /// <summary>
        /// True from the start of PerformBackup. It is cleared when a run ends normally or fails on
        /// VSS; an aborted run leaves it set.
        /// </summary>
        private bool running;
        public bool Running
        {
            get { return running; }
        }
        public bool Paused
        {
            // Reports the library's pause state, or false when no run has been created.
            get { if (backup != null) return backup.Paused; else return false; }
        }
        /// <summary>
        /// Set by AbortBackup; PerformBackup then deletes the partial output of non-mirror runs.
        /// </summary>
        private bool aborted = false;
        private bool abortCompleted = false;
        #endregion
        #region Public Variables
        public string BackupName
        {
            get { return backupName; }
            set { backupName = value; }
        }

        public string BackupID
        {
            get { return backupID; }
        }

        public string ProgramName
        {
            get { return programName; }
            set { programName = value; }
        }

        public BackupType[] BackupTypes
        {
            get { return backupTypes; }
            set { backupTypes = value; }
        }
        public string FirstBackupType
        {
            get { return backupTypes[0].ToString(); }
        }
        public string NextBackupType
        {
            get { return backupTypes[backupTypeIndex].ToString(); }
        }

        public bool Archive
        {
            get { return compress; }
            set { compress = value; }
        }

        public CompressLevel CompressionLevel
        {
            get { return compressLevel; }
            set { compressLevel = value; }
        }

        public bool Encrypt
        {
            get { return encrypt; }
            set { encrypt = value; }
        }

        public EncryptionAlgorithm EncryptAlg
        {
            get { return encryptAlg; }
            set { encryptAlg = value; }
        }

        public string ArchivePassword
        {
            get { return cmpPassword; }
            set { cmpPassword = value; }
        }

        public int ArchiveSplitSize
        {
            get { return archiveSplitSize; }
            set { archiveSplitSize = value; }
        }

        public DateTime NextBackupTime
        {
            get { return nextBackupTime; }
        }

        public DateTime LastBackupTime
        {
            get { return lastBackupTime; }
        }

        public string Time
        {
            get { return time; }
            set { time = value; }
        }

        public BackupFrequency Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        public List<DayOfWeek> Days
        {
            get { return days; }
            set { days = value; }
        }

        public int DayOfMonth
        {
            get { return dayOfMonth; }
            set { dayOfMonth = value; }
        }

        public bool UseWeek
        {
            get { return useWeek; }
            set { useWeek = value; }
        }

        public Months Month
        {
            get { return month; }
            set { month = value; }
        }

        public int Week
        {
            get { return week; }
            set { week = value; }
        }

        public bool UseTimeStamps
        {
            get { return useTimeStamps; }
            set { useTimeStamps = value; }
        }

        public bool VSC
        {
            get { return vsc; }
            set { vsc = value; }
        }

        public bool Verify
        {
            get { return verify; }
            set { verify = value; }
        }

        public bool KeepSymbolic
        {
            get { return keepSymbolic; }
            set { keepSymbolic = value; }
        }

        public bool AbsolutePath
        {
            get { return absPath; }
            set { absPath = value; }
        }

        public bool TypeInName
        {
            get { return typeInName; }
            set { typeInName = value; }
        }

        public string SourceDir
        {
            get { return sourceDir; }
            set { sourceDir = value; }
        }

        public string BackupDirectory
        {
            get { return backupDirectory; }
            set { backupDirectory = value; }
        }

        public string DeleteDir
        {
            get { return delDir; }
            set { delDir = value; }
        }

        public string TempDir
        {
            get { return tempDir; }
            set { tempDir = value; }
        }

        public string SettingsDir
        {
            get { return settingsDir; }
            set { settingsDir = value; }
        }

        public int FullBackupsToKeep
        {
            get { return fullBackupsToKeep; }
            set { fullBackupsToKeep = value; }
        }

        public int IncrementalBackupsToKeep
        {
            get { return incrementalBackupsToKeep; }
            set { incrementalBackupsToKeep = value; }
        }

        public int DifferentialBackupsToKeep
        {
            get { return differentialBackupsToKeep; }
            set { differentialBackupsToKeep = value; }
        }

        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        public List<string> IgnoreFiles
        {
            get { return ignoreFiles; }
            set { ignoreFiles = value; }
        }

        public List<string> IgnoreDirs
        {
            get { return ignoreDirs; }
            set { ignoreDirs = value; }
        }

        public List<string> IgnoreExtensions
        {
            get { return ignoreExtensions; }
            set { ignoreExtensions = value; }
        }

        public bool ShareLog
        {
            get { return shareLog; }
            set { shareLog = value; }
        }

        public List<SavedBackup> PastBackups
        {
            get { return pastBackups; }
            set { pastBackups = value; }
        }
        #endregion
        #region Public Events
        /// <summary>
        /// Fired through HandleProgressEvent only when shareLog is true, with no null check, so a
        /// handler must be attached in that case.
        /// </summary>
        public event BackupProgressEventHandler progressEvent = null;
        /// <summary>
        /// Raised by WriteMessage when shareLog is true, also without a null check.
        /// </summary>
        public event LogEventHandler logEvent = null;
        /// <summary>
        /// Raised directly when taking the VSS snapshot fails, so it needs a subscriber.
        /// </summary>
        public event ErrorBackupEventHandler errorEvent = null;
        /// <summary>
        /// Raised when a run ends because it was aborted.
        /// </summary>
        public event EventHandler abortFinishedEvent = null;
        #endregion
        #region Event Handlers
        /// <summary>
        /// Library errors go into the run log with no timestamp flag, at priority 1.
        /// </summary>
        private void HandleErrorEvents(object sender, ErrorBackupEventArgs e)
        {
            WriteMessage(e.ErrorMessage, false, 1);
        }

        /// <summary>
        /// Library log messages keep their own timestamp flag and priority.
        /// </summary>
        private void HandleLogEvent(object sender, LogEventArgs e)
        {
            WriteMessage(e.Message, e.TimeStamp, e.Priority);
        }
        private void HandleProgressEvent(object sender, BackupProgressEventArgs e)
        {
            if (shareLog) progressEvent(sender, e);
        }
        #endregion
        #region Constructors
        /// <summary>
        /// New job built from an id and the application settings. Name, schedule, source,
        /// destination, type rotation and ignore lists stay unset until assigned through
        /// properties, and PerformBackup needs backupTypes, ignoreDirs and, for scheduled
        /// frequencies, days to be set.
        /// </summary>
        public ScheduledBackup(string inBackupID, string inProgramName, bool inShareLog, Application_Settings inSettings)
        {
            // Open Backup
            backupID = inBackupID;
            programName = inProgramName;
            shareLog = inShareLog;
            settings = inSettings;
            vsc = settings.VSCService;
            verify = settings.CheckCRC;
            keepSymbolic = settings.IncludeJunctions;
            settingsDir = settings.SettingsDir;
            tempDir = settings.TempDir;
            // Default location for the library's DelDir option, under the application temp folder.
            delDir = settings.TempDir + @"\SafeMirror";
            copyTimeStamp = settings.CopyTimeStamps;
            copyNtfPermission = settings.CopyNTFSPermission;
            copyAttributes = settings.CopyAttributes;
            // Open History
            pastBackups = new List<SavedBackup>();
            // History starts empty, so the counters below start at zero to match it.
            pastBackups = pastBackups.OrderBy(w => w.RanTime).ToList();
            fullBackups = 0;
            incrementalBackups = 0;
            differentialBackups = 0;
        }

        /// <summary>
        /// Loads a job from an INI file in the layout SaveSettings writes, key by key, then
        /// rebuilds the history and counters and applies the application settings last. As a result
        /// vsc, verify, keepSymbolic, settingsDir and tempDir from the file are replaced, while
        /// delDir keeps the file's value.
        /// </summary>
        public ScheduledBackup(string backupSettings, bool inShareLog, Application_Settings inSettings)
        {
            INIReader backupINI = new INIReader(backupSettings);
            shareLog = inShareLog;
            // General
            backupINI.ReadFile();
            backupName = (string)backupINI.GetVar("backupName");
            backupID = (string)backupINI.GetVar("backupID");
            programName = (string)backupINI.GetVar("programName");
            // Types are stored as their names. A name Enum.TryParse does not recognise leaves that
            // entry at the enum's default value.
            List<string> BT = (List<string>)backupINI.GetVar("backupTypes");
            backupTypes = new BackupType[BT.Count];
            for (int i = 0; i < backupTypes.Length; i++)
            {
                Enum.TryParse(BT[i], out backupTypes[i]);
            }
            // Restores the rotation position, so the next run continues with the type after the
            // last one used.
            backupTypeIndex = Convert.ToInt32(backupINI.GetVar("backupTypeIndex"));
            compress = (bool)backupINI.GetVar("compress");
            Enum.TryParse((string)backupINI.GetVar("compressLevel"), out compressLevel);
            encrypt = (bool)backupINI.GetVar("encrypt");
            Enum.TryParse((string)backupINI.GetVar("encryptAlg"), out encryptAlg);
            cmpPassword = (string)backupINI.GetVar("cmpPassword");
            archiveSplitSize = Convert.ToInt32(backupINI.GetVar("archiveSplitSize"));
            // The format matches what SaveSettings writes; the null provider means the current
            // culture is used for the parse.
            nextBackupTime = DateTime.ParseExact((string)backupINI.GetVar("nextBackupTime"), "yyyy-MM-dd HH:mm tt", null);
            lastBackupTime = DateTime.ParseExact((string)backupINI.GetVar("lastBackupTime"), "yyyy-MM-dd HH:mm tt", null);
            time = (string)backupINI.GetVar("time");
            useWeek = (bool)backupINI.GetVar("useWeek");
            Enum.TryParse((string)backupINI.GetVar("month"), out month);
            week = Convert.ToInt32(backupINI.GetVar("week"));
            Enum.TryParse((string)backupINI.GetVar("frequency"), out frequency);
            // Weekday names are parsed one by one; an unrecognised name adds the enum's default
            // value, Sunday.
            List<string> tempDayList = (List<string>)backupINI.GetVar("days");
            days = new List<DayOfWeek>();
            foreach (string day in tempDayList)
            {
                DayOfWeek d;
                Enum.TryParse(day, out d);
                days.Add(d);
            }
            dayOfMonth = Convert.ToInt32(backupINI.GetVar("dayOfMonth"));
            useTimeStamps = (bool)backupINI.GetVar("useTimeStamps");
            vsc = (bool)backupINI.GetVar("vsc");
            verify = (bool)backupINI.GetVar("verify");
            keepSymbolic = (bool)backupINI.GetVar("keepSymbolic");
            absPath = (bool)backupINI.GetVar("absPath");
            typeInName = (bool)backupINI.GetVar("typeInName");
            fullBackupsToKeep = Convert.ToInt32(backupINI.GetVar("fullBackupsToKeep"));
            incrementalBackupsToKeep = Convert.ToInt32(backupINI.GetVar("incrementalBackupsToKeep"));
            differentialBackupsToKeep = Convert.ToInt32(backupINI.GetVar("differentialBackupsToKeep"));
            priority = Convert.ToInt32(backupINI.GetVar("priority"));
            ignoreFiles = (List<string>)backupINI.GetVar("ignoreFiles");
            ignoreDirs = (List<string>)backupINI.GetVar("ignoreDirs");
            ignoreExtensions = (List<string>)backupINI.GetVar("ignoreExtensions");
            sourceDir = (string)backupINI.GetVar("sourceDir");
            backupDirectory = (string)backupINI.GetVar("backupDirectory");
            delDir = (string)backupINI.GetVar("delDir");
            tempDir = (string)backupINI.GetVar("tempDir");
            settingsDir = (string)backupINI.GetVar("settingsDir");
            // History
            string pBkups = (string)backupINI.GetVar("PastBackups");
            LoadPastBackups(pBkups);
            pastBackups = pastBackups.OrderBy(w => w.RanTime).ToList();
            lastFullBackup = (string)backupINI.GetVar("lastFullBackup");
            lastIncrementalBackup = (string)backupINI.GetVar("lastIncrementalBackup");
            // Counters are rebuilt from the loaded entries, with no deletion; deletion only
            // happens in CompleteBackup through CleanUpOldBackups.
            foreach (SavedBackup saved in pastBackups)
            {
                CountBackups(saved.Type);
            }
            // Applied after the INI values so the application-wide choices take effect.
            settings = inSettings;
            vsc = settings.VSCService;
            verify = settings.CheckCRC;
            keepSymbolic = settings.IncludeJunctions;
            settingsDir = settings.SettingsDir;
            tempDir = settings.TempDir;
            copyTimeStamp = settings.CopyTimeStamps;
            copyNtfPermission = settings.CopyNTFSPermission;
            copyAttributes = settings.CopyAttributes;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Runs one backup and returns false when the library reports failure or the snapshot
        /// cannot be made, and true when the run was aborted. With ignoreErrors true the run is
        /// completed, its log closed and backup cleared here; with false the log stays open and
        /// backup stays set so that the caller can call CompleteBackup.
        /// </summary>
        public bool PerformBackup(bool ignoreErrors)
        {
            // The library reads options from this local array by name; its 23 slots are filled in
            // order below.
            BackupOption[] backupOptions = new BackupOption[23];
            string[] option;
            bool backupSuccess = true;
            string bName;
            string src;
            VSSClient VSC = null;
            // Clears any abort left from an earlier run; AbortBackup sets it again during this
            // run.
            aborted = false;
            running = true;
            if (!aborted)
            {
                // The start time is recorded first because GetBackupName uses it for timestamps
                // and CompleteBackup stores it as the run time.
                lastBackupTime = DateTime.Now;
                ComputeNextbackup();
                // Wraps the rotation before the name is built, because GetBackupName indexes
                // backupTypes with backupTypeIndex.
                if (backupTypeIndex >= backupTypes.Length) backupTypeIndex = 0;
                // The name carries backupTypes[backupTypeIndex], which is the type chosen below
                // unless the first-full rule applies.
                bName = GetBackupName(out backupDestination);
                // A compressed run's destination is a zip file, so its log folder goes to the temp
                // folder instead.
                if (compress)
                {
                    backupInfoFolder = tempDir + "\\." + programName;
                }
                else
                {
                    backupInfoFolder = backupDestination + "\\." + programName;
                }
                if (!Directory.Exists(backupInfoFolder))
                    Directory.CreateDirectory(backupInfoFolder);
                // Example: job "Docs", program "App", uncompressed, no extra name parts: the log
                // is the backup directory followed by \Docs\.App\Docs.log.
                logWriter = new StreamWriter(backupInfoFolder + @"\" + bName + ".log");
                logWriter.AutoFlush = true;

                // Keeps the log folder out of the backup itself; it is removed again in
                // CompleteBackup or when the snapshot fails.
                if (!ignoreDirs.Contains(backupInfoFolder)) ignoreDirs.Add(backupInfoFolder);
                backupOptions[0] = new BackupStringOption("BackupID", backupID);
                if (backupTypeIndex >= backupTypes.Length) backupTypeIndex = 0;
                // Example: types [Full, Incremental] with empty history: this run is Full and the
                // index becomes 1, so the next run is Incremental. With [Incremental,
                // Differential] the run is Full but the index stays 0, so Incremental follows. In
                // every other case the indexed type is used and the index then moves on by one.
                if (pastBackups.Count == 0 && settings.FirstBackupFull && backupTypes[0] != BackupType.Mirror && backupTypes[0] != BackupType.MirrorDelete) // If we have no past backups, the setting for first backup to be full is true and we are not using the first backup type of "Mirror" or "MirrorDelete".
                {
                    backupOptions[1] = new BackupStringOption("BackupType", BackupType.Full.ToString());
                    if (backupTypes[0] == BackupType.Full) backupTypeIndex = 1;
                }
                else
                    backupOptions[1] = new BackupStringOption("BackupType", backupTypes[backupTypeIndex++].ToString());

                // The run name also becomes the backup name inside the library.
                backupOptions[2] = new BackupStringOption("BackupName", bName);
                backupOptions[3] = new BackupStringOption("ProgramName", programName);
                backupOptions[4] = new BackupStringOption("SourceDir", sourceDir);
                if (compress)
                {
                    // For example, job "Docs" compressed gives the backup directory followed by
                    // \Docs.zip.
                    backupOptions[5] = new BackupStringOption("DestinationDir", backupDestination + @"\" + bName + ".zip");
                }
                else backupOptions[5] = new BackupStringOption("DestinationDir", backupDestination);
                backupOptions[6] = new BackupStringListOption("IgnoreDirs", ignoreDirs);
                backupOptions[7] = new BackupStringListOption("IgnoreFiles", ignoreFiles);
                backupOptions[8] = new BackupStringListOption("IgnoreExtensions", ignoreExtensions);
                // Order the library expects: level, algorithm, password, split size as text.
                option = new string[] { compressLevel.ToString(), encryptAlg.ToString(), cmpPassword, archiveSplitSize+"" };
                backupOptions[9] = new BackupStringArrayOption("CompressOptions", option);
                backupOptions[10] = new BackupBooleanOption("Compress", compress);
                backupOptions[11] = new BackupBooleanOption("Encrypt", encrypt);
                backupOptions[12] = new BackupBooleanOption("Verify", verify);
                backupOptions[13] = new BackupBooleanOption("VSS", vsc);
                backupOptions[14] = new BackupBooleanOption("AbsolutePath", absPath);
                backupOptions[15] = new BackupBooleanOption("KeepSymbolic", keepSymbolic);
                // Network copying is always off here, with an empty five-entry option array.
                backupOptions[16] = new BackupBooleanOption("Network", false);
                backupOptions[17] = new BackupStringArrayOption("NetworkOptions", new string[5]);
                backupOptions[18] = new BackupStringOption("DelDir", delDir);
                // A snapshot needs both this job's flag and the application-wide VSS service
                // setting.
                if (vsc && settings.VSCService)
                {
                    try
                    {
                        VSC = new VSSClient(Global_Vars.VSSIP, Global_Vars.VSSPORT);
                        // Cuts the path just after the character that follows the last colon, e.g.
                        // "C:\Data\Docs" becomes "C:\", so the snapshot covers the whole volume.
                        src = sourceDir.Remove(sourceDir.LastIndexOf(":") + 2);
                        // The snapshot path reaches the library through option 19.
                        vssSourceDir = VSC.CreateSnapshot(src);
                    }
                    catch (Exception eeek)
                    {
                        errorEvent(this, new ErrorBackupEventArgs(@"Scheduled Backup Create VSC", eeek.Message));
                        // The run ends here: its log and server connection are closed and the info
                        // folder is no longer ignored.
                        logWriter.Close();
                        logWriter = null;
                        if (VSC != null) VSC.CloseConnection();
                        ignoreDirs.Remove(backupInfoFolder);
                        running = false;
                        return false;
                    }
                }
                backupOptions[19] = new BackupStringOption("VSSSourceDir", vssSourceDir);
                backupOptions[20] = new BackupBooleanOption("CopyTimeStamp", copyTimeStamp);
                // NTFS permissions are copied only when the process runs elevated; otherwise the
                // option is forced to false.
                if (UacHelper.UACHelper.IsProcessElevated)
                    backupOptions[21] = new BackupBooleanOption("CopyNtfsPermissions", copyNtfPermission);
                else backupOptions[21] = new BackupBooleanOption("CopyNtfsPermissions", false);
                backupOptions[22] = new BackupBooleanOption("CopyAttributes", copyAttributes);
                // The library object gets every option and the temp folder; it is replaced on each
                // run.
                backup = new Backup(backupOptions, tempDir);
                // Link up events
                backup.progressEvent -= new BackupProgressEventHandler(HandleProgressEvent);
                backup.logEvent -= new LogEventHandler(HandleLogEvent);
                backup.errorEvent -= new ErrorBackupEventHandler(HandleErrorEvents);
                backup.progressEvent += new BackupProgressEventHandler(HandleProgressEvent);
                backup.logEvent += new LogEventHandler(HandleLogEvent);
                backup.errorEvent += new ErrorBackupEventHandler(HandleErrorEvents);

                // Reads back the type that was actually put in option 1, which can differ from the
                // rotation because of the first-full rule; Full stays when parsing fails.
                BackupType backupTypeIndentity = BackupType.Full;
                Enum.TryParse((string)backupOptions[1].DATA, out backupTypeIndentity);
                // The library can report an abort before the copy starts, which takes the abort
                // branch below.
                if (!backup.BackupAborted)
                {
                    if (!backup.PerformBackup())
                    {
                        backupSuccess = false;
                    }
                    if (!backup.BackupAborted)
                    {
                        // A Full run starts a new chain: the full marker points at this run and
                        // the incremental marker is cleared.
                        if (backupTypeIndentity == BackupType.Full)
                        {
                            lastFullBackup = "this";
                            lastIncrementalBackup = "";
                        }
                        // The first incremental after a full is marked "this"; later incrementals
                        // pass on the previous incremental's name, which CompleteBackup then
                        // replaces.
                        if (backupTypeIndentity == BackupType.Incremental && lastIncrementalBackup == "")
                        {
                            lastIncrementalBackup = "this";
                        }
                        // Completion happens here only when errors are ignored; otherwise the
                        // caller decides and calls CompleteBackup itself.
                        if (ignoreErrors)
                        {
                            finishing = true;
                            CompleteBackup(nextBackupTime);
                        }
                    }
                    else
                    {
                        // An aborted run counts as successful so that callers do not treat it as a
                        // failure.
                        finishing = true;
                        backupSuccess = true;
                        WriteMessage("========================================================================", false, 0);
                        WriteMessage("Aborted Backup: \"" + backup.BackupName + "\".", true, 0);
                        WriteMessage("========================================================================", false, 0);
                    }
                }
                else
                {
                    finishing = true;
                    backupSuccess = true;
                    WriteMessage("========================================================================", false, 0);
                    WriteMessage("Aborted Backup: \"" + backup.BackupName + "\".", true, 0);
                    WriteMessage("========================================================================", false, 0);
                }

                // The snapshot is released on every path that reaches here, successful or not.
                if (VSC != null)
                {
                    VSC.CloseSnapshot();
                    VSC.CloseConnection();
                    VSC = null;
                }

                // A run left for the caller's CompleteBackup keeps its log open until then.
                if (ignoreErrors || backup.BackupAborted)
                {
                    logWriter.Close();
                    logWriter = null;
                }
                // Partial output of an aborted run is removed: the destination folder for plain
                // runs, or the zip file for compressed runs.
                if (aborted)
                {
                    // Mirror destinations are the live copy, so they are never deleted here.
                    if (backup.Type != BackupType.Mirror && backup.Type != BackupType.MirrorDelete)
                    {
                        if (!Archive)
                        {
                            Directory.Delete(backup.Destination, true);
                        }
                        else
                        {
                            File.Delete(backup.Destination);
                        }
                    }
                }

                // An aborted run keeps backup and running set, and only signals
                // abortFinishedEvent. A run left for the caller's CompleteBackup keeps backup.
                if (backup.BackupAborted)
                {
                    // Needs a subscriber, because the event is raised without a null check.
                    abortFinishedEvent(this, new EventArgs());
                    return true;
                }
                else
                {
                    // With ignoreErrors false, backup is kept because CompleteBackup reads it
                    // later.
                    if (ignoreErrors) backup = null;
                    running = false;
                    finishing = false;
                    return backupSuccess;
                }
            }
            else
            {
                abortFinishedEvent(this, new EventArgs());
                running = false;
                return true;
            }
        }

        /// <summary>
        /// Records the finished run in the history. It does nothing when no run exists or the run
        /// was aborted. PerformBackup calls it with nextBackupTime when errors are ignored;
        /// otherwise the caller passes the next time itself.
        /// </summary>
        public void CompleteBackup(DateTime nextBackup)
        {
            if (backup != null && !backup.BackupAborted)
            {
                // Add Past Backup
                if (pastBackups == null) pastBackups = new List<SavedBackup>();
                // Sorted before adding, so the new entry is last and CleanUpOldBackups removes
                // older entries first.
                pastBackups = pastBackups.OrderBy(w => w.RanTime).ToList();
                // The chain markers are passed as they stand, including "this" for a new full or
                // first incremental.
                SavedBackup tempBackup = new SavedBackup(backup , lastBackupTime, nextBackup, lastFullBackup, lastIncrementalBackup);
                pastBackups.Add(tempBackup);
                // Runs after the add, so the new run counts against the limit. Example: keep 3
                // fulls and a fourth finishes; the count becomes 4 and the oldest Full is deleted,
                // bringing it back to 3.
                CleanUpOldBackups(tempBackup.Type);
                // Turns the placeholder into the real name, so later runs refer to this full
                // backup.
                if (lastFullBackup == "this")
                {
                    lastFullBackup = tempBackup.BackupName;
                }
                // Every incremental becomes the reference for the next one.
                if (backup.Type == BackupType.Incremental)
                {
                    lastIncrementalBackup = tempBackup.BackupName;
                }
                // The library writes its error log under the job name rather than the run name,
                // into the info folder, together with the open run log.
                backup.CompleteBackup(backupInfoFolder + @"\" + backupName + "-errorLog.log", backupInfoFolder, logWriter);
                // The info folder must stop being ignored, because it is different for the next
                // run's name.
                if(ignoreDirs != null) ignoreDirs.Remove(backupInfoFolder);
                // Saves the updated history and chain markers straight away.
                SaveSettings();
                // An empty result stays listed in the history, but its files are removed. A
                // mirror's destination is the live copy, so it is kept.
                if (tempBackup.BackupSize == 0 && backup.Type != BackupType.Mirror && backup.Type != BackupType.MirrorDelete) tempBackup.DeleteBackup(false);
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Builds the run name from the job name, an optional type suffix and an optional
        /// start-time suffix. Example: job "Docs" with both options and an Incremental next gives
        /// "Docs-Incremental-" followed by the start time in yyyy_MM_dd-HH_mm_ss form. The
        /// destination is the backup directory when compressing or when the rotation starts with a
        /// mirror type, and a subfolder with the run name otherwise.
        /// </summary>
        private string GetBackupName(out string backupDestination)
        {
            string bName = backupName;
            if (typeInName)
            {
                bName = bName + "-" + backupTypes[backupTypeIndex];
            }
            if (useTimeStamps)
            {
                bName = bName + "-" + lastBackupTime.ToString("yyyy_MM_dd-HH_mm_ss");
            }
            // Mirror jobs are recognised by the first rotation entry only.
            if (compress || backupTypes[0] == BackupType.Mirror || backupTypes[0] == BackupType.MirrorDelete) backupDestination = backupDirectory;
            else backupDestination = backupDirectory + @"\" + bName;
            return bName;
        }

        /// <summary>
        /// Sets nextBackupTime from the current clock and the schedule fields. Manual and OnStartUp
        /// leave it at default(DateTime). Each branch first tries today at the configured time and
        /// then moves on to the next matching day, week, month or year.
        /// </summary>
        public void ComputeNextbackup()
        {
            // Stays at its default value for the frequencies that set nothing.
            DateTime nextBackup = new DateTime();
            DateTime now, backtime;
            DayOfWeek today;
            int savedWeek;
            int numDays;
            string backtimeString, newBackup;
            // The locals month and year declared in the Monthly case are in scope for the whole
            // switch, so the Yearly case assigns the same locals and reaches the field as
            // this.month.
            switch (frequency)
            {
                case BackupFrequency.Manual: // Manual
                    break;
                case BackupFrequency.Daily: // Daily 
                    // Example: days {Mon, Wed}, time "18:00:00". Monday at 17:00 gives Monday
                    // 18:00; Monday at 19:00 moves to Tuesday, which is not in days, so the result
                    // is Wednesday 18:00.
                    nextBackup = DateTime.Now;
                    today = nextBackup.DayOfWeek;
                    if (days.Contains(today))
                    {
                        backtimeString = nextBackup.ToString("yyyy-MM-dd");
                        newBackup = nextBackup.ToString("HH:mm:ss");
                        // Rebuilding now from text drops fractions of a second, so it compares
                        // with backtime to the second.
                        now = DateTime.ParseExact(backtimeString + " " + newBackup, "yyyy-MM-dd HH:mm:ss", null);
                        backtime = DateTime.ParseExact(backtimeString + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                        // Today counts only while the run time is still ahead; at exactly that
                        // second it moves to a later day.
                        if (backtime > now)
                        {
                            nextBackup = backtime;
                        }
                        else
                        {
                            nextBackup = nextBackup.AddDays(1);
                            nextBackup = GetNextDayForBackup(nextBackup);
                        }
                    }
                    else
                    {
                        nextBackup = nextBackup.AddDays(1); // Add a Day
                        nextBackup = GetNextDayForBackup(nextBackup);
                    }                    
                    break;
                // Uses the same steps as Daily; the difference between the two comes only from
                // which days are listed.
                case BackupFrequency.Weekly: // Weekly
                    nextBackup = DateTime.Now;
                    today = nextBackup.DayOfWeek;
                    if (days.Contains(today))
                    {
                        backtimeString = nextBackup.ToString("yyyy-MM-dd");
                        newBackup = nextBackup.ToString("HH:mm:ss");
                        now = DateTime.ParseExact(backtimeString + " " + newBackup, "yyyy-MM-dd HH:mm:ss", null);
                        backtime = DateTime.ParseExact(backtimeString + " " + time, "yyyy-MM-dd HH:mm:ss", null);

                        if (backtime > now)
                        {
                            nextBackup = backtime;
                        }
                        else
                        {
                            nextBackup = nextBackup.AddDays(1);
                            nextBackup = GetNextDayForBackup(nextBackup);
                        }
                    }
                    else
                    {
                        nextBackup = nextBackup.AddDays(1); // Add a Day
                        nextBackup = GetNextDayForBackup(nextBackup);
                    }
                    break;
                // Picks the next matching weekday as Daily does, then corrects the week parity
                // below.
                case BackupFrequency.Bi_Weekly: // Bi Weekly
                    nextBackup = DateTime.Now;
                    today = nextBackup.DayOfWeek;
                    if (days.Contains(today))
                    {
                        backtimeString = nextBackup.ToString("yyyy-MM-dd");
                        newBackup = nextBackup.ToString("HH:mm:ss");
                        now = DateTime.ParseExact(backtimeString + " " + newBackup, "yyyy-MM-dd HH:mm:ss", null);
                        backtime = DateTime.ParseExact(backtimeString + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                        if (backtime > now)
                        {
                            nextBackup = backtime;
                        }
                        else
                        {
                            nextBackup = nextBackup.AddDays(1);
                            nextBackup = GetNextDayForBackup(nextBackup);
                        }
                    }
                    else
                    {
                        nextBackup = nextBackup.AddDays(1); // Add a Day
                        nextBackup = GetNextDayForBackup(nextBackup);
                    }

                    GregorianCalendar gc = new GregorianCalendar();
                    // Week of the year, with weeks starting on Sunday and week 1 being the first
                    // full week.
                    savedWeek = gc.GetWeekOfYear(nextBackup, CalendarWeekRule.FirstFullWeek, DayOfWeek.Sunday);
                    // dayOfMonth serves as the wanted parity here. Example: with 0 wanted and a
                    // candidate in week 23, which is odd, the date moves 7 days later into week
                    // 24. The weekday stays the same, so it is still in days.
                    if ((savedWeek % 2) != dayOfMonth)
                    {
                        nextBackup = nextBackup.AddDays(7);
                    }
                    break;
                case BackupFrequency.Monthly: // Monthly
                    nextBackup = DateTime.Now;
                    today = nextBackup.DayOfWeek;
                    // month and year are advanced by hand below, so December rolls over to January
                    // of the next year.
                    int month = nextBackup.Month;
                    int year = nextBackup.Year;
                    if (useWeek)
                    {
                        int tempDay = nextBackup.Day;
                        int numWeek = GetWeekNumber(month, year, tempDay);
                        // Today qualifies only when it is a listed weekday and falls in the wanted
                        // week number.
                        if (days.Contains(today) && week == numWeek)
                        {
                            backtimeString = nextBackup.ToString("yyyy-MM-dd");
                            newBackup = nextBackup.ToString("HH:mm:ss");
                            now = DateTime.ParseExact(backtimeString + " " + newBackup, "yyyy-MM-dd HH:mm:ss", null);
                            backtime = DateTime.ParseExact(backtimeString + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                            if (backtime > now)
                            {
                                nextBackup = backtime;
                            }
                            else
                            {
                                // Month rolls 12 to 1 here and the year moves on with it.
                                month++;
                                while (month > 12)
                                {
                                    month -= 12;
                                    year++;
                                }
                                nextBackup = GetNextMonthDay(year, month, week);
                            }
                        }
                        else
                        {
                            // The day is lowered by one so that the first increment in the loop
                            // tests today again.
                            tempDay = tempDay - 1;
                            // The wanted week is still ahead this month: it walks forward until
                            // the week number matches, then moves to the next listed weekday.
                            if (numWeek < week)
                            {
                                while (week != numWeek)
                                {
                                    // Week 6 is accepted for a wanted week 4 or 5, so months
                                    // without a fifth full week still yield a day.
                                    if (numWeek == 6 && (week == 4 || week == 5)) break;
                                    tempDay++;
                                    numWeek = GetWeekNumber(month, year, tempDay);
                                }
                                nextBackup = DateTime.ParseExact(year + "-" + month.ToString("00") + "-" + tempDay.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                                nextBackup = GetNextDayForBackup(nextBackup);
                            }
                            else
                            {
                                // The wanted week has passed, so the search starts in the next
                                // month.
                                month++;
                                while (month > 12)
                                {
                                    month -= 12;
                                    year++;
                                }
                                nextBackup = GetNextMonthDay(year, month, week);
                            }
                        }
                    }
                    else
                    {
                        // The day is capped at the month's length: dayOfMonth 31 in a 30-day month
                        // gives day 30.
                        int maxDays = DateTime.DaysInMonth(year, month);
                        if (dayOfMonth > maxDays) numDays = maxDays;
                        else numDays = dayOfMonth;
                        if (nextBackup.Day < numDays)
                        {
                            // Example: today the 10th, day 15: 5 days are added and the time is
                            // set from time.
                            int passedDays = numDays - nextBackup.Day;
                            nextBackup = nextBackup.AddDays(passedDays);
                            backtimeString = nextBackup.ToString("yyyy-MM-dd");
                            backtimeString = backtimeString + " " + time;
                            nextBackup = DateTime.ParseExact(backtimeString, "yyyy-MM-dd HH:mm:ss", null);
                        }
                        else if (nextBackup.Day > numDays)
                        {
                            // The day has passed this month, so the next month's day is used,
                            // capped at that month's length.
                            month++;
                            while (month > 12)
                            {
                                month -= 12;
                                year++;
                            }
                            maxDays = DateTime.DaysInMonth(year, month);
                            if (dayOfMonth > maxDays) numDays = maxDays;
                            else numDays = dayOfMonth;
                            backtimeString = year + "-" + month.ToString("00") + "-" + numDays.ToString("00") + " " + time;
                            nextBackup = DateTime.ParseExact(backtimeString, "yyyy-MM-dd HH:mm:ss", null);
                        }
                        else
                        {
                            // Today is the day: it runs today if the time is still ahead,
                            // otherwise on the same day next month.
                            backtimeString = nextBackup.ToString("yyyy-MM-dd");
                            newBackup = nextBackup.ToString("HH:mm:ss");
                            now = DateTime.ParseExact(backtimeString + " " + newBackup, "yyyy-MM-dd HH:mm:ss", null);
                            backtime = DateTime.ParseExact(backtimeString + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                            if (backtime > now)
                            {
                                nextBackup = backtime;
                            }
                            else
                            {
                                month++;
                                while (month > 12)
                                {
                                    month -= 12;
                                    year++;
                                }
                                maxDays = DateTime.DaysInMonth(year, month);
                                if (dayOfMonth > maxDays) numDays = maxDays;
                                else numDays = dayOfMonth;
                                backtimeString = year + "-" + month.ToString("00") + "-" + numDays.ToString("00") + " " + time;
                                nextBackup = DateTime.ParseExact(backtimeString, "yyyy-MM-dd HH:mm:ss", null);
                            }
                        }
                    }
                    break;
                case BackupFrequency.Yearly: // Yearly
                    nextBackup = DateTime.Now;
                    today = nextBackup.DayOfWeek;
                    month = nextBackup.Month;
                    year = nextBackup.Year;
                    // Week-based yearly run in the target month, using the week and days rules of
                    // the Monthly case.
                    if (useWeek)
                    {
                        int tempDay = nextBackup.Day;
                        int numWeek = GetWeekNumber(month, year, tempDay);
                        // Compares the target month with the current month number.
                        if (this.month == (Months)month)
                        {
                            if (days.Contains(today) && week == numWeek)
                            {
                                backtimeString = nextBackup.ToString("yyyy-MM-dd");
                                newBackup = nextBackup.ToString("HH:mm:ss");
                                now = DateTime.ParseExact(backtimeString + " " + newBackup, "yyyy-MM-dd HH:mm:ss", null);
                                backtime = DateTime.ParseExact(backtimeString + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                                if (backtime > now)
                                {
                                    nextBackup = backtime;
                                }
                                else
                                {
                                    // This year's run time has passed, so it searches the target
                                    // month of next year from day 1.
                                    year++;
                                    // Starting at day 0 and week 0 makes the first increment test
                                    // day 1.
                                    tempDay = 0;
                                    numWeek = 0;
                                    while (week != numWeek)
                                    {
                                        if (numWeek == 6 && (week == 4 || week == 5)) break;
                                        tempDay++;
                                        numWeek = GetWeekNumber((int)this.month, year, tempDay);
                                    }
                                    nextBackup = DateTime.ParseExact(year + "-" + ((int)this.month).ToString("00") + "-" + tempDay.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                                    nextBackup = GetNextDayForBackup(nextBackup);
                                }
                            }
                            else
                            {
                                tempDay = tempDay - 1;
                                // The wanted week is still ahead this month, so it walks forward
                                // from today as in the Monthly case.
                                if (numWeek < week)
                                {
                                    while (week != numWeek)
                                    {
                                        if (numWeek == 6 && (week == 4 || week == 5)) break;
                                        tempDay++;
                                        numWeek = GetWeekNumber(month, year, tempDay);
                                    }
                                    nextBackup = DateTime.ParseExact(year + "-" + month.ToString("00") + "-" + tempDay.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                                    nextBackup = GetNextDayForBackup(nextBackup);
                                }
                                else
                                {
                                    year++;
                                    tempDay = 0;
                                    numWeek = 0;
                                    while (week != numWeek)
                                    {
                                        if (numWeek == 6 && (week == 4 || week == 5)) break;
                                        tempDay++;
                                        numWeek = GetWeekNumber((int)this.month, year, tempDay);
                                    }
                                    nextBackup = DateTime.ParseExact(year + "-" + ((int)this.month).ToString("00") + "-" + tempDay.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                                    nextBackup = GetNextDayForBackup(nextBackup);
                                }
                            }
                        }
                        else if (((int)this.month) < month)
                        {
                            // The target month is earlier in the year than now, so the first
                            // matching week of that month next year is used.
                            year++;
                            tempDay = 0;
                            numWeek = 0;
                            while (week != numWeek)
                            {
                                if (numWeek == 6 && (week == 4 || week == 5)) break;
                                tempDay++;
                                numWeek = GetWeekNumber((int)this.month, year, tempDay);
                            }
                            nextBackup = DateTime.ParseExact(year + "-" + ((int)this.month).ToString("00") + "-" + tempDay.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                            nextBackup = GetNextDayForBackup(nextBackup);
                        }
                        else
                        {
                            // The target month is still ahead this year, so it searches it from
                            // day 1.
                            tempDay = 0;
                            numWeek = 0;
                            while (week != numWeek)
                            {
                                if (numWeek == 6 && (week == 4 || week == 5)) break;
                                tempDay++;
                                numWeek = GetWeekNumber((int)this.month, year, tempDay);
                            }
                            nextBackup = DateTime.ParseExact(year + "-" + ((int)this.month).ToString("00") + "-" + tempDay.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                            nextBackup = GetNextDayForBackup(nextBackup);
                        }
                    }
                    else
                    {
                        // Day-based yearly run: dayOfMonth in the target month, with no cap at the
                        // month's length, unlike the Monthly case.
                        int curDay = nextBackup.Day;
                        if (this.month == (Months)month)
                        {
                            // On the exact day the time decides between today and next year.
                            if (curDay == this.dayOfMonth)
                            {
                                backtimeString = nextBackup.ToString("yyyy-MM-dd");
                                newBackup = nextBackup.ToString("HH:mm:ss");
                                now = DateTime.ParseExact(backtimeString + " " + newBackup, "yyyy-MM-dd HH:mm:ss", null);
                                backtime = DateTime.ParseExact(backtimeString + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                                if (backtime > now)
                                {
                                    nextBackup = backtime;
                                }
                                else
                                {
                                    year++;
                                    // In this branch the local month equals the target month.
                                    nextBackup = DateTime.ParseExact(year + "-" + month.ToString("00") + "-" + dayOfMonth.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                                }
                            }
                            else if (curDay > this.dayOfMonth)
                            {
                                // The day has passed in the target month, so the run moves to next
                                // year.
                                year++;
                                nextBackup = DateTime.ParseExact(year + "-" + month.ToString("00") + "-" + dayOfMonth.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                            }
                            else
                            {
                                // The target day is still ahead in this month, this year.
                                nextBackup = DateTime.ParseExact(year + "-" + month.ToString("00") + "-" + dayOfMonth.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                            }
                        }
                        else if (month < (int)this.month)
                            nextBackup = DateTime.ParseExact(year + "-" + ((int)this.month).ToString("00") + "-" + dayOfMonth.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                        else
                        {
                            // The target month is already behind, so the run falls next year.
                            year++;
                            nextBackup = DateTime.ParseExact(year + "-" + ((int)this.month).ToString("00") + "-" + dayOfMonth.ToString("00") + " " + time, "yyyy-MM-dd HH:mm:ss", null);
                        }
                    }
                    break;
                case BackupFrequency.OnStartUp: // On Start Up
                    break;
            }
            // The only place nextBackupTime is assigned apart from the INI constructor.
            nextBackupTime = nextBackup;
        }

        /// <summary>
        /// Finds the first day of the month whose week number equals week (day 1 if none does),
        /// moves forward to a listed weekday, and applies time.
        /// </summary>
        private DateTime GetNextMonthDay(int year, int month, int week)
        {
            int daysInMonth = DateTime.DaysInMonth(year, month);
            int numWeek;
            int tempDay = 1;
            // Checks every day of the month until the first match.
            for (int i = 1; i < daysInMonth + 1; i++)
            {
                numWeek = GetWeekNumber(month, year, i);
                if (numWeek == week)
                {
                    tempDay = i;
                    break;
                }
            }
            DateTime theDate = new DateTime(year, month, tempDay);
            // Loops until a day in days is reached, so days must not be empty. The walk can go on
            // into the next month.
            while(!days.Contains(theDate.DayOfWeek))
            {
                theDate = theDate.AddDays(1);
            }
            string newBackup = theDate.ToString("yyyy-MM-dd") + " " + time;
            theDate = DateTime.ParseExact(newBackup, "yyyy-MM-dd HH:mm:ss", null);
            return theDate;
        }

        /// <summary>
        /// Numbers the weeks of a month with weeks starting on Sunday. Days before the first Sunday
        /// are week 0, and each following Sunday starts the next week. Example: a 31-day month
        /// starting on Wednesday has its first Sunday on the 5th, so the 20th is week 3; with weeks
        /// 2 to 4 starting on the 12th, 19th and 26th and only 5 days left after the 26th, there is
        /// no week 5, so days 26 to 31 are week 6.
        /// </summary>
        private int GetWeekNumber(int month, int year, int day)
        {
            int numDays = DateTime.DaysInMonth(year, month);
            DateTime tempDate;
            // The first of the month is built as text and parsed with the current culture.
            DateTime.TryParse(string.Format("{0}/{1}/1", year, month), out tempDate);
            int sunday = 0;
            // Moves day by day until it reaches a Sunday and keeps that day, so sunday ends up
            // between 1 and 7.
            for(int i=0;i<7;i++)
            {
                if(tempDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    sunday = tempDate.Day;
                }
                else
                {
                    tempDate = tempDate.AddDays(1);
                }
            }
            int startWeek2 = sunday + 7; // Sunday
            int startWeek3 = startWeek2 + 7; // Sunday
            int startWeek4 = startWeek3 + 7; // Sunday
            int startWeek5;
            // A fifth week exists only when more than 7 days remain after the start of week 4.
            // Example: in a 31-day month starting on Sunday, week 4 starts on the 22nd and 9 days
            // remain, so week 5 starts on the 29th.
            if (numDays - startWeek4 > 7)
                startWeek5 = startWeek4 + 7; // Sunday
            else
                startWeek5 = startWeek4;
            int numWeek = 0;
            if (day < sunday) // 0
            {
                numWeek = 0;
            }
            else if (day >= sunday && day < startWeek2) // 1
            {
                numWeek = 1;
            }
            else if (day >= startWeek2 && day < startWeek3) // 2
            {
                numWeek = 2;
            }
            else if (day >= startWeek3 && day < startWeek4) // 3
            {
                numWeek = 3;
            }
            else if (startWeek5 != startWeek4) // 4 or 5
            {
                // Days 22 to 28 of the example above are week 4 and days 29 to 31 are week 5.
                if (day >= startWeek4 && day < startWeek5)
                {
                    numWeek = 4;
                }
                else if (day >= startWeek5)
                {
                    // 5
                    numWeek = 5;
                }
            }
            else // 6
            {
                // Without a fifth week, every day from the start of week 4 is reported as 6, which
                // the callers accept in place of a wanted 4 or 5.
                numWeek = 6;
            }
            return numWeek;
        }

        /// <summary>
        /// Returns the first date on or after inTime whose weekday is in days, at the configured
        /// time of day; the time of day of inTime is discarded. Each recursion moves one day, so
        /// with a non-empty days it recurses at most six times.
        /// </summary>
        private DateTime GetNextDayForBackup(DateTime inTime)
        {
            DayOfWeek today = inTime.DayOfWeek;
            DateTime retTime = inTime;
            if (days.Contains(today))
            {
                string backup;
                string backtimeString = retTime.ToString("yyyy-MM-dd");
                backup = backtimeString + " " + time;
                retTime = DateTime.ParseExact(backup, "yyyy-MM-dd HH:mm:ss", null);
            }
            else
            {
                // With an empty days list this recursion would not end.
                retTime = retTime.AddDays(1);
                retTime = GetNextDayForBackup(retTime);
            }
            return retTime;
        }

        /// <summary>
        /// Writes every job field to the settings folder under the job id with the .zbi extension,
        /// using the keys the INI constructor reads. The history is written to its own file first,
        /// and its path is stored under PastBackups. Returns the INI path.
        /// </summary>
        public string SaveSettings()
        {
            string backupIni = settingsDir + @"\" + BackupID + ".zbi";
            INIWriter writeBackupIni = new INIWriter(backupIni);
            // General
            writeBackupIni.AddStringVar("backupName", backupName, "");
            writeBackupIni.AddStringVar("backupID", backupID, "");
            writeBackupIni.AddStringVar("programName", programName, "");
            // Enum values are stored by name so the constructor can parse them back.
            List<string> BT = new List<string>();
            foreach(BackupType bt in backupTypes)
            {
                BT.Add(bt + "");
            }
            writeBackupIni.AddList("backupTypes", BT, "");
            // Saving the index keeps the rotation position across restarts.
            writeBackupIni.AddStringVar("backupTypeIndex", backupTypeIndex + "", "");
            writeBackupIni.AddBoolVar("compress", compress, "");
            writeBackupIni.AddStringVar("compressLevel", compressLevel + "", "");
            writeBackupIni.AddBoolVar("encrypt", encrypt, "");
            writeBackupIni.AddStringVar("encryptAlg", encryptAlg + "", "");
            writeBackupIni.AddStringVar("cmpPassword", cmpPassword, "");
            writeBackupIni.AddStringVar("archiveSplitSize", archiveSplitSize + "", "");
            // Seconds are dropped by this format, so a reloaded time is rounded down to the
            // minute.
            writeBackupIni.AddStringVar("nextBackupTime", nextBackupTime.ToString("yyyy-MM-dd HH:mm tt"), "");
            writeBackupIni.AddStringVar("lastBackupTime", lastBackupTime.ToString("yyyy-MM-dd HH:mm tt"), "");
            writeBackupIni.AddStringVar("time", time, "");
            writeBackupIni.AddStringVar("frequency", frequency.ToString(), "");
            BT = new List<string>();
            foreach (DayOfWeek bt in days)
            {
                BT.Add(bt + "");
            }
            writeBackupIni.AddList("days", BT, "");
            writeBackupIni.AddStringVar("dayOfMonth", dayOfMonth.ToString(), "");
            writeBackupIni.AddBoolVar("useWeek", useWeek, "");
            writeBackupIni.AddStringVar("month", month.ToString(), "");
            writeBackupIni.AddStringVar("week", week+"", "");
            writeBackupIni.AddBoolVar("useTimeStamps", useTimeStamps, "");
            writeBackupIni.AddBoolVar("vsc", vsc, "");
            writeBackupIni.AddBoolVar("verify", verify, "");
            writeBackupIni.AddBoolVar("keepSymbolic", keepSymbolic, "");
            writeBackupIni.AddBoolVar("absPath", absPath, "");
            writeBackupIni.AddBoolVar("typeInName", typeInName, "");
            writeBackupIni.AddStringVar("fullBackupsToKeep", fullBackupsToKeep + "", "");
            writeBackupIni.AddStringVar("incrementalBackupsToKeep", incrementalBackupsToKeep + "", "");
            writeBackupIni.AddStringVar("differentialBackupsToKeep", differentialBackupsToKeep + "", "");
            writeBackupIni.AddStringVar("priority", priority + "", "");
            // The ignore lists are saved as they are; during a run ignoreDirs also contains the
            // info folder, which CompleteBackup removes before saving.
            writeBackupIni.AddList("ignoreFiles", ignoreFiles, "");
            writeBackupIni.AddList("ignoreDirs", ignoreDirs, "");
            writeBackupIni.AddList("ignoreExtensions", ignoreExtensions, "");
            writeBackupIni.AddStringVar("sourceDir", sourceDir, "");
            writeBackupIni.AddStringVar("backupDirectory", backupDirectory, "");
            writeBackupIni.AddStringVar("delDir", delDir, "");
            writeBackupIni.AddStringVar("tempDir", tempDir, "");
            writeBackupIni.AddStringVar("settingsDir", settingsDir, "");
            // History
            if (pastBackups == null) pastBackups = new List<SavedBackup>();
            // Sorted so the history file lists runs oldest first.
            pastBackups = pastBackups.OrderBy(w => w.RanTime).ToList();
            writeBackupIni.AddStringVar("PastBackups", WritePastBackups(), "");
            writeBackupIni.AddStringVar("lastFullBackup", lastFullBackup, "");
            writeBackupIni.AddStringVar("lastIncrementalBackup", lastIncrementalBackup, "");
            // programName is passed to the INI writer along with the file.
            writeBackupIni.WriteIniFile(programName);
            return backupIni;
        }

        /// <summary>
        /// Rewrites the history file in a history subfolder of the settings folder and returns its
        /// path.
        /// </summary>
        private string WritePastBackups()
        {
            // The history folder is created on first use.
            if (!Directory.Exists(settingsDir + @"\history\"))
                Directory.CreateDirectory(settingsDir + @"\history\");
            string historyPath = settingsDir + @"\history\" + BackupID + "_History.zbu";
            // The file is deleted first so no entries of the previous version remain.
            if (File.Exists(historyPath)) File.Delete(historyPath);
            StreamWriter historyWriter = new StreamWriter(historyPath);
            historyWriter.AutoFlush = true;
            // Two header lines; LoadPastBackups skips exactly two lines before reading entries.
            historyWriter.WriteLine("DORVEDEX Backup History file.");
            historyWriter.WriteLine("This is the history for " + backupID + ".");
            // Write Backup settings
            foreach (SavedBackup s in pastBackups)
            {
                // Each entry's settings text sits between a "<History>" line and a "</History>"
                // line, which LoadPastBackups uses to split entries.
                historyWriter.WriteLine("<History>");
                historyWriter.WriteLine(s.GetSettings());
                historyWriter.WriteLine("</History>");
            }
            historyWriter.Close();
            return historyPath;
        }

        /// <summary>
        /// Rebuilds pastBackups from a history file written by WritePastBackups. A missing file
        /// leaves the list empty.
        /// </summary>
        private void LoadPastBackups(string file)
        {
            pastBackups = new List<SavedBackup>();
            if (File.Exists(file))
            {
                StreamReader read = new StreamReader(file);
                // Skips the two header lines.
                read.ReadLine();
                read.ReadLine();
                // Reading stops at the first line that is not "<History>" or at the end of the
                // stream.
                for (string line = read.ReadLine(); line == "<History>" && !read.EndOfStream; line = read.ReadLine())
                {
                    // The line after "<History>" is the first line of the entry's settings.
                    line = read.ReadLine();
                    string settings = "";
                    // Collects lines up to "</History>", each followed by "\n"; this local
                    // settings string hides the settings field.
                    for (; line != "</History>" && !read.EndOfStream; line = read.ReadLine())
                    {
                        settings = settings + line + "\n";
                    }
                    // SavedBackup parses its own settings text.
                    SavedBackup temp = new SavedBackup(settings);
                    pastBackups.Add(temp);
                }
                read.Close();
            }
        }

        /// <summary>
        /// Applies new application settings to the same fields the constructors take from them;
        /// delDir keeps its value, and a run already in progress keeps the options it was started
        /// with.
        /// </summary>
        public void UpdateSettings(Application_Settings newSettings)
        {
            settings = newSettings;
            vsc = settings.VSCService;
            verify = settings.CheckCRC;
            keepSymbolic = settings.IncludeJunctions;
            settingsDir = settings.SettingsDir;
            tempDir = settings.TempDir;
            copyTimeStamp = settings.CopyTimeStamps;
            copyNtfPermission = settings.CopyNTFSPermission;
            copyAttributes = settings.CopyAttributes;
        }

        /// <summary>
        /// The timestamp and priority go only to the shared log event; the file gets just the
        /// message text.
        /// </summary>
        private void WriteMessage(string message, bool timeStamp, int priority)
        {
            // logEvent is raised without a null check, so a handler must exist when shareLog is
            // true.
            if(shareLog)
                logEvent(this, new LogEventArgs(message, timeStamp, priority));
            if(logWriter != null)
            {
                // Locking on the writer keeps concurrent calls from interleaving their lines.
                lock(logWriter)
                {
                    logWriter.WriteLine(message);
                }
            }
        }

        /// <summary>
        /// Counts a newly completed run of the given type, then deletes the oldest entries of that
        /// type, together with their files, until the count is within the keep limit. A limit of 0
        /// means unlimited. Mirror types only count toward the total, and unknown type strings
        /// change nothing.
        /// </summary>
        private void CleanUpOldBackups(string type)
        {
            // Oldest first, so the inner loop always meets the oldest entry of the type first.
            pastBackups = pastBackups.OrderBy(w => w.RanTime).ToList();
            switch (type)
            {
                case "Full":
                    fullBackups++;
                    totalBackupsDone++;
                    // Example: keep 2 incrementals with 3 on record: one pass deletes the oldest
                    // and the loop ends at 2.
                    while (fullBackups > fullBackupsToKeep && fullBackupsToKeep != 0)
                    {
                        // Removes one entry per pass and then restarts the scan, so the indexes
                        // stay valid after RemoveAt.
                        for (int i = 0; i < pastBackups.Count; i++)
                        {
                            SavedBackup temp = pastBackups[i];
                            if (temp.Type == "Full")
                            {
                                temp.DeleteBackup(true);
                                pastBackups.RemoveAt(i);
                                fullBackups--;
                                totalBackupsDone--;
                                break;
                            }
                        }
                    }
                    break;
                case "Incremental":
                    incrementalBackups++;
                    totalBackupsDone++;
                    while (incrementalBackups > incrementalBackupsToKeep && incrementalBackupsToKeep != 0)
                    {
                        for (int i = 0; i < pastBackups.Count; i++)
                        {
                            SavedBackup temp = pastBackups[i];
                            if (temp.Type == "Incremental")
                            {
                                temp.DeleteBackup(true);
                                pastBackups.RemoveAt(i);
                                incrementalBackups--;
                                totalBackupsDone--;
                                break;
                            }
                        }
                    }
                    break;
                case "Differential":
                    differentialBackups++;
                    totalBackupsDone++;
                    while (differentialBackups > differentialBackupsToKeep && differentialBackupsToKeep != 0)
                    {
                        for (int i = 0; i < pastBackups.Count; i++)
                        {
                            SavedBackup temp = pastBackups[i];
                            if (temp.Type == "Differential")
                            {
                                temp.DeleteBackup(true);
                                pastBackups.RemoveAt(i);
                                differentialBackups--;
                                totalBackupsDone--;
                                break;
                            }
                        }
                    }
                    break;
                // Mirror entries are never trimmed here.
                case "Mirror":
                case "MirrorDelete":
                    totalBackupsDone++;
                    break;
            }

        }

        /// <summary>
        /// Counts a loaded history entry without deleting anything; used only when loading.
        /// </summary>
        private void CountBackups(string type)
        {
            switch (type)
            {
                case "Full":
                    fullBackups++;
                    totalBackupsDone++;
                    break;
                case "Incremental":
                    incrementalBackups++;
                    totalBackupsDone++;
                    break;
                case "Differential":
                    differentialBackups++;
                    totalBackupsDone++;
                    break;
                case "Mirror":
                case "MirrorDelete":
                    totalBackupsDone++;
                    break;
            }
        }

        /// <summary>
        /// Mirror entries never have their files deleted, because those files are the live mirror.
        /// The counter of the entry's type is decremented.
        /// </summary>
        public void DeleteSavedBackup(int index, bool delFiles)
        {
            // Example: an entry of type "Full" decreases fullBackups by one.
            BackupType temp = BackupType.Full;
            // An unrecognised type string leaves temp at the enum's default value, not necessarily
            // the Full assigned above.
            Enum.TryParse(pastBackups[index].Type, out temp);
            if (temp == BackupType.Mirror || temp == BackupType.MirrorDelete)
                delFiles = false;
            // Files are deleted only when requested and the entry is not a mirror.
            if (delFiles)
            {
                pastBackups[index].DeleteBackup(true);
            }
            // index must be a valid position in pastBackups.
            pastBackups.RemoveAt(index);
            if (temp == BackupType.Full) fullBackups--;
            if (temp == BackupType.Incremental) incrementalBackups--;
            if (temp == BackupType.Differential) differentialBackups--;
            backupCount--;
            if (backupCount == 0)
                backupTypeIndex = 0;
            // Saved at once so the INI and history files match the list.
            SaveSettings();
        }

        /// <summary>
        /// Needs a run to have been started, because backup is dereferenced directly.
        /// </summary>
        public void PauseBackup()
        {
            backup.PauseBackup();
        }

        public void ResumeBackup()
        {
            backup.ResumeBackup();
        }

        /// <summary>
        /// Asks the library to abort and blocks the calling thread, polling every 500 ms until the
        /// library reports the abort. PerformBackup then deletes partial output and raises
        /// abortFinishedEvent. It does nothing while the run is completing.
        /// </summary>
        public void AbortBackup()
        {
            if (!finishing)
            {
                // Set first, so the backup thread sees it as soon as the copy stops.
                aborted = true;
                // backup must exist, so this is only valid after a run has begun.
                backup.Abort();
                while (!backup.BackupAborted)
                {
                    Backup.WaitNMilliSeconds(500);
                }
            }
        }

        /// <summary>
        /// Deletes the files of every saved backup and restarts the rotation, chain and counters.
        /// </summary>
        public void ResetHistory()
        {
            // Unlike DeleteSavedBackup, this also deletes the files of mirror entries.
            foreach(SavedBackup s in pastBackups)
            {
                s.DeleteBackup(true);
            }
            // The chain markers are cleared too, so the next run starts a new chain at the start
            // of the rotation.
            pastBackups = new List<SavedBackup>();
            backupCount = 0;
            lastFullBackup = "";
            lastIncrementalBackup = "";
            totalBackupsDone = 0;
            fullBackups = 0;
            incrementalBackups = 0;
            differentialBackups = 0;
            backupTypeIndex = 0;
            // Writes the empty history and the reset rotation straight away.
            SaveSettings();
        }
        #endregion
    }
}
