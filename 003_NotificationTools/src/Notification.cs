/*
 * Builds a topmost tool window with a bold title, a body and a picture box, and places it in
 * OnLoad at the primary screen's bottom-right corner. Because Load comes before Shown, the
 * FormAnimator made in the constructor slides the window in to that place. The timer, the click
 * handlers and OnFormClosed share closeReason, which decides the event raised on closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NotificationTools
{
    /// <summary>
    /// The notice window: a title, a body and an optional picture, shown in the corner of the
    /// screen for the given number of seconds. A click on it raises NoticeActivated and closes
    /// it; closing it otherwise, or its time running out, raises NoticeDismissed.
    /// </summary>
    public class Notification : Form
    {
        public bool usePicture = false;

        public event NoticeActivatedEventHandler NoticeActivated;
        public event NoticeDismissedEventHandler NoticeDismissed;

        private readonly PictureBox picture = new PictureBox { Dock = DockStyle.Left, Width = 64, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Timer lifeTimer = new Timer();
        /// <summary>
        /// Null marks a click; any close not by the timer or a click, such as the close box, keeps
        /// UserCanceled.
        /// </summary>
        private string closeReason = "UserCanceled";

        public Image Picture
        {
            get { return picture.Image; }
            set { picture.Image = value; }
        }

        public Notification(string title, string body, int duration, FormAnimator.AnimationMethod animation, FormAnimator.AnimationDirection direction)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(320, 110);
            Label titleLabel = new Label { Text = title, Dock = DockStyle.Top, Height = 24, Font = new Font(Font, FontStyle.Bold) };
            Label bodyLabel = new Label { Text = body, Dock = DockStyle.Fill };
            // Docking runs from the last-added control back, so the picture spans the full height
            // at the left, the title sits across the remaining width and the body fills what is
            // left.
            Controls.Add(bodyLabel);
            Controls.Add(titleLabel);
            Controls.Add(picture);
            foreach (Control control in new Control[] { this, titleLabel, bodyLabel, picture })
                control.Click += Activate_Click;

            // Seconds to milliseconds, at least 1 since a Timer rejects an interval below 1: a
            // duration of 10 gives 10000.
            lifeTimer.Interval = Math.Max(1, duration * 1000);
            lifeTimer.Tick += (sender, e) =>
            {
                closeReason = "TimedOut";
                Close();
            };
            new FormAnimator(this, animation, direction, 400);
        }

        protected override void OnLoad(EventArgs e)
        {
            picture.Visible = usePicture;
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(screen.Right - Width - 10, screen.Bottom - Height - 10);
            lifeTimer.Start();
            base.OnLoad(e);
        }

        private void Activate_Click(object sender, EventArgs e)
        {
            // Cleared first so that OnFormClosed raises no NoticeDismissed after an activation.
            closeReason = null;
            if (NoticeActivated != null)
                NoticeActivated(this, EventArgs.Empty);
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            lifeTimer.Stop();
            base.OnFormClosed(e);
            if (closeReason != null && NoticeDismissed != null)
                NoticeDismissed(this, new NoticeDismissedEventArgs(closeReason));
        }
    }
}
