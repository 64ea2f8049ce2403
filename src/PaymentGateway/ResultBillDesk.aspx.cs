/*
 * Handles the BillDesk payment return on a page's first load by logging the referrer and reading
 * the pipe-delimited "msg" query-string value. Selected fields are copied by fixed position into a
 * NameValueCollection. The response text without its last field is added as CheckSumParam.
 * Everything is passed to CommonMethods.ProcessBankResponse under the "BILL" code. Any failure is
 * logged and sends the browser to Error.aspx.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LORVETRO.iNetNet;

public partial class PaymentGateway_ResultBillDesk : LORVETRO.BasePageUI
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Postbacks skip all processing, so the bank response is handled only on the initial GET.
        if (!IsPostBack)
        {

            try
            {
                LORVETRO.LogWriter.WriteLog("ResultBillDesk.aspx", "Page_Load", Convert.ToString(Request.UrlReferrer),
                    "PG");
                // A missing or empty msg does nothing: no processing, no redirect.
                if (Request.QueryString["msg"] != null && Request.QueryString["msg"].Length > 0)
                {
                    string strResponse = Request.QueryString["msg"].Trim();
                    LORVETRO.LogWriter.WriteLog("ResultBillDesk.aspx", "Page_Load", "Response " + strResponse,
                        "PG");
                    // A response with fewer than 26 fields throws IndexOutOfRangeException at the
                    // first missing index, which the catch below turns into the error redirect.
                    string[] arrResponse = strResponse.Split('|');
                    NameValueCollection nvsBankResponse = new NameValueCollection();

                    nvsBankResponse.Add("MerchantID", arrResponse[0].Trim());
                    nvsBankResponse.Add("CustomerID", arrResponse[1].Trim());
                    nvsBankResponse.Add("TxnReferenceNo", arrResponse[2].Trim());
                    nvsBankResponse.Add("BankReferenceNo", arrResponse[3].Trim());
                    nvsBankResponse.Add("TxnAmount", arrResponse[4].Trim());
                    nvsBankResponse.Add("CurrencyName", arrResponse[8].Trim());
                    nvsBankResponse.Add("TxnDate", arrResponse[13].Trim());
                    nvsBankResponse.Add("AdditionalInfo7", arrResponse[22].Trim());
                    nvsBankResponse.Add("ErrorStatus", arrResponse[23].Trim());
                    nvsBankResponse.Add("ErrorDescription", arrResponse[24].Trim());
                    nvsBankResponse.Add("CheckSum", arrResponse[25].Trim());
                    // This keeps everything before the last '|', so "a|b|c" gives "a|b".
                    nvsBankResponse.Add("CheckSumParam", strResponse.Substring(0, strResponse.LastIndexOf('|')));
                    LORVETRO.iNetNet.CommonMethods.ProcessBankResponse("ResultBillDesk.aspx", "BILL", nvsBankResponse, Convert.ToString(Request.UrlReferrer));
                }
            }
            catch (Exception exc)
            {
                LORVETRO.LogWriter.WriteLog("ResultBillDesk.aspx", "Page_Load" ,exc.Message ,"PG");
                // Passing false does not end the response, so no ThreadAbortException is raised.
                Response.Redirect("Error.aspx",false);
            }
        }
    }
}
