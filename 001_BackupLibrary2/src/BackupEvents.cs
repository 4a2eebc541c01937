using System;
using System.Linq;

namespace BackupLibrary2
{
    #region Events

    #region DataBackup
    /// <summary>
    /// Eventargs til databackup for at få backupfarten.
    /// </summary>
    public class DataBackupEventArgs : EventArgs
    {
        #region Private Variables
        private long backedUpData;
        private double speed;
        private long backupSize;
        #endregion

        #region Constructor
        /// <summary>
        /// Event arguments for when a certain amount data are backedup.
        /// </summary>
        /// <param name="inBackupSize"></param>
        /// <param name="inBackedUpData"></param>
        /// <param name="inSpeed"></param>
        public DataBackupEventArgs(long inBackupSize, long inBackedUpData, double inSpeed)
        {
            backedUpData = inBackedUpData;
            speed = inSpeed;
            backupSize = inBackupSize;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The number of bytes having been backed up
        /// </summary>
        public long BackedUpData
        {
            get { return backedUpData; }
        }
        /// <summary>
        /// the backup speed in bytes per second.
        /// </summary>
        public double Speed
        {
            get { return speed; }
        }
        /// <summary>
        /// the size of all the files
        /// </summary>
        public long BackupSize
        {
            get { return backupSize; }
        }
        #endregion
    }

    /// <summary>
    /// Event containing the informaiton on a copy error which has occured.
    /// </summary>
    public class DataCopyErrorEventArgs : EventArgs
    {
        #region Private Variables
        /// <summary>
        /// The error message of the error.
        /// </summary>
        private string errorMessage;
        /// <summary>
        /// What is causing the error.
        /// </summary>
        private string component;

        private BackupFile file;
        #endregion

        #region Construcor
        /// <summary>
        /// Construct the errors from the handler.
        /// </summary>
        /// <param name="newErrorMessage">The error message.</param>
        /// <param name="newComponent">What is causing the error.</param>
        /// <param name="newFiles">The file which gave the error.</param>
        public DataCopyErrorEventArgs(string newErrorMessage, string newComponent, BackupFile newFiles)
        {
            errorMessage = newErrorMessage;
            component = newComponent;
            file = newFiles;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the error message
        /// </summary>
        public string ErrorMessage
        {
            get => errorMessage; 
        }
        /// <summary>
        /// Returns the componenet which the file error
        /// </summary>
        public string Component
        {
            get => component; 
        }
        /// <summary>
        /// Returns the file which gave the error.
        /// </summary>
        public string File
        {
            // Throws when the args were built with a null file.
            get => file.GetSrcFile();
        }
        #endregion
    }
    /// <summary>
    /// Event arguments for the data compress event.
    /// </summary>
    public class DataCompressEventArgs : EventArgs
    {
        #region Private Variables
        private string archiveName;
        private long bytesTransferred;
        private string currentFile;
        private int entries;
        private long totalBytesToTransfer;
        /// <summary>
        /// Holds the running total over the whole backup. BytesTransferred is only the part from
        /// one event.
        /// </summary>
        private long totalByrtesTransfered;
        private double speed;
        private string type;
        #endregion

        #region Constructors
        public DataCompressEventArgs(string inArchiveName, long inBytesTransferred, int inEntries, long inTotalBytesToTransfer, string inCurrentFile, string inType)
        {
            archiveName = inArchiveName;
            bytesTransferred = inBytesTransferred;
            entries = inEntries;
            totalBytesToTransfer = inTotalBytesToTransfer;
            currentFile = inCurrentFile;
            type = inType;
        }

	    #endregion
        #region Properties
        /// <summary>
        /// The total number byts transferred.
        /// </summary>
        public long TotalBytesTransferred
        {
            get { return totalByrtesTransfered; }
            set { totalByrtesTransfered = value; }
        }
        /// <summary>
        /// The name of the archive being read from or written to.
        /// </summary>
        public String ArchiveName
        {
            get { return archiveName; }
        } 
        /// <summary>
        /// The name of the entry beting read from or written to.
        /// </summary>
        public String CurrentFile
        {
            get { return currentFile; }
        }
        /// <summary>
        /// How many bytes have been transferred.
        /// </summary>
        public long BytesTransferred
        {
            get { return bytesTransferred; }
        }
        /// <summary>
        /// The amount of entries in the backup
        /// </summary>
        public int Entries
        {
            get { return entries; }
        }
        /// <summary>
        /// The total amount of bytes to transfer.
        /// </summary>
        public long TotalBytesToTransfer
        {
            get { return totalBytesToTransfer; }
        }
        /// <summary>
        /// the current atudal speed.
        /// </summary>
        public double Speed
        {
            get { return speed; }
            set { speed = value; }
        }
        /// <summary>
        /// The current backup type.
        /// </summary>
        public String Type
        {
            get { return type; }
        }
        #endregion
    }
    #endregion

