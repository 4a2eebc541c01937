/*
 * Hosts the backup processor behind a TCP listener and a periodic timer. A background thread
 * accepts one client at a time and runs HandleClientComm on it until that client disconnects. Each
 * message is split into an operation type up to the first colon and a command after it; the
 * command calls the matching BackupProcessor method and sends a reply. Commands that need data
 * send a prompt first, read the client's next message, then reply again. Separately, a
 * System.Timers.Timer aligned to whole multiples of five minutes triggers the scheduled backups,
 * and the processor's log, progress, error and finish events are re-raised through this class's
 * own events.
 */
using SelveVel.Classes;
using BackupLibrary2;
using System.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Diagnostics;

namespace LandaRix.BackupService
{


	public class BackupServiceServer
	{
		TcpListener tcpListener;
		Thread listenThread;
		bool run = true;
		/// <summary>
		/// Goes up when a client connects and down when its session ends, on either the normal exit
		/// or the exception path.
		/// </summary>
		int connectedClients = 0;
		private BackupProcessor backProcess;
		private System.Timers.Timer timer;
		/// <summary>
		/// Full timer period in milliseconds, as computed by StartTimer.
		/// </summary>
		private int millSeconds;
		private int timerMinutes;
		/// <summary>
		/// Scheduling period in minutes; StartTimer aligns ticks to clock minutes divisible by it.
		/// </summary>
		private static int TIMERINTERVALMINS = 5;
		public WriteMessageDelegate writeMessageEvent;
		/// <summary>
		/// When true, the next tick restarts the processor's thread instead of running scheduled
		/// backups.
		/// </summary>
		private bool backupAborted;
		public event BackupProgressEventHandler progressEvent;
		public event LogEventHandler logEvent;
		public event BackupFinishedEventHandler finishEvent;
		public event ErrorBackupEventHandler errorEvent;
		/// <summary>
		/// True while the timer runs its shortened alignment interval; the first tick then switches
		/// it to the full period.
		/// </summary>
		private bool started;

		public event EventHandler abortAllFinishEvent;
		public event EventHandler abortBackupFinishEvent;

		/// <summary>
		/// Re-raises the processor's finish event to this server's subscribers; the null check lets
		/// the processor raise it even when nobody has subscribed here.
		/// </summary>
		private void HandleFinishEvent(object sender, BackupFinishedEventArgs e)
		{
			if (finishEvent != null) finishEvent(sender, e);
		}

		private void HandleErrorEvent(object sender, ErrorBackupEventArgs e)
		{
			if (errorEvent != null) errorEvent(sender, e);
		}

		private void HandleProgressEvent(object sender, BackupProgressEventArgs e)
		{
			if (progressEvent != null) progressEvent(sender, e);

		}

		private void HandleLogEvent(object sender, LogEventArgs e)
		{
			if (logEvent != null) logEvent(sender, e);
		}


		/// <summary>
		/// Runs on a thread-pool thread for each Elapsed event, so it can run at the same time as
		/// client commands on the listen thread.
		/// </summary>
		private void TimerHandler(object sender, ElapsedEventArgs e)
		{
			if (started)
			{
				// Example: started at 12:07, the first tick fires near 12:10, then this sets 5 *
				// 60 * 1000 = 300000 ms, giving ticks at 12:15, 12:20 and so on.
				timer.Interval = timerMinutes * 60 * 1000; //convert to milliseconds
				started = false;
			}

			if (!backupAborted)
			{
				if (backProcess != null) backProcess.RunScheduledBackups();
			}
			else
			{
				// Waits five seconds before restarting the processor's thread and clearing the
				// flag, so the next tick runs backups again.
				Thread.Sleep(5000);
				backProcess.RestartThread();
				backupAborted = false;
			}
		}

		private void abortAllFinished(object sender, EventArgs e)
		{
			WriteMessage("All running backups have been aborted.");
		}


