/*
 * Builds and shows one three-line toast with an image, using fixed text and the toast template and
 * steps the notifier class uses. The image is taken from the current working directory and the
 * toast is shown under the id "NotifyTest". The activated, dismissed and failed handlers are
 * subscribed but have empty bodies.
 */
using System;
using System.Linq;

namespace NotificationTools
{
    public class ToastTests
    {
        /// <summary>
        /// No expiration time is set, unlike the notifier class's toasts.
        /// </summary>
        public static void toatTest1()
        {
            Windows.Data.Xml.Dom.XmlDocument xmlDoc = Windows.UI.Notifications.ToastNotificationManager.GetTemplateContent(Windows.UI.Notifications.ToastTemplateType.ToastImageAndText04);
            Windows.Data.Xml.Dom.XmlNodeList stringElements = xmlDoc.GetElementsByTagName("text");
            stringElements[0].AppendChild(xmlDoc.CreateTextNode("Hello World."));
            stringElements[1].AppendChild(xmlDoc.CreateTextNode("-------------------"));
            stringElements[2].AppendChild(xmlDoc.CreateTextNode("This is only a test."));

            // The relative name is resolved against the working directory at call time, so the
            // image file must sit beside the process's current directory.
            string imagePath = System.IO.Path.GetFullPath(".\\hippy-6.jpg");

            Windows.Data.Xml.Dom.XmlNodeList imageElements = xmlDoc.GetElementsByTagName("image");
            imageElements[0].Attributes.GetNamedItem("src").NodeValue = imagePath;

            Windows.UI.Notifications.ToastNotification toast = new Windows.UI.Notifications.ToastNotification(xmlDoc);
            // Handle when the user activates the toast from the Action Center.
            toast.Activated += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, object>(ToastActivated);

            // Handle when the user dismisses the toast from the Action Center.
            toast.Dismissed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastDismissedEventArgs>(ToastDismissed);

            // Handle toast failed-to-displaye 
            toast.Failed += new Windows.Foundation.TypedEventHandler<Windows.UI.Notifications.ToastNotification, Windows.UI.Notifications.ToastFailedEventArgs>(ToastFailed);
            // The id is fixed here, while the notifier class takes it from its constructor
            // argument.
            Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier("NotifyTest").Show(toast);
        }


        /// <summary>
        /// These empty static handlers only give the events a target, since a static method cannot
        /// reach an instance's notice events.
        /// </summary>
        private static void ToastFailed(Windows.UI.Notifications.ToastNotification sender, Windows.UI.Notifications.ToastFailedEventArgs args)
        {
        }
        private static void ToastDismissed(Windows.UI.Notifications.ToastNotification sender, Windows.UI.Notifications.ToastDismissedEventArgs args)
        {
        }
        private static void ToastActivated(Windows.UI.Notifications.ToastNotification sender, object args)
        {
        }
    }
}
