/*
 * Edits an Application_Settings object through the tabbed dialog built in the designer part. The
 * constructor copies each setting into its control after InitializeComponent has wired the event
 * handlers, so those assignments already run the handlers, which write the values back into the
 * same object. After that, most change handlers write straight into that object, so it holds each
 * edit as it is made, and OK and Cancel only set DialogResult and close. Email recipients and
 * remote users are lists whose order matches their list boxes, and removals go by index. FTP
 * settings are edited in a separate dialog and copied back only when that dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;

namespace LandaRix
{
    public partial class AppSettingsForm : Form
    {
        /// <summary>
        /// The object being edited. It is never null once the constructor has run.
        /// </summary>
        private Application_Settings settings;
        /// <summary>
        /// Returns the object passed to the constructor, or the new one made for null. All edits
        /// are already applied to it, whichever button closed the form.
        /// </summary>
        public Application_Settings Settings
        {
            get { return settings; }
        }

        public AppSettingsForm(Application_Settings inSettings)
        {
            if (inSettings == null)
            {
                settings = new Application_Settings();
            }
            else
                settings = inSettings;

            // Must come before the copying below: the controls don't exist until this call, and it
            // also hooks up the handlers that each of the following assignments triggers.
            InitializeComponent();

            comboboxLanguage.Text = settings.Language;
            cboxCheckUpdates.Checked = settings.CheckUpdates;
            // For a non-empty proxy the box's handler enables both proxy boxes. It skips
            // rebuilding the proxy because the address box is still empty at this point.
            cboxUseProxy.Checked = (settings.Proxy != "");
            string proxy = settings.Proxy;
            // The split is made at the last colon, so the address may itself contain colons. For
            // "host:8080", LastIndexOf gives 4, Remove(4) leaves "host" and Substring(5) gives
            // "8080".
            if ((proxy != "") && (proxy.Contains(":")))
            {
                // The address is set first, so its handler stores "host" alone while the port box
                // is still empty. Setting the port then makes the port handler store "host:8080",
                // and settings.Proxy ends as it began.
                txtProxyAddress.Text = proxy.Remove(proxy.LastIndexOf(":"));
                txtProxyPort.Text = proxy.Substring(proxy.LastIndexOf(":") + 1);
            }
            else
            {
                // A proxy without a port is its address alone.
                txtProxyAddress.Text = proxy;
                txtProxyPort.Text = "";
            }

            cboxRunTaskOnStart.Checked = settings.RunTaskOnStart;
            txtSettingsDir.Text = settings.SettingsDir;
            txtTempDir.Text = settings.TempDir;

            txtLogDIr.Text = settings.LogDir;
            // The TrackBar only accepts its designer range of 0 to 4. DetailLevelOfLog must
            // therefore map to a number in that range, or the Value setter throws
            // ArgumentOutOfRangeException.
            tbLogDetail.Value = (int) settings.DetailLevelOfLog;
            cboxLogDaily.Checked = settings.LogDaily;
            cboxRealTimeDisplay.Checked = settings.RealTimeDisplay;
            cboxEmailLog.Checked = settings.EmailLog;
            cboxStoreLogRemotely.Checked = settings.StoreLogRemotely;

            txtEmailSendersName.Text = settings.EmailSendersName;
            txtUpdateEmailAddress.Text = settings.UpdateEmailAddress;
            txtSMTPServer.Text = settings.SMTPServer;
            // The int is turned into text here, and txtSMTPPort_TextChanged parses it back into
            // the same number.
            txtSMTPPort.Text = "" + settings.SMTPPort;
            txtSMTPUser.Text = settings.SMTPUser;
            txtSMTPPassword.Text = settings.SMTPPassword;
            txtEmailSubject.Text = settings.EmailSubject;
            // Items are added in list order, so index i in the list box is index i in
            // settings.EmailRecipients. The remove handler depends on that match.
            foreach (string s in settings.EmailRecipients)
            {
                lstEmailRecipients.Items.Add(s);
            }
            lstEmailRecipients.Refresh();

            // Fills the user and comment boxes. Nothing is added if RemoteUsers is null.
            RefreshRemoteUserList();

            cboxProtectInterface.Checked = settings.ProtectInterface;
            // The TextChanged handler of this read-only box writes the same name straight back
            // into AdminUser.
            txtProtectUser.Text = settings.AdminUser.UserName;
            // With protection off the password is not shown. The empty text is never stored,
            // because the password handler ignores empty text, so the saved password survives.
            if (settings.ProtectInterface)
                txtProtectPassword.Text = settings.AdminUser.Password;
            else
                txtProtectPassword.Text = "";




            cboxAllowMultiInstances.Checked = settings.AllowMultiInstance;
            cboxCalculateSize.Checked = settings.CalculateTaskSize;
            cboxClearLogOnBackup.Checked = settings.ClearLogOnBackup;
            cboxAutoShowLog.Checked = settings.ShowLogFileBackup;
            cboxPlaySounds.Checked = settings.PlaySounds;
            cboxAllowDuplicateBackups.Checked = settings.AllowDuplicateBackups;
            cboxRunMissedBackups.Checked = settings.RunMissedBackups;
            cboxShowProgress.Checked = settings.ShowProgress;
            cboxPreventSleep.Checked = settings.PreventSleep;
            cboxIncludeJunstions.Checked = settings.IncludeJunctions;
            cboxRunEventsAsUser.Checked = settings.RunEventsAsUser;

            cboxAbortVSCFail.Checked = settings.AbortVSCFail;
            cboxCheckCRC.Checked = settings.CheckCRC;
            cboxCopyTimeStamps.Checked = settings.CopyTimeStamps;
            cboxCopyNTFSPermissions.Checked = settings.CopyNTFSPermission;
            cboxFirstBackupFull.Checked = settings.FirstBackupFull;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The edits are already in settings; the result only tells the caller whether to keep
            // them.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel undoes nothing: changes made before it remain in the object returned by
            // Settings.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void tbLogDetail_Scroll(object sender, EventArgs e)
        {
            // Maps the slider position to the description shown beside it, then stores the same
            // number as a DetailLevel. For example, position 2 shows the errors-and-operations
            // text and is stored as (DetailLevel)2.
            int val = tbLogDetail.Value;
            switch (val)
            {
                case 0:
                    lblDetailLevel.Text = "No Log.";
                    break;
                case 1:
                    lblDetailLevel.Text = "Errors only logged.";
                    break;
                case 2:
                    lblDetailLevel.Text = "Errors and operations only logged.";
                    break;
                case 3:
                    lblDetailLevel.Text = "Errors, operations, and File Operations only logged.";
                    break;
                case 4:
                    lblDetailLevel.Text = "Logs all including debug messages.";
                    break;
                default:
                    lblDetailLevel.Text = "No Log.";
                    break;
            }
            settings.DetailLevelOfLog = (DetailLevel) val;
        }

        private void btnAddEmailRecipient_Click(object sender, EventArgs e)
        {
            // The text goes into the list box and into settings in the same step. This keeps both
            // lists the same length and order.
            lstEmailRecipients.Items.Add(txtNewMailRecipient.Text);
            settings.EmailRecipients.Add(txtNewMailRecipient.Text);
            txtNewMailRecipient.Text = "";
            lstEmailRecipients.Refresh();
        }

        private void btnRemoveEmailRecipient_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and then nothing is removed. The
            // selection is cleared first, while both lists still agree, because removing a selected
            // item raises the selection handler, which copies the list box into settings.
            int sel = lstEmailRecipients.SelectedIndex;
            if (sel < 0) return;
            lstEmailRecipients.SelectedIndex = -1;
            settings.EmailRecipients.RemoveAt(sel);
            lstEmailRecipients.Items.RemoveAt(sel);
            lstEmailRecipients.Refresh();
        }

        private void comboboxLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            settings.Language = comboboxLanguage.Text;
        }

        private void cboxCheckUpdates_CheckedChanged(object sender, EventArgs e)
        {
            settings.CheckUpdates = cboxCheckUpdates.Checked;
        }

        private void cboxUseProxy_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxUseProxy.Checked)
            {
                txtProxyAddress.Enabled = true;
                txtProxyPort.Enabled = true;
                // Checked again: the proxy in the boxes is used again.
                if (txtProxyAddress.Text != "") txtProxyPort_TextChanged(sender, e);
            }
            else
            {
                txtProxyAddress.Enabled = false;
                txtProxyPort.Enabled = false;
                // No proxy is used while the box is unchecked.
                settings.Proxy = "";
            }
        }

        /// <summary>
        /// Both proxy handlers build the same string from both boxes, so the result doesn't depend
        /// on which box changed. "proxy.local" with port "3128" gives "proxy.local:3128"; with an
        /// empty port it gives just "proxy.local".
        /// </summary>
        private void txtProxyAddress_TextChanged(object sender, EventArgs e)
        {
            if (txtProxyPort.Text != "")
            {
                settings.Proxy = txtProxyAddress.Text + ":" + txtProxyPort.Text;
            }
            else
            {
                settings.Proxy = txtProxyAddress.Text;
            }
        }

        private void txtProxyPort_TextChanged(object sender, EventArgs e)
        {
            if (txtProxyPort.Text != "")
            {
                settings.Proxy = txtProxyAddress.Text + ":" + txtProxyPort.Text;
            }
            else
            {
                settings.Proxy = txtProxyAddress.Text;
            }
        }

        private void cboxRunTaskOnStart_CheckedChanged(object sender, EventArgs e)
        {
            settings.RunTaskOnStart = cboxRunTaskOnStart.Checked;
        }

        private void txtSettingsDir_Click(object sender, EventArgs e)
        {
        }

        private void txtTempDir_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The "runas" verb asks Windows for elevation. This works because ProcessStartInfo uses
        /// the shell by default on .NET Framework. If the user declines, Start throws
        /// Win32Exception and nothing changes. WaitForExit blocks this form until the tool closes,
        /// so the service status is refreshed only after it has made its changes.
        /// </summary>
        private void btnService_Click(object sender, EventArgs e)
        {
            Process p = new Process();
            // With the shell used to start it, the tool is looked up in the working directory. It
            // must therefore sit in the program's startup folder.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                WorkingDirectory = Application.StartupPath,
                FileName = "ServiceSettingsApp.exe",
                Verb = "runas"
            };
            p.StartInfo = psi;
            try
            {
                p.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return;
            }
            p.WaitForExit();
            settings.UpdateServiceStatus();
        }

        private void btnNetSettings_Click(object sender, EventArgs e)
        {
            // The dialog receives each FTP field. They go back into settings only when it closes
            // with OK, so cancelling it leaves them unchanged.
            NetServerSettingsForm nssf = new NetServerSettingsForm();
            nssf.TypeOfServer = settings.ServerTypeUsed;
            nssf.ServerAddress = settings.FTPServerAddress;
            nssf.Port = settings.FTPPort;
            nssf.User = settings.FTPUser;
            nssf.Password = settings.FTPPassword;
            nssf.Speed = settings.FTPSpeed;
            nssf.RetryAttempts = settings.RetriesForFtp;
            if (nssf.ShowDialog() == DialogResult.OK)
            {
                settings.ServerTypeUsed = nssf.TypeOfServer;
                settings.FTPServerAddress = nssf.ServerAddress;
                settings.FTPPort = nssf.Port;
                settings.FTPUser = nssf.User;
                settings.FTPPassword = nssf.Password;
                settings.FTPSpeed = nssf.Speed;
                settings.RetriesForFtp = nssf.RetryAttempts;
            }
        }

        private void txtLogDIr_TextChanged(object sender, EventArgs e)
        {
            // Stores the text on every change, including partial paths typed along the way. The
            // Browse button also lands here, because it sets the text.
            settings.LogDir = txtLogDIr.Text;
        }

        private void txtSettingsDir_TextChanged(object sender, EventArgs e)
        {
            // Both directory boxes are read-only, so within this form their text, and so these
            // values, come from the constructor.
            settings.SettingsDir = txtSettingsDir.Text;
        }

        private void txtTempDir_TextChanged(object sender, EventArgs e)
        {
            settings.TempDir = txtTempDir.Text;
        }

        private void cboxRealTimeDisplay_CheckedChanged(object sender, EventArgs e)
        {
            settings.RealTimeDisplay = cboxRealTimeDisplay.Checked;
        }

        private void cboxLogDaily_CheckedChanged(object sender, EventArgs e)
        {
            settings.LogDaily = cboxLogDaily.Checked;
        }

        private void cboxMailLog_CheckedChanged(object sender, EventArgs e)
        {
            settings.EmailLog = cboxEmailLog.Checked;
        }

        private void cboxStoreLogRemotely_CheckedChanged(object sender, EventArgs e)
        {
            settings.StoreLogRemotely = cboxStoreLogRemotely.Checked;
        }

        private void btnLogDir_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = "Select the directory to store logs.";
            // Only OK changes the box. Setting its text runs txtLogDIr_TextChanged, which stores
            // the chosen path.
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                txtLogDIr.Text = fbd.SelectedPath;
            }
        }

        private void txtEmailSendersName_TextChanged(object sender, EventArgs e)
        {
            settings.EmailSendersName = txtEmailSendersName.Text;
        }

        private void txtUpdateEmailAddress_TextChanged(object sender, EventArgs e)
        {
            settings.UpdateEmailAddress = txtUpdateEmailAddress.Text;
        }

        private void txtSMTPServer_TextChanged(object sender, EventArgs e)
        {
            settings.SMTPServer = txtSMTPServer.Text;
        }

        private void txtSMTPPort_TextChanged(object sender, EventArgs e)
        {
            // Empty or non-numeric text, as while the user types, leaves the port as it was.
            int port;
            if (int.TryParse(txtSMTPPort.Text, out port))
                settings.SMTPPort = port;
        }

        private void txtSMTPUser_TextChanged(object sender, EventArgs e)
        {
            settings.SMTPUser = txtSMTPUser.Text;
        }

        private void txtSMTPPassword_TextChanged(object sender, EventArgs e)
        {
            settings.SMTPPassword = txtSMTPPassword.Text;
        }

        private void txtEmailSubject_TextChanged(object sender, EventArgs e)
        {
            settings.EmailSubject = txtEmailSubject.Text;
        }

        private void lstEmailRecipients_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Replaces settings.EmailRecipients with a new list copied from the list box in
            // display order. It runs on every selection change.
            List<string> tempEmail = new List<string>();
            foreach (string s in lstEmailRecipients.Items)
            {
                tempEmail.Add(s);
            }
            settings.EmailRecipients = tempEmail;
        }

        private void btnAddRemoteUser_Click(object sender, EventArgs e)
        {
            // Both the name and the password must be non-empty; the comment may be empty.
            if ((txtRemoteUserName.Text != "") && (txtRemotePassword.Text != ""))
            {
                // The list is created on first use, because CheckForRemoteUser enumerates it.
                if (settings.RemoteUsers == null)
                    settings.RemoteUsers = new List<RemoteUser>();

                if (!CheckForRemoteUser(txtRemoteUserName.Text))
                {
                    settings.RemoteUsers.Add(new RemoteUser(txtRemoteUserName.Text, txtRemotePassword.Text, txtRemoteComment.Text));
                    RefreshRemoteUserList();
                }
                else
                    MessageBox.Show("The user: " + txtRemoteUserName.Text + " already exists. \nPlease use a different name or delete the current user with that name.");
            }
            else
                MessageBox.Show("The username and password need to be provided.");
        }

        /// <summary>
        /// Compares names without regard to case by lowercasing both, so "Admin" matches an
        /// existing "admin". Every user is visited, and an empty list gives false. RemoteUsers must
        /// not be null.
        /// </summary>
        private bool CheckForRemoteUser(string uName)
        {
            bool retVal = false;
            foreach (RemoteUser ru in settings.RemoteUsers)
            {
                retVal = retVal || (ru.UserName.ToLower() == uName.ToLower());
            }
            return retVal;
        }

        private void RefreshRemoteUserList()
        {
            // Fills both boxes in step, one row per user in list order. A row index in either box
            // is therefore that user's index in settings.RemoteUsers.
            if (settings.RemoteUsers != null)
            {
                // Both boxes are cleared first, so repeated calls don't duplicate rows.
                lstRemoteUsers.Items.Clear();
                lstRemoteComments.Items.Clear();

                foreach (RemoteUser remoteUser in settings.RemoteUsers)
                {
                    lstRemoteUsers.Items.Add(remoteUser.UserName);
                    lstRemoteUsers.Refresh();

                    lstRemoteComments.Items.Add(remoteUser.Comment);
                    lstRemoteComments.Refresh();
                }
            }
        }

        private void btnRemoveRemoteUser_Click(object sender, EventArgs e)
        {
            // The selected row is used as the index into settings.RemoteUsers, which works because
            // the refresh builds the rows in list order. With nothing selected, only the refresh
            // runs.
            if ((lstRemoteUsers.Items.Count > 0) && (lstRemoteUsers.SelectedIndex != -1))
            {
                settings.RemoteUsers.RemoveAt(lstRemoteUsers.SelectedIndex);
            }
            RefreshRemoteUserList();
        }

        private void lstRemoteComments_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting a comment selects the user on the same row. The user box's handler then
            // assigns the index the comment box already holds, so the mirroring ends after one
            // round.
            lstRemoteUsers.SelectedIndex = lstRemoteComments.SelectedIndex;
        }

        private void lstRemoteUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            lstRemoteComments.SelectedIndex = lstRemoteUsers.SelectedIndex;
        }

        private void cboxProtectInterface_CheckedChanged(object sender, EventArgs e)
        {
            // Only the password box is enabled or disabled here. Its text and the stored password
            // stay as they are.
            settings.ProtectInterface = cboxProtectInterface.Checked;
            if (settings.ProtectInterface)
            {
                txtProtectPassword.Enabled = true;
            }
            else
            {
                txtProtectPassword.Enabled = false;
            }
        }

        private void txtProtectPassword_TextChanged(object sender, EventArgs e)
        {
            // Empty text and the current password are both skipped. Clearing the box keeps the old
            // password, and retyping it changes nothing.
            if ((txtProtectPassword.Text != "") && (txtProtectPassword.Text != settings.AdminUser.Password))
                settings.AdminUser.Password = txtProtectPassword.Text;
        }

        private void cboxAllowMultiInstances_CheckedChanged(object sender, EventArgs e)
        {
            settings.AllowMultiInstance = cboxAllowMultiInstances.Checked;
        }

        private void cboxCalculateSize_CheckedChanged(object sender, EventArgs e)
        {
            settings.CalculateTaskSize = cboxCalculateSize.Checked;
        }

        private void cboxClearLogOnBackup_CheckedChanged(object sender, EventArgs e)
        {
            settings.ClearLogOnBackup = cboxClearLogOnBackup.Checked;
        }

        private void cboxAutoShowLog_CheckedChanged(object sender, EventArgs e)
        {
            settings.ShowLogFileBackup = cboxAutoShowLog.Checked;
        }

        private void cboxPlaySounds_CheckedChanged(object sender, EventArgs e)
        {
            settings.PlaySounds = cboxPlaySounds.Checked;
        }

        private void cboxAllowDuplicateBackups_CheckedChanged(object sender, EventArgs e)
        {
            settings.AllowDuplicateBackups = cboxAllowDuplicateBackups.Checked;
        }

        private void cboxRunMissedBackups_CheckedChanged(object sender, EventArgs e)
        {
            settings.RunMissedBackups = cboxRunMissedBackups.Checked;
        }

        private void cboxShowProgress_CheckedChanged(object sender, EventArgs e)
        {
            settings.ShowProgress = cboxShowProgress.Checked;
        }

        private void cboxPreventSleep_CheckedChanged(object sender, EventArgs e)
        {
            settings.PreventSleep = cboxPreventSleep.Checked;
        }

        private void cboxIncludeJunstions_CheckedChanged(object sender, EventArgs e)
        {
            settings.IncludeJunctions = cboxIncludeJunstions.Checked;
        }

        private void cboxRunEventsAsUser_CheckedChanged(object sender, EventArgs e)
        {
            settings.RunEventsAsUser = cboxRunEventsAsUser.Checked;
        }

        private void cboxAbortVSCFail_CheckedChanged(object sender, EventArgs e)
        {
            settings.AbortVSCFail = cboxAbortVSCFail.Checked;
        }

        private void cboxCheckCRC_CheckedChanged(object sender, EventArgs e)
        {
            settings.CheckCRC = cboxCheckCRC.Checked;
        }

        private void cboxCopyTimeStamps_CheckedChanged(object sender, EventArgs e)
        {
            settings.CopyTimeStamps = cboxCopyTimeStamps.Checked;
        }

        private void cboxCopyNTFSPermissions_CheckedChanged(object sender, EventArgs e)
        {
            settings.CopyNTFSPermission = cboxCopyNTFSPermissions.Checked;
        }

        private void cboxFirstBackupFull_CheckedChanged(object sender, EventArgs e)
        {
            settings.FirstBackupFull = cboxFirstBackupFull.Checked;
        }

        private void btnSounds_Click(object sender, EventArgs e)
        {
        }

        private void txtProtectUser_TextChanged(object sender, EventArgs e)
        {
            // The designer fills this read-only box with "Admin", and the constructor replaces
            // that with the stored name, which this handler writes back.
            settings.AdminUser.UserName = txtProtectUser.Text;
        }
    }
}
