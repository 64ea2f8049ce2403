/*
 * Verifies a payment gateway's posted response and reports the outcome. ProcessBankResponse
 * compares an HMAC-SHA256 of CheckSumParam, keyed by a per-gateway app setting, against CheckSum
 * and throws on mismatch; otherwise LogWriter appends the result to App_Data/PG.log and an
 * HTML-encoded message goes to the current response.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace LORVETRO
{
    public class BasePageUI : System.Web.UI.Page
    {
    }

    public static class LogWriter
    {
        public static void WriteLog(string strPage, string strMethod, string strMessage, string strCategory)
        {
            string strFolder = HttpRuntime.AppDomainAppPath + "App_Data";
            Directory.CreateDirectory(strFolder);
            // Locking on the type serializes appends from concurrent requests in this process so
            // their lines do not interleave.
            lock (typeof(LogWriter))
                File.AppendAllText(Path.Combine(strFolder, strCategory + ".log"),
                    DateTime.Now.ToString("s") + " " + strPage + " " + strMethod + " " + strMessage + Environment.NewLine);
        }
    }
}

namespace LORVETRO.iNetNet
{
    public static class CommonMethods
    {
        public static void ProcessBankResponse(string strPage, string strGatewayCode, NameValueCollection nvsResponse, string strReferrer)
        {
            byte[] bytKey = Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings[strGatewayCode + "ChecksumKey"]);
            byte[] bytHash = new HMACSHA256(bytKey).ComputeHash(Encoding.UTF8.GetBytes(nvsResponse["CheckSumParam"]));
            // BitConverter yields uppercase hex such as "AB-CD", so with dashes removed the
            // comparison is case-sensitive and a lowercase CheckSum fails.
            if (BitConverter.ToString(bytHash).Replace("-", "") != nvsResponse["CheckSum"])
                throw new Exception("Checksum mismatch for order " + nvsResponse["CustomerID"]);
            // Only an ErrorStatus of exactly NA counts as paid; any other value, including a
            // missing field, is treated as failed.
            bool blnPaid = nvsResponse["ErrorStatus"] == "NA";
            LogWriter.WriteLog(strPage, "ProcessBankResponse", "Order " + nvsResponse["CustomerID"] + " Txn " + nvsResponse["TxnReferenceNo"]
                + " Amount " + nvsResponse["TxnAmount"] + (blnPaid ? " paid" : " failed") + " Referrer " + strReferrer, "PG");
            HttpContext.Current.Response.Write(HttpUtility.HtmlEncode(blnPaid
                ? "Payment of " + nvsResponse["TxnAmount"] + " " + nvsResponse["CurrencyName"] + " received, reference " + nvsResponse["TxnReferenceNo"]
                : "Payment failed: " + nvsResponse["ErrorDescription"]));
        }
    }
}
