/*
 * Streams one attachment of a fault record to the response. The page has no data of its own, so it
 * is given an empty data set. ProcessPage picks the attachment columns from the ID and type query
 * values.
 */
using System.Text.RegularExpressions;
using System.Web.UI;
using Elderel.Library2.Data;
using Elderel.Library2.Web;
using Elderel.Organization.Inf;

namespace Elderel.AlviZo.Data
{
    [WebPage("PFDownPage", Description = "产品图片",
        Author = "Developer2", CreateDate = "2004-11-8")]
    public class PFDownPage : WebBaseXmlPage
    {
        public const string CLASS_ALIAS_NAME = "PFDownPage";

        public PFDownPage(Page webPage) : base(webPage)
        {
        }

        protected override void InitializeData()
        {
            base.InitializeData();
            this.Source = new EmptyXmlDataSet();
        }

        protected override void SetData()
        {
        }

        protected override void ProcessPage()
        {
            string faultId = this.Request.QueryString["ID"].ToString();
            string fileIndex = this.Request.QueryString["type"].ToString();
            // Only digits or an empty value pass, because the value is appended to column names.
            // type=2 reads PFR_FILE_NAME2, PFR_FILE_CONTENT2 and so on, and an empty value reads
            // the unsuffixed columns. Anything else returns before FileHandler is created.
            if (!Regex.IsMatch(fileIndex, "^[0-9]*$")) return;

            FileHandler handler = new FileHandler("SYS_PROD_FAULT_REASON", "PFR_ID",
                "PFR_FILE_NAME" + fileIndex, "PFR_FILE_CONTENT_TYPE" + fileIndex,
                "PFR_FILE_SIZE" + fileIndex, "PFR_FILE_CONTENT" + fileIndex);
            handler.DownloadFile(this.Response, faultId);
        }
    }
}
