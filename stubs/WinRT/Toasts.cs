// Stand-in for the Windows Runtime toast API (Windows.UI.Notifications, Windows.Data.Xml.Dom,
// Windows.Foundation), which exists only on Windows 8 and later. Only the members NotificationTools
// calls are here. The templates hold their text and image elements; the notifier shows a toast by
// writing its text and image lines to standard output, and raises Dismissed (TimedOut) when the
// toast's ExpirationTime passes.
using System;
using System.Linq;
using System.Threading;
using SysXml = System.Xml;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Data.Xml.Dom
{
    public class XmlDocument
    {
        internal readonly SysXml.XmlDocument Document = new SysXml.XmlDocument();

        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(Document.GetElementsByTagName(tagName));
        }

        public XmlNode CreateTextNode(string data)
        {
            return new XmlNode(Document.CreateTextNode(data));
        }
    }

    public class XmlNode
    {
        internal readonly SysXml.XmlNode Node;

        internal XmlNode(SysXml.XmlNode node)
        {
            Node = node;
        }

        public XmlNode AppendChild(XmlNode newChild)
        {
            Node.AppendChild(newChild.Node);
            return newChild;
        }

        public XmlNamedNodeMap Attributes
        {
            get { return new XmlNamedNodeMap(Node.Attributes); }
        }

        public string NodeValue
        {
            get { return Node.Value; }
            set { Node.Value = value; }
        }
    }

    public class XmlNodeList
    {
        private readonly SysXml.XmlNodeList list;

        internal XmlNodeList(SysXml.XmlNodeList inList)
        {
            list = inList;
        }

        public XmlNode this[int index]
        {
            get
            {
                if (index >= list.Count)
                    throw new ArgumentOutOfRangeException("index");
                return new XmlNode(list[index]);
            }
        }
    }

    public class XmlNamedNodeMap
    {
        private readonly SysXml.XmlAttributeCollection attributes;

        internal XmlNamedNodeMap(SysXml.XmlAttributeCollection inAttributes)
        {
            attributes = inAttributes;
        }

        public XmlNode GetNamedItem(string name)
        {
            SysXml.XmlNode item = attributes.GetNamedItem(name);
            return item == null ? null : new XmlNode(item);
        }
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;
    using Windows.Foundation;

    public enum ToastTemplateType
    {
        ToastImageAndText01,
        ToastImageAndText02,
        ToastImageAndText03,
        ToastImageAndText04,
        ToastText01,
        ToastText02,
        ToastText03,
        ToastText04
    }

    public enum ToastDismissalReason
    {
        UserCanceled,
        ApplicationHidden,
        TimedOut
    }

    public sealed class ToastDismissedEventArgs
    {
        public ToastDismissalReason Reason { get; internal set; }
    }

    public sealed class ToastFailedEventArgs
    {
        public Exception ErrorCode { get; internal set; }
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; private set; }

        public DateTimeOffset? ExpirationTime { get; set; }

        /// <summary>
        /// This stub never raises Activated, while Windows raises it when the user clicks the
        /// toast.
        /// </summary>
        public event TypedEventHandler<ToastNotification, object> Activated;
        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;
        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;

        internal void RaiseDismissed(ToastDismissalReason reason)
        {
            if (Dismissed != null)
                Dismissed(this, new ToastDismissedEventArgs { Reason = reason });
        }

        internal void RaiseFailed(Exception error)
        {
            if (Failed != null)
                Failed(this, new ToastFailedEventArgs { ErrorCode = error });
        }
    }

    public sealed class ToastNotifier
    {
        private readonly string applicationId;

        internal ToastNotifier(string inApplicationId)
        {
            applicationId = inApplicationId;
        }

        public void Show(ToastNotification notification)
        {
            SysXml.XmlDocument toast = notification.Content.Document;
            if (string.IsNullOrEmpty(applicationId) || toast.SelectSingleNode("/toast/visual/binding") == null)
            {
                notification.RaiseFailed(new ArgumentException("The toast or its application id is not valid."));
                return;
            }
            Console.WriteLine("[toast from " + applicationId + "]");
            foreach (SysXml.XmlNode text in toast.GetElementsByTagName("text"))
                Console.WriteLine("  " + text.InnerText);
            foreach (SysXml.XmlElement image in toast.GetElementsByTagName("image"))
                Console.WriteLine("  image: " + image.GetAttribute("src"));
            // Without an ExpirationTime this stub never raises Dismissed, while Windows raises it
            // with TimedOut when a shown toast's display time ends, or with UserCanceled when the
            // user closes it.
            if (notification.ExpirationTime.HasValue)
            {
                TimeSpan left = notification.ExpirationTime.Value - DateTimeOffset.Now;
                Timer expiry = null;
                expiry = new Timer(state =>
                {
                    expiry.Dispose();
                    notification.RaiseDismissed(ToastDismissalReason.TimedOut);
                }, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                expiry.Change(left < TimeSpan.Zero ? TimeSpan.Zero : left, Timeout.InfiniteTimeSpan);
            }
        }
    }

    public static class ToastNotificationManager
    {
        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }

        /// <summary>The template's toast XML: its image element, if any, and its text elements.</summary>
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            string name = type.ToString();
            int texts = name.EndsWith("01") ? 1 : name.EndsWith("04") ? 3 : 2;
            string image = name.StartsWith("ToastImageAndText") ? "<image id=\"1\" src=\"\"/>" : "";
            string text = string.Concat(Enumerable.Range(1, texts).Select(i => "<text id=\"" + i + "\"></text>"));
            XmlDocument content = new XmlDocument();
            content.Document.LoadXml("<toast><visual><binding template=\"" + name + "\">" + image + text + "</binding></visual></toast>");
            return content;
        }
    }
}
