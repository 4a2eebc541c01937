/*
 * Names the states and kinds of file errors; copy failures use Copy and archive failures use
 * Archive.
 */
namespace BackupLibrary2
{
    public enum FileErrorStatus
    {
        Resolved,
        Ignored,
        Stilloccuring
    }

    public enum FileErrorType
    {
        Copy,
        Archive,
        Mirror
    }
}
