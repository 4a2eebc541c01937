/*
 * Drives a backup server over one TCP connection with a text protocol. Each public method sends a
 * line starting with "command: ", then alternates writes and reads in the exact order the server's
 * handler expects. Two-step commands first read the server's prompt, then send a payload: backup
 * settings text, an ID, an index or the ignoreEvents flag. They then read the final reply, which
 * is parsed into an int, a ScheduledBackup or a Server_Status, or just read and dropped. All
 * methods share the one TcpClient opened in the constructor, so every reply has to be read or the
 * next command would receive a leftover one; calls from two threads at once would interleave on
 * the same stream.
 */
using BackupLibrary2;
using INI;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
namespace LandaRix.BackupService
{
   public delegate void WriteMessageDelegate(string msg);


    public class BackupServiceClient
    {
        /// <summary>
        /// One connection for the object's whole life; it is opened in the constructor and every
        /// method reuses its stream.
        /// </summary>
        private TcpClient client = new TcpClient();
        private IPEndPoint serverEndPoint;
        private string myMessage = "";
        private bool debug = false;
        /// <summary>
        /// Sent to the server with each added or updated backup, and passed to every
        /// ScheduledBackup rebuilt from a server reply.
        /// </summary>
        private bool ignoreEvents;
		 public EventHandler abortFinishEvent;
		/// <summary>
		/// Handed to ScheduledBackup when a backup is rebuilt from the server's settings text.
		/// </summary>
		private Application_Settings settings; 
		/// <summary>
		/// Receives timestamped log lines, and is invoked only while debug is true.
		/// </summary>
		public WriteMessageDelegate writeMessageEvent;


      public bool Debug
      {
        get { return debug; }
        set { debug = value; }

      }

     /// <summary>
     /// Connects at once, so building the client fails with a socket error if nothing is listening
     /// at address and port.
     /// </summary>
     public BackupServiceClient(IPAddress address, int port, Application_Settings inSettings, bool inIgnoreEvents)
      {
        serverEndPoint = new IPEndPoint(address, port);
        settings = inSettings;
        ignoreEvents = inIgnoreEvents;
        client.Connect(serverEndPoint);

      }

        /// <summary>
        /// Sends msg as given, without the "command: " prefix, and takes a single Read of at most
        /// 4096 bytes as the reply; it logs that reply and then sends "ready.".
        /// </summary>
        public void SendMessage(string msg)
        {
            // This writes the string to the server and reads its answer
            NetworkStream clientStream = client.GetStream();
            ASCIIEncoding encoder = new ASCIIEncoding();
            // Turn the string into an array on bytes using UTF-8 encoding
            byte[] buffer = Encoding.UTF8.GetBytes(msg);
            // write the data in the buffer to the server
            clientStream.Write(buffer, 0, buffer.Length);
            clientStream.Flush();
            byte[] bytes = new byte[4096];
            // string object to hold the response from the server
            string response = string.Empty;
            // read all the data in the client stream into the bytes array
            // assign the number of bytes read to bytesRead
            int bytesRead = clientStream.Read(bytes, 0, bytes.Length);
            // use the bytesRead to create a properly sized string containing
            // ONLY the data read in
            response = Encoding.UTF8.GetString(bytes, 0, bytesRead);
            WriteMessage("From Server: " + response);
            SendToServer("ready.", encoder, clientStream);
            WriteMessage("to server: ready.");






        }

        /// <summary>
        /// Prefixes the time; for example, a reply of 3 received at 14:03:09 logs "* 14:03:09 -
        /// From Server: 3".
        /// </summary>
        private void WriteMessage(String msg)
        {
            if (debug) writeMessageEvent(DateTime.Now.ToString("* HH:mm:ss - ") + msg);
        }

        private void SendToServer(string msg, ASCIIEncoding encoder, NetworkStream clientStream)
        {


            // Text goes out as UTF-8, the same encoding the server decodes with, and the flush
            // below pushes it out before the caller starts waiting for a reply.
            byte[] buffer = Encoding.UTF8.GetBytes(msg);

            // write the data in the buffer to the server
            clientStream.Write(buffer, 0, buffer.Length);
            clientStream.Flush();


        }

