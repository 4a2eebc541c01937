/*
 * Shared enumerations for backup frequency and status, logging detail, archive encryption,
 * calendar months and remote server kind.
 */
namespace LandaRix
{
    public enum BackupFrequency
    {
        Daily,
        Weekly,
        Bi_Weekly,
        Monthly,
        Yearly,
        Manual,
        OnStartUp
    }

    public enum BackupStatus
    {
        Scheduled,
        Running,
        Completed
    }

    public enum DetailLevel
    {
        none,
        ErrorOnly,
        ErrorOpsOnly,
        ErrorFileOpsOnly,
        All
    }

    public enum EncryptionAlgorithm
    {
        None,
        PkzipWeak,
        WinZipAes128,
        WinZipAes256,
        Unsupported
    }

    public enum Months
    {
        /// <summary>
        /// Values 1 to 12 match DateTime.Month, so a month number casts directly to this enum.
        /// </summary>
        January = 1,
        February = 2,
        March = 3,
        April = 4,
        May = 5,
        June = 6,
        July = 7,
        August = 8,
        September = 9,
        October = 10,
        November = 11,
        December = 12
    }

    public enum ServerType
    {
        none,
        FTP,
        BackupServer
    }
}
