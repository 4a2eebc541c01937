/*
 * Checks the INI writer and reader against each other on a temp file, and checks the text round
 * trip of Server_Status. The first test writes one variable of each kind the writer offers. It
 * then reads the file back and compares each value, including an empty string and a name never
 * written.
 */
using System.Collections.Generic;
using System.IO;
using INI;
using LandaRix.BackupService;
using Xunit;

namespace Tests
{
    public class IniTests
    {
        [Fact]
        public void WrittenFileReadsBack()
        {
            string file = Path.GetTempFileName();
            INIWriter writer = new INIWriter(file);
            writer.AddStringVar("Name", "value one");
            writer.AddBoolVar("Flag", true);
            writer.AddList("Items", new List<string> { "a", "b c" });
            writer.AddStringArrayVar("Array", new[] { "x", "y" }, "a comment");
            writer.AddStringVar("Empty", "");
            writer.WriteIniFile("Tests");
            // The Empty variable's entry must be written with a blank value line, every line
            // ending in '\n'. The writer's own list must still give back "".
            Assert.Contains("<Empty String>\n\n</>\n", File.ReadAllText(file));
            Assert.Equal("", writer.VarList.GetVar("Empty").Get());

            INIReader reader = new INIReader(file);
            reader.ReadFile();
            // The program name given to WriteIniFile reads back with a trailing dot.
            Assert.Equal("Tests.", reader.GetProgName());
            Assert.Equal("value one", reader.GetVar("Name"));
            Assert.Equal(true, reader.GetVar("Flag"));
            Assert.Equal(new List<string> { "a", "b c" }, reader.GetVar("Items"));
            Assert.Equal(new[] { "x", "y" }, reader.GetVar("Array"));
            Assert.Equal("", reader.GetVar("Empty"));
            // A name that was never written gives null rather than throwing.
            Assert.Null(reader.GetVar("Missing"));
        }

        [Fact]
        public void ServerStatusTextRoundTrips()
        {
            Server_Status status = new Server_Status { ThreadAborted = true, CurrentBackupID = "42", Running = true };
            // ToString output fed to the string constructor must restore the fields that were set.
            // NumberOfBackups, never set, reads 0, and the copy constructor must keep Running.
            Server_Status read = new Server_Status(status.ToString());
            Assert.True(read.ThreadAborted);
            Assert.True(read.Running);
            Assert.Equal("42", read.CurrentBackupID);
            Assert.Equal(0, read.NumberOfBackups);
            Assert.True(new Server_Status(status).Running);
        }
    }
}