		/// <summary>
		/// The listen thread and timer both start inside the constructor, so the server is live
		/// once it is built; the processor's handlers are attached before either starts.
		/// </summary>
		public BackupServiceServer(IPAddress address, int port, BackupProcessor newBackProcess)
		{
			tcpListener = new TcpListener(address, port);
			listenThread = new Thread(new ThreadStart(ListenForClients));
			backProcess = newBackProcess;
			backProcess.logEvent += HandleLogEvent;
			backProcess.progressEvent += HandleProgressEvent;
			backProcess.errorEvent += HandleErrorEvent;
			backProcess.finishEvent += HandleFinishEvent;
			listenThread.Start();
			StartTimer(TIMERINTERVALMINS);

		}//end constructor

		/// <summary>
		/// Stops listening and the listen thread, then disposes the processor. The timer keeps
		/// running until StopTimer is called.
		/// </summary>
		public void Stop()
		{

			tcpListener.Stop(); // releases the port and wakes the thread from waiting for a client
			// Abort also ends a thread busy in HandleClientComm, which stopping the listener alone
			// does not, because accepted clients stay open.
			listenThread.Abort();
			WriteMessage("Server has stopped.");



			// The null check lets a second Stop call skip disposing the processor again.
			if (backProcess != null)
			{
				backProcess.Dispose();
				backProcess = null;
			}
		}

		private void ListenForClients()
		{
			try
			{
				// WriteMessage invokes writeMessageEvent directly. This thread starts inside the
				// constructor, so the delegate can only be assigned after the constructor returns,
				// and this pause comes before the first call.
				Thread.Sleep(500);
				WriteMessage("Server has started.");


				tcpListener.Start();
				while (run)
				{
					WriteMessage("Waiting for client to connect.");
					// Blocks until a client connects; the loop serves that client to the end
					// before accepting the next one.
					TcpClient client = tcpListener.AcceptTcpClient();

					connectedClients++;
					WriteMessage("Client connected");

					try
					{
						// Runs on this same thread, so only one client is served at a time and
						// others wait in the listener's backlog.
						HandleClientComm(client);
					}
					catch (Exception e)
					{
						// A message the server cannot act on ends that client's connection, not
						// the server.
						WriteMessage("Client connection ended. " + e.Message);
						client.Close();
						connectedClients--;
					}

				}//end while loop



			}

			catch (Exception e)
			{
				// Also reached when Stop ends the listener, because the blocked accept then
				// throws.
				WriteMessage("Server crashed. " + e.Message);
			}
		}

		/// <summary>
		/// Used for the payload step of two-step commands. Unlike the client's version it sets no
		/// read timeout, so it waits as long as the client takes.
		/// </summary>
		private string GetResponse(NetworkStream clientStream)
		{
			byte[] bytes = new byte[4096];
			MemoryStream data = new MemoryStream();
			// read the data in the client stream, on while more of the message has arrived, so
			// a message longer than the buffer is read whole
			do
			{
				int bytesRead = clientStream.Read(bytes, 0, bytes.Length);
				data.Write(bytes, 0, bytesRead);
			} while (clientStream.DataAvailable);
			return Encoding.UTF8.GetString(data.ToArray());

		}
		private void WriteMessage(String msg)
		{
			// writeMessageEvent must be assigned before the server logs anything.
			writeMessageEvent(DateTime.Now.ToString("* HH:mm:ss - ") + msg);
		}

		private void HandleMessage(string msg)
		{



		}

		/// <summary>
		/// Sends the reply as UTF-8 and flushes, so it leaves before the server blocks on the next
		/// read.
		/// </summary>
		private void SendToClient(string msg, ASCIIEncoding encoder, NetworkStream clientStream)
		{

			// Turn the string into an array on bytes using UTF-8 encoding
			byte[] buffer = Encoding.UTF8.GetBytes(msg);
			// write the data in the buffer to the client
			clientStream.Write(buffer, 0, buffer.Length);
			clientStream.Flush();
		}

