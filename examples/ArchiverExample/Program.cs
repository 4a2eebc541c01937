using System;
using BackupLibrary2;
using Ionic.Zip;

namespace ArchiverExample
{
    /// <summary>
    /// "ArchiverExample ZIP PASSWORD FILE1 FILE2": zips the two files with the password
    /// (WinZipAes256) at the best compression, printing the progress events, then lists the zip.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            Archiver archiver = new Archiver(args[0], CompressLevel.BestCompression, args[1], "WinZipAes256");
            archiver.dataCompressEvent += (sender, e) => Console.WriteLine("compressing " + e.CurrentFile + ": " + e.BytesTransferred + " bytes");
            archiver.AddFile(args[2], "");
            archiver.AddFile(args[3], "");
            archiver.Save();

            using (ZipFile zip = ZipFile.Read(args[0]))
                foreach (ZipEntry entry in zip)
                    Console.WriteLine(entry.FileName + " " + entry.UncompressedSize + " bytes, " + entry.Encryption);
        }
    }
}
