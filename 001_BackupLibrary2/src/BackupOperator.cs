using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Ionic.Zip;

namespace BackupLibrary2
{	
	/// <summary>
	/// class <c >BackupOperator</c> handles most of the backup operations
	/// for the plugin. It get the files, sends them to copy tool, then
	/// finalizes the backup and creates the logs.
	/// </summary>
    class BackupOperator
    { //BEGIN BackupOperator
        #region FIELDS
        //Backup Option Fields        
        protected string backupID, backupName, programName;
		protected string source, destination, delDir;
		protected List<string> ignoreDirs, ignoreFiles, ignoreExtensions;
		protected string[] compressOptions;
		protected bool compress, encrypt, verify, vss, absolutePath, keepSymbolic,
			network;
		protected string tempDir;		
		
		//copy tool
		protected Copy copyTool;
		
		//keep track of important directories and files
		protected List<string> symbolicDirs, dirList;
		protected string vssSourceDir;
		protected Archiver2 archive;
		protected List<FileError> fileErrors;
		protected List<FileError> correctedErrors, ignoredErrors;
		protected List<BackupFile> backupFiles;
		protected List<string> symbolicfiles;
		
		//values for keeping track of backup
		protected long backupSize = 0;
		/// <summary>
		/// This is static and so shared by every BackupOperator in the process. The progress
		/// handlers read and write it on each update, and each backup starts it at 0.
		/// </summary>
		protected static long dataBackedUp;
		/// <summary>
		/// RATESLENGTH is 2 MB and COPYBUFFER is 16 MB. Both are passed to every Copy instance this
		/// class creates.
		/// </summary>
		private static int RATESLENGTH = 1024 * 1024 * 2, COPYBUFFER = 1024 * 1024 * 16;
		protected static int prevPercent;
		protected string[] networkOptions;
		protected bool errorOccured = false;
		protected bool copyTimeStamp = false;
		protected bool copyNtfsPermissions = false;
		protected bool copyAttributes = false;
		protected List<BackupFile> sourceFiles;
		protected bool useOptionalSettings;
		protected BackupType backupType;
		protected bool finished = false;
		private bool aborted = false;
		#endregion FIELDS
		
		
		//output data
		public List<FileError> FileErrors{get{return fileErrors;}}
		public List<FileError> CorrectedErrors{get{return correctedErrors;}}
		public List<FileError> IgnoredErrors{get{return ignoredErrors;}}
		public List<string> IgnoredDirs{get{return ignoreDirs;}}
		public List<string> IgnoredFiles{get{return ignoreFiles;}}
		public List<string> IgnoredExtensions{get{return ignoreExtensions;}}
		public List<BackupFile> SourceFiles{get{return sourceFiles;}}
		public List<BackupFile> BackedUpFiles{get{return backupFiles;}}
		public long BackupSize{get{return backupSize;}}
		
		//output status
		public bool Paused{get{return copyTool.Paused;}}	
		public bool Aborted{get{return aborted;}}
		
		#region EVENT HANDLERS
       public event BackupProgressEventHandler progressEvent;
       public event LogEventHandler logEvent;
	   public event ErrorBackupEventHandler errorEvent;
	   #endregion EVENT HANDLERS
		
    	#region PUBLIC METHODS
		
        /// <summary>
        /// Constructor for the BackupOperator class. Takes in the options for 
        /// backup and processes them.
        /// </summary>
        public BackupOperator(BackupOption[] inOptions, string inTempDir)
        {
            ProcessOptions(inOptions);
            tempDir = inTempDir;
        } //END Constructor()
		
