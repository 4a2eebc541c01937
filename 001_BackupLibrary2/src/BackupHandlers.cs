using System;

namespace BackupLibrary2
{
    #region Handlers

    #region Backup
    /// <summary>
    /// A event handler of what needs to be done when the backup is finished.
    /// </summary>
    /// <param name="send">Who sent the backup finished.</param>
    /// <param name="e">What had to be copied and such so we can save it.</param>
    public delegate void BackupFinishedEventHandler(object send, BackupFinishedEventArgs e);

    /// <summary>
    /// Handles the event of a new backup progress has occured.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The arguments of the event.</param>
    public delegate void BackupProgressEventHandler(object sender, BackupProgressEventArgs e);

    #endregion

    #region Copy
    /// <summary>
    /// Handles the event of a new data backup event to the program.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The arguments to the event.</param>
    public delegate void DataBackupEventHandler(object sender, EventArgs e);

    /// <summary>
    /// The handler for the copy error fo backup.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The arguments of the event.</param>
    public delegate void DataCopiedErrorEventHandler(object sender, EventArgs e);
    #endregion

    /// <summary>
    /// Handles the Error events of the backup program.
    /// </summary>
    /// <param name="sender">The sender of the error event.</param>
    /// <param name="e">The arguments of the error event.</param>
    public delegate void ErrorBackupEventHandler(object sender, ErrorBackupEventArgs e);

    /// <summary>
    /// Handles the Log Events of the backup program.
    /// </summary>
    /// <param name="sender">The sender of the log event.</param>
    /// <param name="e">The arguments of the log event.</param>
    public delegate void LogEventHandler(object sender, LogEventArgs e);

    #endregion
}
