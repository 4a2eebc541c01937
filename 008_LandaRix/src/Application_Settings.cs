/*
 * Holds the application-wide options of a backup program in private fields behind plain get/set
 * properties, and moves them to and from an INI file. The parameterless constructor builds
 * defaults in memory only, while the path constructor either reads every key back through the INI
 * reader or, when the file is missing, applies LoadDefaults and writes a new file. Both
 * SaveSettings overloads write the same key set that the loading constructor reads. The two
 * service flags are never stored in the file. They are computed by asking Windows which services
 * are installed, on every construction and again on every read of the Service and VSCService
 * properties.
 */
namespace LandaRix
{
    using BackupLibrary2;
    using System;
    using System.Linq;
    using Microsoft.Win32;
    using System.IO;
    using System.Collections.Generic;
    using System.ServiceProcess;

    /// <summary>
    /// Only the Service and VSCService getters do work when read; every other property just returns
    /// or replaces its backing field, so a list or object handed out is the same instance that will
    /// later be saved.
    /// </summary>
    public class Application_Settings
    {
        //settings file
        public const string APPSETTINGSFILE = @"\appSettings.ini";

        //General
        private string language;
        private HotKeys appHotKeys;
        private bool checkUpdates = true;
        private string proxy = "";
        private bool runTaskOnStart = true;
        /// <summary>
        /// These initializers run first, but every constructor path assigns each of these paths
        /// again.
        /// </summary>
        private string settingsDir = Environment.ExpandEnvironmentVariables(@"%localappdata%\BelveMex");
        private string tempDir = Environment.ExpandEnvironmentVariables(@"%localappdata%\BelveMex\temp");
        /// <summary>
        /// Neither service flag is written to or read from the settings file; both come from the
        /// installed-services query.
        /// </summary>
        private bool useService = true;
        private bool useVSCService = false;

        //logging
        private string logDir = Environment.ExpandEnvironmentVariables(@"%localappdata%\BelveMex\Logs");
        private DetailLevel detailLevelOfLog = DetailLevel.none;
        private bool logDaily = true;
        private bool realTimeDisplay = true;
        private bool emailLog = false;
        private bool storeLogRemotely = false;

        //email
        private string emailSendersName;
        private string updateEmailAddress;
        private string smtpServer;
        /// <summary>
        /// Held as an int but stored in the file as text and parsed back with Convert.ToInt32 when
        /// loading.
        /// </summary>
        private int smtpPort;
        private string smtpUser;
        private string smtpPassword;
        private string emailSubject;
        /// <summary>
        /// The property returns this same list, so callers that add or remove recipients change
        /// what the next save writes.
        /// </summary>
        private List<string> emailRecipients;

        //Remote
        private ServerType serverType = ServerType.none;
        private string ftpServerAddress;
        private int ftpPort;
        private string ftpUser;
        private string ftpPassword;
        private int ftpSpeed = 0;
        private int ftpRetries = 4;
        /// <summary>
        /// Kept as objects in memory but stored as one string per user, produced by
        /// RemoteUser.ToString() and parsed by the RemoteUser string constructor.
        /// </summary>
        private List<RemoteUser> remoteUsers;
        private bool protectInterface = false;
        /// <summary>
        /// When the file holds an empty value for this key, loading substitutes a fallback account
        /// built from three fixed strings.
        /// </summary>
        private RemoteUser adminUser;

        //AdvancedBackup
        private bool allowMultiInstance = false;
        private bool calculateTaskSize = true;
        private bool clearLogOnBackup = false;
        private bool showLogFileBackup = true;

        //other
        private bool playSounds = true;
        private Sounds sounds;
        
        //advanced
        private bool allowDuplicateBackups = false;
        private bool runMissedBackups = true;
        private bool showProgress = true;
        private bool preventSleep = true;
        private bool includeJunctions = false;
        private bool runEventsAsUser = true;
        private bool abortVSCFail = true;
        private bool checkCRC = true;

        //file attributes
        private bool copyAttributes = false;
        private bool copyTimeStamps = false;
        private bool copyNTFSPermission = false;

