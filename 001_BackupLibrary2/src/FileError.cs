/*
 * Records one failed file operation and resolves it with the user's choice. The constructor stamps
 * the time and uses the message text to pick the resolution options offered, such as Retry/Ignore
 * or Yes/No. The caller shows ResolutionOptions, writes the 1-based choice to SetResolution, and
 * assigns Archive for archive errors. It then calls ResolveError with a Copy tool, which repeats,
 * redirects or skips the operation according to the error type and the choice, and records
 * Resolved or Ignored in Status.
 */
using System;
using System.IO;

namespace BackupLibrary2
{
    public class FileError
    {
        #region Private Variables
        private DateTime dateTime;

        /// <summary>
        /// What type of Error.
        /// </summary>
        private string message;

        /// <summary>
        /// Where the failure happened.
        /// </summary>
        private string srcFile;

        /// <summary>
        /// Where the failure happened.
        /// </summary>
        private string destFile;

        /// <summary>
        /// The choices for resolution the user can choose from.
        /// </summary>
        private string[] resolutionOptions = null;

        /// <summary>
        /// How to resolve the failure.
        /// </summary>
        private int resolutionIndex = 0;

        /// <summary>
        /// Selects which branch of ResolveError runs. Archive, Copy and Mirror each have their own
        /// option handling, and any other type gets Retry/Ignore.
        /// </summary>
        private FileErrorType type;

        /// <summary>
        /// Gets check wheather file error was resolved or ignored
        /// </summary>
        private FileErrorStatus status;

        /// <summary>
        /// How to solve the error.
        /// </summary>
        private int errorNum = 0;

        /// <summary>
        /// Whether to verify backup worked.
        /// </summary>
        private bool verify;

        /// <summary>
        /// Used only by the Archive branch of ResolveError.
        /// </summary>
        private Archiver2 archive = null;
        #endregion

        #region Getters/Setters
        public DateTime DateTime
        {
            get
            {
                return dateTime;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return message;
            }
        }

        public string SourceFile
        {
            get
            {
                return srcFile;
            }
        }

        public string DestinationFile
        {
            get
            {
                return destFile;
            }
        }

        public Archiver2 Archive
        {
            get
            {
                return archive;
            }

            set
            {
                archive = value;
            }
        }

        public string[] ResolutionOptions
        {
            get
            {
                return resolutionOptions;
            }
        }

        public FileErrorType Type
        {
            get
            {
                return type;
            }
        }

        public string Solution
        {
            get
            {
                // Reads the option chosen through SetResolution, or the first option if none was
                // set.
                return resolutionOptions[resolutionIndex];
            }
        }

        public int SetResolution
        {
            set
            {
                // Takes a 1-based choice, so 1 selects the first option. A value of 0, or one
                // above the option count, leaves an index that makes Solution and ResolveError
                // throw IndexOutOfRangeException.
                resolutionIndex = value - 1;
            }
        }

        public FileErrorStatus Status
        {
            get
            {
                return status;
            }
        }
        #endregion

        #region Constructor/Methodss
        public FileError(string inSrcFile, string inDestFile, string inMessage, FileErrorType inType, bool inVerify)
        {
            dateTime = DateTime.Now;
            message = inMessage;
            srcFile = inSrcFile;
            destFile = inDestFile;
            // Runs after message is stored. The options stay fixed for the life of the error.
            resolutionOptions = GetResolution(message);
            type = inType;
            verify = inVerify;
        }

        private string[] GetResolution(string message)
        {
            string[] temp;
            string str;

            // Messages of this form start with a file name, so only the suffix is kept for the
            // switch. Example: "C:\a.txt all ready exists. Overwrite?" lands in the Yes/No case.
            if (message.EndsWith(" all ready exists. Overwrite?"))
                str = "all ready exists. Overwrite?";
            else
                str = message;
            
            switch (str)
            {
                case "Couldn't verify the file. Try again?":

                    temp = new string[] { "Retry", "Ignore" };
                    errorNum = 1;
                    break;
                case "all ready exists. Overwrite?":

                    temp = new string[] { "Yes", "No" };
                    errorNum = 2;
                    break;
                // Matches the exact text the mirror operators pass for a source older than its
                // destination, giving four choices.
                case "Source File is older than the file in destination.":

                    temp = new string[] { "Keep destination", "Keep source", "ignore", "keep both" };
                    errorNum = 3;
                    break;
                // Any unrecognised message gets the same Retry/Ignore choice as a failed
                // verification.
                default:

                    temp = new string[] { "Retry", "Ignore" };
                    errorNum = 1;
                    break;
            }
            return temp;
        }

