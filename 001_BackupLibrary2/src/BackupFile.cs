using System;
using System.IO;
using System.Collections.Generic;

namespace BackupLibrary2
{
    /// <summary>
    /// One file in a backup: its source and destination paths, archive bit, hash and last write
    /// time, with a one-line text form that the string constructor reads back.
    /// </summary>
    public class BackupFile
    {
        private string fileName;

        private string DestName;

        private string path;

        private string basePath;

        private string archivePath;

        private string absPath;

        private string orgFile;

        private string destPath;

        private string extension;

        private string error;

        private string drive;

        private string source;

        private bool archive = true;

        private bool absolute;

        private bool excluded;

        private bool errorState = false;

        private string errorFix;

        private string vssPath;

        private bool vss = false;

        private long fileSize;

        private byte[] hash;

        private DateTime lastWrite;

        private FileInfo fileInfo;
        
        public bool VSS
        {
            get
            {
                return vss;
            }
        }

        public System.IO.FileInfo Info
        {
            get { return fileInfo; }
        }

        public long FileSize
        {
            get { return fileSize; }
        }

        /// <summary>
        /// The file must exist and its path must contain ":" and "\". Example: "C:\Data\Docs\a.txt"
        /// with src "C:\Data" gives basePath "C:\Data\Docs", absPath "C\Data\Docs", archivePath
        /// "\Docs" and path "Docs".
        /// </summary>
        public BackupFile(string file, bool abs, string src)
        {
            source = src;
            absolute = abs;
            orgFile = file;
            fileName = file.Substring(file.LastIndexOf("\\") + 1);
            DestName = fileName;
            basePath = file.Remove(file.LastIndexOf("\\"));
            // A name without a dot has no extension.
            extension = fileName.Contains(".") ? fileName.Substring(fileName.LastIndexOf(".") + 1).ToLower() : "";
            drive = basePath.Remove(basePath.IndexOf(":"));
            absPath = drive + basePath.Substring(basePath.IndexOf(":") + 1);

            if (absolute)
            {
                path = absPath;
            }
            else
            {
                // Replace removes src wherever it occurs in basePath, not only at the start.
                path = basePath.Replace(src, "");
            }

            // archivePath keeps the leading backslash that path loses on the next lines.
            archivePath = path;

            if (path.StartsWith("\\"))
            {
                path = path.Substring(1);
            }

            archive = GetArchiveBit();

            fileInfo = new FileInfo(file);
            fileSize = fileInfo.Length;
            lastWrite = fileInfo.LastWriteTime;
        }

        /// <summary>
        /// Reads the form made by ToString: fields are split on '{', and each value runs from the
        /// first ':' to the first '}'. A value holding '{' or '}' breaks the parsing.
        /// </summary>
        public BackupFile(string input)
        {
            string data;
            // Creates array with seperated strings
            string[] strs = new string[10];
            strs = input.Split('{');


            // Gets file name from string by getting rid of front and back part
            data = strs[1];
            // Slot 0 is the empty text before the first '{', so fields start at slot 1.
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // sets file name
            fileName = data;
            DestName = fileName;

            // Gets path from string by getting rid of front and back part
            data = strs[2];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // sets path
            path = data;

            // Gets file base path from string by getting rid of front and back part
            data = strs[3];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // sets base path
            basePath = data;

            // Gets file original path from string by getting rid of front and back part
            data = strs[4];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // sets original path
            orgFile = data;

            // Gets backuped file path from string by getting rid of front and back part
            data = strs[5];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // sets backedup path
            destPath = data;

            // Gets extension from string by getting rid of front and back part
            data = strs[6];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // sets extension
            extension = data;

            // Gets Error message from string by getting rid of front and back part
            data = strs[7];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // Sets error message
            error = data;

            // Gets absolute indicator from string by getting rid of front and back part
            data = strs[8];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // Sets absolute indicator
            absolute = Convert.ToBoolean(data);

            // Gets excluded indicator from string by getting rid of front and back part
            data = strs[9];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // Sets excluded indicator
            excluded = Convert.ToBoolean(data);

            // The saved arc field in slot 10 is skipped; the archive bit is read again from the
            // file on disk when it still exists.
            if (File.Exists(orgFile))
                archive = GetArchiveBit();

            // Gets file hash from string by getting rid of front and back part
            data = strs[11];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // Sets hash bytes
            hash = Convert.FromBase64String(data);

            // Gets last write time from string by getting rid of front and back part
            data = strs[12];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // Sets last write time
            lastWrite = DateTime.ParseExact(data, "MM/dd/yyyy HH:mm:ss", null);

            // Gets file size from string by getting rid of front and back part
            data = strs[13];
            data = data.Substring(data.IndexOf(":") + 1);
            data = data.Remove(data.IndexOf("}"));

            // Sets file size
            fileSize = Convert.ToInt64(data);

            fileInfo = new System.IO.FileInfo(orgFile);
        }

