/*
 * Shows notifications as Windows toasts under the application id held in program. Each Send
 * override fetches a built-in toast template sized to its line count, with or without an image,
 * and fills the template's text nodes in order. In the image variants it also sets the image
 * node's src to an absolute path. It then wires the toast's Activated, Dismissed and Failed events
 * to private handlers that re-raise them through the base class's notice events. Finally it sets
 * an expiry timeOut seconds from now and hands the toast to a notifier created for program.
 */
using System;
using System.Linq;

namespace NotificationTools
{
    class NotifyToasts : NotifyMethods
    {
        /// <summary>
        /// program is the id every toast notifier in this class is created with.
        /// </summary>
        public NotifyToasts(string inProgram) : base(inProgram)
        {
            program = inProgram;
        }

        /// <summary>
        /// Turns a toast failure into the base class's failed notice, carrying the toast's error
        /// code so listeners can see why it was not shown.
        /// </summary>
        private void ToastFailed(Windows.UI.Notifications.ToastNotification sender, Windows.UI.Notifications.ToastFailedEventArgs args)
        {
            NoticeFailedEventArgs em = new NoticeFailedEventArgs(args.ErrorCode);
            OnNoticeFailed(sender, em);
        }

        private void ToastActivated(Windows.UI.Notifications.ToastNotification sender, object args)
        {
                // The activation arguments are not passed on; listeners receive a plain EventArgs
                // and the toast as sender.
                OnNoticeActivated(sender, new EventArgs());
        }

        private void ToastDismissed(Windows.UI.Notifications.ToastNotification sender, Windows.UI.Notifications.ToastDismissedEventArgs args)
        {
            // The dismissal reason enum becomes its member name, such as "UserCanceled" or
            // "TimedOut", so listeners of both notifier classes get a string reason.
            NoticeDismissedEventArgs em = new NoticeDismissedEventArgs(args.Reason.ToString());
            OnNoticeDismissed(sender, em);
        }

        public override void SendOneLineMessage(string title)
        {
            // ToastText01 has one text element, so the title is the whole message.
            Windows.Data.Xml.Dom.XmlDocument xmlDoc = Windows.UI.Notifications.ToastNotificationManager.GetTemplateContent(Windows.UI.Notifications.ToastTemplateType.ToastText01);
            // The template's text nodes are returned in document order, and each index below fills
            // one line.
            Windows.Data.Xml.Dom.XmlNodeList stringElements = xmlDoc.GetElementsByTagName("text");
            stringElements[0].AppendChild(xmlDoc.CreateTextNode(title));
            // A new toast and a new set of handlers are made for every call, so no toast state is
            // shared between sends.
            Windows.UI.Notifications.ToastNotification toast = new Windows.UI.Notifications.ToastNotification(xmlDoc);
            // Handle when the user activates the toast from the Action Center.
            toast.Activated += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, object>(ToastActivated);
            // Handle when the user dismisses the toast from the Action Center.
            toast.Dismissed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastDismissedEventArgs>(ToastDismissed);
            // Handle toast failed-to-displaye 
            toast.Failed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastFailedEventArgs>(ToastFailed);
            // After this time the toast is removed from the Action Center; with a timeOut of 30 it
            // expires 30 seconds after this call.
            toast.ExpirationTime = DateTime.Now.AddSeconds(timeOut);
            // A new notifier is created for each send, always for the same program id.
            Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier(program).Show(toast);
        }

        public override void SendTwoLineMessage(string title, string text)
        {
            // ToastText02 has two text elements, a header and a body that may wrap.
            Windows.Data.Xml.Dom.XmlDocument xmlDoc = Windows.UI.Notifications.ToastNotificationManager.GetTemplateContent(Windows.UI.Notifications.ToastTemplateType.ToastText02);
            Windows.Data.Xml.Dom.XmlNodeList stringElements = xmlDoc.GetElementsByTagName("text");
            stringElements[0].AppendChild(xmlDoc.CreateTextNode(title));
            // Index 1 holds the body, below the title at index 0.
            stringElements[1].AppendChild(xmlDoc.CreateTextNode(text));
            Windows.UI.Notifications.ToastNotification toast = new Windows.UI.Notifications.ToastNotification(xmlDoc);
            // Handle when the user activates the toast from the Action Center.
            toast.Activated += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, object>(ToastActivated);
            // Handle when the user dismisses the toast from the Action Center.
            toast.Dismissed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastDismissedEventArgs>(ToastDismissed);
            // Handle toast failed-to-displaye 
            toast.Failed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastFailedEventArgs>(ToastFailed);
            toast.ExpirationTime = DateTime.Now.AddSeconds(timeOut);
            Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier(program).Show(toast);
        }

        public override void SendThreeLineMessage(string title, string line1, string line2)
        {
            // ToastText04 has three text elements, a header and two separate lines, which match
            // title, line1 and line2.
            Windows.Data.Xml.Dom.XmlDocument xmlDoc = Windows.UI.Notifications.ToastNotificationManager.GetTemplateContent(Windows.UI.Notifications.ToastTemplateType.ToastText04);
            Windows.Data.Xml.Dom.XmlNodeList stringElements = xmlDoc.GetElementsByTagName("text");
            stringElements[0].AppendChild(xmlDoc.CreateTextNode(title));
            stringElements[1].AppendChild(xmlDoc.CreateTextNode(line1));
            // Without the third node the template would expect it, so line2 fills index 2 and is
            // not joined to line1.
            stringElements[2].AppendChild(xmlDoc.CreateTextNode(line2));
            Windows.UI.Notifications.ToastNotification toast = new Windows.UI.Notifications.ToastNotification(xmlDoc);
            // Handle when the user activates the toast from the Action Center.
            toast.Activated += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, object>(ToastActivated);
            // Handle when the user dismisses the toast from the Action Center.
            toast.Dismissed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastDismissedEventArgs>(ToastDismissed);
            // Handle toast failed-to-displaye 
            toast.Failed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastFailedEventArgs>(ToastFailed);
            toast.ExpirationTime = DateTime.Now.AddSeconds(timeOut);
            Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier(program).Show(toast);
        }

