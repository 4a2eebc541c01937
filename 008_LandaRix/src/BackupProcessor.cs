using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using INI;
using BackupLibrary2;

namespace LandaRix
{
    /// <summary>
    /// Class to control instances of the backup service
    /// </summary>
    public class BackupProcessor
    {
        // Backup list Variables
        private List<ScheduledBackup> backupList;
        private int backCount = 0;

        // Background Process Variables
        private ConcurrentQueue<ScheduledBackup> backupQueue;
        private ConcurrentStack<BackupService.Server_Status> currentStatus;
        private BackupThread backThread;
        private Thread thread;

        // Utilities Variables
        private Application_Settings settings;
        private string progName;
        private StreamWriter logWriter;
        private DateTime logDateTime;

        // Abort Variables
        private bool abortAll = false;
        private bool ignoreEvents;

        public event BackupProgressEventHandler progressEvent;
        public event LogEventHandler logEvent;
        public event ErrorBackupEventHandler errorEvent;
        public event BackupFinishedEventHandler finishEvent;
        public event EventHandler abortAllFinishEvent;
        public event EventHandler abortBackupFinishEvent;

        /// <summary>
        /// If all backups are told to stop, handle what happens afterwards
        /// </summary>
        /// <param name="sender">Backup that finished aborting</param>
        /// <param name="e">Not used</param>
        private void HandleAbortFinished(Object sender, EventArgs e)
        {
            // Reached only through an AbortAllBackups request; abort events from other calls pass
            // through unchanged.
            if (abortAll)
            {
                lock (backupQueue)
                {
                    // Swapping in a new queue only empties what this class sees; a worker started
                    // earlier still holds a reference to the old queue instance.
                    backupQueue = new ConcurrentQueue<ScheduledBackup>();
                }

                // Reset before raising the event so a handler that starts new work does not see
                // the abort still pending.
                abortAll = false;

                // Call Event
                abortAllFinishEvent?.Invoke(this, new EventArgs());

                lock (thread)
                {
                    // The worker loop never exits by itself, so aborting the thread is what ends
                    // it; a new worker is needed before queued backups run again.
                    thread.Abort();
                }
            }
        }

        private void HandleFinishEvent(object send, BackupFinishedEventArgs e)
        {
            if (finishEvent != null)
                finishEvent(send, e);
        }

        private void HandleProgressEvent(Object sender, BackupProgressEventArgs e)
        {
            // Raised only when a handler is subscribed; the same holds for the error and log events.
            progressEvent?.Invoke(sender, e);
        }

        private void HandleErrorEvent(Object sender, ErrorBackupEventArgs e)
        {
            // Errors are always written to the log file before the event is forwarded.
            WriteMessage(e.ErrorMessage, true, 1);
            errorEvent?.Invoke(sender, e);
        }

        private void HandleLogEvent(Object sender, LogEventArgs e)
        {
            WriteMessage(e.Message, e.TimeStamp, e.Priority);
            logEvent?.Invoke(sender, e);
        }

        #region Properties

        public int Count { get { return backupList.Count; } }
        public int BackupNumber { get { return backCount; } }
        public bool ThreadAborted { get { return abortAll; } }

        /// <summary>
        /// Useful settings
        /// </summary>
        public Application_Settings Settings { get { return settings; } }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Constructor to create a new BackupProcessor from a program that was not opened because of task scheduler
        /// </summary>
        /// <param name="inSettings">INI for settings</param>
        public BackupProcessor(Application_Settings inSettings, string ProgramName)
        {
            backupList = new List<ScheduledBackup>();
            settings = inSettings;
            // A detail level of zero or below turns off event forwarding from backups.
            ignoreEvents = ((int)inSettings.DetailLevelOfLog <= 0);
            progName = ProgramName;
            // The log is opened in append mode with one file per day, named by date as yyyy_MM_dd.
            logWriter = new StreamWriter(settings.LogDir + "\\" + "ZB" + "_" + DateTime.Now.ToString("yyyy_MM_dd") + ".log", true);
            logDateTime = DateTime.Now;
            logWriter.AutoFlush = true;

            StartThread();
        }