        private bool firstBackupFull = true;

        //Public Settings Vars
        //General
        public string Language { get { return language; } set { language = value; } }
        public HotKeys AppHotKeys { get { return appHotKeys; } set { appHotKeys = value; } }
        public bool CheckUpdates { get { return checkUpdates; } set { checkUpdates = value; } }
        public string Proxy { get { return proxy; } set { proxy = value; } }
        public bool RunTaskOnStart { get { return runTaskOnStart; } set { runTaskOnStart = value; } }
        public string SettingsDir { get { return settingsDir; } set { settingsDir = value; } }
        public string TempDir { get { return tempDir; } set { tempDir = value; } }
        /// <summary>
        /// This getter refreshes the stored flags from the service query before returning, so
        /// reading it enumerates the system services each time.
        /// </summary>
        public bool VSCService { get { UpdateServiceStatus(); return useVSCService; } }
        /// <summary>
        /// Has no setter, so the flag cannot be set from outside; each read reruns the
        /// installed-services query.
        /// </summary>
        public bool Service { get { UpdateServiceStatus(); return useService; } }
        //email
        public string EmailSendersName { get { return emailSendersName; } set { emailSendersName = value; } }
        public string UpdateEmailAddress { get { return updateEmailAddress; } set { updateEmailAddress = value; } }
        public string SMTPServer { get { return smtpServer; } set { smtpServer = value; } }
        public int SMTPPort { get { return smtpPort; } set { smtpPort = value; } }
        public string SMTPUser { get { return smtpUser; } set { smtpUser = value; } }
        public string SMTPPassword { get { return smtpPassword; } set { smtpPassword = value; } }
        public string EmailSubject { get { return emailSubject; } set { emailSubject = value; } }
        public List<string> EmailRecipients { get { return emailRecipients; } set { emailRecipients = value; } }
        //Logging
        public string LogDir { get { return logDir; } set { logDir = value; } }
        public DetailLevel DetailLevelOfLog { get { return detailLevelOfLog; } set { detailLevelOfLog = value; } }
        public bool LogDaily { get { return logDaily; } set { logDaily = value; } }
        public bool RealTimeDisplay { get { return realTimeDisplay; } set { realTimeDisplay = value; } }
        public bool EmailLog { get { return emailLog; } set { emailLog = value; } }
        public bool StoreLogRemotely { get { return storeLogRemotely; } set { storeLogRemotely = value; } }
        //Remote
        public ServerType ServerTypeUsed { get { return serverType; } set { serverType = value; } }
        public string FTPServerAddress { get { return ftpServerAddress; } set { ftpServerAddress = value; } }
        public int FTPPort { get { return ftpPort; } set { ftpPort = value; } }
        public string FTPUser { get { return ftpUser; } set { ftpUser = value; } }
        public string FTPPassword { get { return ftpPassword; } set { ftpPassword = value; } }
        public int FTPSpeed { get { return ftpSpeed; } set { ftpSpeed = value; } }
        public int RetriesForFtp { get { return ftpRetries; } set { ftpRetries = value; } }
        public List<RemoteUser> RemoteUsers { get { return remoteUsers; } set { remoteUsers = value; } }
        public bool ProtectInterface { get { return protectInterface; } set { protectInterface = value; } }
        public RemoteUser AdminUser { get { return adminUser; } set { adminUser = value; } }
        //Advanced
        public bool AllowMultiInstance { get { return allowMultiInstance; } set { allowMultiInstance = value; } }
        public bool CalculateTaskSize { get { return calculateTaskSize; } set { calculateTaskSize = value; } }
        public bool ClearLogOnBackup { get { return clearLogOnBackup; } set { clearLogOnBackup = value; } }
        public bool ShowLogFileBackup { get { return showLogFileBackup; } set { showLogFileBackup = value; } }
        //Other
        public bool PlaySounds { get { return playSounds; } set { playSounds = value; } }
        public Sounds Sounds { get { return sounds; } set { sounds = value; } }


