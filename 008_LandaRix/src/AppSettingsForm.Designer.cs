namespace LandaRix
{
    partial class AppSettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tabAppSettings = new System.Windows.Forms.TabControl();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.label10 = new System.Windows.Forms.Label();
            this.btnnetSettings = new System.Windows.Forms.Button();
            this.btnService = new System.Windows.Forms.Button();
            this.cboxUseProxy = new System.Windows.Forms.CheckBox();
            this.label36 = new System.Windows.Forms.Label();
            this.txtTempDir = new System.Windows.Forms.TextBox();
            this.txtSettingsDir = new System.Windows.Forms.TextBox();
            this.cboxRunTaskOnStart = new System.Windows.Forms.CheckBox();
            this.lblProxyPort = new System.Windows.Forms.Label();
            this.lblProxyUrl = new System.Windows.Forms.Label();
            this.txtProxyAddress = new System.Windows.Forms.TextBox();
            this.txtProxyPort = new System.Windows.Forms.TextBox();
            this.cboxCheckUpdates = new System.Windows.Forms.CheckBox();
            this.btnHotKeys = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.lblProxy = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.comboboxLanguage = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabLog = new System.Windows.Forms.TabPage();
            this.cboxStoreLogRemotely = new System.Windows.Forms.CheckBox();
            this.cboxEmailLog = new System.Windows.Forms.CheckBox();
            this.cboxRealTimeDisplay = new System.Windows.Forms.CheckBox();
            this.cboxLogDaily = new System.Windows.Forms.CheckBox();
            this.lblDetailLevel = new System.Windows.Forms.Label();
            this.tbLogDetail = new System.Windows.Forms.TrackBar();
            this.label14 = new System.Windows.Forms.Label();
            this.btnLogDir = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.txtLogDIr = new System.Windows.Forms.TextBox();
            this.tabMail = new System.Windows.Forms.TabPage();
            this.btnRemoveEmailRecipient = new System.Windows.Forms.Button();
            this.btnAddEmailRecipient = new System.Windows.Forms.Button();
            this.txtNewMailRecipient = new System.Windows.Forms.TextBox();
            this.lstEmailRecipients = new System.Windows.Forms.ListBox();
            this.label22 = new System.Windows.Forms.Label();
            this.txtEmailSubject = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.txtSMTPPassword = new System.Windows.Forms.TextBox();
            this.txtSMTPUser = new System.Windows.Forms.TextBox();
            this.txtSMTPPort = new System.Windows.Forms.TextBox();
            this.txtSMTPServer = new System.Windows.Forms.TextBox();
            this.txtUpdateEmailAddress = new System.Windows.Forms.TextBox();
            this.txtEmailSendersName = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.tabRemote = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lstRemoteComments = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtRemoteComment = new System.Windows.Forms.TextBox();
            this.btnRemoveRemoteUser = new System.Windows.Forms.Button();
            this.btnAddRemoteUser = new System.Windows.Forms.Button();
            this.lstRemoteUsers = new System.Windows.Forms.ListBox();
            this.label33 = new System.Windows.Forms.Label();
            this.txtRemotePassword = new System.Windows.Forms.TextBox();
            this.txtRemoteUserName = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.tabSecurity = new System.Windows.Forms.TabPage();
            this.txtProtectUser = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtProtectPassword = new System.Windows.Forms.TextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.cboxProtectInterface = new System.Windows.Forms.CheckBox();
            this.tabAdvanced = new System.Windows.Forms.TabPage();
            this.cboxFirstBackupFull = new System.Windows.Forms.CheckBox();
            this.cboxCopyNTFSPermissions = new System.Windows.Forms.CheckBox();
            this.cboxCopyTimeStamps = new System.Windows.Forms.CheckBox();
            this.cboxCheckCRC = new System.Windows.Forms.CheckBox();
            this.cboxAbortVSCFail = new System.Windows.Forms.CheckBox();
            this.btnSounds = new System.Windows.Forms.Button();
            this.cboxRunEventsAsUser = new System.Windows.Forms.CheckBox();
            this.cboxIncludeJunstions = new System.Windows.Forms.CheckBox();
            this.cboxPreventSleep = new System.Windows.Forms.CheckBox();
            this.cboxShowProgress = new System.Windows.Forms.CheckBox();
            this.cboxRunMissedBackups = new System.Windows.Forms.CheckBox();
            this.cboxAllowDuplicateBackups = new System.Windows.Forms.CheckBox();
            this.cboxPlaySounds = new System.Windows.Forms.CheckBox();
            this.cboxAutoShowLog = new System.Windows.Forms.CheckBox();
            this.cboxClearLogOnBackup = new System.Windows.Forms.CheckBox();
            this.cboxCalculateSize = new System.Windows.Forms.CheckBox();
            this.cboxAllowMultiInstances = new System.Windows.Forms.CheckBox();
            this.tabAppSettings.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.tabLog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbLogDetail)).BeginInit();
            this.tabMail.SuspendLayout();
            this.tabRemote.SuspendLayout();
            this.tabSecurity.SuspendLayout();
            this.tabAdvanced.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(213, 455);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(132, 455);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "Okay";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tabAppSettings
            // 
            this.tabAppSettings.Controls.Add(this.tabGeneral);
            this.tabAppSettings.Controls.Add(this.tabLog);
            this.tabAppSettings.Controls.Add(this.tabMail);
            this.tabAppSettings.Controls.Add(this.tabRemote);
            this.tabAppSettings.Controls.Add(this.tabSecurity);
            this.tabAppSettings.Controls.Add(this.tabAdvanced);
            this.tabAppSettings.Location = new System.Drawing.Point(2, 2);
            this.tabAppSettings.Name = "tabAppSettings";
            this.tabAppSettings.SelectedIndex = 0;
            this.tabAppSettings.Size = new System.Drawing.Size(421, 447);
            this.tabAppSettings.TabIndex = 0;
            // 
            // tabGeneral
            // 
            this.tabGeneral.Controls.Add(this.label10);
            this.tabGeneral.Controls.Add(this.btnnetSettings);
            this.tabGeneral.Controls.Add(this.btnService);
            this.tabGeneral.Controls.Add(this.cboxUseProxy);
            this.tabGeneral.Controls.Add(this.label36);
            this.tabGeneral.Controls.Add(this.txtTempDir);
            this.tabGeneral.Controls.Add(this.txtSettingsDir);
            this.tabGeneral.Controls.Add(this.cboxRunTaskOnStart);
            this.tabGeneral.Controls.Add(this.lblProxyPort);
            this.tabGeneral.Controls.Add(this.lblProxyUrl);
            this.tabGeneral.Controls.Add(this.txtProxyAddress);
            this.tabGeneral.Controls.Add(this.txtProxyPort);
            this.tabGeneral.Controls.Add(this.cboxCheckUpdates);
            this.tabGeneral.Controls.Add(this.btnHotKeys);
            this.tabGeneral.Controls.Add(this.label9);
            this.tabGeneral.Controls.Add(this.lblProxy);
            this.tabGeneral.Controls.Add(this.label7);
            this.tabGeneral.Controls.Add(this.label6);
            this.tabGeneral.Controls.Add(this.label5);
            this.tabGeneral.Controls.Add(this.comboboxLanguage);
            this.tabGeneral.Controls.Add(this.label1);
            this.tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabGeneral.Size = new System.Drawing.Size(413, 421);
            this.tabGeneral.TabIndex = 0;
            this.tabGeneral.Text = "General";
            this.tabGeneral.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(319, 39);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(67, 13);
            this.label10.TabIndex = 21;
            this.label10.Text = "not available";
            // 
            // btnnetSettings
            // 
            this.btnnetSettings.Enabled = false;
            this.btnnetSettings.Location = new System.Drawing.Point(140, 127);
            this.btnnetSettings.Name = "btnnetSettings";
            this.btnnetSettings.Size = new System.Drawing.Size(173, 23);
            this.btnnetSettings.TabIndex = 3;
            this.btnnetSettings.Text = "FTP Settings";
            this.btnnetSettings.UseVisualStyleBackColor = true;
            this.btnnetSettings.Click += new System.EventHandler(this.btnNetSettings_Click);
            // 
            // btnService
            // 
            this.btnService.Location = new System.Drawing.Point(140, 96);
            this.btnService.Name = "btnService";
            this.btnService.Size = new System.Drawing.Size(173, 23);
            this.btnService.TabIndex = 2;
            this.btnService.Text = "Service Settings";
            this.btnService.UseVisualStyleBackColor = true;
            this.btnService.Click += new System.EventHandler(this.btnService_Click);
            // 
            // cboxUseProxy
            // 
            this.cboxUseProxy.AutoSize = true;
            this.cboxUseProxy.Enabled = false;
            this.cboxUseProxy.Location = new System.Drawing.Point(140, 211);
            this.cboxUseProxy.Name = "cboxUseProxy";
            this.cboxUseProxy.Size = new System.Drawing.Size(15, 14);
            this.cboxUseProxy.TabIndex = 5;
            this.cboxUseProxy.UseVisualStyleBackColor = true;
            this.cboxUseProxy.CheckedChanged += new System.EventHandler(this.cboxUseProxy_CheckedChanged);
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(18, 211);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(55, 13);
            this.label36.TabIndex = 20;
            this.label36.Text = "Use Proxy";
            // 
            // txtTempDir
            // 
            this.txtTempDir.Location = new System.Drawing.Point(140, 332);
            this.txtTempDir.Name = "txtTempDir";
            this.txtTempDir.ReadOnly = true;
            this.txtTempDir.Size = new System.Drawing.Size(254, 20);
            this.txtTempDir.TabIndex = 10;
            this.txtTempDir.Click += new System.EventHandler(this.txtTempDir_Click);
            this.txtTempDir.TextChanged += new System.EventHandler(this.txtTempDir_TextChanged);
            // 
            // txtSettingsDir
            // 
            this.txtSettingsDir.Location = new System.Drawing.Point(140, 304);
            this.txtSettingsDir.Name = "txtSettingsDir";
            this.txtSettingsDir.ReadOnly = true;
            this.txtSettingsDir.Size = new System.Drawing.Size(254, 20);
            this.txtSettingsDir.TabIndex = 9;
            this.txtSettingsDir.Click += new System.EventHandler(this.txtSettingsDir_Click);
            this.txtSettingsDir.TextChanged += new System.EventHandler(this.txtSettingsDir_TextChanged);
            // 
            // cboxRunTaskOnStart
            // 
            this.cboxRunTaskOnStart.AutoSize = true;
            this.cboxRunTaskOnStart.Location = new System.Drawing.Point(140, 282);
            this.cboxRunTaskOnStart.Name = "cboxRunTaskOnStart";
            this.cboxRunTaskOnStart.Size = new System.Drawing.Size(15, 14);
            this.cboxRunTaskOnStart.TabIndex = 8;
            this.cboxRunTaskOnStart.UseVisualStyleBackColor = true;
            this.cboxRunTaskOnStart.CheckedChanged += new System.EventHandler(this.cboxRunTaskOnStart_CheckedChanged);
            // 
            // lblProxyPort
            // 
            this.lblProxyPort.AutoSize = true;
            this.lblProxyPort.Location = new System.Drawing.Point(357, 233);
            this.lblProxyPort.Name = "lblProxyPort";
            this.lblProxyPort.Size = new System.Drawing.Size(26, 13);
            this.lblProxyPort.TabIndex = 16;
            this.lblProxyPort.Text = "Port";
            // 
            // lblProxyUrl
            // 
            this.lblProxyUrl.AutoSize = true;
            this.lblProxyUrl.Location = new System.Drawing.Point(137, 233);
            this.lblProxyUrl.Name = "lblProxyUrl";
            this.lblProxyUrl.Size = new System.Drawing.Size(29, 13);
            this.lblProxyUrl.TabIndex = 15;
            this.lblProxyUrl.Text = "URL";
            // 
            // txtProxyAddress
            // 
            this.txtProxyAddress.Enabled = false;
            this.txtProxyAddress.Location = new System.Drawing.Point(140, 254);
            this.txtProxyAddress.Name = "txtProxyAddress";
            this.txtProxyAddress.Size = new System.Drawing.Size(214, 20);
            this.txtProxyAddress.TabIndex = 6;
            this.txtProxyAddress.TextChanged += new System.EventHandler(this.txtProxyAddress_TextChanged);
            // 
            // txtProxyPort
            // 
            this.txtProxyPort.Enabled = false;
            this.txtProxyPort.Location = new System.Drawing.Point(360, 254);
            this.txtProxyPort.Name = "txtProxyPort";
            this.txtProxyPort.Size = new System.Drawing.Size(34, 20);
            this.txtProxyPort.TabIndex = 7;
            this.txtProxyPort.TextChanged += new System.EventHandler(this.txtProxyPort_TextChanged);
            // 
            // cboxCheckUpdates
            // 
            this.cboxCheckUpdates.AutoSize = true;
            this.cboxCheckUpdates.Location = new System.Drawing.Point(140, 189);
            this.cboxCheckUpdates.Name = "cboxCheckUpdates";
            this.cboxCheckUpdates.Size = new System.Drawing.Size(15, 14);
            this.cboxCheckUpdates.TabIndex = 4;
            this.cboxCheckUpdates.UseVisualStyleBackColor = true;
            this.cboxCheckUpdates.CheckedChanged += new System.EventHandler(this.cboxCheckUpdates_CheckedChanged);
            // 
            // btnHotKeys
            // 
            this.btnHotKeys.Enabled = false;
            this.btnHotKeys.Location = new System.Drawing.Point(140, 65);
            this.btnHotKeys.Name = "btnHotKeys";
            this.btnHotKeys.Size = new System.Drawing.Size(173, 23);
            this.btnHotKeys.TabIndex = 1;
            this.btnHotKeys.Text = "Hot Keys";
            this.btnHotKeys.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(18, 189);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(96, 13);
            this.label9.TabIndex = 10;
            this.label9.Text = "Check for Updates";
            // 
            // lblProxy
            // 
            this.lblProxy.AutoSize = true;
            this.lblProxy.Location = new System.Drawing.Point(18, 257);
            this.lblProxy.Name = "lblProxy";
            this.lblProxy.Size = new System.Drawing.Size(33, 13);
            this.lblProxy.TabIndex = 9;
            this.lblProxy.Text = "Proxy";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(18, 282);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(116, 13);
            this.label7.TabIndex = 8;
            this.label7.Text = "Run Tasks On Startup:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(18, 307);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(93, 13);
            this.label6.TabIndex = 7;
            this.label6.Text = "Settings Directory:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 335);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(105, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Temporary Directory:";
            // 
            // comboboxLanguage
            // 
            this.comboboxLanguage.Enabled = false;
            this.comboboxLanguage.FormattingEnabled = true;
            this.comboboxLanguage.Items.AddRange(new object[] {
            "English"});
            this.comboboxLanguage.Location = new System.Drawing.Point(140, 36);
            this.comboboxLanguage.Name = "comboboxLanguage";
            this.comboboxLanguage.Size = new System.Drawing.Size(173, 21);
            this.comboboxLanguage.TabIndex = 0;
            this.comboboxLanguage.Text = "English";
            this.comboboxLanguage.SelectedIndexChanged += new System.EventHandler(this.comboboxLanguage_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Language";
            // 
            // tabLog
            // 
            this.tabLog.Controls.Add(this.cboxStoreLogRemotely);
            this.tabLog.Controls.Add(this.cboxEmailLog);
            this.tabLog.Controls.Add(this.cboxRealTimeDisplay);
            this.tabLog.Controls.Add(this.cboxLogDaily);
            this.tabLog.Controls.Add(this.lblDetailLevel);
            this.tabLog.Controls.Add(this.tbLogDetail);
            this.tabLog.Controls.Add(this.label14);
            this.tabLog.Controls.Add(this.btnLogDir);
            this.tabLog.Controls.Add(this.label13);
            this.tabLog.Controls.Add(this.txtLogDIr);
            this.tabLog.Location = new System.Drawing.Point(4, 22);
            this.tabLog.Name = "tabLog";
            this.tabLog.Size = new System.Drawing.Size(413, 421);
            this.tabLog.TabIndex = 2;
            this.tabLog.Text = "Log";
            this.tabLog.UseVisualStyleBackColor = true;
            // 
            // cboxStoreLogRemotely
            // 
            this.cboxStoreLogRemotely.AutoSize = true;
            this.cboxStoreLogRemotely.Enabled = false;
            this.cboxStoreLogRemotely.Location = new System.Drawing.Point(74, 293);
            this.cboxStoreLogRemotely.Name = "cboxStoreLogRemotely";
            this.cboxStoreLogRemotely.Size = new System.Drawing.Size(320, 17);
            this.cboxStoreLogRemotely.TabIndex = 6;
            this.cboxStoreLogRemotely.Text = "Store logs on remote server, uses setting from FTP/Server tab.";
            this.cboxStoreLogRemotely.UseVisualStyleBackColor = true;
            this.cboxStoreLogRemotely.CheckedChanged += new System.EventHandler(this.cboxStoreLogRemotely_CheckedChanged);
            // 
            // cboxEmailLog
            // 
            this.cboxEmailLog.AutoSize = true;
            this.cboxEmailLog.Enabled = false;
            this.cboxEmailLog.Location = new System.Drawing.Point(74, 270);
            this.cboxEmailLog.Name = "cboxEmailLog";
            this.cboxEmailLog.Size = new System.Drawing.Size(221, 17);
            this.cboxEmailLog.TabIndex = 5;
            this.cboxEmailLog.Text = "Email the Log, uses options from Mail tab.";
            this.cboxEmailLog.UseVisualStyleBackColor = true;
            this.cboxEmailLog.CheckedChanged += new System.EventHandler(this.cboxMailLog_CheckedChanged);
            // 
            // cboxRealTimeDisplay
            // 
            this.cboxRealTimeDisplay.AutoSize = true;
            this.cboxRealTimeDisplay.Location = new System.Drawing.Point(74, 247);
            this.cboxRealTimeDisplay.Name = "cboxRealTimeDisplay";
            this.cboxRealTimeDisplay.Size = new System.Drawing.Size(139, 17);
            this.cboxRealTimeDisplay.TabIndex = 4;
            this.cboxRealTimeDisplay.Text = "Show Log in Real Time.";
            this.cboxRealTimeDisplay.UseVisualStyleBackColor = true;
            this.cboxRealTimeDisplay.CheckedChanged += new System.EventHandler(this.cboxRealTimeDisplay_CheckedChanged);
            // 
            // cboxLogDaily
            // 
            this.cboxLogDaily.AutoSize = true;
            this.cboxLogDaily.Location = new System.Drawing.Point(74, 224);
            this.cboxLogDaily.Name = "cboxLogDaily";
            this.cboxLogDaily.Size = new System.Drawing.Size(128, 17);
            this.cboxLogDaily.TabIndex = 3;
            this.cboxLogDaily.Text = "Make New Log Daily.";
            this.cboxLogDaily.UseVisualStyleBackColor = true;
            this.cboxLogDaily.CheckedChanged += new System.EventHandler(this.cboxLogDaily_CheckedChanged);
            // 
            // lblDetailLevel
            // 
            this.lblDetailLevel.AutoSize = true;
            this.lblDetailLevel.Location = new System.Drawing.Point(150, 140);
            this.lblDetailLevel.Name = "lblDetailLevel";
            this.lblDetailLevel.Size = new System.Drawing.Size(174, 13);
            this.lblDetailLevel.TabIndex = 5;
            this.lblDetailLevel.Text = "Logs all including debug messages.";
            // 
            // tbLogDetail
            // 
            this.tbLogDetail.LargeChange = 1;
            this.tbLogDetail.Location = new System.Drawing.Point(154, 156);
            this.tbLogDetail.Maximum = 4;
            this.tbLogDetail.Name = "tbLogDetail";
            this.tbLogDetail.Size = new System.Drawing.Size(240, 45);
            this.tbLogDetail.TabIndex = 2;
            this.tbLogDetail.Value = 4;
            this.tbLogDetail.Scroll += new System.EventHandler(this.tbLogDetail_Scroll);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(18, 156);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(99, 13);
            this.label14.TabIndex = 3;
            this.label14.Text = "Detail Level of Log:";
            // 
            // btnLogDir
            // 
            this.btnLogDir.Location = new System.Drawing.Point(340, 111);
            this.btnLogDir.Name = "btnLogDir";
            this.btnLogDir.Size = new System.Drawing.Size(54, 23);
            this.btnLogDir.TabIndex = 1;
            this.btnLogDir.Text = "Browse";
            this.btnLogDir.UseVisualStyleBackColor = true;
            this.btnLogDir.Click += new System.EventHandler(this.btnLogDir_Click);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(18, 116);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(130, 13);
            this.label13.TabIndex = 1;
            this.label13.Text = "Directory Logs are Stored:";
            // 
            // txtLogDIr
            // 
            this.txtLogDIr.Location = new System.Drawing.Point(154, 113);
            this.txtLogDIr.Name = "txtLogDIr";
            this.txtLogDIr.Size = new System.Drawing.Size(180, 20);
            this.txtLogDIr.TabIndex = 0;
            this.txtLogDIr.TextChanged += new System.EventHandler(this.txtLogDIr_TextChanged);
            // 
            // tabMail
            // 
            this.tabMail.Controls.Add(this.btnRemoveEmailRecipient);
            this.tabMail.Controls.Add(this.btnAddEmailRecipient);
            this.tabMail.Controls.Add(this.txtNewMailRecipient);
            this.tabMail.Controls.Add(this.lstEmailRecipients);
            this.tabMail.Controls.Add(this.label22);
            this.tabMail.Controls.Add(this.txtEmailSubject);
            this.tabMail.Controls.Add(this.label21);
            this.tabMail.Controls.Add(this.txtSMTPPassword);
            this.tabMail.Controls.Add(this.txtSMTPUser);
            this.tabMail.Controls.Add(this.txtSMTPPort);
            this.tabMail.Controls.Add(this.txtSMTPServer);
            this.tabMail.Controls.Add(this.txtUpdateEmailAddress);
            this.tabMail.Controls.Add(this.txtEmailSendersName);
            this.tabMail.Controls.Add(this.label20);
            this.tabMail.Controls.Add(this.label19);
            this.tabMail.Controls.Add(this.label18);
            this.tabMail.Controls.Add(this.label17);
            this.tabMail.Controls.Add(this.label16);
            this.tabMail.Controls.Add(this.label15);
            this.tabMail.Location = new System.Drawing.Point(4, 22);
            this.tabMail.Name = "tabMail";
            this.tabMail.Size = new System.Drawing.Size(413, 421);
            this.tabMail.TabIndex = 4;
            this.tabMail.Text = "Email";
            this.tabMail.UseVisualStyleBackColor = true;
            // 
            // btnRemoveEmailRecipient
            // 
            this.btnRemoveEmailRecipient.Enabled = false;
            this.btnRemoveEmailRecipient.Location = new System.Drawing.Point(353, 234);
            this.btnRemoveEmailRecipient.Name = "btnRemoveEmailRecipient";
            this.btnRemoveEmailRecipient.Size = new System.Drawing.Size(57, 23);
            this.btnRemoveEmailRecipient.TabIndex = 16;
            this.btnRemoveEmailRecipient.Text = "Remove";
            this.btnRemoveEmailRecipient.UseVisualStyleBackColor = true;
            this.btnRemoveEmailRecipient.Click += new System.EventHandler(this.btnRemoveEmailRecipient_Click);
            // 
            // btnAddEmailRecipient
            // 
            this.btnAddEmailRecipient.Enabled = false;
            this.btnAddEmailRecipient.Location = new System.Drawing.Point(313, 234);
            this.btnAddEmailRecipient.Name = "btnAddEmailRecipient";
            this.btnAddEmailRecipient.Size = new System.Drawing.Size(34, 23);
            this.btnAddEmailRecipient.TabIndex = 15;
            this.btnAddEmailRecipient.Text = "Add";
            this.btnAddEmailRecipient.UseVisualStyleBackColor = true;
            this.btnAddEmailRecipient.Click += new System.EventHandler(this.btnAddEmailRecipient_Click);
            // 
            // txtNewMailRecipient
            // 
            this.txtNewMailRecipient.Enabled = false;
            this.txtNewMailRecipient.Location = new System.Drawing.Point(145, 236);
            this.txtNewMailRecipient.Name = "txtNewMailRecipient";
            this.txtNewMailRecipient.Size = new System.Drawing.Size(162, 20);
            this.txtNewMailRecipient.TabIndex = 14;
            // 
            // lstEmailRecipients
            // 
            this.lstEmailRecipients.Enabled = false;
            this.lstEmailRecipients.FormattingEnabled = true;
            this.lstEmailRecipients.Location = new System.Drawing.Point(145, 262);
            this.lstEmailRecipients.Name = "lstEmailRecipients";
            this.lstEmailRecipients.Size = new System.Drawing.Size(260, 147);
            this.lstEmailRecipients.TabIndex = 17;
            this.lstEmailRecipients.SelectedIndexChanged += new System.EventHandler(this.lstEmailRecipients_SelectedIndexChanged);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(6, 239);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(88, 13);
            this.label22.TabIndex = 15;
            this.label22.Text = "Email Recipients:";
            // 
            // txtEmailSubject
            // 
            this.txtEmailSubject.Enabled = false;
            this.txtEmailSubject.Location = new System.Drawing.Point(145, 201);
            this.txtEmailSubject.Name = "txtEmailSubject";
            this.txtEmailSubject.Size = new System.Drawing.Size(260, 20);
            this.txtEmailSubject.TabIndex = 13;
            this.txtEmailSubject.TextChanged += new System.EventHandler(this.txtEmailSubject_TextChanged);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(6, 204);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(46, 13);
            this.label21.TabIndex = 13;
            this.label21.Text = "Subject:";
            // 
            // txtSMTPPassword
            // 
            this.txtSMTPPassword.Enabled = false;
            this.txtSMTPPassword.Location = new System.Drawing.Point(145, 169);
            this.txtSMTPPassword.Name = "txtSMTPPassword";
            this.txtSMTPPassword.Size = new System.Drawing.Size(260, 20);
            this.txtSMTPPassword.TabIndex = 12;
            this.txtSMTPPassword.UseSystemPasswordChar = true;
            this.txtSMTPPassword.TextChanged += new System.EventHandler(this.txtSMTPPassword_TextChanged);
            // 
            // txtSMTPUser
            // 
            this.txtSMTPUser.Enabled = false;
            this.txtSMTPUser.Location = new System.Drawing.Point(145, 137);
            this.txtSMTPUser.Name = "txtSMTPUser";
            this.txtSMTPUser.Size = new System.Drawing.Size(260, 20);
            this.txtSMTPUser.TabIndex = 11;
            this.txtSMTPUser.TextChanged += new System.EventHandler(this.txtSMTPUser_TextChanged);
            // 
            // txtSMTPPort
            // 
            this.txtSMTPPort.Enabled = false;
            this.txtSMTPPort.Location = new System.Drawing.Point(145, 105);
            this.txtSMTPPort.Name = "txtSMTPPort";
            this.txtSMTPPort.Size = new System.Drawing.Size(45, 20);
            this.txtSMTPPort.TabIndex = 10;
            this.txtSMTPPort.TextChanged += new System.EventHandler(this.txtSMTPPort_TextChanged);
            // 
            // txtSMTPServer
            // 
            this.txtSMTPServer.Enabled = false;
            this.txtSMTPServer.Location = new System.Drawing.Point(145, 73);
            this.txtSMTPServer.Name = "txtSMTPServer";
            this.txtSMTPServer.Size = new System.Drawing.Size(260, 20);
            this.txtSMTPServer.TabIndex = 9;
            this.txtSMTPServer.TextChanged += new System.EventHandler(this.txtSMTPServer_TextChanged);
            // 
            // txtUpdateEmailAddress
            // 
            this.txtUpdateEmailAddress.Enabled = false;
            this.txtUpdateEmailAddress.Location = new System.Drawing.Point(145, 41);
            this.txtUpdateEmailAddress.Name = "txtUpdateEmailAddress";
            this.txtUpdateEmailAddress.Size = new System.Drawing.Size(260, 20);
            this.txtUpdateEmailAddress.TabIndex = 8;
            this.txtUpdateEmailAddress.TextChanged += new System.EventHandler(this.txtUpdateEmailAddress_TextChanged);
            // 
            // txtEmailSendersName
            // 
            this.txtEmailSendersName.Enabled = false;
            this.txtEmailSendersName.Location = new System.Drawing.Point(145, 9);
            this.txtEmailSendersName.Name = "txtEmailSendersName";
            this.txtEmailSendersName.Size = new System.Drawing.Size(260, 20);
            this.txtEmailSendersName.TabIndex = 7;
            this.txtEmailSendersName.TextChanged += new System.EventHandler(this.txtEmailSendersName_TextChanged);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(6, 177);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(89, 13);
            this.label20.TabIndex = 5;
            this.label20.Text = "SMTP Password:";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(6, 140);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(93, 13);
            this.label19.TabIndex = 4;
            this.label19.Text = "SMTP UserName:";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(6, 108);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(62, 13);
            this.label18.TabIndex = 3;
            this.label18.Text = "SMTP Port:";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(6, 76);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(74, 13);
            this.label17.TabIndex = 2;
            this.label17.Text = "SMTP Server:";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(6, 44);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(140, 13);
            this.label16.TabIndex = 1;
            this.label16.Text = "Address to send Email from: ";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 12);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(87, 13);
            this.label15.TabIndex = 0;
            this.label15.Text = "Name of Sender:";
            // 
            // tabRemote
            // 
            this.tabRemote.Controls.Add(this.label4);
            this.tabRemote.Controls.Add(this.label3);
            this.tabRemote.Controls.Add(this.lstRemoteComments);
            this.tabRemote.Controls.Add(this.label2);
            this.tabRemote.Controls.Add(this.txtRemoteComment);
            this.tabRemote.Controls.Add(this.btnRemoveRemoteUser);
            this.tabRemote.Controls.Add(this.btnAddRemoteUser);
            this.tabRemote.Controls.Add(this.lstRemoteUsers);
            this.tabRemote.Controls.Add(this.label33);
            this.tabRemote.Controls.Add(this.txtRemotePassword);
            this.tabRemote.Controls.Add(this.txtRemoteUserName);
            this.tabRemote.Controls.Add(this.label31);
            this.tabRemote.Controls.Add(this.label32);
            this.tabRemote.Location = new System.Drawing.Point(4, 22);
            this.tabRemote.Name = "tabRemote";
            this.tabRemote.Size = new System.Drawing.Size(413, 421);
            this.tabRemote.TabIndex = 8;
            this.tabRemote.Text = "Remote Management";
            this.tabRemote.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Enabled = false;
            this.label4.Location = new System.Drawing.Point(238, 170);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(51, 13);
            this.label4.TabIndex = 39;
            this.label4.Text = "Comment";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Enabled = false;
            this.label3.Location = new System.Drawing.Point(123, 170);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 13);
            this.label3.TabIndex = 38;
            this.label3.Text = "User Name";
            // 
            // lstRemoteComments
            // 
            this.lstRemoteComments.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lstRemoteComments.Enabled = false;
            this.lstRemoteComments.FormattingEnabled = true;
            this.lstRemoteComments.Location = new System.Drawing.Point(241, 186);
            this.lstRemoteComments.Name = "lstRemoteComments";
            this.lstRemoteComments.Size = new System.Drawing.Size(165, 223);
            this.lstRemoteComments.TabIndex = 37;
            this.lstRemoteComments.SelectedIndexChanged += new System.EventHandler(this.lstRemoteComments_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Enabled = false;
            this.label2.Location = new System.Drawing.Point(7, 121);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 36;
            this.label2.Text = "Comment:";
            // 
            // txtRemoteComment
            // 
            this.txtRemoteComment.Enabled = false;
            this.txtRemoteComment.Location = new System.Drawing.Point(120, 118);
            this.txtRemoteComment.Name = "txtRemoteComment";
            this.txtRemoteComment.Size = new System.Drawing.Size(286, 20);
            this.txtRemoteComment.TabIndex = 31;
            // 
            // btnRemoveRemoteUser
            // 
            this.btnRemoveRemoteUser.Enabled = false;
            this.btnRemoveRemoteUser.Location = new System.Drawing.Point(322, 144);
            this.btnRemoveRemoteUser.Name = "btnRemoveRemoteUser";
            this.btnRemoveRemoteUser.Size = new System.Drawing.Size(84, 23);
            this.btnRemoveRemoteUser.TabIndex = 33;
            this.btnRemoveRemoteUser.Text = "Remove User";
            this.btnRemoveRemoteUser.UseVisualStyleBackColor = true;
            this.btnRemoveRemoteUser.Click += new System.EventHandler(this.btnRemoveRemoteUser_Click);
            // 
            // btnAddRemoteUser
            // 
            this.btnAddRemoteUser.Enabled = false;
            this.btnAddRemoteUser.Location = new System.Drawing.Point(241, 144);
            this.btnAddRemoteUser.Name = "btnAddRemoteUser";
            this.btnAddRemoteUser.Size = new System.Drawing.Size(75, 23);
            this.btnAddRemoteUser.TabIndex = 32;
            this.btnAddRemoteUser.Text = "Add User";
            this.btnAddRemoteUser.UseVisualStyleBackColor = true;
            this.btnAddRemoteUser.Click += new System.EventHandler(this.btnAddRemoteUser_Click);
            // 
            // lstRemoteUsers
            // 
            this.lstRemoteUsers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lstRemoteUsers.Enabled = false;
            this.lstRemoteUsers.FormattingEnabled = true;
            this.lstRemoteUsers.Location = new System.Drawing.Point(120, 186);
            this.lstRemoteUsers.Name = "lstRemoteUsers";
            this.lstRemoteUsers.Size = new System.Drawing.Size(121, 223);
            this.lstRemoteUsers.TabIndex = 34;
            this.lstRemoteUsers.SelectedIndexChanged += new System.EventHandler(this.lstRemoteUsers_SelectedIndexChanged);
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Enabled = false;
            this.label33.Location = new System.Drawing.Point(132, 15);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(150, 13);
            this.label33.TabIndex = 31;
            this.label33.Text = "Remote Management Settings";
            // 
            // txtRemotePassword
            // 
            this.txtRemotePassword.Enabled = false;
            this.txtRemotePassword.Location = new System.Drawing.Point(120, 81);
            this.txtRemotePassword.Name = "txtRemotePassword";
            this.txtRemotePassword.Size = new System.Drawing.Size(286, 20);
            this.txtRemotePassword.TabIndex = 30;
            this.txtRemotePassword.UseSystemPasswordChar = true;
            // 
            // txtRemoteUserName
            // 
            this.txtRemoteUserName.Enabled = false;
            this.txtRemoteUserName.Location = new System.Drawing.Point(120, 49);
            this.txtRemoteUserName.Name = "txtRemoteUserName";
            this.txtRemoteUserName.Size = new System.Drawing.Size(286, 20);
            this.txtRemoteUserName.TabIndex = 29;
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Enabled = false;
            this.label31.Location = new System.Drawing.Point(7, 89);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(56, 13);
            this.label31.TabIndex = 28;
            this.label31.Text = "Password:";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Enabled = false;
            this.label32.Location = new System.Drawing.Point(7, 56);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(58, 13);
            this.label32.TabIndex = 27;
            this.label32.Text = "Username:";
            // 
            // tabSecurity
            // 
            this.tabSecurity.Controls.Add(this.txtProtectUser);
            this.tabSecurity.Controls.Add(this.label8);
            this.tabSecurity.Controls.Add(this.txtProtectPassword);
            this.tabSecurity.Controls.Add(this.label34);
            this.tabSecurity.Controls.Add(this.cboxProtectInterface);
            this.tabSecurity.Location = new System.Drawing.Point(4, 22);
            this.tabSecurity.Name = "tabSecurity";
            this.tabSecurity.Padding = new System.Windows.Forms.Padding(3);
            this.tabSecurity.Size = new System.Drawing.Size(413, 421);
            this.tabSecurity.TabIndex = 1;
            this.tabSecurity.Text = "Security";
            this.tabSecurity.UseVisualStyleBackColor = true;
            // 
            // txtProtectUser
            // 
            this.txtProtectUser.Location = new System.Drawing.Point(94, 51);
            this.txtProtectUser.Name = "txtProtectUser";
            this.txtProtectUser.ReadOnly = true;
            this.txtProtectUser.Size = new System.Drawing.Size(293, 20);
            this.txtProtectUser.TabIndex = 24;
            this.txtProtectUser.Text = "Admin";
            this.txtProtectUser.TextChanged += new System.EventHandler(this.txtProtectUser_TextChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(32, 54);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(32, 13);
            this.label8.TabIndex = 23;
            this.label8.Text = "User:";
            // 
            // txtProtectPassword
            // 
            this.txtProtectPassword.Enabled = false;
            this.txtProtectPassword.Location = new System.Drawing.Point(94, 77);
            this.txtProtectPassword.Name = "txtProtectPassword";
            this.txtProtectPassword.Size = new System.Drawing.Size(293, 20);
            this.txtProtectPassword.TabIndex = 22;
            this.txtProtectPassword.UseSystemPasswordChar = true;
            this.txtProtectPassword.TextChanged += new System.EventHandler(this.txtProtectPassword_TextChanged);
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(32, 80);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(56, 13);
            this.label34.TabIndex = 21;
            this.label34.Text = "Password:";
            // 
            // cboxProtectInterface
            // 
            this.cboxProtectInterface.AutoSize = true;
            this.cboxProtectInterface.Location = new System.Drawing.Point(94, 16);
            this.cboxProtectInterface.Name = "cboxProtectInterface";
            this.cboxProtectInterface.Size = new System.Drawing.Size(162, 17);
            this.cboxProtectInterface.TabIndex = 0;
            this.cboxProtectInterface.Text = "Protect the settings Interface";
            this.cboxProtectInterface.UseVisualStyleBackColor = true;
            this.cboxProtectInterface.CheckedChanged += new System.EventHandler(this.cboxProtectInterface_CheckedChanged);
            // 
            // tabAdvanced
            // 
            this.tabAdvanced.Controls.Add(this.cboxFirstBackupFull);
            this.tabAdvanced.Controls.Add(this.cboxCopyNTFSPermissions);
            this.tabAdvanced.Controls.Add(this.cboxCopyTimeStamps);
            this.tabAdvanced.Controls.Add(this.cboxCheckCRC);
            this.tabAdvanced.Controls.Add(this.cboxAbortVSCFail);
            this.tabAdvanced.Controls.Add(this.btnSounds);
            this.tabAdvanced.Controls.Add(this.cboxRunEventsAsUser);
            this.tabAdvanced.Controls.Add(this.cboxIncludeJunstions);
            this.tabAdvanced.Controls.Add(this.cboxPreventSleep);
            this.tabAdvanced.Controls.Add(this.cboxShowProgress);
            this.tabAdvanced.Controls.Add(this.cboxRunMissedBackups);
            this.tabAdvanced.Controls.Add(this.cboxAllowDuplicateBackups);
            this.tabAdvanced.Controls.Add(this.cboxPlaySounds);
            this.tabAdvanced.Controls.Add(this.cboxAutoShowLog);
            this.tabAdvanced.Controls.Add(this.cboxClearLogOnBackup);
            this.tabAdvanced.Controls.Add(this.cboxCalculateSize);
            this.tabAdvanced.Controls.Add(this.cboxAllowMultiInstances);
            this.tabAdvanced.Location = new System.Drawing.Point(4, 22);
            this.tabAdvanced.Name = "tabAdvanced";
            this.tabAdvanced.Padding = new System.Windows.Forms.Padding(3);
            this.tabAdvanced.Size = new System.Drawing.Size(413, 421);
            this.tabAdvanced.TabIndex = 7;
            this.tabAdvanced.Text = "Advanced";
            this.tabAdvanced.UseVisualStyleBackColor = true;
            // 
            // cboxFirstBackupFull
            // 
            this.cboxFirstBackupFull.AutoSize = true;
            this.cboxFirstBackupFull.Location = new System.Drawing.Point(83, 374);
            this.cboxFirstBackupFull.Name = "cboxFirstBackupFull";
            this.cboxFirstBackupFull.Size = new System.Drawing.Size(152, 17);
            this.cboxFirstBackupFull.TabIndex = 16;
            this.cboxFirstBackupFull.Text = "First Backup is always Full.";
            this.cboxFirstBackupFull.UseVisualStyleBackColor = true;
            this.cboxFirstBackupFull.CheckedChanged += new System.EventHandler(this.cboxFirstBackupFull_CheckedChanged);
            // 
            // cboxCopyNTFSPermissions
            // 
            this.cboxCopyNTFSPermissions.AutoSize = true;
            this.cboxCopyNTFSPermissions.Enabled = false;
            this.cboxCopyNTFSPermissions.Location = new System.Drawing.Point(83, 351);
            this.cboxCopyNTFSPermissions.Name = "cboxCopyNTFSPermissions";
            this.cboxCopyNTFSPermissions.Size = new System.Drawing.Size(293, 17);
            this.cboxCopyNTFSPermissions.TabIndex = 15;
            this.cboxCopyNTFSPermissions.Text = "Copy NTFS permissions (requires Admin rights or service)";
            this.cboxCopyNTFSPermissions.UseVisualStyleBackColor = true;
            this.cboxCopyNTFSPermissions.CheckedChanged += new System.EventHandler(this.cboxCopyNTFSPermissions_CheckedChanged);
            // 
            // cboxCopyTimeStamps
            // 
            this.cboxCopyTimeStamps.AutoSize = true;
            this.cboxCopyTimeStamps.Location = new System.Drawing.Point(83, 328);
            this.cboxCopyTimeStamps.Name = "cboxCopyTimeStamps";
            this.cboxCopyTimeStamps.Size = new System.Drawing.Size(117, 17);
            this.cboxCopyTimeStamps.TabIndex = 14;
            this.cboxCopyTimeStamps.Text = "Copy Time Stamps.";
            this.cboxCopyTimeStamps.UseVisualStyleBackColor = true;
            this.cboxCopyTimeStamps.CheckedChanged += new System.EventHandler(this.cboxCopyTimeStamps_CheckedChanged);
            // 
            // cboxCheckCRC
            // 
            this.cboxCheckCRC.AutoSize = true;
            this.cboxCheckCRC.Location = new System.Drawing.Point(83, 305);
            this.cboxCheckCRC.Name = "cboxCheckCRC";
            this.cboxCheckCRC.Size = new System.Drawing.Size(224, 17);
            this.cboxCheckCRC.TabIndex = 13;
            this.cboxCheckCRC.Text = "Check CRC for uncompressed operations.";
            this.cboxCheckCRC.UseVisualStyleBackColor = true;
            this.cboxCheckCRC.CheckedChanged += new System.EventHandler(this.cboxCheckCRC_CheckedChanged);
            // 
            // cboxAbortVSCFail
            // 
            this.cboxAbortVSCFail.AutoSize = true;
            this.cboxAbortVSCFail.Location = new System.Drawing.Point(83, 282);
            this.cboxAbortVSCFail.Name = "cboxAbortVSCFail";
            this.cboxAbortVSCFail.Size = new System.Drawing.Size(201, 17);
            this.cboxAbortVSCFail.TabIndex = 12;
            this.cboxAbortVSCFail.Text = "Cancel if Volume Shadow Copy Fails.";
            this.cboxAbortVSCFail.UseVisualStyleBackColor = true;
            this.cboxAbortVSCFail.CheckedChanged += new System.EventHandler(this.cboxAbortVSCFail_CheckedChanged);
            // 
            // btnSounds
            // 
            this.btnSounds.Enabled = false;
            this.btnSounds.Location = new System.Drawing.Point(177, 117);
            this.btnSounds.Name = "btnSounds";
            this.btnSounds.Size = new System.Drawing.Size(196, 23);
            this.btnSounds.TabIndex = 5;
            this.btnSounds.Text = "Configure Sounds";
            this.btnSounds.UseVisualStyleBackColor = true;
            this.btnSounds.Click += new System.EventHandler(this.btnSounds_Click);
            // 
            // cboxRunEventsAsUser
            // 
            this.cboxRunEventsAsUser.AutoSize = true;
            this.cboxRunEventsAsUser.Location = new System.Drawing.Point(83, 259);
            this.cboxRunEventsAsUser.Name = "cboxRunEventsAsUser";
            this.cboxRunEventsAsUser.Size = new System.Drawing.Size(180, 17);
            this.cboxRunEventsAsUser.TabIndex = 11;
            this.cboxRunEventsAsUser.Text = "Execute Events in Client Context";
            this.cboxRunEventsAsUser.UseVisualStyleBackColor = true;
            this.cboxRunEventsAsUser.CheckedChanged += new System.EventHandler(this.cboxRunEventsAsUser_CheckedChanged);
            // 
            // cboxIncludeJunstions
            // 
            this.cboxIncludeJunstions.AutoSize = true;
            this.cboxIncludeJunstions.Location = new System.Drawing.Point(83, 236);
            this.cboxIncludeJunstions.Name = "cboxIncludeJunstions";
            this.cboxIncludeJunstions.Size = new System.Drawing.Size(183, 17);
            this.cboxIncludeJunstions.TabIndex = 10;
            this.cboxIncludeJunstions.Text = "Include Junctions/Symbolic links.";
            this.cboxIncludeJunstions.UseVisualStyleBackColor = true;
            this.cboxIncludeJunstions.CheckedChanged += new System.EventHandler(this.cboxIncludeJunstions_CheckedChanged);
            // 
            // cboxPreventSleep
            // 
            this.cboxPreventSleep.AutoSize = true;
            this.cboxPreventSleep.Location = new System.Drawing.Point(83, 213);
            this.cboxPreventSleep.Name = "cboxPreventSleep";
            this.cboxPreventSleep.Size = new System.Drawing.Size(96, 17);
            this.cboxPreventSleep.TabIndex = 9;
            this.cboxPreventSleep.Text = "Prevent Sleep.";
            this.cboxPreventSleep.UseVisualStyleBackColor = true;
            this.cboxPreventSleep.CheckedChanged += new System.EventHandler(this.cboxPreventSleep_CheckedChanged);
            // 
            // cboxShowProgress
            // 
            this.cboxShowProgress.AutoSize = true;
            this.cboxShowProgress.Location = new System.Drawing.Point(83, 190);
            this.cboxShowProgress.Name = "cboxShowProgress";
            this.cboxShowProgress.Size = new System.Drawing.Size(152, 17);
            this.cboxShowProgress.TabIndex = 8;
            this.cboxShowProgress.Text = "Show Progress of Backup.";
            this.cboxShowProgress.UseVisualStyleBackColor = true;
            this.cboxShowProgress.CheckedChanged += new System.EventHandler(this.cboxShowProgress_CheckedChanged);
            // 
            // cboxRunMissedBackups
            // 
            this.cboxRunMissedBackups.AutoSize = true;
            this.cboxRunMissedBackups.Location = new System.Drawing.Point(83, 167);
            this.cboxRunMissedBackups.Name = "cboxRunMissedBackups";
            this.cboxRunMissedBackups.Size = new System.Drawing.Size(127, 17);
            this.cboxRunMissedBackups.TabIndex = 7;
            this.cboxRunMissedBackups.Text = "Run Missed Backups";
            this.cboxRunMissedBackups.UseVisualStyleBackColor = true;
            this.cboxRunMissedBackups.CheckedChanged += new System.EventHandler(this.cboxRunMissedBackups_CheckedChanged);
            // 
            // cboxAllowDuplicateBackups
            // 
            this.cboxAllowDuplicateBackups.AutoSize = true;
            this.cboxAllowDuplicateBackups.Location = new System.Drawing.Point(83, 144);
            this.cboxAllowDuplicateBackups.Name = "cboxAllowDuplicateBackups";
            this.cboxAllowDuplicateBackups.Size = new System.Drawing.Size(147, 17);
            this.cboxAllowDuplicateBackups.TabIndex = 6;
            this.cboxAllowDuplicateBackups.Text = "Allow Duplicate Backups.";
            this.cboxAllowDuplicateBackups.UseVisualStyleBackColor = true;
            this.cboxAllowDuplicateBackups.CheckedChanged += new System.EventHandler(this.cboxAllowDuplicateBackups_CheckedChanged);
            // 
            // cboxPlaySounds
            // 
            this.cboxPlaySounds.AutoSize = true;
            this.cboxPlaySounds.Enabled = false;
            this.cboxPlaySounds.Location = new System.Drawing.Point(83, 121);
            this.cboxPlaySounds.Name = "cboxPlaySounds";
            this.cboxPlaySounds.Size = new System.Drawing.Size(88, 17);
            this.cboxPlaySounds.TabIndex = 4;
            this.cboxPlaySounds.Text = "Play Sounds.";
            this.cboxPlaySounds.UseVisualStyleBackColor = true;
            this.cboxPlaySounds.CheckedChanged += new System.EventHandler(this.cboxPlaySounds_CheckedChanged);
            // 
            // cboxAutoShowLog
            // 
            this.cboxAutoShowLog.AutoSize = true;
            this.cboxAutoShowLog.Location = new System.Drawing.Point(83, 98);
            this.cboxAutoShowLog.Name = "cboxAutoShowLog";
            this.cboxAutoShowLog.Size = new System.Drawing.Size(186, 17);
            this.cboxAutoShowLog.TabIndex = 3;
            this.cboxAutoShowLog.Text = "Auto-Show the log file on backup.";
            this.cboxAutoShowLog.UseVisualStyleBackColor = true;
            this.cboxAutoShowLog.CheckedChanged += new System.EventHandler(this.cboxAutoShowLog_CheckedChanged);
            // 
            // cboxClearLogOnBackup
            // 
            this.cboxClearLogOnBackup.AutoSize = true;
            this.cboxClearLogOnBackup.Location = new System.Drawing.Point(83, 75);
            this.cboxClearLogOnBackup.Name = "cboxClearLogOnBackup";
            this.cboxClearLogOnBackup.Size = new System.Drawing.Size(131, 17);
            this.cboxClearLogOnBackup.TabIndex = 2;
            this.cboxClearLogOnBackup.Text = "Clear Log On Backup.";
            this.cboxClearLogOnBackup.UseVisualStyleBackColor = true;
            this.cboxClearLogOnBackup.CheckedChanged += new System.EventHandler(this.cboxClearLogOnBackup_CheckedChanged);
            // 
            // cboxCalculateSize
            // 
            this.cboxCalculateSize.AutoSize = true;
            this.cboxCalculateSize.Location = new System.Drawing.Point(83, 52);
            this.cboxCalculateSize.Name = "cboxCalculateSize";
            this.cboxCalculateSize.Size = new System.Drawing.Size(140, 17);
            this.cboxCalculateSize.TabIndex = 1;
            this.cboxCalculateSize.Text = "Calculate Size of Tasks.";
            this.cboxCalculateSize.UseVisualStyleBackColor = true;
            this.cboxCalculateSize.CheckedChanged += new System.EventHandler(this.cboxCalculateSize_CheckedChanged);
            // 
            // cboxAllowMultiInstances
            // 
            this.cboxAllowMultiInstances.AutoSize = true;
            this.cboxAllowMultiInstances.Location = new System.Drawing.Point(83, 29);
            this.cboxAllowMultiInstances.Name = "cboxAllowMultiInstances";
            this.cboxAllowMultiInstances.Size = new System.Drawing.Size(139, 17);
            this.cboxAllowMultiInstances.TabIndex = 0;
            this.cboxAllowMultiInstances.Text = "Allow Multiple Instances";
            this.cboxAllowMultiInstances.UseVisualStyleBackColor = true;
            this.cboxAllowMultiInstances.CheckedChanged += new System.EventHandler(this.cboxAllowMultiInstances_CheckedChanged);
            // 
            // AppSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(423, 484);
            this.Controls.Add(this.tabAppSettings);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "AppSettingsForm";
            this.Text = "Settings";
            this.tabAppSettings.ResumeLayout(false);
            this.tabGeneral.ResumeLayout(false);
            this.tabGeneral.PerformLayout();
            this.tabLog.ResumeLayout(false);
            this.tabLog.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbLogDetail)).EndInit();
            this.tabMail.ResumeLayout(false);
            this.tabMail.PerformLayout();
            this.tabRemote.ResumeLayout(false);
            this.tabRemote.PerformLayout();
            this.tabSecurity.ResumeLayout(false);
            this.tabSecurity.PerformLayout();
            this.tabAdvanced.ResumeLayout(false);
            this.tabAdvanced.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TabControl tabAppSettings;
        private System.Windows.Forms.TabPage tabGeneral;
        private System.Windows.Forms.TabPage tabLog;
        private System.Windows.Forms.TabPage tabMail;
        private System.Windows.Forms.TabPage tabSecurity;
        private System.Windows.Forms.TabPage tabAdvanced;
        private System.Windows.Forms.ComboBox comboboxLanguage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnHotKeys;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lblProxy;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox cboxCheckUpdates;
        private System.Windows.Forms.Label lblProxyPort;
        private System.Windows.Forms.Label lblProxyUrl;
        private System.Windows.Forms.TextBox txtProxyAddress;
        private System.Windows.Forms.TextBox txtProxyPort;
        private System.Windows.Forms.CheckBox cboxRunTaskOnStart;
        private System.Windows.Forms.TextBox txtTempDir;
        private System.Windows.Forms.TextBox txtSettingsDir;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtLogDIr;
        private System.Windows.Forms.Button btnLogDir;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TrackBar tbLogDetail;
        private System.Windows.Forms.Label lblDetailLevel;
        private System.Windows.Forms.CheckBox cboxRealTimeDisplay;
        private System.Windows.Forms.CheckBox cboxLogDaily;
        private System.Windows.Forms.CheckBox cboxEmailLog;
        private System.Windows.Forms.CheckBox cboxStoreLogRemotely;
        private System.Windows.Forms.TextBox txtSMTPPassword;
        private System.Windows.Forms.TextBox txtSMTPUser;
        private System.Windows.Forms.TextBox txtSMTPPort;
        private System.Windows.Forms.TextBox txtSMTPServer;
        private System.Windows.Forms.TextBox txtUpdateEmailAddress;
        private System.Windows.Forms.TextBox txtEmailSendersName;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox txtEmailSubject;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.ListBox lstEmailRecipients;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Button btnAddEmailRecipient;
        private System.Windows.Forms.TextBox txtNewMailRecipient;
        private System.Windows.Forms.Button btnRemoveEmailRecipient;
        private System.Windows.Forms.CheckBox cboxProtectInterface;
        private System.Windows.Forms.TextBox txtProtectPassword;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.CheckBox cboxRunEventsAsUser;
        private System.Windows.Forms.CheckBox cboxIncludeJunstions;
        private System.Windows.Forms.CheckBox cboxPreventSleep;
        private System.Windows.Forms.CheckBox cboxShowProgress;
        private System.Windows.Forms.CheckBox cboxRunMissedBackups;
        private System.Windows.Forms.CheckBox cboxAllowDuplicateBackups;
        private System.Windows.Forms.CheckBox cboxPlaySounds;
        private System.Windows.Forms.CheckBox cboxAutoShowLog;
        private System.Windows.Forms.CheckBox cboxClearLogOnBackup;
        private System.Windows.Forms.CheckBox cboxCalculateSize;
        private System.Windows.Forms.CheckBox cboxAllowMultiInstances;
        private System.Windows.Forms.Button btnSounds;
        private System.Windows.Forms.CheckBox cboxCopyNTFSPermissions;
        private System.Windows.Forms.CheckBox cboxCopyTimeStamps;
        private System.Windows.Forms.CheckBox cboxCheckCRC;
        private System.Windows.Forms.CheckBox cboxAbortVSCFail;
        private System.Windows.Forms.CheckBox cboxFirstBackupFull;
        private System.Windows.Forms.CheckBox cboxUseProxy;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Button btnService;
        private System.Windows.Forms.Button btnnetSettings;
        private System.Windows.Forms.TabPage tabRemote;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.TextBox txtRemotePassword;
        private System.Windows.Forms.TextBox txtRemoteUserName;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Button btnRemoveRemoteUser;
        private System.Windows.Forms.Button btnAddRemoteUser;
        private System.Windows.Forms.ListBox lstRemoteUsers;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtRemoteComment;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListBox lstRemoteComments;
        private System.Windows.Forms.TextBox txtProtectUser;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label10;
    }
}