		/// <summary>
		/// Serves one client. Each pass of the loop reads one message, parses it and answers it,
		/// until the client closes or a read fails. Exceptions from parsing or processor calls are
		/// not caught here, so they end the session in ListenForClients.
		/// </summary>
		private void HandleClientComm(Object client)
		{

			TcpClient tcpClient = (TcpClient)client;
			NetworkStream clientStream = tcpClient.GetStream();
			string response, operationType, message, backupData;
			ScheduledBackup backup;
			bool ignoreEvents;
			byte[] buffer = new byte[4096];
			bool clientClosed = false;

			while (!clientClosed)
			{
				int bytesRead = 0;

				try
				{
					//blocks until a client sends a message
					WriteMessage("Server: Waiting for message from client.");
					// One Read of up to 4096 bytes is taken as one whole message.
					bytesRead = clientStream.Read(buffer, 0, 4096);
				}
				catch
				{
					//a socket error has occured
					break;
				}



				// Zero bytes means the peer has closed its side of the connection.
				if (bytesRead == 0)
				{
					//the client has disconnected from the server
					WriteMessage("Server: Client has closed connection.");
					break;
				}

				//message has successfully been received
				ASCIIEncoding encoder = new ASCIIEncoding();
				response = Encoding.UTF8.GetString(buffer, 0, bytesRead);
				// Example: in "command: get count" the colon is at 7, so operationType is
				// "command:" and the command starts at 9 as "get count". With no colon, IndexOf
				// gives -1, operationType is empty and the outer default answers.
				operationType = response.Substring(0, response.IndexOf(":") + 1);
				// Math.Min keeps a message that ends at the colon from indexing past the end;
				// "command:" alone gives an empty command.
				message = response.Substring(Math.Min(response.IndexOf(":") + 2, response.Length));

				WriteMessage("Client: " + response);




				// Both parts are lowercased before matching, so matching ignores case.
				switch (operationType.ToLower())
				{
					case "command:":
						switch (message.ToLower())
						{
							case "get count":
								response = backProcess.Count + "";
								SendToClient(response, encoder, clientStream);
								WriteMessage("Server to Client: " + response);
								break;
							case "get backup number":
								response = backProcess.BackupNumber + "";
								SendToClient(response, encoder, clientStream);
								WriteMessage("Server to Client: " + response);
								break;
							case "restart thread":
								backProcess.RestartThread();
								WriteMessage("backup thread has been restarted");
								SendToClient("Done.", encoder, clientStream);
								break;

							// This default sits in the middle of the switch but still runs only
							// when no other label matches.
							default:
								WriteMessage("Server to Client: operation type is command. unknown command.");
								SendToClient("operation type is command. Unknown command.", encoder, clientStream);
								break;
							// The client sends the backup text, then "True" or "False". Each must
							// come after the prompt before it, since GetResponse reads only what
							// has already arrived.
							case "add backup":
								SendToClient("Send backup to add.", encoder, clientStream);
								WriteMessage("Server to Client: Send file for backup to add.");
								response = GetResponse(clientStream);
								WriteMessage("Client to Server: " + response);
								backupData = response;
								SendToClient("Send ignoreEvent boolean.", encoder, clientStream);
								WriteMessage("Server to Client: Send ignoreEvent boolean.");
								response = GetResponse(clientStream);
								// Throws FormatException for anything other than true/false text,
								// which ends this client's session.
								ignoreEvents = Convert.ToBoolean(response);

								backup = new ScheduledBackup(backupData, ignoreEvents, backProcess.Settings);
								backProcess.AddBackup(backup);
								WriteMessage("Server: Backup has been added.");
								SendToClient("Done.", encoder, clientStream);
								break;

							case "update backup":
						  SendToClient("Send backup to update.", encoder, clientStream);
						  WriteMessage("Server to Client: Send backup to add.");
						  response = GetResponse(clientStream);
						  WriteMessage("Client to Server: " + response);
						  backupData = response;
						  SendToClient("Send ignoreEvent boolean.", encoder, clientStream);
						  WriteMessage("Server to Client: Send ignoreEvent boolean.");
						  response = GetResponse(clientStream);
						  ignoreEvents = Convert.ToBoolean(response);
						  backup = new ScheduledBackup(backupData, ignoreEvents, backProcess.Settings);

						  backProcess.UpdateBackup(backup);
						  WriteMessage("Server: Backups has been updated.");
						  SendToClient("Done.", encoder, clientStream);
						  break;

							case "remove backup":

						  SendToClient("Send BackupID for backup to delete.", encoder, clientStream);
						  WriteMessage("Server to Client: Send BackupID for backup to delete.");
						  response = GetResponse(clientStream);
						  WriteMessage("Client to Server: " + response);
						  backProcess.RemoveBackup(response);
						  WriteMessage("Server: Backup has been removed.");
						  SendToClient("Done.", encoder, clientStream);
						  break;

							case "get backup at":
						  SendToClient("Send index for backup to retrieve.", encoder, clientStream);
						  WriteMessage("Server to Client: Send index for backup to retrieve.");
						  response = GetResponse(clientStream);
						  WriteMessage("Client to Server: " + response);

						  // The client sends the index as decimal text; a non-number throws and
						  // ends the session.
						  backup = backProcess.GetBackupAt(Convert.ToInt32(response));
						  response = backup.SaveSettings();
						  SendToClient(response, encoder, clientStream);
						  WriteMessage("Server to Client: " + response);

						  break;

							case "get backup":

						  SendToClient("Send backupID for backup to retrieve.", encoder, clientStream);
						  WriteMessage("Server to Client: Send backupID for backup to retrieve.");
						  response = GetResponse(clientStream);
						  WriteMessage("Client to Server: " + response);
						  backup = backProcess.GetBackup(response);
						  response = backup.SaveSettings();
						  SendToClient(response, encoder, clientStream);
						  WriteMessage("Server to Client: " + response);
						  break;

							case "get index of":
						  SendToClient("Send backupID for backup to get index of.", encoder, clientStream);
						  WriteMessage("Server to Client: Send backupID for backup to get index of.");
						  response = GetResponse(clientStream);
						  WriteMessage("Client to Server: " + response);
						  response = backProcess.GetIndexOf(response) + "";
						  SendToClient(response, encoder, clientStream);
						  WriteMessage("Server to Client: " + response);
						  break;

							case "get backupid of":
						  SendToClient("Send index for backup to get backupID of.", encoder, clientStream);
						  WriteMessage("Server to Client: Send index for  backup to get backupID of");
						  response = GetResponse(clientStream);
						  WriteMessage("Client to Server: " + response);
						  response = backProcess.GetBackupIDAt(Convert.ToInt32(response));
						  SendToClient(response, encoder, clientStream);
						  WriteMessage("Server to Client: " + response);
						  break;

							case "run backup":
						  SendToClient("Send backupID for backup to run.", encoder, clientStream);
						  WriteMessage("Server to Client: Send backupID for backup to run.");
						  response = GetResponse(clientStream);
						  WriteMessage("Client to Server: " + response);
						  backProcess.RunBackup(response);

						  WriteMessage("The backup with backupID: " + response + "has been added to run list.");
						  SendToClient("Done.", encoder, clientStream);
						  break;


							case "run all backups":
						  backProcess.RunAllBackups();
						  WriteMessage("All backups were added to the run list.");
						  SendToClient("Done.", encoder, clientStream);
						  break;


							case "compute next backup":
						  backProcess.ComputeNextBackup();
						  WriteMessage("Next backups have been computed.");
						  SendToClient("Done.", encoder, clientStream);
						  break;

							case "refresh backups":
						  SendToClient("Send Settings file to update the Backups with.", encoder, clientStream);
						  WriteMessage("Server to Client: Send Settings file to update the Backups with.");
						  response = GetResponse(clientStream);
						  WriteMessage("Client to Server: " + response);

						  // The settings are rebuilt from the client's SaveSettings text before
						  // the processor refreshes its backups with them.
						  backProcess.RefreshBackups(new Application_Settings(response, "", ""));
						  WriteMessage("Backups have been refreshed with updated settings.");
						  SendToClient("Done.", encoder, clientStream);
						  break;

							case "save settings":
						  backProcess.SaveSettings();
						  WriteMessage("All backups were added to the run list.");
						  SendToClient("Done.", encoder, clientStream);
						  break;

							case "pause backups":
						  backProcess.PauseBackups();
						  // Pause, resume and both aborts reply with a single status line and read
						  // nothing more from the client.
						  SendToClient("Backups have been paused.", encoder, clientStream);
						  WriteMessage("Server to Client: Backups have been paused.");
						  break;

							case "resume backups":
						  backProcess.ResumeBackups();
						  SendToClient("Backups have been resumed.", encoder, clientStream);
						  WriteMessage("Server to Client: Backups have been resumed.");
						  break;

							case "abort current backups":
						  backProcess.AbortCurrentBackup();
						  SendToClient("Current backup has been aborted.", encoder, clientStream);
						  WriteMessage("Server to Client: Current backup has been aborted.");
						  break;

							case "abort all backups":
						  backProcess.AbortAllBackups();
						  SendToClient("All backups have been aborted.", encoder, clientStream);
						  WriteMessage("Server to Client: All backups have been aborted.");
						  break;

							case "get server status":
						  // Status goes out as the INI text from Server_Status.ToString, which the
						  // client parses back into a Server_Status.
						  response = backProcess.GetServerStatus().ToString();
						  SendToClient(response, encoder, clientStream);
						  WriteMessage("Server to Client: " + response);
						  break;


						}//end inner switch



						break;

					// Any operation type other than "command:" gets this reply, and the loop then
					// waits for the next message.
					default:


						WriteMessage("Server to Client: unknown operation type.");
						SendToClient("unknown operation type.", encoder, clientStream);
						break;


				}//end outer switch







			}//end while loop

			// Reached after a clean disconnect or a failed read. On the exception path,
			// ListenForClients does the closing and counting down instead.
			tcpClient.Close();
			connectedClients--;

		}


