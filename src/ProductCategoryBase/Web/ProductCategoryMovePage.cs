/*
 * Handles a product-category move request in one of two ways, depending on the posted data: it
 * either returns rendered move data or performs the move and commits.
 */
namespace Elderel.ProductCategoryBase.Web
{
	using Elderel.Library2.Data;
	using Elderel.Library2.Web;
	using Elderel.Library2.Exceptions;
	using Elderel.ProductCategoryBase.Data;

	[WebPage(ProductCategoryMovePage.ALIAS_NAME,Description="移动产品结构",Author="DevA",CreateDate="2004-02-02")]
	public class ProductCategoryMovePage:WebXmlHttpPage
	{
		public const string  ALIAS_NAME = "ProductCategoryMovePage"; 
		
		public ProductCategoryMovePage(System.Web.UI.Page webPage):base(webPage)
		{
			this.Source = new ProductCategoryBaseDataSet();	
		}

		protected override void SetData()
		{
		}
		protected override void ProcessPostPage()
		{
			// When the post carries an OtherInfo table with an XslFile value in its first row,
			// GetMoveData's rendered text is written back and the response ends. Otherwise Move
			// runs, and only a true result commits through the generator and redirects back.
			if(this.PostDataSet.Tables["OtherInfo"]!=null && this.PostDataSet.Tables["OtherInfo"].Rows[0]["XslFile"]!=null)
			{
				string resultString=((ProductCategoryBaseDataSet)this.Source).GetMoveData(SessionGbl.XslPath);
				Response.Write(resultString);
				Response.End();
			}
			else
			{
				if(((ProductCategoryBaseDataSet)this.Source).Move())
				{
					this.Generator.CommitData();
					this.RedirectRetURL();
				}
			}
		}
	}
}
