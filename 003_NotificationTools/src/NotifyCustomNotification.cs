/*
 * Shows notifications in a custom Notification window instead of the Windows toast service. Each
 * public Send override reduces its one, two or three lines to a title and a body and passes them
 * to SendMessage or SendMessageWithImage. Those build a new window with the inherited TimeOut and
 * a leftward slide, and forward its activated and dismissed events to the base class's
 * OnNoticeActivated and OnNoticeDismissed. They then play the user's system notification sound and
 * show the window.
 */
using System;

namespace NotificationTools
{
    class NotifyCustomNotification : NotifyMethods
    {
        /// <summary>
        /// Replaced on every send, so it refers only to the most recently created window.
        /// </summary>
        private Notification notify;

        private void Notify_NoticeActivated(object sender, System.EventArgs e)
        {
            OnNoticeActivated(sender, e);
        }

        private void Notify_NoticeDismissed(object sender, NoticeDismissedEventArgs e)
        {
            OnNoticeDismissed(sender, e);
        }

        public NotifyCustomNotification(string inProgram) : base(inProgram)
        {
        }

        public override void SendOneLineMessage(string title)
        {
            SendMessage(title, "");
        }

        public override void SendOneLineMessageWithImage(string title, string imagePath)
        {
            SendMessageWithImage(title,"",imagePath);
        }

        public override void SendTwoLineMessage(string title, string text)
        {
            SendMessage(title, text);
        }

        public override void SendTwoLineMessageWithImage(string title, string text, string imagePath)
        {
            SendMessageWithImage(title,text,imagePath);
        }

        public override void SendThreeLineMessage(string title, string line1, string line2)
        {
            // The two lines become one body separated by a newline, so "a" and "b" show as "a\nb".
            SendMessage(title,line1 + "\n" + line2);
        }

        public override void SendThreeLineMessageWithImage(string title, string line1, string line2, string imagePath)
        {
            SendMessageWithImage(title,line1+"\n"+line2,imagePath);
        }

        private void SendMessage(string title, string body)
        {
            notify = new Notification(title, body, TimeOut, FormAnimator.AnimationMethod.Slide, FormAnimator.AnimationDirection.Left);
            // Handlers are attached before Show, and each new window gets its own pair.
            notify.NoticeActivated += new NoticeActivatedEventHandler(Notify_NoticeActivated);
            notify.NoticeDismissed += new NoticeDismissedEventHandler(Notify_NoticeDismissed);
            notify.usePicture = false;
            PlaySound();
            notify.Show();
    }

    private void SendMessageWithImage(string title, string body, string imagePath)
    {
            // A relative path is resolved against the process's current working directory before
            // the Bitmap loads the file.
            imagePath = System.IO.Path.GetFullPath(imagePath);
            notify = new Notification(title, body, TimeOut, FormAnimator.AnimationMethod.Slide, FormAnimator.AnimationDirection.Left);
            notify.NoticeActivated += new NoticeActivatedEventHandler(Notify_NoticeActivated);
            notify.NoticeDismissed += new NoticeDismissedEventHandler(Notify_NoticeDismissed);
            notify.usePicture = true;
            notify.Picture = new System.Drawing.Bitmap(imagePath);
            PlaySound();
            notify.Show();
        }

        private void PlaySound()
        {
            Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.CurrentUser;
            // The unnamed default value of this current-user key holds the sound file the user
            // chose for system notifications.
            Microsoft.Win32.RegistryKey nKey = root.OpenSubKey(@"AppEvents\Schemes\Apps\.Default\SystemNotification\.Current");
            // If the key or its value is absent, no sound plays and the notification is still
            // shown.
            if (nKey == null) return;
            String soundPath = (String)nKey.GetValue("");
            nKey.Close();
            if (String.IsNullOrEmpty(soundPath)) return;
            System.Media.SoundPlayer sound = new System.Media.SoundPlayer(System.IO.Path.GetFullPath(soundPath));
            // SoundPlayer.Play returns at once and plays the sound on another thread, so Show is
            // not delayed.
            sound.Play();
        }
    }
}