        /// <summary>
        /// Constructor to create a new BackupProcessor, if program had to be restarted to run scheduled scan
        /// </summary>
        /// <param name="inSettings">INI for settings</param>
        /// <param name="settingsDir">Directory to open previous backup configuration files</param>
        /// <param name="inIgnoreEvents">Whether to ignore all events, for shortened times in scheduled backup background service mode</param>
        public BackupProcessor(Application_Settings inSettings, string settingsDir, bool inIgnoreEvents, string ProgramName)
        {
            string[] backupFiles = Directory.GetFiles(settingsDir, "*.zbi", SearchOption.TopDirectoryOnly);
            settings = inSettings;
            ignoreEvents = ((int)inSettings.DetailLevelOfLog <= 0);
            progName = ProgramName;
            ScheduledBackup newScheduled;

            // The ini name is the program name followed by "backProcessor.ini"; SaveSettings
            // writes the same name.
            INIReader reader = new INIReader(settingsDir + "\\" + progName + "backProcessor.ini");
            reader.ReadFile();
            // The count comes from the ini file, not from the number of .zbi files found.
            backCount = Convert.ToInt32(reader.GetVar("backupCount"));

            // Open All Files, assumer programdata path
            backupList = new List<ScheduledBackup>();
            foreach (string file in backupFiles)
            {
                // Each .zbi file in the top level of settingsDir becomes one backup.
                newScheduled = new ScheduledBackup(file, ((int)settings.DetailLevelOfLog > 0), settings);
                newScheduled.ShareLog = !ignoreEvents;
                if (!ignoreEvents)
                {
                    newScheduled.logEvent += new LogEventHandler(HandleLogEvent);
                    newScheduled.errorEvent += new ErrorBackupEventHandler(HandleErrorEvent);
                    newScheduled.progressEvent += new BackupProgressEventHandler(HandleProgressEvent);
                }

                backupList.Add(newScheduled);
            }

            logWriter = new StreamWriter(settings.LogDir + "\\" + "ZB" + "_" + DateTime.Now.ToString("yyyy_MM_dd") + ".log", true);
            logDateTime = DateTime.Now;
            logWriter.AutoFlush = true;

            StartThread();
        }

        /// <summary>
        /// Main Class Destructor
        /// Make sure the thread is aborted before exiting
        /// </summary>
        ~BackupProcessor()
        {
            // Finalizer fallback for when Dispose was not called; it does not close the log
            // writer.
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
        }

        /// <summary>
        /// Dispose main object fields
        /// </summary>
        public void Dispose()
        {
            // Throws if the thread was already set to null, so Dispose must be called only once.
            thread.Abort();
            thread = null;
            logWriter.Close();
        }

        #endregion

        #region Thread Methods

        public void RestartThread()
        {
            // A new worker is started only after the old one has fully stopped, which keeps just
            // one worker on the queue.
            if (thread.ThreadState == ThreadState.Stopped)
            {
                thread = null;
                StartThread(backupQueue);
            }
        }

        /// <summary>
        /// Starts a new background thread to run queued backups
        /// </summary>
        private void StartThread(ConcurrentQueue<ScheduledBackup> queue = null)
        {
            if (backupQueue == null)
                backupQueue = new ConcurrentQueue<ScheduledBackup>();
            if (currentStatus == null)
                currentStatus = new ConcurrentStack<BackupService.Server_Status>(new[] { new BackupService.Server_Status() });

            // Every worker shares this one queue and status stack, so items already queued survive
            // a restart and the status stays continuous.
            backThread = new BackupThread(backupQueue, currentStatus, true);
            thread = new Thread(new ThreadStart(backThread.DoWork));
            thread.Start();
        }

        #endregion

        #region Backup Method Wrappers

        #region Backup List Management

        /// <summary>
        /// Add a new backup to backupList
        /// Settings Tab Entry
        /// </summary>
        /// <param name="backup">New Instance of ScheduledBackup</param>
        public void AddBackup(ScheduledBackup backup)
        {
            // A backup whose ID is already in the list is added only if duplicates are allowed.
            if (GetIndexOf(backup.BackupID) == -1 || settings.AllowDuplicateBackups)
            {
                backup.ShareLog = !ignoreEvents;
                // The last backup added sets the program name that SaveSettings later uses in the
                // ini file name.
                progName = backup.ProgramName;
                if (!ignoreEvents)
                {
                    backup.logEvent += new LogEventHandler(HandleLogEvent);
                    backup.errorEvent += new ErrorBackupEventHandler(HandleErrorEvent);
                    backup.progressEvent += new BackupProgressEventHandler(HandleProgressEvent);
                }
                backupList.Add(backup);
                // backCount is written by SaveSettings and read back by the settings-directory
                // constructor, so it must follow adds and removals.
                backCount++;
                UpdateStatus();
            }
        }

