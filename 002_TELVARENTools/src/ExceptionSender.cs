/*
 * Reports an exception only after asking the user. A modal form shows the exception's HRESULT and
 * collects a message, and two encoded requests go out through WebHelper.getHTML only when that
 * form's Result is OK. With a null exception or showDialog false, nothing is sent and null is
 * returned.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Runtime.InteropServices;

namespace TELVAREN.Tools
{
    public class ExceptionSender
    {
        /// <summary>
        /// Public and assignable, so callers can change the report target before sending.
        /// </summary>
        public static string Url = "http://errors.example/exclog/exclog.php";

        public static string SendException(string version, Exception e, bool showDialog)
        {
            return SendException(version, e, showDialog, null);
        }

        public static string SendException(string version, Exception e, bool showDialog, WebProxy proxy)
        {
            if (e != null)
            {
                long ticks = DateTime.Now.Ticks;
                string separator = "safjexx";
                string key = "ENCRYPTION_KEY_PLACEHOLDER";
                string machineId = InformationHelper.GetFirstMAC();
                string userMessage = "";
                ExceptionSenderForm errorForm = null;
                if (showDialog)
                {
                    errorForm = new ExceptionSenderForm();
                    errorForm.Error = Marshal.GetHRForException(e).ToString();
                    errorForm.ShowDialog();
                    userMessage = errorForm.UserMessage;
                    errorForm.Dispose();
                }
                if ((errorForm != null) && (errorForm.Result == DialogResult.OK))
                {
                    // The first request (t=0) joins the machine id, cleaned message, ticks,
                    // source, version and user text with the separator. The second (t=1) carries
                    // the machine id, cleaned stack trace and the same ticks. Both responses are
                    // returned concatenated.
                    string message = WebHelper.getHTML(Url, "t=0&v=" + CEncryption.Encode(machineId + separator + StringUtils.CleanString(e.Message) + separator + ticks + separator + e.Source + separator + version + separator + userMessage, key), proxy);
                    message = message + WebHelper.getHTML(Url, "t=1&v=" + CEncryption.Encode(machineId + separator + StringUtils.CleanString(e.StackTrace) + separator + ticks, key), proxy);
                    return message;
                }
            }
            return null;
        }
    }
}
