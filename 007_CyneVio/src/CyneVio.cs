using System;
using System.IO;
using System.Net;
using System.ServiceProcess;
using LandaRix;
using LandaRix.BackupService;
using INI;

namespace CyneVio
{
	public class CyneVio : ServiceBase
	{
		BackupServiceServer server;
		IPAddress address;
		int port;
		BackupProcessor backProcessor;

		String settingsDir;
		String tempDir;
		String logDir;
		String logFile;
		StreamWriter writer;

		bool preventSleep;
		Application_Settings settings;

		public CyneVio(IPAddress inAddress, int inPort)
		{
			INIReader inFile;

			// The file is read beside the service's executable, whatever the working directory;
			// if it is absent every field stays null and OnStart and OnStop will fail on them.
			string keyFolders = Path.GetDirectoryName(typeof(CyneVio).Assembly.Location) + @"\KeyFolders.ini";
			if (File.Exists(keyFolders))
			{
				inFile = new INIReader(keyFolders);
				inFile.ReadFile();
				settingsDir = (String)inFile.GetVar("SettingDir");
				tempDir = (String)inFile.GetVar("TempDir");

				logDir = settingsDir + @"\Logs";
				// The date is taken once at construction, so one log file covers the whole run,
				// e.g. SelveVelService_2024_03_05.log.
				logFile = logDir + @"\SelveVelService_" + DateTime.Now.ToString("yyyy_MM_dd") + ".log";

				// Make sure the directories exist.
				if (!Directory.Exists(settingsDir))
					Directory.CreateDirectory(settingsDir);
				if (!Directory.Exists(tempDir))
					Directory.CreateDirectory(tempDir);
				if (!Directory.Exists(logDir))
					Directory.CreateDirectory(logDir);

				// Must follow the directory creation above so appSettings.ini has a folder to live
				// in.
				settings = new Application_Settings(settingsDir + @"\appSettings.ini", settingsDir,
						tempDir);
				inFile = null;
				address = inAddress;
				port = inPort;

				// Start the log file.
				writer = new StreamWriter(logFile);
				// AutoFlush keeps the log current on disk even if the process ends without OnStop.
				writer.AutoFlush = true;

				InitializeComponent();

				// Built in the constructor, so the next backup time is computed before the service
				// starts.
				backProcessor = new BackupProcessor(settings, settingsDir, false, "SelveVel");
				backProcessor.ComputeNextBackup();
				preventSleep = settings.PreventSleep;
			}
		}

		#region Service Events

		protected override void OnStart(string[] args)
		{
			WriteLog(DateTime.Now.ToString("* HH:mm:ss - ") + "DORVEDEX Backup Service has started.");
			try
			{
				// Start the Server.
				server = new BackupServiceServer(address, port, backProcessor);
				server.writeMessageEvent += new WriteMessageDelegate(WriteLog);
			}
			catch (Exception e)
			{
				WriteLog(e.Message);
			}
		}

		/// <summary>
		/// Helper function to write lines to the log file under a lock.
		/// </summary>
		/// <param name="msg">String that we write to log in exclusive mode.</param>
		private void WriteLog(String msg)
		{
			// The server raises writeMessageEvent from its own threads, so writes are serialized
			// on the writer.
			lock (writer)
			{
				writer.WriteLine(msg);
			}
		}

		/// <summary>
		/// Order matters: the server is stopped, which disposes the processor it uses, and the
		/// log closes last.
		/// </summary>
		protected override void OnStop()
		{
			// Stop the server; without one, which happens when OnStart failed, the processor is
			// disposed here.
			if (server != null)
				server.Stop();
			else
				backProcessor.Dispose();

			// The application is exiting, send a message to the log.
			backProcessor = null;
			writer.WriteLine(DateTime.Now.ToString("* HH:mm:ss - ") + "DORVEDEX Backup service has closed.");
			writer.Close();
		}
		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ServiceName = "CyneVio";
		}

		#endregion
	}
}