        /// <summary>
        /// Update Backup based on backupID
        /// </summary>
        /// <param name="backup">New instance of ScheduledBackup</param>
        public void UpdateBackup(ScheduledBackup backup)
        {
            int pos = GetIndexOf(backup.BackupID);

            if (pos != -1)
            {
                // The replacement gets no event handlers and no ShareLog setting; only added
                // backups are wired up.
                backupList[pos] = backup;
            }
            else // If not found, just add it
            {
                backup.ShareLog = !ignoreEvents;
                backupList.Add(backup);
            }
        }

        /// <summary>
        /// Remove Backup from list
        /// </summary>
        /// <param name="backupID">ID of backup</param>
        public void RemoveBackup(string backupID)
        {
            int pos = GetIndexOf(backupID);

            if (pos != -1)
            {
                backupList.RemoveAt(pos);
                backCount -= 1;
            }

        }

        /// <summary>
        /// Get instance of ScheduledBackup from list at certain index
        /// </summary>
        /// <param name="index">Index in list</param>
        public ScheduledBackup GetBackupAt(int index)
        {
            return backupList[index];
        }

        /// <summary>
        /// Gets a single instance of scheduled backup with backup id backupID
        /// </summary>
        /// <param name="backupID">ID of backup</param>
        public ScheduledBackup GetBackup(string backupID)
        {
            // An unknown ID gives index -1, which makes the list indexer throw
            // ArgumentOutOfRangeException.
            return backupList[GetIndexOf(backupID)];
        }

