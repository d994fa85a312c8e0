/*
 * Answers an XMLHTTP post that edits a product-category node. GetEditData renders the result using
 * the session's XSL path, and the page writes that text straight back and ends the response.
 */
namespace Elderel.ProductCategoryBase.Web
{
	using Elderel.Library2.Data;
	using Elderel.Library2.Web;
	using Elderel.Library2.Exceptions;
	using Elderel.ProductCategoryBase.Data;

	[WebPage(ProductCategoryEditPage.ALIAS_NAME,Description="修改产品结构",Author="DevA",CreateDate="2004-02-02")]
	public class ProductCategoryEditPage:WebXmlHttpPage
	{
		public const string  ALIAS_NAME = "ProductCategoryEditPage"; 
		
		public ProductCategoryEditPage(System.Web.UI.Page webPage):base(webPage)
		{
			this.Source = new ProductCategoryBaseDataSet();	
			this.SubFunctionKey = "02";
		}

		/// <summary>
		/// Left empty, so nothing is loaded before the post is handled.
		/// </summary>
		protected override void SetData()
		{
		}
		protected override void ProcessPostPage()
		{	
			string resultString = ((ProductCategoryBaseDataSet)this.Source).GetEditData(SessionGbl.XslPath);
			Response.Write(resultString);
			Response.End();
		}
	}
}
