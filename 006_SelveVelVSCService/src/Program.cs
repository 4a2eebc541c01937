/*
 * Starts the service only when KeyFolders.ini sits beside the executable; without it Main returns
 * and nothing runs. The SettingDir value from that file gives the folder whose logs subfolder
 * receives the log, while the address and port come from Global_Vars.
 */
using System;
using System.ServiceProcess;
using System.Windows.Forms;
using LandaRix;
using System.IO;
using INI;

namespace SelveVelVSCService
{
    static class Program
    {
        static void Main()
        {
            if (File.Exists(Path.GetDirectoryName(typeof(Program).Assembly.Location) + @"\KeyFolders.ini"))
            {
                INIReader intif = new INIReader(Path.GetDirectoryName(typeof(Program).Assembly.Location) + @"\KeyFolders.ini");
                intif.ReadFile();
                string settingDir = (string)intif.GetVar("SettingDir");
                string logDir = settingDir + @"\logs";
                intif = null;
                if (!Directory.Exists(logDir))
                    Directory.CreateDirectory(logDir);
                ServiceBase[] ServicesToRun;
                // The log name is stamped to the minute as day-month-year-hourminute, so two
                // starts within one minute get the same file name.
                ServicesToRun = new ServiceBase[]{
                    new BelveMexVSC(
                        Global_Vars.VSSIP,
                        Global_Vars.VSSPORT,
                        logDir + @"\SelveVelVSCServiceLog_" + DateTime.Now.ToString("dd-MM-yyyy-HHmm") + @".txt"
                        )
                };
                ServiceBase.Run(ServicesToRun);
            }
        }
    }
}