		/// <summary>
		/// PerformBackup gets the files to save, then decides how to perform on them and runs
		/// the backup.
		/// </summary>
		public bool PerformBackup( )
		{
			bool  result = true;
			dataBackedUp = 0;
			prevPercent = 0;
			// The three-flag Copy constructor is used only when ProcessOptions received all 23
			// options.
			if(useOptionalSettings)
				copyTool = new Copy(RATESLENGTH, COPYBUFFER, copyAttributes, copyNtfsPermissions,
				                    copyTimeStamp);
			else
				copyTool = new Copy(RATESLENGTH, COPYBUFFER);
			// The handlers are attached before GetAllFiles runs, so log and error events raised
			// while the file list is built already reach the parent.
			copyTool.BackupSize = backupSize;
			copyTool.logEvent += this.UpdateLogEvent;
			copyTool.dataCompressEvent += this.compressUpdate;
			copyTool.dataBackupEvent += this.backupUpdate;
			copyTool.errorEvent += this.errorUpdate;
			
			//get the files
			if(aborted == false)
			{
				//get the files
				result = GetFilesToBackup(copyTool.GetAllFiles(source, absolutePath, keepSymbolic,
				                                                  out symbolicDirs, out dirList),
				                             out backupFiles);
			
				//perform the backup
				if(result == true)
					return DoBackup(backupFiles);
				else
				{	//perform the backup on what did turn out and exit, log will have the error
					// A partial file list is still backed up, and errorOccured is set so that
					// Finish writes the error log.
					DoBackup(backupFiles);
					errorOccured = true;
					return result;
				}
			}//END if(aborted == false)
			return false;
		}//END performBackup()
		
		
		/// <summary>
		/// Checks if the dir is contained in a member of the IGnoreDirs list
		/// </summary>
		protected bool ContainedInIgnoreList(string dir, string file, string ext)
		{
			string loopDir;
			// Walks up the path one separator at a time, so an ignored folder also excludes
			// everything below it. The drive root without a backslash, such as "C:", is never
			// checked.
			for(loopDir = dir; loopDir.Contains("\\") == true; )
			{
				if(IgnoredDirs.Contains(loopDir) == true)
					return true;
				// Cutting at the last backslash turns "C:\a\b" into "C:\a" and then "C:". The loop
				// stops once no separator is left.
				loopDir = loopDir.Remove(loopDir.LastIndexOf("\\"));
			}
			
			// Matching is exact and case-sensitive, because List<string>.Contains uses the default
			// string equality.
			if(IgnoredFiles.Contains(file) == true)
				return true;
			
			if(IgnoredExtensions.Contains(ext) == true)
				return true;
			
			return false;
		}
		
		/// <summary>
		/// Whether the copy of the file failed: an error names it, read from the source or the shadow copy.
		/// </summary>
		protected bool CopyFailed(BackupFile file)
		{
			return fileErrors != null && fileErrors.Exists(error => error.SourceFile == file.GetSrcFile() || error.SourceFile == file.GetVSCFIle());
		}
		
		protected void errorUpdate(object sender, ErrorBackupEventArgs e)
		{
			// This throws a NullReferenceException if no handler has subscribed to errorEvent. The
			// same holds for logEvent and progressEvent.
			errorEvent(sender, e);
		}
		
