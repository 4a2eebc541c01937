/*
 * Updates the SelveVel installation from a folder of new files, and can also just stop or start
 * it, as set by command-line flags. Main first parses -a (app folder), -u (update folder), -c and
 * -s. An unelevated run relaunches itself with the same arguments through the runas verb and ends.
 * The elevated run opens a log under the app folder. With neither -c nor -s, it stops SelveVel
 * through CloseProgram, copies the update tree over the app folder, deletes the update folder on
 * success and restarts SelveVel through OpenProgram. The -c and -s flags call those two helpers
 * directly.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.ServiceProcess;
using UacHelper;

namespace SelveVelUpdater
{
    class Updater
    {
        static void Main(string[] args)
        {
            String updateDir = "";
            string appDir = "";

            //The flags.
            bool containsC = false;
            bool containsS = false;
            bool containsT = false;

            // Chooses the branch below: false leads to a relaunch with elevation, true does the
            // real work.
            var isElevated = UACHelper.IsProcessElevated;


            //The file.
            FileInfo tempFile;

            // The log writer for logging the automated updates.
            StreamWriter updateLog = null;
            string logger = "";
            foreach(string s in args)
            {
                logger = logger + s + " ";
            }

            // Parse the console arguments.
            for (var i = 0; i < args.Length; i++) {
                switch (args[i]) {

                    case "-a":
                        // The flag's value is the next argument, so the index skips past it and
                        // the loop does not read the path as a flag.
                        i++;
                        appDir = args[i];
                        break;

                    case "-u":
                        i++;
                        updateDir = args[i];
                        break;

                    //Just close SelveVel and then exit.
                    case "-c":
                        containsC = true;
                        break;

                    //Just start SelveVel and then exit.
                    case "-s":
                        containsS = true;
                        break;

                }
            }
            
            if (!isElevated)
            {
                // The console arguments to start the new instance of the updater.
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.WorkingDirectory = Environment.CurrentDirectory;
                startInfo.FileName = Application.ExecutablePath;

                // Both paths are quoted even when empty, so a path with spaces stays one argument
                // and an empty value still follows its flag.
                startInfo.Arguments = "-a " + QuoteArgument(appDir) + " -u " + QuoteArgument(updateDir) + (containsC ? " -c" : "") + (containsS ? " -s" : "");

                // The elevated verb.

                startInfo.Verb = "runas";
                
                try
                {
                    // If the elevated start fails or the elevation prompt is refused, the
                    // exception is swallowed and no update takes place.
                    Process.Start(startInfo);
                }catch
                {

                }

                // No message loop is running, so Main then simply reaches its end, and this
                // unelevated instance exits while the elevated copy goes on.
                Application.Exit();
            }
            else
            {

                MessageBox.Show("appdir: " + appDir);
                // start logging
                if (appDir != "") { 
               
                if (!Directory.Exists(appDir + "\\updateLogs\\")) Directory.CreateDirectory(appDir + "\\updateLogs\\");

                // The name holds year, month, day, 12-hour hour and minute. Two runs in the same
                // minute get the same name, and the StreamWriter constructor overwrites the older
                // file.
                updateLog = new StreamWriter(appDir + "\\updateLogs\\log" + DateTime.Now.ToString("yyyy_MM_dd-hh_mm") + ".txt");

                // AutoFlush writes each line at once, so the log survives if the process stops
                // part way.
                updateLog.AutoFlush = true;
                }
                else
                {
                    Application.Exit();
                    // Without an app folder no log exists, and updateLog stays null, so the method
                    // must stop here before any WriteLine.
                    return;
                }

                //Check for actual update. This is if both flags are absent.
                if (!containsC && !containsS)
                {
                    //Check for actual update.
                    if (updateDir != "")
                    {
                        updateLog.WriteLine("Completed starting up. updateDir = " + updateDir);
                        updateLog.WriteLine("    appdir = " + appDir);
                        // SelveVel and its services are stopped first, so the files about to be
                        // replaced are not in use.
                        CloseProgram();
                        updateLog.WriteLine("Closed SelveVel");
                        tempFile = null;
                        bool updated = false;
                        try
                        {
                            // Files in subfolders go to the same subfolders of appDir.
                            foreach (String s in Directory.GetFiles(updateDir, "*", SearchOption.AllDirectories))
                            {
                                tempFile = new FileInfo(s);
                                string target = Path.Combine(appDir, s.Substring(updateDir.Length).TrimStart('\\', '/'));
                                // Creates any missing subfolder of the target, and does nothing if
                                // it already exists.
                                Directory.CreateDirectory(Path.GetDirectoryName(target));
                                File.Copy(s, target, true);

                            }

                            updated = true;
                            updateLog.WriteLine("Completed updating the program. Deleting update dir.");
                        }
                        catch (Exception e)
                        {
                            // tempFile is the last file whose copy began. If GetFiles fails before
                            // any file, the name is left empty.
                            string movedName = tempFile != null ? tempFile.Name : "";
                            MessageBox.Show("An error has occurred during update. Message: " + e.Message + "The file being moved: " + movedName);
                            updateLog.WriteLine("An error has occurred in moving files.");
                            updateLog.WriteLine("the error message: " + e.Message);
                            updateLog.WriteLine("The file being moved: " + movedName);
                        }
                        // After a failed copy the update folder is kept, so the update can be run again.
                        if (updated && Directory.Exists(updateDir)) Directory.Delete(updateDir, true);

                        // SelveVel is restarted whether or not the copy succeeded.
                        OpenProgram(appDir);
                        
                        if (updated)
                        {
                            MessageBox.Show("Update is complete.");
                            updateLog.WriteLine("Update is Complete.");
                        }
                    }
                    else
                    {
                        updateLog.WriteLine("The info given is not valid. Please provide the following.");
                        updateLog.WriteLine("   SelveVelUpdater.exe -u [UpdateDir]");
                        MessageBox.Show("The info given is not valid. Please provide the following. \n SelveVelUpdater.exe -u [UpdateDir]");

                    }
                }

                // Either flag skips the copy above. If both are given, closing runs before
                // opening.
                if (containsC)
                {
                    updateLog.WriteLine("Starting closing test");
                    CloseProgram();
                }


                if (containsS)
                {
                    updateLog.WriteLine("Starting opening test");
                    OpenProgram(appDir);
                }


                // Finish up.

                updateLog.WriteLine("Closing log.");

                updateLog.Close();
            }
        }

        /// <summary>
        /// Wraps a value in quotes for the command line, keeping trailing backslashes from escaping the closing quote.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Embedded quotes become \", so a value like a"b turns into a\"b.
            string escaped = (value ?? "").Replace("\"", "\\\"");
            int trailing = escaped.Length - escaped.TrimEnd('\\').Length;
            // For "C:\App\", trailing is 1, so the result is "C:\App\\". The doubled backslash
            // reads as one, and the final quote still closes the argument.
            return "\"" + escaped + new string('\\', trailing) + "\"";
        }

        /// <summary>
        /// Open SelveVel in the location specified by the parameter
        /// </summary>
        private static bool OpenProgram(String appDir)
        {
            bool returnCode = true;

            ServiceController ctl = new ServiceController("CyneVio");

            ServiceController ctl2 = new ServiceController("SelveVelVSCService");


            // Start failures, such as a service that is already running or is missing, are
            // ignored. The exe is then started anyway.
            try { ctl.Start(); } catch (Exception) { } 
            try { ctl2.Start(); } catch (Exception) { } 

            Process proc = new Process();


            ProcessStartInfo startInfo = new ProcessStartInfo();

            // The working directory is the updater's own folder, not appDir.
            startInfo.WorkingDirectory = Application.StartupPath;

            startInfo.FileName = Path.Combine(appDir, "SelveVel.exe");
            proc.StartInfo = startInfo;

            // A failure here throws to the caller. Otherwise the method returns true.
            proc.Start();
            return returnCode;
        }


        /// <summary>
        /// the main method to closing the program.
        /// </summary>
        /// <returns>whether or not SelveVel was closed.</returns>
        private static bool CloseProgram()
        {
            Boolean returnCode = false;
            Process[] P = null;
            ServiceController ctl = new ServiceController("CyneVio");

            ServiceController ctl2 = new ServiceController("SelveVelVSCService");

            try
            {
                // Every running process named SelveVel is killed, not just one instance.
                P = Process.GetProcessesByName("SelveVel");
                foreach (Process pr in P)
                {
                    pr.Kill();
                }
                // Success depends only on finding and killing the processes. Later failures to
                // stop a service are swallowed and leave it true.
                returnCode = true;

                try { ctl.Stop(); } catch (Exception) { }
                try { ctl2.Stop(); } catch (Exception) { }
            }
            catch (Exception)
            {
                returnCode = false;
            }
            finally
            {
                // P stays null only if GetProcessesByName threw. Otherwise each Process handle it
                // returned is disposed, including after a failed Kill.
                if (P != null)
                {
                    foreach (Process pro in P)
                    {
                        pro.Dispose();
                    }
                }
            }
            
            return returnCode;
        }
    }
}