		/// <summary>
		/// Sets the timer so its first tick lands just before the next clock minute divisible by
		/// minutes, then every minutes after that, and runs the processor's start-up backups once.
		/// </summary>
		private void StartTimer(int minutes)
		{
			Stopwatch stopWatch = new Stopwatch();
			stopWatch.Start();
			timerMinutes = minutes;

			millSeconds = minutes * 60 * 1000; //convert to milliseconds

			DateTime time = System.DateTime.Now;
			int minute = time.Minute;

			timer = new System.Timers.Timer(millSeconds);
			timer.Elapsed += new ElapsedEventHandler(TimerHandler);

			// When the current minute is already a multiple, the timer starts with the full period
			// and started stays false.
			if (minute % minutes != 0)
			{
				// Example with minutes 5 at 12:07: 7 % 5 = 2, so (5 - 2) * 60 * 1000 - 60 = 179940
				// ms, just under three minutes.
				int newMill = ((minutes - minute % minutes) * 60 * 1000 - 60); //convert to milliseconds and subract a little


				timer.Interval = newMill;
				started = true;
			}
			timer.Start();
			stopWatch.Stop();
			// Start-up backups run on the calling thread, after the timer has started.
			if (backProcess != null)
			backProcess.RunStartUpBackups();




		}

		/// <summary>
		/// Stop does not call this, so the timer keeps firing until StopTimer is called.
		/// </summary>
		public void StopTimer()
		{
          if (timer != null)
            timer.Stop();
		}





	}
}