    #region Log
    /// <summary>
    /// Log event args send from backup to log window.
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        #region Private Variables
        private string message;
        private int priority;
        private bool timeStamp = false;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for the log event args. Takes a string messge and a bool timestamp.
        /// </summary>
        /// <param name="inMessage">The log message.</param>
        /// <param name="inTimeStamp">If the message should have a timestamp or not.</param>
        public LogEventArgs(string inMessage, bool inTimeStamp, int inPriority)
        {
            message = inMessage;
            timeStamp = inTimeStamp;
            priority = inPriority;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets if the message has a timestamp.
        /// </summary>
        public bool TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        /// <summary>
        /// Returns the message with or without a timestamp.
        /// </summary>
        public string Message
        {
            get
            {
                if (!timeStamp)
                {
                    return message;
                }
                else
                    return DateTime.Now.ToString("* HH:mm:ss ") + message;
            }
        }

        public int Priority
        {
            get { return priority; }
        }
        #endregion 
    }
    #endregion

    #region Error
    /// <summary>
    /// Error between hanlers and subscribers to the event. Passes the error message.
    /// </summary>
    public class ErrorBackupEventArgs : EventArgs
    {
        #region Private Variables
        private string ErrorSource;
        private string _ErrorMessage;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for an error event.
        /// </summary>
        /// <param name="inSource">The source object of the error.</param>
        /// <param name="inErrorMessage">The actual error message.</param>
        public ErrorBackupEventArgs(string inSource, string inErrorMessage)
        {
            _ErrorMessage = inErrorMessage;
            ErrorSource = inSource;
        }


	    #endregion
        #region Properties
        /// <summary>
        /// Returns the error message from the backup program.
        /// </summary>
        public string ErrorMessage
        {
            // A timestamp is added on every read. ErrorSource is the sender's ToString, which for
            // Copy gives the type name.
            get { return DateTime.Now.ToString("* HH:mm:ss ") + "Error from "+ErrorSource+": " + _ErrorMessage; }
        }
        #endregion
    }
    #endregion

    #region BackupProgress
    /// <summary>
    /// Event Args for the backup to inform about its current progress.
    /// </summary>
    public class BackupProgressEventArgs : EventArgs
    {
        #region Private Variables
        /// <summary>
        /// The percent which have been backupped
        /// </summary>
        int percentDone;
        /// <summary>
        /// Time left of the copy operatoin
        /// </summary>
        string timeLeft;
        /// <summary>
        /// If the backup is finished.
        /// </summary>
        bool finished;

        #endregion

        #region Properties
        /// <summary>
        /// Returns the persent done with the backup operation.
        /// </summary>
        public int PercentDone
        {
            get { return percentDone; }
        }
        /// <summary>
        /// Returns the estimated timeLeft to finish the backup operation.
        /// </summary>
        public string TimeLeft
        {
            get { return timeLeft; }
        }

        /// <summary>
        /// True if the backup is finished.
        /// </summary>
        public bool Finished
        {
            get { return finished; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for the BackupProgresseventArgs. Create a new event arg with all its informaiton i privates.
        /// </summary>
        public BackupProgressEventArgs(int inPercentDone, string inTimeLeft, bool done)
        {
            percentDone = inPercentDone;
            timeLeft = inTimeLeft;
            finished = done;
        }

        #endregion

    }
    #endregion

    #region BackupFinished
    /// <summary>
    /// Eventargs for when a backup is finished. So we can open log dialog for this backup and such. 
    /// </summary>
    public class BackupFinishedEventArgs
    {
        #region Private Variables
        /// <summary>
        /// Name of the backup.
        /// </summary>
        private string backupName;

        #endregion

        #region Properties
        /// <summary>
        /// Returns the name of the backup.
        /// </summary>
        public string BackupName
        {
            get { return backupName; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for the backup finished event args.
        /// </summary>
        /// <param name="inName">Name of the backup.</param>
        public BackupFinishedEventArgs(string inName)
        {
            backupName = inName;
        }

        #endregion
    }
    #endregion

    #endregion
}
