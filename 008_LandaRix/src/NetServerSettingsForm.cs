/*
 * Collects the connection settings for a remote FTP or backup server in a modal dialog. A caller
 * sets the properties, shows the form, and reads the same properties back once it closes. On load
 * the stored values are copied into the controls. From then on each control's change handler
 * writes straight back to its field, so there is no separate commit step. The buttons only set
 * DialogResult, so the caller must check it: the fields change even when the user cancels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LandaRix
{
  /// <summary>
  /// Use this form to configure a Backup Server or FTP remote destination.
  /// </summary>
  public class NetServerSettingsForm : Form
  {
    /// <summary>
    /// Kept in step with cboxServerType by the selection handler; only none, FTP and BackupServer
    /// have a combo position.
    /// </summary>
    private ServerType serverType;      // type of server, FTP or BackupServer
    private String serverAddress;       // IP or name of server
    private int port;                   // server port
    private String user;                // user name needed to logon to server
    private String password;            // what password
    /// <summary>
    /// Written only when the speed box parses as an integer; the form places no bounds on it, and
    /// the on-screen hint reads 0 as no limit.
    /// </summary>
    private int speed;                  // desired speed, 0 is all.
    private int retryAttempts;          // how many times should the application try to connect before anouncing a failure.

    private System.Windows.Forms.Label label35;
    private System.Windows.Forms.Label label30;
    private System.Windows.Forms.TextBox txtRetriesForFTP;
    private System.Windows.Forms.Label label29;
    private System.Windows.Forms.TextBox txtFTPSpeed;
    private System.Windows.Forms.Label label28;
    private System.Windows.Forms.TextBox txtFTPServerPassword;
    private System.Windows.Forms.TextBox txtServerUser;
    private System.Windows.Forms.Label label26;
    private System.Windows.Forms.Label label27;
    private System.Windows.Forms.TextBox txtFTPServerPort;
    private System.Windows.Forms.Label label25;
    private System.Windows.Forms.TextBox txtFTPServerAddress;
    private System.Windows.Forms.Label label24;
    private System.Windows.Forms.ComboBox cboxServerType;
    private System.Windows.Forms.Label label23;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    /// <summary>
    /// Determines if the connection will be to an FTP server or a BackupServer server.
    /// </summary>
    public ServerType TypeOfServer
    {
      get { return serverType; }
      set { serverType = value; }
    }

    /// <summary>
    /// Get or set the address of the remote location.
    /// </summary>
    public string ServerAddress
    {
      get { return serverAddress; }
      set { serverAddress = value; }
    }

    /// <summary>
    /// Get or set the network port to use. The FTP server will typically use port 21.
    /// </summary>
    public int Port
    {
      get { return port; }
      set { port = value; }
    }

    /// <summary>
    /// Get or set the credentials needed to access the remote location.
    /// </summary>
    public string User
    {
      get { return user; }
      set { user = value; }
    }

    /// <summary>
    /// Get or set password for account.  
    /// </summary>
    public string Password
    {
      get { return password; }
      set { password = value; }
    }

    /// <summary>
    /// Desired transfer speed in kbps.
    /// </summary>
    public int Speed
    {
      get { return speed; }
      set { speed = value; }
    }

    /// <summary>
    /// No of attempts before failure.
    /// </summary>
    public int RetryAttempts
    {
      get { return retryAttempts; }
      set { retryAttempts = value; }
    }

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// InitializeComponent must run before any control is touched; it also wires the Load and
    /// change handlers that keep fields and controls in sync.
    /// </summary>
    public NetServerSettingsForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Runs when the form is first shown, so properties set before ShowDialog are what appear.
    /// Assigning each control raises its change handler, which writes the value back to its field.
    /// A number makes the round trip unchanged: port 21 becomes "21" and then parses back to 21.
    /// </summary>
    private void NetServerSettings_Load(object sender, EventArgs e)
    {
      // initialize our user interface
      switch (TypeOfServer)
      {
        // Indices 0, 1 and 2 follow the item order None, FTP, Backup Server set in
        // InitializeComponent; any other server type leaves the combo unselected.
        case ServerType.none:
          cboxServerType.SelectedIndex = 0;
          break;
        case ServerType.FTP:
          cboxServerType.SelectedIndex = 1;
          break;
        case ServerType.BackupServer:
          cboxServerType.SelectedIndex = 2;
          break;
      }
      txtFTPServerAddress.Text = serverAddress;
      txtFTPServerPort.Text = "" + port;
      txtServerUser.Text = user;
      txtFTPServerPassword.Text = password;
      txtFTPSpeed.Text = "" + speed;
      txtRetriesForFTP.Text = "" + retryAttempts;
    }


    /// <summary>
    /// Reverses the mapping in the load handler; an index of -1 (nothing selected) matches no case
    /// and leaves serverType as it was.
    /// </summary>
    private void cboxServerType_SelectedIndexChanged(object sender, EventArgs e)
    {
      // we have a change in the combo box
      switch (cboxServerType.SelectedIndex)
      {
        case 0:
          serverType = ServerType.none;
          break;
        case 1:
          serverType = ServerType.FTP;
          break;
        case 2:
          serverType = ServerType.BackupServer;
          break;
      }
    }

    private void txtFTPServerAddress_TextChanged(object sender, EventArgs e)
    {
      serverAddress = txtFTPServerAddress.Text;
    }

    /// <summary>
    /// TryParse rejects empty text, non-numeric text and values outside Int32, so port keeps its
    /// last valid number mid-edit. Clearing the box and typing 2 then 1 gives 2, then 21. No range
    /// check is made.
    /// </summary>
    private void txtFTPServerPort_TextChanged(object sender, EventArgs e)
    {
      int value;
      if (Int32.TryParse(txtFTPServerPort.Text, out value))
        port = value;
    }

    private void txtServerUser_TextChanged(object sender, EventArgs e)
    {
      user = txtServerUser.Text;
    }

    private void txtFTPServerPassword_TextChanged(object sender, EventArgs e)
    {
      password = txtFTPServerPassword.Text;
    }

    private void txtFTPSpeed_TextChanged(object sender, EventArgs e)
    {
      int value;
      if (Int32.TryParse(txtFTPSpeed.Text, out value))
        speed = value;
    }

    /// <summary>
    /// Same parse rule as the port; negative numbers parse and are stored as typed.
    /// </summary>
    private void txtRetriesForFTP_TextChanged(object sender, EventArgs e)
    {
      int value;
      if (Int32.TryParse(txtRetriesForFTP.Text, out value))
        retryAttempts = value;
    }

    /// <summary>
    /// Setting DialogResult closes a modal form and becomes the ShowDialog return value; the fields
    /// already hold the edited values.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Disposes the designer component container only on explicit disposal and only if one exists,
    /// then lets the base Form release its controls.
    /// </summary>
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
      this.label35 = new System.Windows.Forms.Label();
      this.label30 = new System.Windows.Forms.Label();
      this.txtRetriesForFTP = new System.Windows.Forms.TextBox();
      this.label29 = new System.Windows.Forms.Label();
      this.txtFTPSpeed = new System.Windows.Forms.TextBox();
      this.label28 = new System.Windows.Forms.Label();
      this.txtFTPServerPassword = new System.Windows.Forms.TextBox();
      this.txtServerUser = new System.Windows.Forms.TextBox();
      this.label26 = new System.Windows.Forms.Label();
      this.label27 = new System.Windows.Forms.Label();
      this.txtFTPServerPort = new System.Windows.Forms.TextBox();
      this.label25 = new System.Windows.Forms.Label();
      this.txtFTPServerAddress = new System.Windows.Forms.TextBox();
      this.label24 = new System.Windows.Forms.Label();
      this.cboxServerType = new System.Windows.Forms.ComboBox();
      this.label23 = new System.Windows.Forms.Label();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label35
      // 
      this.label35.AutoSize = true;
      this.label35.Location = new System.Drawing.Point(160, 19);
      this.label35.Name = "label35";
      this.label35.Size = new System.Drawing.Size(104, 13);
      this.label35.TabIndex = 38;
      this.label35.Text = "FTP/Server Settings";
      // 
      // label30
      // 
      this.label30.AutoSize = true;
      this.label30.Location = new System.Drawing.Point(232, 234);
      this.label30.Name = "label30";
      this.label30.Size = new System.Drawing.Size(76, 13);
      this.label30.TabIndex = 37;
      this.label30.Text = "0 is for no limit.";
      // 
      // txtRetriesForFTP
      // 
      this.txtRetriesForFTP.Location = new System.Drawing.Point(185, 231);
      this.txtRetriesForFTP.Name = "txtRetriesForFTP";
      this.txtRetriesForFTP.Size = new System.Drawing.Size(41, 20);
      this.txtRetriesForFTP.TabIndex = 36;
      this.txtRetriesForFTP.TextChanged += new System.EventHandler(this.txtRetriesForFTP_TextChanged);
      // 
      // label29
      // 
      this.label29.AutoSize = true;
      this.label29.Location = new System.Drawing.Point(12, 234);
      this.label29.Name = "label29";
      this.label29.Size = new System.Drawing.Size(170, 13);
      this.label29.TabIndex = 35;
      this.label29.Text = "Connection Re-tries before Failure:";
      // 
      // txtFTPSpeed
      // 
      this.txtFTPSpeed.Location = new System.Drawing.Point(185, 198);
      this.txtFTPSpeed.Name = "txtFTPSpeed";
      this.txtFTPSpeed.Size = new System.Drawing.Size(41, 20);
      this.txtFTPSpeed.TabIndex = 34;
      this.txtFTPSpeed.TextChanged += new System.EventHandler(this.txtFTPSpeed_TextChanged);
      // 
      // label28
      // 
      this.label28.AutoSize = true;
      this.label28.Location = new System.Drawing.Point(12, 201);
      this.label28.Name = "label28";
      this.label28.Size = new System.Drawing.Size(106, 13);
      this.label28.TabIndex = 33;
      this.label28.Text = "Max Transfer Speed:";
      // 
      // txtFTPServerPassword
      // 
      this.txtFTPServerPassword.Location = new System.Drawing.Point(125, 165);
      this.txtFTPServerPassword.Name = "txtFTPServerPassword";
      this.txtFTPServerPassword.Size = new System.Drawing.Size(286, 20);
      this.txtFTPServerPassword.TabIndex = 32;
      this.txtFTPServerPassword.UseSystemPasswordChar = true;
      this.txtFTPServerPassword.TextChanged += new System.EventHandler(this.txtFTPServerPassword_TextChanged);
      // 
      // txtServerUser
      // 
      this.txtServerUser.Location = new System.Drawing.Point(125, 132);
      this.txtServerUser.Name = "txtServerUser";
      this.txtServerUser.Size = new System.Drawing.Size(286, 20);
      this.txtServerUser.TabIndex = 31;
      this.txtServerUser.TextChanged += new System.EventHandler(this.txtServerUser_TextChanged);
      // 
      // label26
      // 
      this.label26.AutoSize = true;
      this.label26.Location = new System.Drawing.Point(12, 168);
      this.label26.Name = "label26";
      this.label26.Size = new System.Drawing.Size(56, 13);
      this.label26.TabIndex = 30;
      this.label26.Text = "Password:";
      // 
      // label27
      // 
      this.label27.AutoSize = true;
      this.label27.Location = new System.Drawing.Point(12, 135);
      this.label27.Name = "label27";
      this.label27.Size = new System.Drawing.Size(58, 13);
      this.label27.TabIndex = 29;
      this.label27.Text = "Username:";
      // 
      // txtFTPServerPort
      // 
      this.txtFTPServerPort.Location = new System.Drawing.Point(125, 99);
      this.txtFTPServerPort.Name = "txtFTPServerPort";
      this.txtFTPServerPort.Size = new System.Drawing.Size(41, 20);
      this.txtFTPServerPort.TabIndex = 28;
      this.txtFTPServerPort.TextChanged += new System.EventHandler(this.txtFTPServerPort_TextChanged);
      // 
      // label25
      // 
      this.label25.AutoSize = true;
      this.label25.Location = new System.Drawing.Point(12, 102);
      this.label25.Name = "label25";
      this.label25.Size = new System.Drawing.Size(63, 13);
      this.label25.TabIndex = 27;
      this.label25.Text = "Server Port:";
      // 
      // txtFTPServerAddress
      // 
      this.txtFTPServerAddress.Location = new System.Drawing.Point(125, 66);
      this.txtFTPServerAddress.Name = "txtFTPServerAddress";
      this.txtFTPServerAddress.Size = new System.Drawing.Size(286, 20);
      this.txtFTPServerAddress.TabIndex = 26;
      this.txtFTPServerAddress.TextChanged += new System.EventHandler(this.txtFTPServerAddress_TextChanged);
      // 
      // label24
      // 
      this.label24.AutoSize = true;
      this.label24.Location = new System.Drawing.Point(12, 69);
      this.label24.Name = "label24";
      this.label24.Size = new System.Drawing.Size(82, 13);
      this.label24.TabIndex = 25;
      this.label24.Text = "Server Address:";
      // 
      // cboxServerType
      // 
      this.cboxServerType.FormattingEnabled = true;
      this.cboxServerType.Items.AddRange(new object[] {
            "None,",
            "FTP,",
            "Backup Server"});
      this.cboxServerType.Location = new System.Drawing.Point(125, 32);
      this.cboxServerType.Name = "cboxServerType";
      this.cboxServerType.Size = new System.Drawing.Size(286, 21);
      this.cboxServerType.TabIndex = 24;
      this.cboxServerType.SelectedIndexChanged += new System.EventHandler(this.cboxServerType_SelectedIndexChanged);
      // 
      // label23
      // 
      this.label23.AutoSize = true;
      this.label23.Location = new System.Drawing.Point(12, 35);
      this.label23.Name = "label23";
      this.label23.Size = new System.Drawing.Size(71, 13);
      this.label23.TabIndex = 23;
      this.label23.Text = "Server Type: ";
      // 
      // btnOK
      // 
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnOK.Location = new System.Drawing.Point(145, 290);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(75, 23);
      this.btnOK.TabIndex = 39;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(226, 290);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 40;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // NetServerSettings
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(447, 325);
      this.ControlBox = false;
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.label35);
      this.Controls.Add(this.label30);
      this.Controls.Add(this.txtRetriesForFTP);
      this.Controls.Add(this.label29);
      this.Controls.Add(this.txtFTPSpeed);
      this.Controls.Add(this.label28);
      this.Controls.Add(this.txtFTPServerPassword);
      this.Controls.Add(this.txtServerUser);
      this.Controls.Add(this.label26);
      this.Controls.Add(this.label27);
      this.Controls.Add(this.txtFTPServerPort);
      this.Controls.Add(this.label25);
      this.Controls.Add(this.txtFTPServerAddress);
      this.Controls.Add(this.label24);
      this.Controls.Add(this.cboxServerType);
      this.Controls.Add(this.label23);
      this.Name = "NetServerSettings";
      this.Text = "NetServerSettings";
      this.Load += new System.EventHandler(this.NetServerSettings_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
