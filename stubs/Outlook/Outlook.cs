// Stand-in for the Outlook interop types Application and MailItem (the enums and _MailItem stand in
// 002_TELRELOR/src/Microsoft/Office/Interop/Outlook/VideoCallAgent.cs): Display hands the mail to the
// system's mail program through a mailto: link, the HTML body turned into plain text.
using System;
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public class Application
    {
        public object CreateItem(OlItemType ItemType) => new MailItem();
    }

    public class MailItem
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public OlBodyFormat BodyFormat { get; set; }
        public string HTMLBody { get; set; }

        public void Display()
        {
            string body = BodyFormat == OlBodyFormat.olFormatHTML
                ? WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(HTMLBody ?? "", @"<br\s*/?>", "\n"), "<[^>]*>", "")) : HTMLBody;
            Process.Start("mailto:" + Uri.EscapeDataString(To ?? "") + "?subject=" + Uri.EscapeDataString(Subject ?? "") + "&body=" + Uri.EscapeDataString(body ?? ""));
        }
    }
}
