/*
 * Drives one backup job by building or checking a positional BackupOption array and choosing a
 * BackupOperator subclass for the backup type. Run, pause, resume, error handling, abort and
 * finish calls are then forwarded to that operator. PerformBackup logs a header, subscribes to the
 * operator's log, error and progress events and re-raises them through its own, then copies the
 * operator's files, size and errors unless the run was aborted. CompleteBackup logs a footer,
 * closes the caller's log writer and lets the operator finish. Both constructors and
 * ProcessOptions depend on the same fixed slot indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace BackupLibrary2
{
    public class Backup
    {
        /// <summary>
        /// Set by either constructor; the first one throws rather than returning without it, so
        /// every constructed Backup has an operator.
        /// </summary>
        private BackupOperator backup;

        private string programName;

        private string backupID;

        private string backupName;

        private string source;

        private string destination;

        private BackupType type;

        private string error;

        private List<FileError> fileErrors;

        private bool absolutePath;

        private bool compress;

        private bool encrypt;

        private bool verify;

        private bool vss;

        private bool keepSymbolic;

        private bool network;

        private string delDir;

        /// <summary>
        /// Slot order is fixed: 0 BackupID, 1 BackupType, 2 BackupName, 3 ProgramName, 4 SourceDir,
        /// 5 DestinationDir, 10 Compress, 11 Encrypt and 14 AbsolutePath are the slots
        /// ProcessOptions checks by name.
        /// </summary>
        private BackupOption[] options;

        /// <summary>
        /// This field, backedUpFiles and backupSize are copied from the operator only after a run
        /// that was not aborted, and keep their initial values until then.
        /// </summary>
        private List<BackupFile> sourceFiles;

        private List<BackupFile> backedUpFiles;

        private long backupSize;       

        /// <summary>
        /// Mirrors the Finished flag of the last forwarded progress event and is updated only while
        /// progressEvent has subscribers.
        /// </summary>
        private bool done = false;

        /// <summary>
        /// Set by Abort once the operator confirms the stop; after that PerformBackup returns false
        /// without running.
        /// </summary>
        private bool aborted = false;

        public event BackupProgressEventHandler progressEvent;
        /// <summary>
        /// logEvent is raised without a null check, so it needs a subscriber before PerformBackup,
        /// CompleteBackup or any operator log message, or a NullReferenceException follows.
        /// </summary>
        public event LogEventHandler logEvent;
        public event ErrorBackupEventHandler errorEvent;


        public List<FileError> FileErrors
        {
            get
            {
                return fileErrors;
            }
        }

        public BackupOption[] Options
        {
            get
            {
                return options;
            }
        }

        public List<BackupFile> SourceFiles
        {
            get
            {
                return sourceFiles;
            }
        }

        public List<BackupFile> BackedUpFiles
        {
            get
            {
                return backedUpFiles;
            }
        }

        public long BackupSize
        {
            get { return backupSize; }
        }

        public BackupType Type
        {
            get { return type; }
        }

        public bool Paused
        {
            get
            {
                return backup.Paused;
            }
        }

        public string BackupName
        {
            get { return backupName; }
        }

        public bool BackupAborted
        {
            get { return aborted; }
        }

        public string Destination
        {
            get { return destination; }
        }

        /// <summary>
        /// Fills this object's fields from an existing array through ProcessOptions and throws with
        /// its message when a required slot is missing or misnamed. Only ID, type, names,
        /// directories, Compress, Encrypt and AbsolutePath are read, so verify, vss, keepSymbolic,
        /// network and delDir keep their defaults here, while the operator still gets the whole
        /// array.
        /// </summary>
        public Backup(BackupOption[] inOptions, string inTempdir)
        {
            options = inOptions;
            if (ProcessOptions(inOptions))
            {
                // type comes from slot 1 text through GetBackupType, so unrecognized text arrives
                // here as Full.
                switch (type)
                {
                    case BackupType.Full:
                        backup = new FullBackupOperator(inOptions, inTempdir);
                        break;
                    case BackupType.Incremental:
                        backup = new IncrementalBackupOperator(inOptions, inTempdir);
                        break;
                    case BackupType.Differential:
                        backup = new DifferentialBackupOperator(inOptions, inTempdir);
                        break;
                    case BackupType.Mirror:
                        backup = new MirrorBackupOperator(inOptions, inTempdir);
                        break;
                    case BackupType.MirrorDelete:
                        backup = new MirrorDeleteBackupOperator(inOptions, inTempdir);
                        break;
                    default:
                        backup = new FullBackupOperator(inOptions, inTempdir);
                        break;
                }
                fileErrors = new List<FileError>();
            }
            else
            {
                throw new Exception("Backup Class Constructor error: " + error);
            }
        }

        /// <summary>
        /// Builds the 20-slot array in the order ProcessOptions expects, so an array built here can
        /// later be passed to the other constructor. Each flag is set by membership in inOptions,
        /// so order and duplicates in that list make no difference.
        /// </summary>
        public Backup(string program, string newBackupName, string src, string dest, BackupType inBackupType,
    List<string> inIgnoreDir, List<string> inIgnoreFiles, List<string> inIgnoreExtensions,
    List<BackupOptions> inOptions, string[] inCompressionSettings, string newBackupID, string inDeletedFolder, string[] inNetOps, string inTempdir)
        {
            options = new BackupOption[20];

            absolutePath = inOptions.Contains(BackupOptions.absolutePath);
            compress = inOptions.Contains(BackupOptions.Compress);
            encrypt = inOptions.Contains(BackupOptions.Encrypt);
            verify = inOptions.Contains(BackupOptions.Verify);
            vss = inOptions.Contains(BackupOptions.vss);
            keepSymbolic = inOptions.Contains(BackupOptions.KeepSymbolic);
            network = inOptions.Contains(BackupOptions.Network);

            type = inBackupType;

            programName = program;
            backupName = newBackupName;
            backupID = newBackupID;
            source = src;
            destination = dest;
            delDir = inDeletedFolder;

            options[0] = new BackupStringOption("BackupID", newBackupID);
            // Stored as the enum name, which GetBackupType maps back; MirrorDelete round-trips,
            // while the display text from BackupTypeString would come back as Full.
            options[1] = new BackupStringOption("BackupType", inBackupType.ToString());
            options[2] = new BackupStringOption("BackupName", newBackupName);
            options[3] = new BackupStringOption("ProgramName", program);
            options[4] = new BackupStringOption("SourceDir", src);
            options[5] = new BackupStringOption("DestinationDir", dest);
            options[6] = new BackupStringListOption("IgnoreDirs", inIgnoreDir);
            options[7] = new BackupStringListOption("IgnoreFiles", inIgnoreFiles);
            options[8] = new BackupStringListOption("IgnoreExtensions", inIgnoreExtensions);
            options[9] = new BackupStringArrayOption("CompressOptions", inCompressionSettings);
            options[10] = new BackupBooleanOption("Compress", compress);
            options[11] = new BackupBooleanOption("Encrypt", encrypt);
            options[12] = new BackupBooleanOption("Verify", verify);
            options[13] = new BackupBooleanOption("VSS", vss);
            options[14] = new BackupBooleanOption("AbsolutePath", absolutePath);
            options[15] = new BackupBooleanOption("KeepSymbolic", keepSymbolic);
            options[16] = new BackupBooleanOption("Network", network);
            options[17] = new BackupStringArrayOption("NeworkOptions", inNetOps);
            options[18] = new BackupStringOption("DelDir", delDir);
            options[19] = new BackupStringOption("VSSSourceDir", "");

            // A value outside the five listed types falls back to a full backup operator.
            switch (inBackupType)
            {
                case BackupType.Full:
                    backup = new FullBackupOperator(options, inTempdir);
                    break;
                case BackupType.Incremental:
                    backup = new IncrementalBackupOperator(options, inTempdir);
                    break;
                case BackupType.Differential:
                    backup = new DifferentialBackupOperator(options, inTempdir);
                    break;
                case BackupType.Mirror:
                    backup = new MirrorBackupOperator(options, inTempdir);
                    break;
                case BackupType.MirrorDelete:
                    backup = new MirrorDeleteBackupOperator(options, inTempdir);
                    break;
                default:
                    backup = new FullBackupOperator(options, inTempdir);
                    break;
            }

            fileErrors = new List<FileError>();
        }
        
        /// <summary>
        /// Each call adds another set of handlers to the operator, so a second call on the same
        /// object would forward every operator event twice; call it once per Backup.
        /// </summary>
        public bool PerformBackup()
        {
            bool good = true;

            if (!aborted)
            {
                WriteMessage("========================================================================", false, 0);
                WriteMessage("Backup: " + backupName + " - has started", false, 0);
                WriteMessage("Backup type is " + BackupTypeString(type), false, 0);
                WriteMessage("Source Directory: " + source, false, 0);
                WriteMessage("Encrypt: " + encrypt.ToString(), false, 0);
                WriteMessage("Absolute Path: " + absolutePath.ToString(), false, 0);

                // With compression the destination is reported as the archive file, so only the
                // plain-copy branch makes sure the destination directory exists.
                if (compress == true)
                    WriteMessage("Backup Archive File: " + destination, false, 0);
                else
                {
                    WriteMessage("Destination Directory: " + destination, false, 0);

                    if(!Directory.Exists(destination))
                        Directory.CreateDirectory(destination);
                }


                WriteMessage("Start Date/Time:" + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"), false, 0);
                WriteMessage("========================================================================", false, 0);

                // Handlers are attached just before the run, so operator messages follow the
                // header in the log.
                backup.logEvent += HandleLogEvents;
                backup.errorEvent += handleErrorEvents;
                backup.progressEvent += handleProgresEvents;

                good = backup.PerformBackup();

                // On abort nothing is copied and false is returned, so SourceFiles and
                // BackedUpFiles stay null if no run has completed and FileErrors stays the empty
                // list from the constructor.
                if (!backup.Aborted)
                {
                    backedUpFiles = backup.BackedUpFiles;
                    backupSize = backup.BackupSize;
                    fileErrors = backup.FileErrors;
                    sourceFiles = backup.SourceFiles;

                    return good;
                }
                else
                {
                    return false;
                }
            }
            // Reached when an earlier Abort has completed.
            return false;
        }

        /// <summary>
        /// Forwards with the operator as sender, not this Backup; log messages, by contrast, are
        /// re-raised with this object as sender.
        /// </summary>
        private void handleProgresEvents(object sender, BackupProgressEventArgs e)
        {
            if (progressEvent != null)
            {
                done = e.Finished;
                progressEvent(sender, e);
            }

        }

        private void handleErrorEvents(object sender, ErrorBackupEventArgs e)
        {
            if (errorEvent != null)
                errorEvent(sender, e);
        }

        public bool ProcessErrors(List<FileError> iHandledErrors)
        {
            return backup.ProcessErrors(iHandledErrors);
        }

        /// <summary>
        /// The footer goes out through logEvent while logWriter is still open; only then is
        /// logWriter closed and the operator finished with the error file and info folder.
        /// logWriter must not be null, or Close throws.
        /// </summary>
        public void CompleteBackup(string errorFile, string BackupInfoFolder, StreamWriter logWriter)
        {
            WriteMessage("========================================================================", false, 0);
            WriteMessage("End of Backup: \"" + backupName + "\".", true, 0);
            WriteMessage("========================================================================", false, 0);

            logWriter.Close();

            backup.Finish(errorFile, BackupInfoFolder);
        }
        
        /// <summary>
        /// Checks the required slots in order, each only after the previous one passed, copying
        /// each value into its field as it goes. The first failure sets error and ends the checks:
        /// with slot 2 null, backupID and type are already set, error holds the Backup Name
        /// message, and slot 3 onward is never read. Once the earlier checks pass, index 14 is
        /// read, so the array then needs at least 15 items, and a DATA value of the wrong type
        /// throws InvalidCastException.
        /// </summary>
        private bool ProcessOptions(BackupOption[] options)
        {
            bool good = true;
            BackupOption[] opts = options;
            if (opts[0] != null && opts[0].NAME == "BackupID")
            {
                backupID = (string)opts[0].DATA;
                if (opts[1] != null && opts[1].NAME == "BackupType")
                {
                    type = GetBackupType((string)opts[1].DATA);
                    if (opts[2] != null && opts[2].NAME == "BackupName")
                    {
                        backupName = (string)opts[2].DATA;
                        if (opts[3] != null && opts[3].NAME == "ProgramName")
                        {
                            programName = (string)opts[3].DATA;
                            if (opts[4] != null && opts[4].NAME == "SourceDir")
                            {
                                source = (string)opts[4].DATA;
                                if (opts[5] != null && opts[5].NAME == "DestinationDir")
                                {
                                    destination = (string)opts[5].DATA;
                                    if (opts[10] != null && opts[10].NAME == "Compress")
                                    {
                                        compress = (bool)opts[10].DATA;
                                        if (opts[11] != null && opts[11].NAME == "Encrypt")
                                        {
                                            encrypt = (bool)opts[11].DATA;
                                            if (opts[14] != null && opts[14].NAME == "AbsolutePath")
                                            {
                                                absolutePath = (bool)opts[14].DATA;
                                            }
                                            else
                                            {
                                                good = false;
                                                error = "Could not determine to use absolute path from Options given.";
                                            }
                                        }
                                        else
                                        {
                                            good = false;
                                            error = "Could not determine to use encryption from Options given.";
                                        }
                                    }
                                    else
                                    {
                                        good = false;
                                        error = "Could not determine to use compression from Options given.";
                                    }
                                }
                                else
                                {
                                    good = false;
                                    error = "Could not determine destination directory from Options given.";
                                }
                            }
                            else
                            {
                                good = false;
                                error = "Could not determine Source directory from Options given.";
                            }
                        }
                        else
                        {
                            good = false;
                            error = "Could not determine Program Name from Options given.";
                        }
                    }
                    else
                    {
                        good = false;
                        error = "Could not determine Backup Name from Options given.";
                    }
                }
                else
                {
                    good = false;
                    error = "Could not determine Backup Type from Options given.";
                }
            }
            else
            {
                good = false;
                error = "Could not determine BackupID from Options given.";
            }
            return good;
        }

        /// <summary>
        /// Display text for the log; MirrorDelete becomes "Mirror (with Deletion)" and any unlisted
        /// value becomes "Default".
        /// </summary>
        public static string BackupTypeString(BackupType back)
        {
            string typeBack;

            switch (back)
            {
                case BackupType.Differential:
                    typeBack = "Differential";
                    break;
                case BackupType.Full:
                    typeBack = "Full";
                    break;
                case BackupType.Incremental:
                    typeBack = "Incremental";
                    break;
                case BackupType.Mirror:
                    typeBack = "Mirror";
                    break;
                case BackupType.MirrorDelete:
                    typeBack = "Mirror (with Deletion)";
                    break;
                default:
                    typeBack = "Default";
                    break;
            }
            return typeBack;
        }

        /// <summary>
        /// Matches enum names exactly and with case; "full", display text such as "Mirror (with
        /// Deletion)" and null all fall to the default case and give Full.
        /// </summary>
        public static BackupType GetBackupType(string inType)
        {
            BackupType type;
            switch (inType)
            {
                case "Full":
                    type = BackupType.Full;
                    break;
                case "Incremental":
                    type = BackupType.Incremental;
                    break;
                case "Differential":
                    type = BackupType.Differential;
                    break;
                case "Mirror":
                    type = BackupType.Mirror;
                    break;
                case "MirrorDelete":
                    type = BackupType.MirrorDelete;
                    break;
                default:
                    type = BackupType.Full;
                    break;
            }

            return type;
        }

        private void HandleLogEvents(object sender, LogEventArgs e)
        {
            logEvent(this, e);
        }

        private void WriteMessage(string message, bool timeStamp, int priority)
        {
            logEvent(this, new LogEventArgs(message, timeStamp, priority));
        }

        public void PauseBackup()
        {
            backup.PauseBackup();
        }

        public void ResumeBackup()
        {
            backup.ResumeBackup();
        }

        /// <summary>
        /// Blocks the caller, checking the operator's Aborted flag every 500 ms, and returns only
        /// after the operator reports it. Only then is aborted set, which makes later PerformBackup
        /// calls return false.
        /// </summary>
        public void Abort()
        {
            backup.Abort();

            while(!backup.Aborted)
            {
                WaitNMilliSeconds(500);
            }

            aborted = true;
        }

        /// <summary>
        /// Spins on DateTime.Now instead of sleeping, keeping the thread busy until the deadline;
        /// 500 gives a deadline 500 ms after the call, and values below 1 return at once.
        /// </summary>
        public static void WaitNMilliSeconds(int milliSeconds)
        {
            if (milliSeconds < 1)
                return;

            DateTime nextTime = DateTime.Now.AddMilliseconds(milliSeconds);
            while (DateTime.Now < nextTime)
            { }
        }
    }
}
