/*
 * Hosts the attachment upload. On post it runs the base handling, lets PFUploadFileDataSet store
 * the file, then redirects to the fault's detail page using the id that UploadFile returns.
 */
using System.Web.UI;
using Elderel.Library2.Data;
using Elderel.Library2.Web;

namespace Elderel.AlviZo.Data
{
    [WebPage("PFUploadFilePage", Description = "上传",
        Author = "Developer2", CreateDate = "2004-11-8")]
    public class PFUploadFilePage : WebBaseXmlPage
    {
        public const string ALIAS_NAME = "PFUploadFilePage";

        public PFUploadFilePage(Page webPage) : base(webPage)
        {
            this.Source = new PFUploadFileDataSet();
        }

        protected override void InitializeData()
        {
            base.InitializeData();
        }

        protected override void SetData()
        {
        }

        protected override void ProcessPostPage()
        {
            base.ProcessPostPage();
            string faultId = ((PFUploadFileDataSet)this.Source).UploadFile(this.Request.Form);
            // The true argument ends the response, so nothing after the redirect runs.
            this.Response.Redirect("../Library/WebDetailPage.aspx?Source=ProdFault&ID=" + faultId, true);
        }
    }
}