        /// <summary>
        /// Gets index of backup with backup id backupID
        /// </summary>
        /// <param name="backupID">ID of backup</param>
        public int GetIndexOf(string backupID)
        {
            int index = -1;
            // Duplicates are possible when AllowDuplicateBackups is set; only the first match is
            // returned.
            for (int i = 0; i < backupList.Count; i++) // Can have multiple entries of same backup id!
            {
                if (backupList[i].BackupID == backupID)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Gets backup id of backup at index index
        /// </summary>
        /// <param name="index">Index in list</param>
        public string GetBackupIDAt(int index)
        {
            return backupList[index].BackupID;
        }

        #endregion 

        /// <summary>
        /// Runs a single backup using its backupID, placing on the queue to be run by a backup thread
        /// </summary>
        /// <param name="backupID">ID of backup</param>
        public void RunBackup(string backupID)
        {
            // An unknown ID gives -1 here; the indexer then throws inside the try, so nothing is
            // queued.
            int index = GetIndexOf(backupID);

            lock (backupQueue)  // Thread Safe Enqueue
            {
                // Add to list
                try
                {
                    backupQueue.Enqueue(backupList[index]);
                    lock (currentStatus)
                    {
                        BackupService.Server_Status temp;
                        currentStatus.TryPop(out temp);
                        temp.NumberOfBackups = backupQueue.Count;
                        currentStatus.Push(temp);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Update settings incase a new instance is made
        /// </summary>
        /// <param name="newAppSettings">New Set Of Application Settings</param>
        public void RefreshBackups(Application_Settings newAppSettings)
        {
            settings = newAppSettings;
            foreach (ScheduledBackup temp in backupList)
            {
                temp.UpdateSettings(settings);
            }
        }

        /// <summary>
        /// Run All Backups in processor, place all on queue
        /// </summary>
        public void RunAllBackups()
        {
            foreach (ScheduledBackup backup in backupList)
            {
                lock (backupQueue)  // Thread Safe Enqueue
                {
                    // Add to list
                    try
                    {
                        backupQueue.Enqueue(backup);
                        lock (currentStatus)
                        {
                            BackupService.Server_Status temp;
                            currentStatus.TryPop(out temp);
                            temp.NumberOfBackups = backupQueue.Count;
                            currentStatus.Push(temp);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Pauses all backups
        /// </summary>
        public void PauseBackups()
        {
            int numPaused = 0;
            lock (backupList)
            {
                foreach (ScheduledBackup backup in backupList)
                {
                    if (backup.Running)
                    {
                        backup.PauseBackup();
                        numPaused++;
                    }
                }
            }

            // When nothing is queued and nothing was running, the idle worker is stopped;
            // ResumeBackups starts a new one under the same condition.
            if (backupQueue.Count == 0 && numPaused == 0)
            {
                thread.Abort();
            }
        }

        /// <summary>
        /// resumes backups
        /// </summary>
        public void ResumeBackups()
        {
            int numPaused = 0;
            lock (backupList)
            {
                foreach (ScheduledBackup backup in backupList)
                {
                    if (backup.Paused)
                    {
                        backup.ResumeBackup();
                        numPaused++;
                    }
                }
            }

            // A worker still alive keeps the queue; only a stopped one is replaced.
            if (backupQueue.Count == 0 && numPaused == 0 && !thread.IsAlive)
            {
                StartThread();
            }
        }

        /// <summary>
        /// Compute next start time on all backups in backup processor
        /// </summary>
        public void ComputeNextBackup()
        {
            // Due backups are queued before next times are computed; otherwise advancing
            // NextBackupTime first would skip them.
            RunScheduledBackups();

            foreach (ScheduledBackup back in backupList)
            {
                back.ComputeNextbackup();
            }
        }

        /// <summary>
        /// Aborts current running backup
        /// </summary>
        public void AbortCurrentBackup()
        {
            lock (backupList)  // Prevent the UI from aborting at the same time
            {
                foreach (ScheduledBackup backup in backupList)
                {
                    if (backup.Running)
                    {
                        backup.AbortBackup();
                        // No need for thread to wait here
                    }
                }
            }
        }

        /// <summary>
        /// Abort running backups and clear the queue once they have finished aborting
        /// </summary>
        public void AbortAllBackups()
        {
            bool anyRunning = false;
            // Set before the aborts, so an abort that finishes at once still clears the queue.
            abortAll = true;
            lock (backupList)  // Prevent the UI from aborting at the same time
            {
                foreach (ScheduledBackup backup in backupList)
                {
                    if (backup.Running)
                    {
                        // Abort, Then erase whole queue
                        anyRunning = true;
                        backup.abortFinishedEvent += new EventHandler(HandleAbortFinished);
                        backup.AbortBackup();
                    }
                }
            }
            // If no backup was running, no abort event is raised, so the flag is cleared here and
            // a later single abort does not clear the queue.
            if (!anyRunning)
                abortAll = false;
        }


        /// <summary>
        /// Filter all backups that are commanded to run every X amount of time or on initial startup
        /// Run those backups
        /// </summary>
        public void RunScheduledBackups()
        {
            DateTime Time = DateTime.Now;

            // Compares only the day of the month, so a run exactly one month after the last log
            // change does not roll the file over.
            if (logDateTime.Day != Time.Day && settings.LogDaily) // create new log
            {
                logWriter.Close();
                // The rolled-over log goes under LogDir, as the constructors' does.
                logWriter = new StreamWriter(settings.LogDir + "\\" + "ZB" + "_" + Time.ToString("yyyy_MM_dd") + ".log", true);
                logDateTime = Time;
                logWriter.AutoFlush = true;
            }

            foreach (ScheduledBackup back in backupList)
            {
                // Manual and startup backups are never queued here, only timed ones that are due.
                if (back.NextBackupTime <= Time &&
                    back.Frequency != BackupFrequency.Manual &&
                    back.Frequency != BackupFrequency.OnStartUp)
                {
                    lock (backupQueue)  // Thread Safe Enqueue
                    {
                        // Add to list
                        try
                        {
                            backupQueue.Enqueue(back);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filter and run backups at startup
        /// Run those backups
        /// </summary>
        public void RunStartUpBackups()
        {
            foreach (ScheduledBackup back in backupList)
            {
                if (back.Frequency == BackupFrequency.OnStartUp)
                {
                    lock (backupQueue)  // Thread Safe Enqueue
                    {
                        // Add to list
                        try
                        {
                            backupQueue.Enqueue(back);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save Backup Info to File
        /// </summary>
        public void SaveSettings()
        {
            INIWriter writer = new INIWriter(Settings.SettingsDir + "\\" + progName + "backProcessor.ini");
            writer.AddStringVar("backupCount", backCount.ToString(), "");
            writer.WriteIniFile(progName);

            foreach (ScheduledBackup back in backupList)
            {
                back.SaveSettings();
            }
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Updates the shared server status with the backup count and abort state
        /// </summary>
        private void UpdateStatus()
        {
            lock (currentStatus)
            {
                if (currentStatus.Count > 0)
                {
                    BackupService.Server_Status current;
                    currentStatus.TryPop(out current);
                    current.NumberOfBackups = BackupNumber;
                    current.ThreadAborted = ThreadAborted;
                    currentStatus.Push(current);
                }
            }
        }

        /// <summary>
        /// Writes a message out to log file
        /// </summary>
        /// <param name="message">Message to write</param>
        /// <param name="timeStamp">Not used</param>
        /// <param name="priority">Not used</param>
        private void WriteMessage(string message, bool timeStamp, int priority)
        {
            if (logWriter != null)
            {
                // Backup events can arrive from the worker thread, so writes to the shared writer
                // are serialized.
                lock (logWriter)
                {
                    logWriter.WriteLine(message);
                }
            }
        }

        /// <summary>
        /// Gets current server status if it exists
        /// Could be used to update GUI
        /// </summary>
        /// <returns>Server_Status containing current status</returns>
        public BackupService.Server_Status GetServerStatus()
        {
            BackupService.Server_Status next, Copy;
            lock (currentStatus)
            {
                // StartThread puts the first status entry on the stack.
                currentStatus.TryPop(out next);
                // A copy is returned so the caller cannot change the shared status object without
                // the lock.
                Copy = new BackupService.Server_Status(next);
                currentStatus.Push(next);
            }

            return Copy;
        }

        #endregion
    }

    /// <summary>
    /// Background thread class, contains runnable
    /// </summary>
    class BackupThread
    {
        private ConcurrentQueue<ScheduledBackup> backupQueue;
        private ConcurrentStack<BackupService.Server_Status> currentStatus;

        private bool ignoreErrors;

        public BackupThread(ConcurrentQueue<ScheduledBackup> inbackupQueue, ConcurrentStack<BackupService.Server_Status> inCurrentStatus, bool inIgnoreErrors)
        {
            backupQueue = inbackupQueue;
            ignoreErrors = inIgnoreErrors;
            currentStatus = inCurrentStatus ?? new ConcurrentStack<BackupService.Server_Status>();
        }

        /// <summary>
        /// Runnable Task for backup thread
        /// Constantly running in the background
        /// </summary>
        public void DoWork()
        {
            // With an empty queue it waits a little before looking again; it only stops when the
            // thread is aborted.
            while (true) // Thread Until Aborted
            {
                // Count is checked outside the lock, so the dequeue below can still find nothing;
                // the null check covers that case.
                if (backupQueue.Count > 0)
                {
                    ScheduledBackup backup;
                    lock (backupQueue)
                    {
                        backupQueue.TryDequeue(out backup);
                    }

                    if (backup != null)
                    {
                        BackupService.Server_Status temp;
                        lock (currentStatus)
                        {
                            currentStatus.TryPop(out temp);
                            // Covers a stack emptied by another reader.
                            if (temp == null)
                                temp = new BackupService.Server_Status();
                            temp.CurrentBackupID = backup.BackupID;
                            temp.NumberOfBackups = backupQueue.Count;
                            temp.Running = true;
                            currentStatus.Push(temp);
                        }
                        // Runs synchronously on this thread, so queued backups run one at a time
                        // in queue order.
                        backup.PerformBackup(ignoreErrors);
                        lock (currentStatus)
                        {
                            // Pop and push happen inside the same lock so readers never see the
                            // stack empty between them.
                            currentStatus.TryPop(out temp);
                            temp.CurrentBackupID = "";
                            temp.NumberOfBackups = backupQueue.Count;
                            temp.Running = false;
                            currentStatus.Push(temp);
                        }
                    }
                }
                else
                    Thread.Sleep(100);
            }
        }
    }
}
