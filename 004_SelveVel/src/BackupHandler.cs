using BackupLibrary2;
using System;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using LandaRix;
using LandaRix.BackupService;

namespace SelveVel
{
    /// <summary>
    /// Front for backup operations that sends each call either to a remote backup service or to an
    /// in-process BackupProcessor. The mode is fixed at construction by useService.
    /// </summary>
    public class BackupHandler
    {
        private static int TIMERINTERVALMINS = 5;
        private BackupProcessor backProcess;
        private BackupServiceClient backClient;
        private System.Timers.Timer timer;
        private string setDir;
        private Application_Settings settings;
        private int millSeconds = 0;
        private int timerMinutes;
        private bool backupAborted = false;
        private bool started = false;

        public event BackupProgressEventHandler progressEvent;
        public event LogEventHandler logEvent;
        public event ErrorBackupEventHandler errorEvent;
        public event BackupFinishedEventHandler finishEvent;
        public event EventHandler abortAllFinishEvent;
        private bool useService = false;

        #region properties
        /// <summary>
        /// Each call goes to whichever back end is active: the service client when useService is
        /// true, otherwise the in-process BackupProcessor.
        /// </summary>
        public int Count
        {
            get
            {
                if (useService)
                {
                    return backClient.GetCount();
                }
                else
                {
                    return backProcess.Count;
                }
            }
        }

        /// <summary>
        /// Returns the backup number
        /// </summary>
        public int BackupNumber
        {
            get
            {
                if (useService)
                {
                    return backClient.GetBackupNumber();
                }
                else
                {
                    return backProcess.BackupNumber;
                }
            }
        }
        #endregion

        #region Event Handling
        private void HandleProgressEvent(object sender, BackupProgressEventArgs e)
        {
            if (this.progressEvent != null)
                progressEvent(sender, e);
        }

        private void HandleErrorEvent(object sender, ErrorBackupEventArgs e)
        {
            if (this.errorEvent != null)
                errorEvent(sender, e);
        }

        private void HandleLogEvent(object sender, LogEventArgs e)
        {
            if (this.logEvent != null)
            {
                logEvent(sender, e);
            }
        }

        private void HandleFinishEvent(object sender, BackupFinishedEventArgs e)
        {
            if (this.finishEvent != null)
                finishEvent(sender, e);
        }

        private void TimerHandler(object sender, ElapsedEventArgs e)
        {
            //if the timer hsa been started we must reset the time to the interval the user wants too the timer to excute at.
            if (started)
            {
                // Runs once, on the first tick after an aligned start. It restores the regular
                // interval so later ticks stay on the aligned boundaries.
                timer.Interval = timerMinutes * 60 * 1000;
                started = false;
            }

            // A tick that follows AbortAllBackups does no scheduled run. It waits, restarts the
            // backup thread and clears the flag, so the next tick resumes normal scheduling.
            if (!backupAborted)
            {
                if (backProcess != null)
                    backProcess.RunScheduledBackups();
            }
            else 
            {
               
                Thread.Sleep(5000);//let other backup zip processes finish.
                RestartThread();
                backupAborted = false;
               
            }
        }

        #endregion


        #region Constructors

        public BackupHandler(bool inUseService, string settingsDir, string tempDir, bool inIgnoreEvents, string ProgramName)
        {
            useService = inUseService;

            // In service mode only the client is created. No timer is started and backProcess
            // stays null, so scheduling is left to the service, and the timer handler and Dispose
            // do nothing with the processor.
            if (useService)
            {
                settings = new Application_Settings(settingsDir + "\\appSettings.ini", settingsDir,tempDir);
                backClient = new BackupServiceClient(Global_Vars.BACKUPIP, Global_Vars.BACKUPPORT, settings, inIgnoreEvents);
              
            }
            else
            {

              
                if (System.IO.Directory.Exists(settingsDir))
                {
                    settings = new Application_Settings(settingsDir + "\\appSettings.ini", settingsDir, tempDir);
                    // An existing *backProcessor.ini in the settings folder means saved processor
                    // state. The constructor that takes the settings directory is chosen then;
                    // otherwise a fresh processor is built.
                    string[] files = System.IO.Directory.GetFiles(settingsDir, "*backProcessor.ini", System.IO.SearchOption.TopDirectoryOnly);
                    if (files.Length != 0)
                        backProcess = new BackupProcessor(settings, settings.SettingsDir, inIgnoreEvents, ProgramName);
                    else
                        backProcess = new BackupProcessor(settings, ProgramName);
                }
                else
                {
                    // When the folder is missing it is created here, and the settings are built in
                    // it for a fresh processor.
                    System.IO.Directory.CreateDirectory(settingsDir);
                    settings = new Application_Settings(settingsDir + "\\appSettings.ini", settingsDir, tempDir);
                    backProcess = new BackupProcessor(settings, ProgramName);
                }
               

                //Event crap
                backProcess.logEvent += HandleLogEvent;
                backProcess.progressEvent += HandleProgressEvent;
                backProcess.errorEvent += HandleErrorEvent;
                backProcess.finishEvent += HandleFinishEvent;

               

                setDir = settingsDir;
                // Starting the timer also fires the start-up backups, so constructing a local-mode
                // handler begins backup work immediately.
                StartTimer(BackupHandler.TIMERINTERVALMINS);

               
            }
        }
        #endregion

