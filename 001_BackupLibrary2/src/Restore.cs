namespace BackupLibrary2
{
    /// <summary>
    /// Restores a specified Backup to its destination.
    /// </summary>
    public class Restore
    {
        /// <summary>
        /// Constructor for the restore.
        /// </summary>
        public Restore()
        {
        }
    }
}
