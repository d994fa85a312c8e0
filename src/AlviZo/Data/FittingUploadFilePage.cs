/*
 * Handles a posted fitting file upload and then opens the fitting's detail page. The constructor
 * binds a FittingUploadFileDataSet as Source. On post, the data set stores the file from the form
 * fields and returns the key used in the redirect.
 */
using System.Resources;
using Elderel.Library2.Data;
using Elderel.Library2.Utility;
using Elderel.Library2.Web;
using Elderel.Organization.Inf;

namespace Elderel.AlviZo.Data
{
	/// <summary>
	/// Summary description for FittingUploadFilePage.
	/// </summary>
	[WebPage(ALIAS_NAME, Description="配件图片上传", Author="lqm", CreateDate="2004-04-01")]
	public class FittingUploadFilePage : WebBaseXmlPage
	{
        public const string ALIAS_NAME = @"FittingUploadFilePage";
		public FittingUploadFilePage(System.Web.UI.Page webPage)
			: base(webPage)
		{
			Source = new FittingUploadFileDataSet();
		}
		protected override void InitializeData()
		{
			base.InitializeData ();
		}
		protected override void SetData()
		{
		}

		protected override void ProcessPostPage()
		{
			base.ProcessPostPage ();

			string key = ((FittingUploadFileDataSet)Source).UploadFile( this.Request.Form);
			// Passing true ends the current response right after the redirect.
			Response.Redirect("../Library/WebDetailPage.aspx?Source=Fittings&ID=" + key,true);
		}
	}
}