        //Public Advanced Vars
        public bool AllowDuplicateBackups { get { return allowDuplicateBackups; } set { allowDuplicateBackups = value; } }
        public bool RunMissedBackups { get { return runMissedBackups; } set { runMissedBackups = value; } }
        public bool ShowProgress { get { return showProgress; } set { showProgress = value; } }
        public bool PreventSleep { get { return preventSleep; } set { preventSleep = value; } }
        public bool IncludeJunctions { get { return includeJunctions; } set { includeJunctions = value; } }
        public bool RunEventsAsUser { get { return runEventsAsUser; } set { runEventsAsUser = value; } }
        public bool AbortVSCFail { get { return abortVSCFail; } set { abortVSCFail = value; } }
        public bool CheckCRC { get { return checkCRC; } set { checkCRC = value; } }
        public bool CopyAttributes { get { return copyAttributes; } set { copyAttributes = value; } }
        public bool CopyTimeStamps { get { return copyTimeStamps; } set { copyTimeStamps = value; } }
        public bool CopyNTFSPermission { get { return copyNTFSPermission; } set { copyNTFSPermission = value; } }
        public bool FirstBackupFull { get { return firstBackupFull; } set { firstBackupFull = value; } }

        /// <summary>
        /// Builds defaults under %localappdata%\BelveMex and creates the settings, temp and log
        /// folders if they are missing. Nothing is read from or written to a file here.
        /// </summary>
        public Application_Settings()
        {
            //General
            language = "English";
            // This constructor creates a HotKeys instance, whereas LoadDefaults leaves the field
            // null; the save methods accept both.
            appHotKeys = new HotKeys();
            checkUpdates = true;
            proxy = "";
            runTaskOnStart = true;
            settingsDir = Environment.ExpandEnvironmentVariables(@"%localappdata%\BelveMex");
            // Directory.CreateDirectory also creates any missing parent folders, so the nested
            // temp and log folders can be made on a first run when nothing exists yet.
            if (!Directory.Exists(settingsDir))
                Directory.CreateDirectory(settingsDir);
            tempDir = Environment.ExpandEnvironmentVariables(@"%localappdata%\BelveMex\temp");
            if (!Directory.Exists(tempDir))
                Directory.CreateDirectory(tempDir);
            //get the service status
            var services = GetServiceStatus();
            useService = services[0];
            useVSCService = services[1];
            //logging
            logDir = Environment.ExpandEnvironmentVariables(@"%localappdata%\BelveMex\Logs");
            if (!Directory.Exists(logDir))
                Directory.CreateDirectory(logDir);
            detailLevelOfLog = DetailLevel.none;
            logDaily = true;
            realTimeDisplay = true;
            emailLog = false;
            storeLogRemotely = false;
            //email
            emailSendersName = "";
            updateEmailAddress = "";
            smtpServer = "";
            smtpPort = 0;
            smtpUser = "";
            smtpPassword = "";
            emailSubject = "DORVEDEX Backup message";
            emailRecipients = new List<string>();
            //Remote
            serverType = ServerType.none;
            ftpServerAddress = "";
            ftpPort = 0;
            ftpUser = "";
            ftpPassword = "";
            ftpSpeed = 0;
            ftpRetries = 4;
            remoteUsers = new List<RemoteUser>();
            protectInterface = false;
            // Same fallback admin account that loading uses when the stored admin value is empty.
            adminUser = new RemoteUser("Admin", "", "Admin for Settings");
            //advanced
            allowMultiInstance = false;
            calculateTaskSize = true;
            clearLogOnBackup = false;
            showLogFileBackup = true;
            //other
            playSounds = true;
            sounds = new Sounds();
            //expert
            allowDuplicateBackups = false;
            runMissedBackups = true;
            showProgress = true;
            preventSleep = true;
            includeJunctions = false;
            runEventsAsUser = true;
            abortVSCFail = true;
            checkCRC = true;
            copyAttributes = true;
            copyTimeStamps = false;
            copyNTFSPermission = false;
            firstBackupFull = true;
        }
        /// <summary>
        /// When setFile exists, every value is read from it and the two folder arguments are
        /// ignored. Otherwise LoadDefaults builds values from those folders and the result is
        /// written to setFile, so the next construction with the same path takes the loading
        /// branch.
        /// </summary>
        public Application_Settings(string setFile, string inSettingsDir, string inTempDir)
        {
            // The path is checked as given, the way the reader below opens it; file names are
            // case-sensitive on some systems.
            if (File.Exists(setFile)) //and load them from the keys
            {
                // The file is parsed once here, and every lookup below reads from this one reader.
                INI.INIReader settings = new INI.INIReader(setFile);
                settings.ReadFile();

                //General
                this.language = (string)settings.GetVar("Language");
                this.appHotKeys = new HotKeys((List<string>)settings.GetVar("HotKeys"));
                this.checkUpdates = (bool)settings.GetVar("CheckUpdates");
                this.proxy = (string)settings.GetVar("PROXY");
                this.runTaskOnStart = (bool)settings.GetVar("RunTaskOnStart");
                // The settings folder comes from the file, not from inSettingsDir, and is created
                // if it no longer exists.
                this.settingsDir = (string)settings.GetVar("SettingsDir");
                if (!Directory.Exists(settingsDir))
                    Directory.CreateDirectory(settingsDir);
                this.tempDir = (string)settings.GetVar("TempDir");
                //get the service status
                var services = GetServiceStatus();
                useService = services[0];
                useVSCService = services[1];
                //logging
                this.logDir = (string)settings.GetVar("LogDir");
                if (!Directory.Exists(logDir))
                    Directory.CreateDirectory(logDir);
                // Enum.TryParse reads back the name written by detailLevelOfLog.ToString(), so
                // "All" gives DetailLevel.All. On unrecognised text the out field receives the
                // enum's zero value, not its previous value, and the false result is not checked.
                Enum.TryParse((string)settings.GetVar("DetailLevelOfLog"), out detailLevelOfLog);
                this.logDaily = (bool)settings.GetVar("LogDaily");
                this.realTimeDisplay = (bool)settings.GetVar("RealTimeDisplay");
                this.emailLog = (bool)settings.GetVar("EmailLog");
                this.storeLogRemotely = (bool)settings.GetVar("StoreLogRemotely");
                //email
                this.emailSendersName = (string)settings.GetVar("EmailName");
                this.updateEmailAddress = (string)settings.GetVar("UpdateEmailAddress");
                this.smtpServer = (string)settings.GetVar("SMTPServer");
                // Convert.ToInt32 on a string turns "587" into 587 and a null string into 0. Text
                // that is not a number throws FormatException.
                this.smtpPort = Convert.ToInt32((string)settings.GetVar("SMTPPort"));
                this.smtpUser = (string)settings.GetVar("SMTPUser");
                this.smtpPassword = (string)settings.GetVar("SMTPPassword");
                this.emailSubject = (string)settings.GetVar("EmailSubject");
                // The reader's list is stored as returned, so this object and the reader share the
                // same list instance.
                this.emailRecipients = (List<string>)settings.GetVar("EmailRecipients");
                //Remote
                Enum.TryParse((string)settings.GetVar("ServerType"), out serverType);
                this.ftpServerAddress = (string)settings.GetVar("FtpServerAddress");
                this.ftpPort = Convert.ToInt32((string)settings.GetVar("FTPPort"));
                this.ftpUser = (string)settings.GetVar("FTPUser");
                // The key text must match the one in both save methods letter for letter, or the
                // password is not found when loading.
                this.ftpPassword = (string)settings.GetVar("FTPPasword");
                this.ftpSpeed = Convert.ToInt32((string)settings.GetVar("FTPSpeed"));
                this.ftpRetries = Convert.ToInt32((string)settings.GetVar("FTPRetries"));
                // Each stored string goes through the RemoteUser string constructor. This only
                // round-trips while that constructor accepts what RemoteUser.ToString() produces
                // in the save methods.
                var remoteUsersStrings = (List<string>)settings.GetVar("RemoteUsers");
                remoteUsers = new List<RemoteUser>();
                foreach (var ru in remoteUsersStrings)
                {
                    remoteUsers.Add(new RemoteUser(ru));
                }
                this.protectInterface = (bool)settings.GetVar("ProtectInterface");
                // An empty stored value means no admin account was saved, so the same fallback
                // account as the other paths is used. A non-empty value is fetched a second time
                // and parsed.
                if ((string)settings.GetVar("AdminUser") != "")
                    adminUser = new RemoteUser((string)settings.GetVar("AdminUser"));
                else
                    adminUser = new RemoteUser("Admin", "", "Admin for Settings");

                //advanced
                this.allowMultiInstance = (bool)settings.GetVar("AllowMultiInstance");
                this.calculateTaskSize = (bool)settings.GetVar("CalculateTaskSize");
                this.clearLogOnBackup = (bool)settings.GetVar("ClearLogOnBackup");
                this.showLogFileBackup = (bool)settings.GetVar("ShowLogFileBackup");
                //other
                this.playSounds = (bool)settings.GetVar("PlaySounds");
                // Rebuilt from the list that the save methods produce with sounds.ToList().
                this.sounds = new Sounds((List<string>)settings.GetVar("Sounds"));
                //expert
                this.allowDuplicateBackups = (bool)settings.GetVar("AllowDuplicateBackups");
                this.runMissedBackups = (bool)settings.GetVar("RunMissedBackups");
                this.showProgress = (bool)settings.GetVar("ShowProgress");
                this.preventSleep = (bool)settings.GetVar("PreventSleep");
                this.includeJunctions = (bool)settings.GetVar("IncludeJunctions");
                this.runEventsAsUser = (bool)settings.GetVar("RunEventsAsUser");
                this.abortVSCFail = (bool)settings.GetVar("AbortVSCFail");
                this.checkCRC = (bool)settings.GetVar("CheckCRC");
                this.copyAttributes = (bool)settings.GetVar("CopyAttributes");
                this.copyTimeStamps = (bool)settings.GetVar("CopyTimeStamps");
                this.copyNTFSPermission = (bool)settings.GetVar("CopyNTFSPermission");
                this.firstBackupFull = (bool)settings.GetVar("FirstBackupFull");

            }
            else //create the default values and save them
            {
                // The defaults must be in place before saving, because SaveSettings dereferences
                // remoteUsers, adminUser and sounds and writes every field.
                LoadDefaults(inSettingsDir, inTempDir);
                SaveSettings(setFile);
            }

        }