		/// <summary>
		/// DoBackup takes a list of files to copy and transports tells the copy
		/// tool how to proceed forward with them to backup the files. 
		/// </summary>
		protected virtual bool DoBackup(List<BackupFile>backupFiles)
		{
			bool result = true;
			// backupSize is reset so a second call does not add to the total from the last run.
			backupSize = 0;
			Stopwatch stopWatch;
			
			//backup to Directory
			if(compress == false)
			{
				List <string[]> list = new List<string[]>();
							
				//execute copy
				if(aborted == false)
				{
					//backup to directory
					stopWatch = new Stopwatch();
					stopWatch.Start();
					string [] info;
					foreach(BackupFile tempFile in backupFiles)
					{	//loop through the back up for each entry
						// Each entry is {source, destination file, destination directory}, the
						// order CopyFiles takes.
						info = new string[3];
						
						//set the source dir based on VSS option
						if(vss == true)
							info[0] = tempFile.GetVSCFIle();
						else
							info[0] = tempFile.GetSrcFile();
						info[1] = tempFile.GetDestFile();
						info[2] = tempFile.GetDestDir();
						list.Add(info);
						// The total comes from the source file lengths, so progress is measured
						// against uncompressed bytes.
						backupSize += tempFile.Info.Length;
					}
					
					//perform the copy	
					copyTool.BackupSize = backupSize;
					copyTool.Errors = fileErrors;
					result = copyTool.CopyFiles(list, verify);
					
					stopWatch.Stop();
					TimeSpan ts = stopWatch.Elapsed;
					// Timing is logged only for a run that was not aborted.
					if(copyTool.Aborted == false )
					{
						string backupTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
						                                  ts.Hours, ts.Minutes, ts.Seconds,
						                                  ts.Milliseconds / 10);
						WriteMessage("----------------------------------------------------------------------------", false, 0);
						WriteMessage("Total time to backup: " + backupTime, true, 0);
					}
				}//if(aborted == false
				
			}//END if(compress == false)
			//backup to archive
			else
			{
				List <string> listOfFiles = new List<string>();
				//create archive for destination, effectively creates destination file
				archive = new Archiver2(this.destination, this.compressOptions);
				archive.dataCompressEvent += this.compressUpdate;

				//create log
				WriteMessage("Compression Level: " + archive.CompLevel, false, 0);
				if(encrypt == true)
				{
					WriteMessage("Using encryption", false, 0);
					WriteMessage("Encryption Algorithm: " + archive.EncryptAlg, 
					                  false, 0);
				}
				
				//execute copy
				stopWatch = new Stopwatch();
				stopWatch.Start();
				foreach(BackupFile tempFile in backupFiles)
				{	//loop through the back up for each entry
					//set the source dir based on VSS option
					if(vss == true)
						listOfFiles.Add(tempFile.GetVSCFIle());
					else
						listOfFiles.Add(tempFile.GetSrcFile());
					backupSize += tempFile.Info.Length;
				}
				
				//perform the copy	
				copyTool.BackupSize = backupSize;
				// fileErrors is handed to the copy tool only when it is not null, so the tool's
				// own list stays in place otherwise.
				if(fileErrors != null)
				{	//bring in any errors that were found generating the list of files
					copyTool.Errors = fileErrors;
				}	//END if(fileErrors != null)
				result = copyTool.CompressFiles(listOfFiles, verify, archive,
				                                source, absolutePath);
				if(aborted == false)		
				{
					stopWatch.Stop();
					TimeSpan ts = stopWatch.Elapsed;
					if(aborted == false)
					{
						string backupTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
						                                  ts.Hours, ts.Minutes, ts.Seconds,
						                                  ts.Milliseconds / 10);
						WriteMessage("----------------------------------------------------------------------------", false, 0);
						WriteMessage("Total time to backup to Archive: " + backupTime, true, 0);
					}
				}//if(aborted==false)
			}//END else
			// The error list is read back from the copy tool because the copy may have added to
			// it.
			fileErrors = copyTool.Errors;
			return result;
		}//END DoBackup()
		
		/// <summary>
		/// Bridge for passing copy log updates onto the parent
		/// BackupEngine class.
		/// </summary>
		protected void UpdateLogEvent(object sender, LogEventArgs e)
		{
			logEvent(sender, e);
		}//END UpdateLogEvent()
		
		/// <summary>
		/// backupUpdate receives updates from the copy class when files
		/// have been copied. Takes the information in this update, computes
		/// time remaining, and displays that as well.
		/// </summary>
		protected void backupUpdate(object sender, EventArgs e)
		{
			int percent = 0;
			double dataSpeed, timeRemaining;
			string timeString;

			DataBackupEventArgs args = (DataBackupEventArgs) e;
			backupSize = args.BackupSize;
			dataSpeed = args.Speed;
			// A zero speed would make the time-remaining division infinite, so 1 MB/s is assumed
			// until the copy tool reports a real rate.
			if(dataSpeed == 0)
				dataSpeed = 1024.0 * 1024.0;
			
			dataBackedUp = args.BackedUpData;

			// dataBackedUp and backupSize are both byte counts, so 512 MB done of 2048 MB gives
			// 25. If backupSize is 0 the division yields NaN or infinity, and the int cast of that
			// is not a meaningful percent.
			percent = (int) ( (double) dataBackedUp / (double) backupSize * 100);
			// Seconds left are the bytes still to go divided by bytes per second. With 1 GB left
			// at 10 MB/s that is about 102 seconds, shown as 00:01:42.
			timeRemaining = (backupSize - dataBackedUp) / dataSpeed;
			TimeSpan time = TimeSpan.FromSeconds(timeRemaining);

			// prevPercent is static and is reset when a backup starts, so each backup reports its
			// own progress from 0.
			if(percent > prevPercent)
			{	
				timeString = time.Hours.ToString("00") + ":" +
					time.Minutes.ToString("00") + ":" + 
					time.Seconds.ToString("00");
				WriteMessage(percent + "% completed.", false, 2);
				WriteMessage("Time Remaining: " + timeString +
									  "  Speed: " + 
									  (dataSpeed/(1024*1024)).ToString("##0.00")
									  + " MB/s", false, 2);
				prevPercent = percent; //update previous
				progressEvent(this, new BackupProgressEventArgs(percent, timeString, finished));
			}//END if(percent > prevPercent)
				
		}//END backupUpdate()
		
		/// <summary>
		/// runs when additional backup data is being compressed
		/// this records the data and updates the progress	
		/// </summary>
		protected void compressUpdate(object sender, EventArgs e)
		{
			double timeRemaining, dataSpeed;
			int percent = 0;
			string timeString;
				
			DataCompressEventArgs args = (DataCompressEventArgs) e;
			dataSpeed = args.Speed;
			//only displays the status when the number of byes read is more recent than
			//the amount displayed.
			if(dataBackedUp < args.TotalBytesTransferred)
			{
				backupSize = args.TotalBytesToTransfer;
				dataSpeed = args.Speed;
				if(dataSpeed == 0)
					dataSpeed = 1024.0 * 1024.0;
				// Unlike backupUpdate, this adds each chunk to the static running total instead of
				// taking an absolute value, so a repeated event for the same chunk is counted
				// twice.
				dataBackedUp += args.BytesTransferred;
				
				percent = (int) ( (double) dataBackedUp / (double) backupSize * 100);
				// A running total built from increments can pass the reported total, so percent is
				// capped at 100 and the remaining time at zero.
				if(percent > 100)
					percent = 100;
				
				timeRemaining = (backupSize - dataBackedUp) / dataSpeed;
				if(timeRemaining < 0)
					timeRemaining = 0;
				TimeSpan time = TimeSpan.FromSeconds(timeRemaining);
				// At 100 the message is let through even when prevPercent is already 100, so the
				// final state is always reported.
				if(percent > prevPercent || percent == 100)
				{
					timeString = time.Hours.ToString("00") + ":" +
						time.Minutes.ToString("00") + ":" + 
						time.Seconds.ToString("00");
					WriteMessage(percent + "% completed.", true, 2);
					WriteMessage("Time Remaining: " + timeString +
										  "  Speed: " + 
										  (dataSpeed/(1024*1024)).ToString("##0.00")
										  + " MB/s", true, 2);
					
					prevPercent = percent; //update previous
					progressEvent(this, new BackupProgressEventArgs(percent, timeString, finished));
				}//END if(percent > prevPercent)					
			}//END if(dataBackedUp < args.TotalBytesTransferred)
			//end status update
		}//END compressUpdate()
				
		/// <summary>
		/// GetFilesToBackup takes an array list and interates through
		/// the list. It takes the entries and uses them with the root directory
		/// fields of the plugin to create a export/backup path and add that entry
		/// to a new list. This list can then be used to make CopyFile classes.
		/// Note: entries into each list are:
		/// 1) Source File, 2) Destination File, 3) Destination Directory
		/// </summary>		
		protected virtual bool GetFilesToBackup(List<string> files, out List<BackupFile> backupFiles)
		{
			// This base version finds no files and reports failure. Derived backup types override
			// it to build the list.
			backupFiles = null;
			return false;
		}//END getFilesToBackup()
		
		/// <summary>
		/// Process Errors takes a list of errors which are then fed back into
		/// the program based on the errors settings. Some errors will need no
		/// action, others will attempt to perform their desired action
		/// </summary>
		public virtual bool ProcessErrors(List<FileError>inHandledErrors)
		{	//returns false when there are errors that could compromise data
			bool result = true;
			
			// These lists are created fresh on each call. The loop does not add anything to them
			// here, so Finish logs them as empty.
			correctedErrors = new List<FileError>();
			ignoredErrors = new List<FileError>();

			//interate through each error
			foreach(FileError tempError in inHandledErrors)
			{
				tempError.ResolveError(copyTool);
			}//END foreach(FileErro tempError in inHandledErrors)
			
			return result;
		}//END ProcessErrors()
		
		/// <summary>
		/// Writes up the error log of the backup and archives the info
		/// folder to the backup destination.
		/// </summary>
		public virtual void Finish(string inErrorFile, string BackupInfoFolder)
		{
			// The log is written only when PerformBackup saw a failure while building the file
			// list.
			if(errorOccured == true)
			{
				//write out the errors to the log file
				StreamWriter writer = new StreamWriter(inErrorFile);
				writer.WriteLine("Error Log for " + backupName +
				                 " done with " + programName
				                );
				writer.WriteLine("----------------------------------------------");
				
				//unhandled errors
				if(fileErrors != null && fileErrors.Count > 0)
				{
					writer.WriteLine("UnHandled errors.");
					foreach(FileError tempFile in fileErrors)
					{
						writer.WriteLine(tempFile.DateTime + " * error: " + 
					   	             tempFile.ErrorMessage);
		    			writer.WriteLine("Source File: " + tempFile.SourceFile);
		    			if(compress == true)
		    				writer.WriteLine("Archive File" + tempFile.DestinationFile);
		    			else
		    				writer.WriteLine("Destination File" + tempFile.DestinationFile);
		    			writer.WriteLine("--");
					}//END foreach(fileError tempFile in fileErrors)
					writer.WriteLine("-----------------------------------------------");
				}//END if(fileErrors != null && fileErrors.Count)

				//handled errors
				if(correctedErrors != null && correctedErrors.Count > 0)
				{
					writer.WriteLine("Corrected Errors.");
					foreach(FileError tempFile in correctedErrors)
					{
						writer.WriteLine(tempFile.DateTime + " * error corrected: " + 
					   	             tempFile.ErrorMessage);
		    			writer.WriteLine("Source File: " + tempFile.SourceFile);
		    			if(compress == true)
		    				writer.WriteLine("Archive File" + tempFile.DestinationFile);
		    			else
		    				writer.WriteLine("Destination File" + tempFile.DestinationFile);
		    			writer.WriteLine("Solution: " + tempFile.Solution);
		    			writer.WriteLine("--");
					}//END foreach(FileError tempFile in correctedErrors)
					writer.WriteLine("-----------------------------------------------");
				}//END if(correctedErrors != null && correctedErrors.Count)
				
				//ignored errors
				if(ignoredErrors != null && ignoredErrors.Count > 0)
				{
					writer.WriteLine("Ignored Errors.");
					foreach(FileError tempFile in ignoredErrors)
					{
						writer.WriteLine(tempFile.DateTime + " * ignored error: " + 
					   	             tempFile.ErrorMessage);
		    			writer.WriteLine("Source File: " + tempFile.SourceFile);
		    			if(compress == true)
		    				writer.WriteLine("Archive File" + tempFile.DestinationFile);
		    			else
		    				writer.WriteLine("Destination File" + tempFile.DestinationFile);
		    			writer.WriteLine("--");
					}//END foreach(FileError tempFile in ignoredErrors)
					writer.WriteLine("-----------------------------------------------");
				}//END if(ignoredErrors != null && ignoredErrors.Count)
				
				writer.WriteLine("**************************************************");
				writer.WriteLine("End of error log for " + backupName + 
				                 " made by " + programName
				                );
				writer.Close();
			}//END if(errorOccured == true)
			
			//move the info to the destination
			if(archive != null)
			{
				//copy the info folder over to the archive
				if(BackupInfoFolder != "")
					archive.AddFolder(BackupInfoFolder, tempDir);
				// The info folder is added before Finish closes the archive. After Finish, nothing
				// more can be added.
				archive.Finish();
				
				//delete the info folder from its location in the destination directory
				if(BackupInfoFolder != "")
					Directory.Delete(BackupInfoFolder, true);
			}
		}//END Finish()
		
		/// <summary>
		/// ProcessOptions takes the options that have been entered
		/// and sets each one to a field. There are predetermined
		/// options for every type of backup. If those options are
		/// not present, then the backup will not perform. 
		/// </summary>
		public void ProcessOptions(BackupOption [] options)
		{
						
			//go through each option and assign it to the correct field
			backupID = (string) options[0].DATA;
			backupName = (string) options[2].DATA;
			programName = (string) options[3].DATA;
			
			//process directories and options
			source = (string) options[4]. DATA;
							
			destination = (string) options[5].DATA;
			
			ignoreDirs = (List<string>) options[6].DATA;			
			ignoreFiles = (List<string>) options[7].DATA;
			ignoreExtensions = (List<string>) options[8].DATA;
			compressOptions = (string[]) options[9].DATA;
			compress = (bool) options[10].DATA;
			encrypt = (bool) options[11].DATA;
			verify = (bool)options[12].DATA;
			vss = (bool) options[13].DATA;
			absolutePath = (bool) options[14].DATA;
			keepSymbolic = (bool) options[15].DATA;
			network = (bool) options[16].DATA;
			networkOptions = (string[]) options[17].DATA;
			delDir = (string) options[18].DATA;
			vssSourceDir = (string) options[19].DATA;
			// Exactly 23 options turns on the optional copy settings. Any other length leaves them
			// false.
			if(options.Length == 23)
			{
				copyTimeStamp = (bool) options[20].DATA;
				copyNtfsPermissions = (bool) options[21].DATA; 
				copyAttributes = (bool) options[22].DATA;
				useOptionalSettings = true;
			}
			
			// Null ignore lists are replaced with empty ones so that ContainedInIgnoreList can
			// call Contains without a null check.
			if(ignoreDirs == null)
				ignoreDirs = new List<string>();
			if(ignoreFiles == null)
				ignoreFiles = new List<string>();
			if(ignoreExtensions == null)
				ignoreExtensions = new List<string>();
		}//END ProcessOptions()
				
		/// <summary>
		/// Returns the default string representation.
		/// </summary>
		public override string ToString()
		{
			return base.ToString();
		}//END ToString()
		
		/// <summary>
		/// Pause copy tool
		/// </summary>
		public void PauseBackup()
		{
			if(copyTool != null)
				copyTool.PauseCopy();
		}//END PauseCopy()
		
		/// <summary>
		/// Resume Copy tool
		/// </summary>
		public void ResumeBackup()
		{
			if(copyTool != null)
				copyTool.ResumeCopy();
		}//END ResumeCopy()
		
		/// <summary>
		/// Logs info for backup writer
		/// </summary>
		/// <param name="timeStamp">true = log info with timestamp</param>
		/// <param name="priority">log message priority: 0=high, 1=medium, 2=low</param>
		protected void WriteMessage(string message, bool timeStamp, int priority)
		{
			logEvent(this, new LogEventArgs(message, timeStamp, priority));
		}//END writeMessage
		
		/// <summary>
		/// Aborts the backup
		/// </summary>
		public void Abort()
		{
			if(copyTool != null)
			{
				copyTool.Abort();
			}
			//wait until the copy tool has aborted then return
			while(copyTool != null && copyTool.Aborted == false)
				Backup.WaitNMilliSeconds(500);
			aborted = true;
		}//END abort
		#endregion PUBLIC METHODS
		
		
	}//END definition class BackupOperator
}//END namespace BackupLibrary2
