/*
 * Lets the user pick one backup type from five check boxes that act like radio buttons, and
 * reports the choice as text. Each CheckedChanged handler acts only when its own box becomes
 * checked: it stores the matching BackupLibrary2.BackupType in type and unchecks the other four.
 * Those unchecks raise the other handlers, but each returns at once because its box is now
 * unchecked, so they never loop. The caller reads BackupType after Okay sets DialogResult to OK.
 */
using BackupLibrary2;
using System;
using System.Windows.Forms;

namespace LandaRix.Forms
{
    public partial class BackupTypeForm : Form
    {
        /// <summary>
        /// Only the check box handlers set this. Until one of them runs it keeps the enum's default
        /// value, because Full is checked in InitializeComponent before its handler is attached.
        /// </summary>
        BackupLibrary2.BackupType type;
        bool mirrorEnabled;

        public BackupTypeForm()
        {
            InitializeComponent();
        }

        public string Title {
            get { return this.Text; }
            set { this.Text = value; }
        }

        public string BackupType
        {
            get { return type.ToString(); }
        }

        /// <summary>
        /// The flag is stored in mirrorEnabled. Setting it to true greys out both mirror boxes but
        /// leaves their Checked state and type unchanged.
        /// </summary>
        public bool MirrorDisabled{
            get { return mirrorEnabled; }
            set {
                mirrorEnabled = value;
                cboxMirror.Enabled = !mirrorEnabled;
                cboxMirrorDelete.Enabled = !mirrorEnabled;
            }        
        }

       

        /// <summary>
        /// Setting DialogResult before Close lets a ShowDialog caller tell Okay from Cancel.
        /// </summary>
        private void btnOkay_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Unchecking a box does nothing, so if the user clears the only checked box, no box stays
        /// checked while type still holds the last choice.
        /// </summary>
        private void cboxFull_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxFull.Checked)
            {
                this.type = BackupLibrary2.BackupType.Full;
                cboxincremental.Checked = false;
                cboxDifferential.Checked = false;
                cboxMirror.Checked = false;
                cboxMirrorDelete.Checked = false;
            }
        }

        private void cboxincremental_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxincremental.Checked)
            {
                this.type = BackupLibrary2.BackupType.Incremental;
                cboxFull.Checked = false;
                cboxDifferential.Checked = false;
                cboxMirror.Checked = false;
                cboxMirrorDelete.Checked = false;
            }
        }

        private void cboxDifferential_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxDifferential.Checked)
            {
                this.type = BackupLibrary2.BackupType.Differential;
                cboxFull.Checked = false;
                cboxincremental.Checked = false;
                cboxMirror.Checked = false;
                cboxMirrorDelete.Checked = false;
            }
        }

        private void cboxMirror_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxMirror.Checked)
            {
                this.type = BackupLibrary2.BackupType.Mirror;
                cboxFull.Checked = false;
                cboxincremental.Checked = false;
                cboxDifferential.Checked = false;
                cboxMirrorDelete.Checked = false;
            }
        }

        private void cboxMirrorDelete_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxMirrorDelete.Checked)
            {
                this.type = BackupLibrary2.BackupType.MirrorDelete;
                cboxFull.Checked = false;
                cboxincremental.Checked = false;
                cboxDifferential.Checked = false;
                cboxMirror.Checked = false;
            }

        }

    }
}
