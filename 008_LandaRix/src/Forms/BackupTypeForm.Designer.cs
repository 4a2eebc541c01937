namespace LandaRix.Forms
{
    partial class BackupTypeForm
    {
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cboxFull = new System.Windows.Forms.CheckBox();
            this.cboxincremental = new System.Windows.Forms.CheckBox();
            this.cboxDifferential = new System.Windows.Forms.CheckBox();
            this.cboxMirror = new System.Windows.Forms.CheckBox();
            this.cboxMirrorDelete = new System.Windows.Forms.CheckBox();
            this.btnOkay = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cboxFull);
            this.groupBox1.Controls.Add(this.cboxincremental);
            this.groupBox1.Controls.Add(this.cboxDifferential);
            this.groupBox1.Controls.Add(this.cboxMirror);
            this.groupBox1.Controls.Add(this.cboxMirrorDelete);
            this.groupBox1.Location = new System.Drawing.Point(1, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(239, 72);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // cboxFull
            // 
            this.cboxFull.AutoSize = true;
            this.cboxFull.Checked = true;
            this.cboxFull.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cboxFull.Location = new System.Drawing.Point(10, 24);
            this.cboxFull.Name = "cboxFull";
            this.cboxFull.Size = new System.Drawing.Size(42, 17);
            this.cboxFull.TabIndex = 1;
            this.cboxFull.Text = "Full";
            this.cboxFull.UseVisualStyleBackColor = true;
            this.cboxFull.CheckedChanged += new System.EventHandler(this.cboxFull_CheckedChanged);
            // 
            // cboxincremental
            // 
            this.cboxincremental.AutoSize = true;
            this.cboxincremental.Location = new System.Drawing.Point(58, 24);
            this.cboxincremental.Name = "cboxincremental";
            this.cboxincremental.Size = new System.Drawing.Size(81, 17);
            this.cboxincremental.TabIndex = 2;
            this.cboxincremental.Text = "Incremental";
            this.cboxincremental.UseVisualStyleBackColor = true;
            this.cboxincremental.CheckedChanged += new System.EventHandler(this.cboxincremental_CheckedChanged);
            // 
            // cboxDifferential
            // 
            this.cboxDifferential.AutoSize = true;
            this.cboxDifferential.Location = new System.Drawing.Point(145, 24);
            this.cboxDifferential.Name = "cboxDifferential";
            this.cboxDifferential.Size = new System.Drawing.Size(76, 17);
            this.cboxDifferential.TabIndex = 3;
            this.cboxDifferential.Text = "Differential";
            this.cboxDifferential.UseVisualStyleBackColor = true;
            this.cboxDifferential.CheckedChanged += new System.EventHandler(this.cboxDifferential_CheckedChanged);
            // 
            // cboxMirror
            // 
            this.cboxMirror.AutoSize = true;
            this.cboxMirror.Location = new System.Drawing.Point(10, 47);
            this.cboxMirror.Name = "cboxMirror";
            this.cboxMirror.Size = new System.Drawing.Size(52, 17);
            this.cboxMirror.TabIndex = 4;
            this.cboxMirror.Text = "Mirror";
            this.cboxMirror.UseVisualStyleBackColor = true;
            this.cboxMirror.CheckedChanged += new System.EventHandler(this.cboxMirror_CheckedChanged);
            // 
            // cboxMirrorDelete
            // 
            this.cboxMirrorDelete.AutoSize = true;
            this.cboxMirrorDelete.Location = new System.Drawing.Point(105, 47);
            this.cboxMirrorDelete.Name = "cboxMirrorDelete";
            this.cboxMirrorDelete.Size = new System.Drawing.Size(116, 17);
            this.cboxMirrorDelete.TabIndex = 5;
            this.cboxMirrorDelete.Text = "Mirror with Deletion";
            this.cboxMirrorDelete.UseVisualStyleBackColor = true;
            this.cboxMirrorDelete.CheckedChanged += new System.EventHandler(this.cboxMirrorDelete_CheckedChanged);
            // 
            // btnOkay
            // 
            this.btnOkay.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnOkay.Location = new System.Drawing.Point(75, 80);
            this.btnOkay.Name = "btnOkay";
            this.btnOkay.Size = new System.Drawing.Size(75, 23);
            this.btnOkay.TabIndex = 1;
            this.btnOkay.Text = "Okay";
            this.btnOkay.UseVisualStyleBackColor = true;
            this.btnOkay.Click += new System.EventHandler(this.btnOkay_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnCancel.Location = new System.Drawing.Point(156, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // BackupTypeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(243, 115);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOkay);
            this.Controls.Add(this.groupBox1);
            this.Name = "BackupTypeForm";
            this.Text = "BackupTypeForm";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox cboxFull;
        private System.Windows.Forms.CheckBox cboxincremental;
        private System.Windows.Forms.CheckBox cboxDifferential;
        private System.Windows.Forms.CheckBox cboxMirror;
        private System.Windows.Forms.CheckBox cboxMirrorDelete;
        private System.Windows.Forms.Button btnOkay;
        private System.Windows.Forms.Button btnCancel;
    }
}