        /// <summary>
        /// First-run values for the path constructor. Several of them differ from the parameterless
        /// constructor: the log folder is placed under the given settings folder, logging detail is
        /// All, multiple instances are allowed, the log is cleared on backup, sounds are off and no
        /// hot keys are set.
        /// </summary>
        private void LoadDefaults(string inSettingsDir, string inTempDir)
        {
            //General
            language = "English";
            // Left null here; both save methods write an empty list in its place, so the HotKeys
            // key is still present when the file is loaded.
            appHotKeys = null;
            checkUpdates = true;
            proxy = "";
            runTaskOnStart = true;
            settingsDir = inSettingsDir;
            tempDir = inTempDir;
            //get the service status
            var services = GetServiceStatus();
            useService = false;
            useVSCService = services[1];
            // The log folder is derived from the settings folder. For example, "C:\Data\BelveMex"
            // gives "C:\Data\BelveMex\logs".
            logDir = settingsDir + @"\logs";
            if (!Directory.Exists(logDir))
                Directory.CreateDirectory(logDir);
            detailLevelOfLog = DetailLevel.All;
            logDaily = true;
            realTimeDisplay = true;
            emailLog = false;
            storeLogRemotely = false;
            //email
            emailSendersName = "";
            updateEmailAddress = "";
            smtpServer = "";
            smtpPort = 0;
            smtpUser = "";
            smtpPassword = "";
            emailSubject = "";
            emailRecipients = new List<string>();
            //Remote
            serverType = ServerType.none;
            ftpServerAddress = "";
            ftpPort = 0;
            ftpUser = "";
            ftpPassword = "";
            ftpSpeed = 0;
            ftpRetries = 4;
            var remoteUsersStrings = new List<String>();
            remoteUsers = new List<RemoteUser>();
            foreach (var ru in remoteUsersStrings)
            {
                remoteUsers.Add(new RemoteUser(ru));
            }
            protectInterface = false;
            // Same fallback admin account as the other construction paths.
            adminUser = new RemoteUser("Admin", "", "Admin for Settings");
            //advanced
            allowMultiInstance = true;
            calculateTaskSize = true;
            clearLogOnBackup = true;
            showLogFileBackup = true;
            //other
            playSounds = false;
            sounds = new Sounds();
            //expert
            allowDuplicateBackups = false;
            runMissedBackups = true;
            showProgress = true;
            preventSleep = true;
            includeJunctions = false;
            runEventsAsUser = true;
            abortVSCFail = true;
            checkCRC = true;
            copyAttributes = false;
            copyTimeStamps = false;
            copyNTFSPermission = false;
            firstBackupFull = true;
        }