        /// <summary>
        /// Collects one reply. The first Read blocks for up to ReadTimeout, and later Reads happen
        /// only while DataAvailable shows more bytes already buffered.
        /// </summary>
        private string GetResponse(NetworkStream clientStream)
        {

            byte[] bytes = new byte[4096];
            MemoryStream data = new MemoryStream();
            // If the server sends nothing for 5000 ms, the Read throws an IOException instead of
            // leaving the caller blocked.
            clientStream.ReadTimeout = 5000;
            // Reads on while more of the answer has arrived, so an answer longer than the buffer
            // is read whole.
            do
            {
                int bytesRead = clientStream.Read(bytes, 0, bytes.Length);
                data.Write(bytes, 0, bytesRead);
            } while (clientStream.DataAvailable);
            // Decodes the whole collected buffer at once, so a multi-byte UTF-8 character split
            // across two reads stays intact.
            return Encoding.UTF8.GetString(data.ToArray());
      }

      public int GetCount()
      {
        string msg1 = "command: get count";
        string response;

        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();


        SendToServer(msg1, encoder, clientStream);

        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);

        // Throws FormatException if the reply is not a number, for example when the server answers
        // with its unknown-command text.
        int cnt = Convert.ToInt32(response);

        return cnt;
      }

      public int GetBackupNumber()
      {
        string msg1 = "command: get backup number";
        string response;

        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();

        SendToServer(msg1, encoder, clientStream);

        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);
        return Convert.ToInt32(response);
      }

      public void RestartThread()
      {
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        string msg1 = "command: restart thread";

        SendToServer(msg1, encoder, clientStream);

        // Reads and drops the server's "Done." so it is not taken as the reply to the next
        // command.
        GetResponse(clientStream);
      }
        public void AddBackup(ScheduledBackup backup)
        {
            string msg1 = "command: add backup";
            string response;
            NetworkStream clientStream = client.GetStream();
            ASCIIEncoding encoder = new ASCIIEncoding();


            SendToServer(msg1, encoder, clientStream);

            // This reply is only the server's prompt for the backup text. Sending the payload
            // before reading it could let both writes reach the server in one read.
            response = GetResponse(clientStream);
            WriteMessage("From Server: " + response);

            // The backup travels as its SaveSettings text, from which the server rebuilds a
            // ScheduledBackup.
            msg1 = backup.SaveSettings();

            SendToServer(msg1, encoder, clientStream);
            WriteMessage("To Server: " + msg1);
            response = GetResponse(clientStream);
            WriteMessage("From Server: " + response);

            // Converting a bool to a string gives "True" or "False", which the server reads back
            // with Convert.ToBoolean.
            msg1 = ignoreEvents + "";
            SendToServer(msg1, encoder, clientStream);
            WriteMessage("To Server: " + msg1);



            // Consumes the server's final "Done.".
            GetResponse(clientStream);
        }

      /// <summary>
      /// Same three-step exchange as AddBackup; only the command text differs, and on this command
      /// the server calls UpdateBackup with the rebuilt backup.
      /// </summary>
      public void UpdateBackup(ScheduledBackup backup)
      {
        string msg1 = "command: update backup";
        string response;
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();


        SendToServer(msg1, encoder, clientStream);

        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);

        msg1 = backup.SaveSettings();

        SendToServer(msg1, encoder, clientStream);
        WriteMessage("To Server: " + msg1);

        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);

        msg1 = ignoreEvents + "";
        SendToServer(msg1, encoder, clientStream);
        WriteMessage("To Server: " + msg1);


        GetResponse(clientStream);
      }
        public void RemoveBackup(string backupID)
        {
            string msg1 = "command: remove backup";
            string response;
            NetworkStream clientStream = client.GetStream();
            ASCIIEncoding encoder = new ASCIIEncoding();


            SendToServer(msg1, encoder, clientStream);

            response = GetResponse(clientStream);
            WriteMessage("From Server: " + response);

            msg1 = backupID;
            SendToServer(msg1, encoder, clientStream);
            WriteMessage("To Server: " + msg1);



            GetResponse(clientStream);
        }

      public ScheduledBackup GetBackupAt(int index)
      {
        ScheduledBackup backup;
        string response;
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        string msg1 = "command: get backup at";

        SendToServer(msg1, encoder, clientStream);

        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);
        // The index is sent as decimal text, which the server parses with Convert.ToInt32.
        msg1 = index + "";

        SendToServer(msg1, encoder, clientStream);
        WriteMessage("To Server: " + msg1);
        response = GetResponse(clientStream);
        // The reply is the backup's settings text, rebuilt here with this client's ignoreEvents
        // and settings.
        backup = new ScheduledBackup(response, ignoreEvents, settings);
        return backup;

      }

        public ScheduledBackup GetBackup(string backupID)
        {
            ScheduledBackup backup;
            string response;
            NetworkStream clientStream = client.GetStream();
            ASCIIEncoding encoder = new ASCIIEncoding();
            string msg1 = "command: get backup";

            SendToServer(msg1, encoder, clientStream);

            response = GetResponse(clientStream);
            WriteMessage("From Server: " + response);

            msg1 = backupID;

            SendToServer(msg1, encoder, clientStream);
            WriteMessage("To Server: " + msg1);

            response = GetResponse(clientStream);

            backup = new ScheduledBackup(response, ignoreEvents, settings);
            return backup;
        }

        public int GetIndexOf(string backupID)
        {
            int index;
            string response;
            NetworkStream clientStream = client.GetStream();
            ASCIIEncoding encoder = new ASCIIEncoding();
            string msg1 = "command: get index of";

            SendToServer(msg1, encoder, clientStream);
            response = GetResponse(clientStream);
            WriteMessage("From Server: " + response);
            msg1 = backupID;
            SendToServer(msg1, encoder, clientStream);
            WriteMessage("To Server: " + msg1);
            response = GetResponse(clientStream);
            index = Convert.ToInt32(response);

            return index;
        }

      public string GetBackupIDAt(int index)
      {
        string backupID;

        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        // The mixed case still matches, because the server lowercases the command before comparing
        // it with "get backupid of".
        string msg1 = "command: get backupID of";

        SendToServer(msg1, encoder, clientStream);
        // This first read is only the server's prompt; the variable is overwritten by the real ID
        // read below.
        backupID = GetResponse(clientStream);

        WriteMessage("From Server: " + backupID);


        msg1 = index + "";

        SendToServer(msg1, encoder, clientStream);
        WriteMessage("To Server: " + msg1);

        backupID = GetResponse(clientStream);


        return backupID;
      }

      public void RunBackup(string backupID)
      {
        string msg1 = "command: run backup";
        string response;
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();

        SendToServer(msg1, encoder, clientStream);
        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);

        msg1 = backupID;

        SendToServer(msg1, encoder, clientStream);
        WriteMessage("To Server: " + msg1);




        // Consumes the server's "Done." reply.
        GetResponse(clientStream);
      }

      public void RunAllBackups()
      {
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        string msg1 = "command: run all backups";

        SendToServer(msg1, encoder, clientStream);



        GetResponse(clientStream);
      }

      public void ComputeNextBackup()
      {
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        string msg1 = "command: compute next backup";

        SendToServer(msg1, encoder, clientStream);



        GetResponse(clientStream);
      }

        public void RefreshBackups(Application_Settings newSettings)
        {
            string response;
            NetworkStream clientStream = client.GetStream();
            ASCIIEncoding encoder = new ASCIIEncoding();
            string msg1 = "command: refresh backups";

            SendToServer(msg1, encoder, clientStream);
            response = GetResponse(clientStream);
            WriteMessage("From Server: " + response);
            // The new settings travel as their SaveSettings text, from which the server builds a
            // fresh Application_Settings.
            msg1 = newSettings.SaveSettings();
            SendToServer(msg1, encoder, clientStream);
            WriteMessage("To Server: " + msg1);





            GetResponse(clientStream);
        }

      public void SaveSettings()
      {
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        string msg1 = "command: save settings";

        SendToServer(msg1, encoder, clientStream);




        GetResponse(clientStream);
      }

      public void PauseBackups()
      {
        string response;
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        string msg1 = "command: pause backups";

        SendToServer(msg1, encoder, clientStream);

        // The server answers this command with a single status line and expects nothing more, so
        // one read keeps the stream aligned.
        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);




      }

      public void ResumeBackups()
      {
        string response;
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        string msg1 = "command: resume backups";

        SendToServer(msg1, encoder, clientStream);

        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);


      }

      public void AbortCurrentBackup()
      {
        string response;
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        // The text must stay "abort current backups" (plural) to match the server's case label.
        string msg1 = "command: abort current backups";

        SendToServer(msg1, encoder, clientStream);

        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);


      }


      public void AbortAllBackups()
      {
        string response;
        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        string msg1 = "command: abort all backups";

        SendToServer(msg1, encoder, clientStream);

        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);


      }

      public Server_Status GetServerStatus()
      {
        Server_Status status;

        string response;

        NetworkStream clientStream = client.GetStream();
        ASCIIEncoding encoder = new ASCIIEncoding();
        string msg1 = "command: get server status";

        SendToServer(msg1, encoder, clientStream);

        response = GetResponse(clientStream);
        WriteMessage("From Server: " + response);

        // The reply is INI text holding the keys that Server_Status.ToString writes, and this
        // constructor parses them back.
        status = new Server_Status(response);
        WriteMessage("Current Server Status: " + status.ToString());
        return status;

      }









    }//end class




  }//end namespace
