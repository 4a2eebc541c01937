using System;

namespace NotificationTools
{
    /// <summary>
    /// The ways a notice of one to three lines, with or without an image, is sent, and the events
    /// that report what became of it. Create hands a caller the kind the system supports.
    /// </summary>
    public abstract class NotifyMethods
    {
        protected string program;

        /// <summary>How long a notice stays, in seconds.</summary>
        protected int timeOut = 10;

        public event NoticeActivatedEventHandler NoticeActivated;
        public event NoticeDismissedEventHandler NoticeDismissed;
        public event NoticeFailedEventHandler NoticeFailed;

        public NotifyMethods(string inProgram)
        {
            program = inProgram;
        }

        public int TimeOut
        {
            get { return timeOut; }
            set { timeOut = value; }
        }

        /// <summary>
        /// Toasts from Windows 8 on; the sliding window on older or unrecognized systems.
        /// </summary>
        public static NotifyMethods Create(string inProgram)
        {
            if (WinVerDetect.GetWinVer() >= WinVersion.Win8)
                return new NotifyToasts(inProgram);
            return new NotifyCustomNotification(inProgram);
        }

        public abstract void SendOneLineMessage(string title);
        public abstract void SendOneLineMessageWithImage(string title, string imagePath);
        public abstract void SendTwoLineMessage(string title, string text);
        public abstract void SendTwoLineMessageWithImage(string title, string text, string imagePath);
        public abstract void SendThreeLineMessage(string title, string line1, string line2);
        public abstract void SendThreeLineMessageWithImage(string title, string line1, string line2, string imagePath);

        protected void OnNoticeActivated(object sender, EventArgs e)
        {
            if (NoticeActivated != null)
                NoticeActivated(sender, e);
        }

        protected void OnNoticeDismissed(object sender, NoticeDismissedEventArgs e)
        {
            if (NoticeDismissed != null)
                NoticeDismissed(sender, e);
        }

        protected void OnNoticeFailed(object sender, NoticeFailedEventArgs e)
        {
            if (NoticeFailed != null)
                NoticeFailed(sender, e);
        }
    }

    public class NoticeDismissedEventArgs : EventArgs
    {
        public NoticeDismissedEventArgs(string inReason)
        {
            Reason = inReason;
        }

        /// <summary>Why the notice went away, such as UserCanceled or TimedOut.</summary>
        public string Reason { get; private set; }
    }

    public class NoticeFailedEventArgs : EventArgs
    {
        public NoticeFailedEventArgs(Exception inErrorCode)
        {
            ErrorCode = inErrorCode;
        }

        /// <summary>The toast's error, its HResult the error code.</summary>
        public Exception ErrorCode { get; private set; }
    }
}