        /// <summary>
        /// Writes every setting to the given path. The key names and value forms must stay in step
        /// with the loading constructor, which expects every key written here. Hot keys are written
        /// (an empty list when none are set); the two service flags are not.
        /// </summary>
        public void SaveSettings(string file)
        {
            // The writer collects every key below, and WriteIniFile is called last to write the
            // file at this path.
            string FILE = file;
            INI.INIWriter settings = new INI.INIWriter(FILE);

            //General
            settings.AddStringVar("Language", language);
            // When appHotKeys is null, as after LoadDefaults, the ?. yields null and ??
            // substitutes an empty list, so the loader always finds a list under this key.
            settings.AddList("HotKeys", appHotKeys?.ToList() ?? new List<string>());
            settings.AddBoolVar("CheckUpdates", checkUpdates);
            settings.AddStringVar("PROXY", proxy);
            settings.AddBoolVar("RunTaskOnStart", runTaskOnStart);
            settings.AddStringVar("SettingsDir", settingsDir);
            settings.AddStringVar("TempDir", tempDir);
            //logging
            settings.AddStringVar("LogDir", logDir);
            // Enums are stored by name, for example DetailLevel.All as "All", which Enum.TryParse
            // turns back into the same value when loading.
            settings.AddStringVar("DetailLevelOfLog", detailLevelOfLog.ToString());
            settings.AddBoolVar("LogDaily", logDaily);
            settings.AddBoolVar("RealTimeDisplay", realTimeDisplay);
            settings.AddBoolVar("EmailLog", emailLog);
            settings.AddBoolVar("StoreLogRemotely", storeLogRemotely);
            //email
            settings.AddStringVar("EmailName", emailSendersName);
            settings.AddStringVar("UpdateEmailAddress", updateEmailAddress);
            settings.AddStringVar("SMTPServer", smtpServer);
            // Integers are stored as text, so 0 becomes "0", and the loader converts them back
            // with Convert.ToInt32.
            settings.AddStringVar("SMTPPort", smtpPort.ToString());
            settings.AddStringVar("SMTPUser", smtpUser);
            settings.AddStringVar("SMTPPassword", smtpPassword);
            settings.AddStringVar("EmailSubject", emailSubject);
            settings.AddList("EmailRecipients", emailRecipients);
            //Remote
            settings.AddStringVar("ServerType", serverType.ToString());
            settings.AddStringVar("FtpServerAddress", ftpServerAddress);
            settings.AddStringVar("FTPPort", ftpPort.ToString());
            settings.AddStringVar("FTPUser", ftpUser);
            // This key spelling must stay identical to the one the loading constructor looks up.
            settings.AddStringVar("FTPPasword", ftpPassword);
            settings.AddStringVar("FTPSpeed", ftpSpeed.ToString());
            settings.AddStringVar("FTPRetries", ftpRetries.ToString());
            var remoteUsersStrings = new List<String>();
            // remoteUsers must not be null here. Every construction path assigns a list, but the
            // public setter can replace it.
            foreach (var ru in remoteUsers)
            {
                remoteUsersStrings.Add(ru.ToString());
            }
            settings.AddList("RemoteUsers", remoteUsersStrings);
            settings.AddBoolVar("ProtectInterface", protectInterface);
            // adminUser must be non-null. Every construction path assigns it, but the AdminUser
            // setter accepts any value.
            settings.AddStringVar("AdminUser", adminUser.ToString());
            //advanced
            settings.AddBoolVar("AllowMultiInstance", allowMultiInstance);
            settings.AddBoolVar("CalculateTaskSize", calculateTaskSize);
            settings.AddBoolVar("ClearLogOnBackup", clearLogOnBackup);
            settings.AddBoolVar("ShowLogFileBackup", showLogFileBackup);
            //other
            settings.AddBoolVar("PlaySounds", playSounds);
            // sounds must be non-null; its ToList() output is what the loader passes back to the
            // Sounds list constructor.
            settings.AddList("Sounds", sounds.ToList());
            //Expert
            settings.AddBoolVar("AllowDuplicateBackups", allowDuplicateBackups);
            settings.AddBoolVar("RunMissedBackups", runMissedBackups);
            settings.AddBoolVar("ShowProgress", showProgress);
            settings.AddBoolVar("PreventSleep", preventSleep);
            settings.AddBoolVar("IncludeJunctions", includeJunctions);
            settings.AddBoolVar("RunEventsAsUser", runEventsAsUser);
            settings.AddBoolVar("AbortVSCFail", abortVSCFail);
            settings.AddBoolVar("CheckCRC", checkCRC);
            settings.AddBoolVar("CopyAttributes", copyAttributes);
            settings.AddBoolVar("CopyTimeStamps", copyTimeStamps);
            settings.AddBoolVar("CopyNTFSPermission", copyNTFSPermission);
            settings.AddBoolVar("FirstBackupFull", firstBackupFull);
            
            settings.WriteIniFile("SelveVel");
        }

