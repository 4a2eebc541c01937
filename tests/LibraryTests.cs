/*
 * Drives the Archiver and BackupTypeForm directly, outside any backup run. The archiver test zips
 * the two fixture files with AES and checks entry names, progress events, the password and the
 * CRC. The form test toggles the check boxes and reads back the single type they leave chosen.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BackupLibrary2;
using Ionic.Zip;
using LandaRix.Forms;
using Xunit;

namespace Tests
{
    /// <summary>The public parts no program of the suite uses, as their examples use them.</summary>
    public class LibraryTests
    {
        [Fact]
        public void ArchiverZipsFilesWithAPasswordAndReportsProgress()
        {
            string drive = Fixture.NewDrive();
            string src = Fixture.NewSource(drive);
            string zip = drive + @"\files.zip";
            List<string> compressed = new List<string>();
            // The encryption algorithm is given by name as a string, and each entry read back must
            // carry Ionic's WinZipAes128.
            Archiver archiver = new Archiver(zip, CompressLevel.Level9, "secret", "WinZipAes128");
            archiver.dataCompressEvent += (s, e) => compressed.Add(e.CurrentFile);
            Assert.True(archiver.AddFile(src + @"\a.txt", ""));
            // The second argument is the folder inside the zip: "sub" turns b.txt into sub/b.txt,
            // and "" leaves a.txt at the root.
            Assert.True(archiver.AddFile(src + @"\sub\b.txt", "sub"));
            archiver.Save();

            // dataCompressEvent must fire once per file, in the order added, carrying the entry
            // name.
            Assert.Equal(new[] { "a.txt", "sub/b.txt" }, compressed);
            using (ZipFile archive = ZipFile.Read(zip))
            {
                Assert.All(archive.Entries, e => Assert.Equal(EncryptionAlgorithm.WinZipAes128, e.Encryption));
                MemoryStream data = new MemoryStream();
                archive["sub/b.txt"].ExtractWithPassword(data, "secret");
                Assert.Equal("file b in sub", System.Text.Encoding.ASCII.GetString(data.ToArray()));
                // GetCrcDest must equal the CRC of sub/b.txt, the file added last.
                Assert.Equal(archive["sub/b.txt"].Crc, archiver.GetCrcDest);
            }
        }

        [Fact]
        public void BackupTypeDialogKeepsOneChoice()
        {
            using (BackupTypeForm form = new BackupTypeForm())
            {
                CheckBox Box(string name) => (CheckBox)form.Controls.Find(name, true).Single();
                Box("cboxDifferential").Checked = true;
                // Checking a second box clears the first one, so only one type stays chosen and
                // BackupType names it.
                Box("cboxMirrorDelete").Checked = true;
                Assert.False(Box("cboxDifferential").Checked);
                Assert.Equal("MirrorDelete", form.BackupType);
                Box("cboxFull").Checked = true;
                Assert.False(Box("cboxMirrorDelete").Checked);
                Assert.Equal("Full", form.BackupType);

                // MirrorDisabled must disable both mirror boxes but leave cboxincremental enabled.
                form.MirrorDisabled = true;
                Assert.False(Box("cboxMirror").Enabled);
                Assert.False(Box("cboxMirrorDelete").Enabled);
                Assert.True(Box("cboxincremental").Enabled);
            }
        }
    }
}