        public bool ResolveError(Copy copyTool)
        {
            // Starts true, so a choice that no case below handles returns true and leaves Status
            // unchanged, for example Yes on an Archive error.
            bool resolved = true;            

            switch (type)
            {
                case FileErrorType.Archive:
                    switch (resolutionOptions[resolutionIndex])
                    {
                        case "Retry":
                            try
                            {
                                // Any exception counts as not resolved, including one raised
                                // because Archive was never assigned.
                                archive.AddFile(srcFile, destFile);
                            }
                            catch (Exception)
                            {
                                resolved = false;
                            }
                            if (resolved == true)
                                status = FileErrorStatus.Resolved;
                            break;
                        case "Ignore":
                            status = FileErrorStatus.Ignored;
                            resolved = true;
                            break;
                    }
                    break;
                case FileErrorType.Copy:
                   switch (resolutionOptions[resolutionIndex])
                   {
                       case "Retry":                            
                            resolved = copyTool.CopyFileNoEvents(srcFile, destFile, verify);
                            if (resolved == true)
                                status = FileErrorStatus.Resolved;
                            break;
                       case "Ignore":
                            status = FileErrorStatus.Ignored;
                            resolved = true;
                            break;
                       case "Yes":
                            // Overwrite: the existing destination is removed first, then the copy
                            // repeats with the stored verify setting.
                            File.Delete(destFile);
                            resolved = copyTool.CopyFileNoEvents(srcFile, destFile, verify);
                            if (resolved == true)
                                status = FileErrorStatus.Resolved;
                            break;
                       case "No":
                             // Keeps the existing file and writes the source beside it, so
                             // D:\b\a.txt becomes D:\b\a.txt_1.
                             resolved = copyTool.CopyFileNoEvents(srcFile, destFile + "_1", verify);
                             if (resolved == true)
                                status = FileErrorStatus.Resolved;
                            break;
                    }
                    break;
                case FileErrorType.Mirror:
                    switch (resolutionOptions[resolutionIndex])
                    {
                        // Copies in the other direction: the source is deleted and replaced by the
                        // destination copy. Mirror choices always copy with verification on,
                        // whatever verify holds.
                        case "Keep destination":
                            File.Delete(srcFile);
                            resolved = copyTool.CopyFileNoEvents(destFile, srcFile, true);
                            if (resolved == true)
                                status = FileErrorStatus.Resolved;
                            break;
                        case "Keep source":
                            File.Delete(destFile);
                            resolved = copyTool.CopyFileNoEvents(srcFile,destFile,true);
                            if (resolved == true)
                                status = FileErrorStatus.Resolved;
                            break;
                        case "ignore":
                            resolved = true;
                            if (resolved == true)
                                status = FileErrorStatus.Ignored;
                            break;
                        case "keep both":
                            // Renames the existing destination to name_1 before copying, so both
                            // versions remain.
                            File.Move(destFile, String.Format("{0}_1", destFile));
                            resolved = copyTool.CopyFileNoEvents(srcFile, destFile, true);
                            if (resolved == true)
                                status = FileErrorStatus.Resolved;
                            break;                        
                    }
                    break;
                // Every other error type gets the plain Retry/Ignore handling, using the stored
                // verify setting.
                default:
                    switch (resolutionOptions[resolutionIndex])
                    {
                        case "Retry":                            
                            resolved = copyTool.CopyFileNoEvents(srcFile, destFile, verify);
                            if (resolved == true)
                                status = FileErrorStatus.Resolved;
                            break;
                        case "Ignore":
                            status = FileErrorStatus.Ignored;
                            resolved = true;
                            break;
                    }
                    break;
            }

            return resolved;
        }
        #endregion
    }
}
