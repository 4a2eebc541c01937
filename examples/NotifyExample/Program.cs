/*
 * Splits the arguments at --image and picks one of the six send methods by the number of lines and
 * whether a file was given. It then runs a message loop that ends only when one of the three event
 * handlers calls Exit.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NotificationTools;

namespace NotifyExample
{
    /// <summary>
    /// Sends one notice, "NotifyExample TITLE [LINE1 [LINE2]] [--image FILE]", and prints what
    /// became of it: activated (clicked), dismissed (with the reason) or failed.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            int image = Array.IndexOf(args, "--image");
            string imagePath = image >= 0 ? args[image + 1] : null;
            // For "Hi there --image a.png", image is 2, the path is a.png and the lines are Hi and
            // there; arguments after the file are ignored.
            string[] lines = image >= 0 ? args.Take(image).ToArray() : args;

            NotifyMethods notices = NotifyMethods.Create("NotifyExample");
            notices.TimeOut = 5;
            notices.NoticeActivated += (s, e) => { Console.WriteLine("activated"); Application.Exit(); };
            notices.NoticeDismissed += (s, e) => { Console.WriteLine("dismissed: " + e.Reason); Application.Exit(); };
            notices.NoticeFailed += (s, e) => { Console.WriteLine("failed: " + e.ErrorCode.Message); Application.Exit(); };

            if (lines.Length == 1)
                if (imagePath == null) notices.SendOneLineMessage(lines[0]); else notices.SendOneLineMessageWithImage(lines[0], imagePath);
            else if (lines.Length == 2)
                if (imagePath == null) notices.SendTwoLineMessage(lines[0], lines[1]); else notices.SendTwoLineMessageWithImage(lines[0], lines[1], imagePath);
            else if (imagePath == null) notices.SendThreeLineMessage(lines[0], lines[1], lines[2]);
            else notices.SendThreeLineMessageWithImage(lines[0], lines[1], lines[2], imagePath);
            // A loop with no form, needed for the notice window's timers and events to run.
            Application.Run();
        }
    }
}
