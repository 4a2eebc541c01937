/*
 * Tests both notice back ends behind NotifyMethods: the toast class, built by reflection from its
 * type name, and the window notice that NotifyMethods.Create returns. Toast text is captured from
 * the console. Both tests wait on dismissal or activation events, pumping the message loop between
 * checks. Each image is a fresh 16×16 PNG in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NotificationTools;
using Xunit;

namespace Tests
{
    public class NotificationTests
    {
        private static string Image()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bitmap = new Bitmap(16, 16))
                bitmap.Save(file);
            return file;
        }

        private static NotifyMethods Toasts(string program)
        {
            // The type is looked up by full name in NotifyMethods' assembly and built with the
            // program id as its only constructor argument. The cast requires it to derive from
            // NotifyMethods.
            Type toasts = typeof(NotifyMethods).Assembly.GetType("NotificationTools.NotifyToasts");
            return (NotifyMethods)Activator.CreateInstance(toasts, program);
        }

        private static void WaitFor(Func<bool> done)
        {
            // Unlike Fixture.WaitFor, each 50 ms step calls Application.DoEvents, so window timers
            // and clicks on this thread get handled. 100 steps give about five seconds.
            for (int i = 0; i < 100 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void ToastShowsItsLinesAndImageAndIsDismissedWhenItExpires()
        {
            NotifyMethods toasts = Toasts("Tests");
            // With TimeOut at 0, all three toasts are expected to end with the reason TimedOut.
            toasts.TimeOut = 0;
            List<string> dismissed = new List<string>();
            // The handler's writes and the count check in WaitFor take the same lock, so they
            // never touch the list at the same time.
            toasts.NoticeDismissed += (s, e) => { lock (dismissed) dismissed.Add(e.Reason); };
            string image = Image();
            StringWriter shown = new StringWriter();
            TextWriter console = Console.Out;
            // Console output goes to a StringWriter only for the three sends. The finally block
            // restores the console even when a send throws.
            Console.SetOut(shown);
            try
            {
                toasts.SendOneLineMessage("only title");
                toasts.SendTwoLineMessage("two", "second line");
                toasts.SendThreeLineMessageWithImage("three", "line 1", "line 2", image);
            }
            finally
            {
                Console.SetOut(console);
            }
            string text = shown.ToString();
            foreach (string line in new[] { "only title", "two", "second line", "three", "line 1", "line 2", "image: " + image })
                Assert.Contains("  " + line + Environment.NewLine, text);
            WaitFor(() => { lock (dismissed) return dismissed.Count == 3; });
            Assert.Equal(new[] { "TimedOut", "TimedOut", "TimedOut" }, dismissed);
        }

        [Fact]
        public void ToastWithoutAProgramIdFails()
        {
            // An empty program id must make the send fail. NoticeFailed, carrying an error code,
            // must already have been raised when the send returns.
            NotifyMethods toasts = Toasts("");
            NoticeFailedEventArgs failed = null;
            toasts.NoticeFailed += (s, e) => failed = e;
            toasts.SendTwoLineMessageWithImage("title", "text", Image());
            Assert.NotNull(failed);
            Assert.NotNull(failed.ErrorCode);
        }

        [Fact]
        public void WindowNoticeShowsAndReportsClicksAndTimeOut()
        {
            NotifyMethods notices = NotifyMethods.Create("Tests");
            Assert.Equal("NotifyCustomNotification", notices.GetType().Name);
            int activated = 0;
            List<string> dismissed = new List<string>();
            notices.NoticeActivated += (s, e) => activated++;
            notices.NoticeDismissed += (s, e) => dismissed.Add(e.Reason);

            notices.SendTwoLineMessageWithImage("with picture", "body", Image());
            Notification window = Application.OpenForms.OfType<Notification>().Single();
            Assert.Equal("with picture", window.Text);
            Assert.NotNull(window.Picture);
            // OnClick is not public, so it is invoked by reflection on the window's first Label to
            // act as a click. The window must then close and NoticeActivated must fire once.
            window.Controls.OfType<Label>().First().GetType().GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(window.Controls.OfType<Label>().First(), new object[] { EventArgs.Empty });
            WaitFor(() => Application.OpenForms.OfType<Notification>().Count() == 0);
            Assert.Equal(1, activated);

            // A TimeOut of 1 lets this notice expire. Its first label joins the two body lines
            // with '\n'. Expiry must raise NoticeDismissed with TimedOut and leave activated at 1.
            notices.TimeOut = 1;
            notices.SendThreeLineMessage("three", "line 1", "line 2");
            Assert.Equal("line 1\nline 2", Application.OpenForms.OfType<Notification>().Single().Controls.OfType<Label>().First().Text);
            WaitFor(() => dismissed.Count == 1);
            Assert.Equal(new[] { "TimedOut" }, dismissed);
            Assert.Equal(1, activated);
        }
    }
}