        public override void SendOneLineMessageWithImage(string title, string imagePath)
        {
            // The image source is written as an absolute path built from the current working
            // directory, so a relative argument such as "pic.png" points to a file in that
            // directory.
            imagePath = System.IO.Path.GetFullPath(imagePath);
            // ToastImageAndText01 pairs one image with one text element.
            Windows.Data.Xml.Dom.XmlDocument xmlDoc = Windows.UI.Notifications.ToastNotificationManager.GetTemplateContent(Windows.UI.Notifications.ToastTemplateType.ToastImageAndText01);
            Windows.Data.Xml.Dom.XmlNodeList stringElements = xmlDoc.GetElementsByTagName("text");
            stringElements[0].AppendChild(xmlDoc.CreateTextNode(title));

            // Each ImageAndText template has one image element whose src attribute already exists,
            // so it is overwritten here rather than created.
            Windows.Data.Xml.Dom.XmlNodeList imageElements = xmlDoc.GetElementsByTagName("image");
            // Only the attribute is set here, and the file is not opened, so this line does not
            // check that the image exists.
            imageElements[0].Attributes.GetNamedItem("src").NodeValue = imagePath;

            Windows.UI.Notifications.ToastNotification toast = new Windows.UI.Notifications.ToastNotification(xmlDoc);
            // Handle when the user activates the toast from the Action Center.
            toast.Activated += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, object>(ToastActivated);
            // Handle when the user dismisses the toast from the Action Center.
            toast.Dismissed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastDismissedEventArgs>(ToastDismissed);
            // Handle toast failed-to-displaye 
            toast.Failed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastFailedEventArgs>(ToastFailed);
            toast.ExpirationTime = DateTime.Now.AddSeconds(timeOut);
            Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier(program).Show(toast);
        }

        public override void SendTwoLineMessageWithImage(string title, string text, string imagePath)
        {
            imagePath = System.IO.Path.GetFullPath(imagePath);
            // ToastImageAndText02 pairs the image with a header and a wrapping body.
            Windows.Data.Xml.Dom.XmlDocument xmlDoc = Windows.UI.Notifications.ToastNotificationManager.GetTemplateContent(Windows.UI.Notifications.ToastTemplateType.ToastImageAndText02);
            Windows.Data.Xml.Dom.XmlNodeList stringElements = xmlDoc.GetElementsByTagName("text");
            stringElements[0].AppendChild(xmlDoc.CreateTextNode(title));
            stringElements[1].AppendChild(xmlDoc.CreateTextNode(text));
            Windows.Data.Xml.Dom.XmlNodeList imageElements = xmlDoc.GetElementsByTagName("image");
            imageElements[0].Attributes.GetNamedItem("src").NodeValue = imagePath;
            Windows.UI.Notifications.ToastNotification toast = new Windows.UI.Notifications.ToastNotification(xmlDoc);
            // Handle when the user activates the toast from the Action Center.
            toast.Activated += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, object>(ToastActivated);
            // Handle when the user dismisses the toast from the Action Center.
            toast.Dismissed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastDismissedEventArgs>(ToastDismissed);
            // Handle toast failed-to-displaye 
            toast.Failed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastFailedEventArgs>(ToastFailed);
            toast.ExpirationTime = DateTime.Now.AddSeconds(timeOut);
            Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier(program).Show(toast);
        }

        public override void SendThreeLineMessageWithImage(string title, string line1, string line2, string imagePath)
        {
            imagePath = System.IO.Path.GetFullPath(imagePath);
            // ToastImageAndText04 pairs the image with a header and two separate lines.
            Windows.Data.Xml.Dom.XmlDocument xmlDoc = Windows.UI.Notifications.ToastNotificationManager.GetTemplateContent(Windows.UI.Notifications.ToastTemplateType.ToastImageAndText04);
            Windows.Data.Xml.Dom.XmlNodeList stringElements = xmlDoc.GetElementsByTagName("text");
            stringElements[0].AppendChild(xmlDoc.CreateTextNode(title));
            stringElements[1].AppendChild(xmlDoc.CreateTextNode(line1));
            stringElements[2].AppendChild(xmlDoc.CreateTextNode(line2));

            Windows.Data.Xml.Dom.XmlNodeList imageElements = xmlDoc.GetElementsByTagName("image");
            // The same image slot as in the other image variants; the path was made absolute at
            // the start of the method.
            imageElements[0].Attributes.GetNamedItem("src").NodeValue = imagePath;

            Windows.UI.Notifications.ToastNotification toast = new Windows.UI.Notifications.ToastNotification(xmlDoc);
            // Handle when the user activates the toast from the Action Center.
            toast.Activated += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, object>(ToastActivated);
            // Handle when the user dismisses the toast from the Action Center.
            toast.Dismissed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastDismissedEventArgs>(ToastDismissed);
            // Handle toast failed-to-displaye 
            toast.Failed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastFailedEventArgs>(ToastFailed);
            toast.ExpirationTime = DateTime.Now.AddSeconds(timeOut);
            // Shown under program, like every other toast this class sends.
            Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier(program).Show(toast);
        }
    }
}
