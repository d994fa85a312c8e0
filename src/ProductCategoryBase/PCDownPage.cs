/*
 * Sends a stored product-category attachment to the browser. The page holds an empty data set,
 * reads the category ID and attachment type from the query string, and lets FileHandler write the
 * file to the response.
 */
namespace Elderel.ProductCategoryBase
{
	using Elderel.Library2.Data;
	using System.Web;
	using Elderel.Organization.Inf;
	using Elderel.Library2.Web;
	using Elderel.Library2.Exceptions;

	[WebPage(PCDownPage.CLASS_ALIAS_NAME,Description="产品图片",Author="DevB", CreateDate = "2004-11-8")]
	public class PCDownPage : WebBaseXmlPage
	{
		public const string  CLASS_ALIAS_NAME = "PCDownPage"; 

		public PCDownPage(System.Web.UI.Page webPage):base(webPage){}

		protected override void InitializeData()
		{
			base.InitializeData ();
			this.Source = new EmptyXmlDataSet();
			
		}

		protected override void SetData(){}


		protected override void ProcessPage()
		{
			string pcID = Request.QueryString["ID"].ToString();
			string type = Request.QueryString["type"].ToString();
			// type becomes a column-name suffix, so only letters, digits and underscores are
			// allowed and anything else raises an error page. An empty type passes and selects the
			// unsuffixed columns.
			foreach (char c in type)
			{
				if (!char.IsLetterOrDigit(c) && c != '_')
				{
					ErrorPageException ee = new ErrorPageException();
					ee.ErrorBody = "附件类型错误";
					ee.ErrorTitle = "错误操作";
					throw ee;
				}
			}




			// Example: type "2" reads PC_FILE_NAME2, PC_FILE_CONTENT_TYPE2, PC_FILE_SIZE2 and
			// PC_FILE_CONTENT2 from the row whose PC_ID matches.
			FileHandler fileHandler = new FileHandler("SYS_PRODUCT_CATEGORY","PC_ID",
                    "PC_FILE_NAME"+type,"PC_FILE_CONTENT_TYPE"+type,"PC_FILE_SIZE"+type,"PC_FILE_CONTENT"+type);

			fileHandler.DownloadFile(Response, pcID);
	
		}
	}
}
