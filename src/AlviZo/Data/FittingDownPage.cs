/*
 * Streams one fitting's stored file to the HTTP response. InitializeData gives the page an empty
 * data set. ProcessPage passes the ID query value to a file handler bound to the SYS_FITTINGS file
 * columns.
 */
using System.Web;
using System.Web.SessionState;

using System.Resources;
using Elderel.Library2.Data;
using Elderel.Library2.Web;

namespace Elderel.AlviZo.Data
{
	/// <summary>
	/// Summary description for FittingDownPage.
	/// </summary>
	[WebPage(CLASS_ALIAS_NAME, Description="配件图片", Author="lqm", CreateDate="2004-11-8")]
	public class FittingDownPage:WebBaseXmlPage
	{
		public const string CLASS_ALIAS_NAME = @"FittingDownPage";
		public FittingDownPage(System.Web.UI.Page webPage): base(webPage)
		{
		}

		protected override void InitializeData()
		{
			base.InitializeData ();

			Source = new EmptyXmlDataSet();
		}
	
		protected override void SetData()
		{
			
		}
		
		protected override void ProcessPage()
		{
			string key = Request.QueryString["ID"].ToString();
			// The arguments name the table, the key column FT_ID, and the name, content type, size
			// and content columns, so ID must be an FT_ID value.
			Elderel.Organization.Inf.FileHandler handler  = new Elderel.Organization.Inf.FileHandler("SYS_FITTINGS", "FT_ID", "FT_FILE_NAME", "FT_FILE_CONTENT_TYPE", "FT_FILE_SIZE", "FT_FILE_CONTENT");
			handler.DownloadFile(Response, key);
		}
	}
}