        /// <summary>
        /// Writes the same keys as SaveSettings(string) to the settings folder and returns the full
        /// path used. For example, SettingsDir "C:\Data\Settings" gives
        /// "C:\Data\Settings\appSettings.ini". The two key lists must be changed together.
        /// </summary>
        public string SaveSettings()
        {
            // Uses the SettingsDir property at call time, so a folder loaded from the file or set
            // later is honoured.
            string FILE = SettingsDir + APPSETTINGSFILE;
            INI.INIWriter settings = new INI.INIWriter(FILE);

            //General
            settings.AddStringVar("Language", language);
            settings.AddList("HotKeys", appHotKeys?.ToList() ?? new List<string>());
            settings.AddBoolVar("CheckUpdates", checkUpdates);
            settings.AddStringVar("PROXY", proxy);
            settings.AddBoolVar("RunTaskOnStart", runTaskOnStart);
            settings.AddStringVar("SettingsDir", settingsDir);
            settings.AddStringVar("TempDir", tempDir);
            //logging
            settings.AddStringVar("LogDir", logDir);
            settings.AddStringVar("DetailLevelOfLog", detailLevelOfLog.ToString());
            settings.AddBoolVar("LogDaily", logDaily);
            settings.AddBoolVar("RealTimeDisplay", realTimeDisplay);
            settings.AddBoolVar("EmailLog", emailLog);
            settings.AddBoolVar("StoreLogRemotely", storeLogRemotely);
            //email
            settings.AddStringVar("EmailName", emailSendersName);
            settings.AddStringVar("UpdateEmailAddress", updateEmailAddress);
            settings.AddStringVar("SMTPServer", smtpServer);
            settings.AddStringVar("SMTPPort", smtpPort.ToString());
            settings.AddStringVar("SMTPUser", smtpUser);
            settings.AddStringVar("SMTPPassword", smtpPassword);
            settings.AddStringVar("EmailSubject", emailSubject);
            settings.AddList("EmailRecipients", emailRecipients);
            //Remote
            settings.AddStringVar("ServerType", serverType.ToString());
            settings.AddStringVar("FtpServerAddress", ftpServerAddress);
            settings.AddStringVar("FTPPort", ftpPort.ToString());
            settings.AddStringVar("FTPUser", ftpUser);
            settings.AddStringVar("FTPPasword", ftpPassword);
            settings.AddStringVar("FTPSpeed", ftpSpeed.ToString());
            settings.AddStringVar("FTPRetries", ftpRetries.ToString());
            var remoteUsersStrings = new List<String>();
            foreach (var ru in remoteUsers)
            {
                remoteUsersStrings.Add(ru.ToString());
            }
            settings.AddList("RemoteUsers", remoteUsersStrings);
            settings.AddBoolVar("ProtectInterface", protectInterface);
            settings.AddStringVar("AdminUser", adminUser.ToString());
            //advanced
            settings.AddBoolVar("AllowMultiInstance", allowMultiInstance);
            settings.AddBoolVar("CalculateTaskSize", calculateTaskSize);
            settings.AddBoolVar("ClearLogOnBackup", clearLogOnBackup);
            settings.AddBoolVar("ShowLogFileBackup", showLogFileBackup);
            //other
            settings.AddBoolVar("PlaySounds", playSounds);
            settings.AddList("Sounds", sounds.ToList());
            //Expert
            settings.AddBoolVar("AllowDuplicateBackups", allowDuplicateBackups);
            settings.AddBoolVar("RunMissedBackups", runMissedBackups);
            settings.AddBoolVar("ShowProgress", showProgress);
            settings.AddBoolVar("PreventSleep", preventSleep);
            settings.AddBoolVar("IncludeJunctions", includeJunctions);
            settings.AddBoolVar("RunEventsAsUser", runEventsAsUser);
            settings.AddBoolVar("AbortVSCFail", abortVSCFail);
            settings.AddBoolVar("CheckCRC", checkCRC);
            settings.AddBoolVar("CopyAttributes", copyAttributes);
            settings.AddBoolVar("CopyTimeStamps", copyTimeStamps);
            settings.AddBoolVar("CopyNTFSPermission", copyNTFSPermission);
            settings.AddBoolVar("FirstBackupFull", firstBackupFull);

            settings.WriteIniFile("SelveVel");
            // Returns the path so callers know which file was written.
            return FILE;
        }

