/*
 * Holds the backup server's status and converts it to and from INI text so it can cross the TCP
 * link. ToString writes four keys, and the string constructor reads the same four keys back. The
 * copy constructor duplicates every field, including the three message lists, which are not part
 * of the text form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using INI;

namespace LandaRix.BackupService
{
  public class Server_Status
  {
    public int NumberOfBackups { get; internal set; }
    public bool ThreadAborted { get; set; }
    public string CurrentBackupID { get; set; }
    public bool Running
    {
      get { return running; }
      set { running = value; }
    }

    private bool running = false;
    private List<string> logMessages = new List<string>();
    private List<string> errorMessages = new List<string>();
    private List<string> backupProgress = new List<string>();

    public Server_Status()
    {
      NumberOfBackups = 0;
      ThreadAborted = false;
      CurrentBackupID = "";

    }
    public Server_Status(string data)
    {
      MemoryStream ms = new MemoryStream();
      StreamWriter sw = new StreamWriter(ms);
      sw.Write(data);
      sw.Flush();
      ms.Position = 0;
      INIReader reader = new INIReader(ms);
      reader.ReadFile();

      // A missing or non-numeric value leaves 0, and the bool keys below fall back to false the
      // same way.
      int.TryParse((string)reader.GetVar("numberOfBackups"), out int backupNum);
      NumberOfBackups = backupNum;
      bool.TryParse(Convert.ToString(reader.GetVar("threadAborted")), out bool t);
      ThreadAborted = t;
      CurrentBackupID = (string)reader.GetVar("currentBackupID");
      // These key names and their case must match the ones written in ToString.
      bool.TryParse(Convert.ToString(reader.GetVar("Running")), out bool r);
      Running = r;



    }

    public Server_Status(Server_Status oldStatus)
    {
      this.NumberOfBackups = oldStatus.NumberOfBackups;
      this.ThreadAborted = oldStatus.ThreadAborted;
      // string.Copy throws if CurrentBackupID is null.
      this.CurrentBackupID = string.Copy(oldStatus.CurrentBackupID);
      this.running = oldStatus.running;
      // New lists, so later changes to either status do not affect the other's messages.
      errorMessages = new List<string>(oldStatus.errorMessages);
      logMessages = new List<string>(oldStatus.logMessages);
      backupProgress = new List<string>(oldStatus.backupProgress);


    }


    public override string ToString()
    {
      INIWriter reader = new INIWriter("");
      reader.AddStringVar("numberOfBackups", NumberOfBackups + "", "");
      reader.AddBoolVar("threadAborted", ThreadAborted, "");
      reader.AddStringVar("currentBackupID", CurrentBackupID, "");
      reader.AddBoolVar("Running", running, "");

      return reader.ToString();

    }


  }
}
