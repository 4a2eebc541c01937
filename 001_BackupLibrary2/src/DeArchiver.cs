/*
 * Unpacks every entry of a zip archive into a folder and silently overwrites files already there.
 * The archive opens in the constructor and is disposed when extractAll ends, whether or not it
 * succeeds.
 */
using System;
using Ionic.Zip;

namespace BackupLibrary2
{
    class DeArchiver
    {
        #region Variables
        private ZipFile archive;
        #endregion

        #region Constructors
        public DeArchiver(string filename)
        {
            archive = new ZipFile(filename);
        }
        #endregion

        #region Methods
        public bool extractAll(string unpackDir)
        {
            try
            {
                foreach(var ze in archive)
                {
                    ze.Extract(unpackDir, ExtractExistingFileAction.OverwriteSilently);
                }
            }
            catch(Exception e)
            {
                // If any entry fails, the method returns false, and the entries already extracted
                // stay on disk.
                return false;
            }
            finally
            {
                archive.Dispose();
            }
            return true;
        }
        #endregion
    }
}
