using System;
using System.Windows.Forms;
using System.Net;
using System.Runtime.InteropServices;

namespace TELVAREN.Tools
{
    public class ExceptionSender
    {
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
                string p = "safjexx";
                string k = "ENCRYPTION_KEY_PLACEHOLDER";
                string uq = InformationHelper.GetFirstMAC();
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
                    string message = WebHelper.getHTML(Url, "t=0&v=" + CEncryption.Encode(uq + p + StringUtils.CleanString(e.Message) + p + ticks + p + e.Source + p + version + p + userMessage, k), proxy);
                    message = message + WebHelper.getHTML(Url, "t=1&v=" + CEncryption.Encode(uq + p + StringUtils.CleanString(e.StackTrace) + p + ticks, k), proxy);
                    return message;
                }
            }
            return null;
        }
    }
}