        //this will restart the backup thred incase for some reason the backup thread died.
        //this can be the case when landarix gets into a  unhandled exception
        public void RestartThread()
        {
            if (useService)
            {
                backClient.RestartThread();
            }
            else 
            {
                backProcess.RestartThread();
            }
        }
        #region IDisposable implementation
        /// <summary>
        /// The finalizer releases only the local processor; Dispose also stops the timer. The
        /// service client is not disposed here.
        /// </summary>
        ~BackupHandler()
        {
            if (backProcess != null)
            {
                backProcess.Dispose();
                backProcess = null;
            }
        }

        /// <summary>
        /// Setting the field to null makes a second call, or the later finalizer, a no-op.
        /// </summary>
        public void Dispose()
        {
            StopTimer();
            if (backProcess != null)
            {
                backProcess.Dispose();
                backProcess = null;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds a scheduled backup to the backup processor
        /// </summary>
        /// <param name="backup">The backup to add</param>
        public void AddBackup(ScheduledBackup backup)
        {
            if (useService)
            {
                backClient.AddBackup(backup);
            }
            else
            {
                backProcess.AddBackup(backup);
            }
            // Every change to the list is persisted straight away, through the service or the
            // local processor.
            SaveSettings();
        }

        /// <summary>
        /// updates a backup
        /// </summary>
        /// <param name="backup">the backup to update</param>
        public void UpdateBackup(ScheduledBackup backup)
        {
            if (useService)
            {
                backClient.UpdateBackup(backup);
            }
            else
            {
                backProcess.UpdateBackup(backup);
            }
            SaveSettings();
        }

        /// <summary>
        /// Removes the backup with the specified ID
        /// </summary>
        /// <param name="backupID">The ID of the backup to be removed</param>
        public void RemoveBackup(string backupID)
        {
            if (useService)
            {
                backClient.RemoveBackup(backupID);
            }
            else
            {
                backProcess.RemoveBackup(backupID);
            }
            SaveSettings();
        }

        /// <summary>
        /// Get Backup at the given index.
        /// </summary>
        /// <param name="index">THe index of the backup</param>
        /// <returns>The Scheduled Backup</returns>
        public ScheduledBackup GetBackupAt(int index)
        {
            if (useService)
            {
                return backClient.GetBackupAt(index);
            }
            else
            {
                return backProcess.GetBackupAt(index);
            }
        }

        /// <summary>
        /// Gets the backup with the specified ID
        /// </summary>
        /// <param name="backupID">The Id of the backup</param>
        /// <returns></returns>
        public ScheduledBackup GetBackup(string backupID)
        {
            if (useService)
            {
                return backClient.GetBackup(backupID);
            }
            else
            {
                return backProcess.GetBackup(backupID);
            }
        }

        /// <summary>
        /// Returns the index of the backup with the given id.
        /// </summary>
        /// <param name="backupID">The backup id to be searching for</param>
        /// <returns></returns>
        public int GetIndexOf(string backupID)
        {
            if (useService)
            {
                return backClient.GetIndexOf(backupID);
            }
            else
            {
                return backProcess.GetIndexOf(backupID);
            }
        }

        /// <summary>
        /// gets the backup id at the given index
        /// </summary>
        /// <param name="index">the index in the array of backups</param>
        /// <returns>the backups id</returns>
        public string GetBackupIDAt(int index)
        {
            if (useService)
            {
                return backClient.GetBackupIDAt(index);
            }
            else
            {
                return backProcess.GetBackupIDAt(index);
            }
        }

        /// <summary>
        /// Runs the backup with the given id
        /// </summary>
        /// <param name="backupID">The id of the backup to be run</param>
        public void RunBackup(string backupID)
        {
            if (useService)
            {
                backClient.RunBackup(backupID);
            }
            else
            {
                backProcess.RunBackup(backupID);
            }
            // Saved after a manual run, presumably so the run's results are written along with the
            // backup list.
            SaveSettings();
        }

        private void RunScheduledBackups()
        {
            // Calls backProcess directly, so it is only usable in local mode.
            backProcess.RunScheduledBackups();
            SaveSettings();
        }

        /// <summary>
        /// A foreced backup of all the backups.
        /// </summary>
        public void RunAllBackups()
        {
            if (useService)
            {
                backClient.RunAllBackups();
            }
            else
            {
                backProcess.RunAllBackups();
            }
            SaveSettings();
        }

        /// <summary>
        /// Computes the backup time of every backup scheduled.
        /// </summary>
        public void ComputeNextBackupTimes()
        {
            if(useService)
            {
                backClient.ComputeNextBackup();
            }
            else
            {
                backProcess.ComputeNextBackup();
            }
        }

        /// <summary>
        /// Refreshes the backup list from the specified application settings
        /// </summary>
        /// <param name="newSettings">The settings of which to refresh from</param>
        public void RefreshBackups(Application_Settings newSettings)
        {
            // Stored before the refresh, so later calls use the new settings whichever mode is
            // active.
            this.settings = newSettings;
            if (useService)
            {
                backClient.RefreshBackups(settings);
            }
            else
                backProcess.RefreshBackups(settings);
        }

        /// <summary>
        /// Saves the backup processor settings
        /// </summary>
        public void SaveSettings()
        {
            if (useService)
            {
                backClient.SaveSettings();
            }
            else
            {
                backProcess.SaveSettings();
            }
        }
        #endregion
        

        /// <summary>
        /// Starts the given timer
        /// </summary>
        /// <param name="minutes">Mintues interval to run timer</param>
        private void StartTimer(int minutes)
        {
            // The stopwatch is started and stopped, but its elapsed time is never read.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            timerMinutes = minutes;
            millSeconds = minutes * 60 * 1000;
            DateTime now = System.DateTime.Now;
            int currentMinutes = now.Minute;
            timer = new System.Timers.Timer(millSeconds);
            //hook up the handler
            timer.Elapsed += TimerHandler;
            // When the current minute is already a multiple of the interval, the timer keeps the
            // full interval set above and started stays false.
            if(currentMinutes % minutes != 0)
            {
                // Aligns the first tick to the next multiple of the interval past the hour. With
                // minutes = 5 at 10:12, 12 % 5 = 2, so the first tick fires after (5 - 2) * 60000
                // - 60 = 179940 ms. The 60 is subtracted in milliseconds, not seconds.
                int newTime = (minutes - currentMinutes % minutes) * 60 * 1000 - 60;
                timer.Interval = newTime;
                // Tells TimerHandler that this shortened first interval is in use, so the first
                // tick can put back the full interval.
                started = true;
            }

            //start the timer
            timer.Start();
            stopWatch.Stop();
            //fire off a backup thread.
            if (backProcess != null)
                backProcess.RunStartUpBackups();
           
        }

        /// <summary>
        /// Stops the designated timer
        /// </summary>
        public void StopTimer()
        {
            // Only stops ticks. The timer is not disposed and can be restarted.
            if (timer != null)
                timer.Stop();
        }

        public void PauseBackups()
        {
            if (useService)
            {
                backClient.PauseBackups();
            }
            else 
            {
                backProcess.PauseBackups();
            }
        }

        public void ResumeBackups()
        {
            if (useService)
            {
                backClient.ResumeBackups();
            }
            else 
            {
                backProcess.ResumeBackups();
            }
        }

        public void AbortCurrentBackup()
        {
            if (useService)
            {
                
                backClient.AbortCurrentBackup();
            }
            else 
            {
               
                backProcess.AbortCurrentBackup();
            }
        }

        public void AbortAllBackups()
        {
            if (useService)
            {
                // The handler is attached once, however often this is called.
                backClient.abortFinishEvent -= this.abortAllFinished;
                backClient.abortFinishEvent += this.abortAllFinished;
                backClient.AbortAllBackups();
            }
            else 
            {
                backProcess.abortAllFinishEvent -= this.abortAllFinished;
                backProcess.abortAllFinishEvent += this.abortAllFinished;
                backProcess.AbortAllBackups();
            }
        }

        private void abortAllFinished(object sender, EventArgs e)
        {
            // Set only when the processor or client reports that abort-all has finished. The next
            // timer tick reads it to restart the backup thread.
            backupAborted = true;
            if (this.abortAllFinishEvent != null)
                abortAllFinishEvent(sender, e);
        }
    }
}
