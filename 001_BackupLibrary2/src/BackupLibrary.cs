/*
 * Declares the enums for backup kinds, backup options and compression levels. No member sets an
 * explicit value, so each number follows its position from zero: Full is 0 and CloudIncremental is
 * 6.
 */
namespace BackupLibrary2
{
    #region enums

    public enum BackupType
    {
        /// <summary>
        /// The full backup operator sets this as its backup type.
        /// </summary>
        Full,
        Incremental,
        Differential,
        Mirror,
        MirrorDelete,
        CloudFull,
        CloudIncremental
    }

    public enum BackupOptions
    {
        Compress,
        Encrypt,
        Verify,
        vss,
        absolutePath,
        KeepSymbolic,
        Network
    }

    public enum CompressLevel
    {
        BestCompression,
        BestSpeed,
        Default,
        Level0,
        Level1,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6,
        Level7,
        Level8,
        Level9,
        None
    }
    #endregion
}
