/*
 * Page handler wrapping a System.Web.UI.Page; data initialization only defers to the base class,
 * while setting data and processing posts do nothing.
 */
using System.Web;
using Elderel.Library2;
using Elderel.Library2.Web;
using Elderel.Library2.Data;

namespace Elderel.ProductCategoryBase.Web
{
	/// <summary>
	/// Summary description for ProductImagePage.
	/// </summary>
	public class ProductImagePage:  WebXmlHttpPage
	{	// 别名常量
		public const string ALIAS_NAME = "ProductImagePage" ;

		
		/// <summary>
		/// The given page goes straight to the base constructor.
		/// </summary>
		public ProductImagePage(System.Web.UI.Page webPage) : base(webPage)
		{		}
        
		protected override void  InitializeData()
		{			
			base.InitializeData();
		}
		
		protected override void SetData()
		{
		}


		protected override void ProcessPostPage()
		{
		}

	}
}