        public void SetExclusion(bool exclude)
        {
            excluded = exclude;
        }

        public void SetDestFileName(string name)
        {
            DestName = name;
        }

        public void SetError(string errorMessage)
        {
            error = errorMessage;
            errorState = true;
        }

        public void RemoveError()
        {
            error = "";
            errorState = false;
        }

        public string GetError()
        {
            return error;
        }

        /// <summary>
        /// An empty relative path puts the file directly in dest, with no trailing separator.
        /// </summary>
        public void SetDestDir(string dest)
        {
            if(path != "")
            {
                destPath = dest + "\\" + path;
            }
            else
                destPath = dest;
        }

        public string GetAbsPath()
        {
            return absPath;
        }

        public string GetArchivePath
        {
            get { return archivePath; }
        }

        public string GetExtension()
        {
            return extension;
        }

        public string GetDestFile()
        {
            return destPath + "\\" + DestName;
        }

        public string GetDestDir()
        {
            return destPath;
        }

        public string GetSrcFile()
        {
            return basePath + "\\" + fileName;
        }

        public string GetVSCFIle()
        {
            return vssPath + "\\" + fileName;
        }

        public string GetSrcDir()
        {
            return basePath;
        }

        public string GetFileName()
        {
            return fileName;
        }

        public bool GetArchiveStatus()
        {
            return archive;
        }

        public bool GetErrorState()
        {
            return errorState;
        }

        /// <summary>
        /// Setting a fix clears the error state but keeps the error text.
        /// </summary>
        public string Fix
        {
            get
            {
                return errorFix;
            }
            set
            {
                errorState = false;
                errorFix = value;
            }
        }

        private bool GetArchiveBit()
        {
            FileAttributes attributes = File.GetAttributes(orgFile);

            return ((attributes & FileAttributes.Archive) == FileAttributes.Archive);
        }

        /// <summary>
        /// Failures are ignored, so the archive field then keeps its old value.
        /// </summary>
        public void ClearArchiveBit()
        {
            if (File.Exists(orgFile))
            {
                try
                {
                    FileAttributes attributes = File.GetAttributes(orgFile);

                    attributes &= ~FileAttributes.Archive;

                    File.SetAttributes(orgFile, attributes);

                    archive = GetArchiveBit();
                }
                catch (Exception)
                { }
            }
        }

        public void SetArchiveBit()
        {
            File.SetAttributes(orgFile, File.GetAttributes(orgFile) | FileAttributes.Archive);
            archive = GetArchiveBit();

        }

        /// <summary>
        /// On failure the hash becomes a single zero byte and the exception message replaces any
        /// earlier error.
        /// </summary>
        private void ComputeFileHash()
        {
            try
            {
                if (vss)
                {
                    hash = Copy.GetHash(GetVSCFIle());
                }
                else
                    hash = Copy.GetHash(orgFile);
            }
            catch (Exception ex)
            {
                hash = new byte[1];
                error = ex.Message;
            }

        }

        public override string ToString()
        {
            // Recomputes the hash each time, reading the whole file, so converting to text costs
            // I/O.
            ComputeFileHash();
            string output = "{f:" + fileName + "}" + "{p:" + path + "}" + "{bp:" + basePath + "}" + "{of:" + orgFile + "}" + "{dp:"
                + destPath + "}" + "{ext:" + extension + "}" + "{error:" + error + "}" + "{abs:" + absolute.ToString()
                + "}" + "{excluded:" + excluded.ToString() + "}"+ "{arc:" + archive.ToString() + "}" + "{hash:" + Convert.ToBase64String(hash) + "}" +
                "{lastWrite:" + lastWrite.ToString("MM/dd/yyyy HH:mm:ss") + "}" + "{fs:" + fileSize + "}";
            return output;
        }

        /// <summary>
        /// Swaps basePath and destPath, so GetSrcFile then points at the backed-up copy; a second
        /// call swaps them back.
        /// </summary>
        public void switchFile()
        {
            // Swaps the base path and destination path variables
            string temp2 = basePath;
            basePath = destPath;
            destPath = temp2;
        }

        /// <summary>
        /// The drive part is dropped from basePath. Example: basePath "C:\Data\Docs" with inVssPath
        /// "X" gives "X\Data\Docs".
        /// </summary>
        public void SetVss(string inVssPath)
        {
            string inBasePath = basePath;
            inBasePath = basePath.Substring(basePath.IndexOf(":") + 1);
            vss = true;
            vssPath = inVssPath + inBasePath;
        }
    }
}