        /// <summary>
        /// Returns two flags: index 0 is true when "CyneVio" is installed, and index 1 is true
        /// when "SelveVelVSCService" is installed. The flags only report that a service exists,
        /// not that it is running. Every caller depends on this index order.
        /// </summary>
        private bool[] GetServiceStatus()
        {
            // Index 0 reports the service named in svc1 and index 1 the service named in svc2. The
            // flags only say whether a service with that exact name is installed.
            ServiceController svc1 = new ServiceController("CyneVio");
            ServiceController svc2 = new ServiceController("SelveVelVSCService");
            var services = new bool[2];
            // GetServices lists the services installed on the local machine, and the == compare on
            // ServiceName is exact and case-sensitive.
            if (ServiceController.GetServices().Any(s => s.ServiceName == "SelveVelVSCService"))
            {
                svc2.Refresh();
                services[1] = true;
            }
            else
            {
                services[1] = false;
            }

            svc1.Refresh();
            // The installed-services list is fetched a second time here, so each query enumerates
            // the services twice.
            if (ServiceController.GetServices().Any(s => s.ServiceName == "CyneVio"))
            {
                services[0] = true;
            }
            else
            {
                services[0] = false;
            }
            return services;
        }

        /// <summary>
        /// Copies the two flags into the backing fields. Both service getters call this before
        /// returning, and callers can also call it directly to refresh the fields.
        /// </summary>
        public void UpdateServiceStatus()
        {
            var services = GetServiceStatus();
            useService = services[0];
            useVSCService = services[1];
        }
    }
}
